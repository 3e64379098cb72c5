/*
 * Plain contact record that is serialized to the JSON contacts file.
 */
namespace EasySkype.Model
{
    public class Contact
    {
        public string SkypeName { get; set; }

        public string DisplayName { get; set; }
    }
}
