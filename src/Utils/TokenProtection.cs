using System;
using System.Security.Cryptography;
using System.Text;

namespace DalbeVik.Utils
{
    /// <summary>
    /// Encrypts tokens for the current user before they are stored. Decrypting a value written by
    /// another user or machine throws a CryptographicException.
    /// </summary>
    internal static class TokenProtection
    {
        public static string Protect(string plain)
        {
            if (plain == null) return null;
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(plain), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        public static string Unprotect(string cipher)
        {
            if (cipher == null) return null;
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(cipher), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
    }
}
