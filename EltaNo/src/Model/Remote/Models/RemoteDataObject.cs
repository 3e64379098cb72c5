using System.Collections.Generic;
using Newtonsoft.Json;

namespace EltaNo.Model.Remote.Models
{
    /// <summary>
    /// The "data" of an update check: {"updates":[{"product":{"productId":N},"url":"..."}]}.
    /// </summary>
    public class RemoteDataObject
    {
        [JsonProperty("updates")]
        public List<ProductUpdate> Updates { get; set; }
    }

    public class ProductUpdate
    {
        [JsonProperty("product")]
        public Product Product { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }

    public class Product
    {
        [JsonProperty("productId")]
        public int ProductId { get; set; }
    }
}
