/*
 * String helpers: MaxStr caps a text's length, Base64Encode writes its UTF-8 bytes as Base64.
 */
using System;
using System.Text;

namespace brideTor
{
    public static class StringExtensions
    {
        /// <summary>
        /// Kürzt auf höchstens max Zeichen; null bleibt null.
        /// </summary>
        public static string MaxStr(this string text, int max)
        {
            // A text of exactly max characters comes back unchanged; a negative max makes
            // Substring throw.
            if (text == null || text.Length <= max) return text;
            return text.Substring(0, max);
        }

        public static string Base64Encode(this string text)
        {
            // For example, "ab" gives the bytes 61 62 and so "YWI="; a null text throws.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
