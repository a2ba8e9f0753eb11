namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     One row of the accounts list: the merchant and whether it is the active one. Tokens are
    ///     left out.
    /// </summary>
    public class CredentialsListVo
    {
        public CredentialsListVo(MerchantAccountVo account, bool active)
        {
            MerchantId = account.MerchantId;
            Active = active;
        }

        public string MerchantId { get; }
        public bool Active { get; }
    }
}
