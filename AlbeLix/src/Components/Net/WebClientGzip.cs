using System.Net;

namespace AlbeLix.Components.Net
{
    /// <summary>
    /// Requests compressed responses and decompresses them transparently.
    /// </summary>
    public class WebClientGzip : WebClient
    {
        protected override WebRequest GetWebRequest(System.Uri address)
        {
            var request = base.GetWebRequest(address) as HttpWebRequest;
            // Assumes an HTTP or HTTPS address; other schemes give a non-HTTP request and this
            // line throws.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            return request;
        }
    }
}
