using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace AlbeLix.Helper
{
    public static class InternetHelper
    {
        /// <summary>
        /// GETs the url with the escaped query values and returns the body; a failed status throws.
        /// </summary>
        public static async Task<string> GetRequest(string url, Dictionary<string, string> query, int timeoutMs)
        {
            var queryString = string.Join("&", query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(timeoutMs) })
            {
                var response = await client.GetAsync(url + "?" + queryString);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        /// <summary>
        /// Opens the url with the program the shell has for it, such as the browser.
        /// </summary>
        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
