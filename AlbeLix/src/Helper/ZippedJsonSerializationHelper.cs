using System.IO;
using Ionic.Zip;
using Newtonsoft.Json;

namespace AlbeLix.Helper
{
    /// <summary>
    /// Keeps one object as a JSON entry of a password-protected zip file.
    /// </summary>
    public static class ZippedJsonSerializationHelper
    {
        public static void SerializeToFileInZip<T>(T data, string entryName, string zipPath, string password)
        {
            using (var zip = new ZipFile())
            {
                zip.Password = password;
                zip.AddEntry(entryName, JsonConvert.SerializeObject(data));
                zip.Save(zipPath);
            }
        }

        public static T DeserializeFromFileInZip<T>(string entryName, string zipPath, string password)
        {
            using (var zip = ZipFile.Read(zipPath))
            using (var stream = new MemoryStream())
            {
                zip[entryName].ExtractWithPassword(stream, password);
                stream.Position = 0;
                using (var reader = new StreamReader(stream))
                {
                    return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                }
            }
        }
    }
}
