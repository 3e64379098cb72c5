using System;
using System.Text;

namespace AlbeLix.Helper
{
    public static class StringHelper
    {
        /// <summary>
        /// Base64 of the text's UTF-8 bytes; null stays null.
        /// </summary>
        public static string Base64Encode(string text)
        {
            return text == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
