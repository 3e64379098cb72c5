using System.Security.Cryptography;
using System.Text;

namespace AlbeLix.Helper
{
    public static class HashHelper
    {
        /// <summary>
        /// Lower-case hex MD5 of the text's UTF-8 bytes.
        /// </summary>
        public static string CreateMd5Utf8String(string text)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            var sb = new StringBuilder();
            foreach (var b in hash)
            {
                sb.Append(b.ToString("x2"));
            }

            return sb.ToString();
        }
    }
}
