using System.IO;
using Newtonsoft.Json;

namespace AlbeLix.Helper
{
    /// <summary>
    /// Writes and reads objects as JSON files.
    /// </summary>
    public static class SerializationHelper
    {
        public static void JsonSerializeToFile(object data, string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        public static T JsonDeserializeFromFile<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }
    }
}
