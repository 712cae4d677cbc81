/*
 * Holds a general helper that turns text into an MD5 hex digest.
 */
using System.Security.Cryptography;
using System.Text;

namespace brideTor
{
    public static class Tools
    {
        /// <summary>
        /// MD5 des UTF-8-Textes als 32 Hex-Zeichen in Großbuchstaben.
        /// </summary>
        public static string CreateMD5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                // The text is encoded as UTF-8 before hashing, so a non-ASCII character
                // contributes its UTF-8 bytes.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
