using System.IO;
using AlbeLix.Helper;
using PrinoTia.Model.Models;

namespace PrinoTia.Model.Registration.Local
{
    /// <summary>
    /// Keeps the user record as a JSON file in the folder it is given.
    /// </summary>
    public class LocalRegistrationEndpoint
    {
        private readonly string _path;

        public LocalRegistrationEndpoint(string folder)
        {
            _path = Path.Combine(folder, ".registration");
        }

        public User Read()
        {
            return File.Exists(_path) ? SerializationHelper.JsonDeserializeFromFile<User>(_path) : null;
        }

        public void Write(User user)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            SerializationHelper.JsonSerializeToFile(user, _path);
        }
    }
}
