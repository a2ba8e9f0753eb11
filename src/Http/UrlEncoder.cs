/*
 * Form-style URL encoding: letters, digits and a few punctuation marks are copied as they are, a
 * space becomes '+', and every other character is written as percent-escaped UTF-8 bytes.
 */
using System.Collections;
using System.Text;

namespace DalbeVik.Http {
    public static class UrlEncoder {
        /// <summary>
        /// Lookup table indexed by character code, where a set bit means the character is copied
        /// without escaping.
        /// </summary>
        private static readonly BitArray DontNeedEncoding;

        private static readonly char[] Hex;

        static UrlEncoder() {
            Hex = new[] {
                '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
            };

            // Sets the bits for a-z (97–122), A-Z (65–90) and 0-9 (48–57), then for space, '-',
            // '_', '.' and '*'.
            DontNeedEncoding = new BitArray(256);
            for (var index = 97; index <= 122; index++) {
                DontNeedEncoding.Set(index, true);
            }

            for (var index = 65; index <= 90; index++) {
                DontNeedEncoding.Set(index, true);
            }

            for (var index = 48; index <= 57; index++) {
                DontNeedEncoding.Set(index, true);
            }

            DontNeedEncoding.Set(32, true);
            DontNeedEncoding.Set(45, true);
            DontNeedEncoding.Set(95, true);
            DontNeedEncoding.Set(46, true);
            DontNeedEncoding.Set(42, true);
        }


        public static string Encode(string s) {
            var sb = new StringBuilder(s.Length);
            foreach (var chr in s) {
                var ch = chr;
                // The length check keeps character codes above 255 away from Get, which would
                // throw for an index past the table, so those characters are escaped instead.
                if (ch < DontNeedEncoding.Length && DontNeedEncoding.Get(ch)) {
                    if (ch == ' ') {
                        ch = '+';
                    }

                    sb.Append(ch);
                    continue;
                }

                // Each UTF-8 byte is written as %XX with the high nibble first, so 'é' gives the
                // bytes 0xC3 0xA9 and becomes "%C3%A9".
                foreach (var encodedByte in Encoding.UTF8.GetBytes(ch.ToString())) {
                    sb.Append('%');
                    sb.Append(Hex[encodedByte >> 4 & 15]);
                    sb.Append(Hex[encodedByte & 15]);
                }
            }

            return sb.ToString();
        }
    }
}
