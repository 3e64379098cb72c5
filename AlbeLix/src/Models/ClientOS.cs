using System.Collections.Generic;
using System.Text;

namespace AlbeLix.Models
{
    /// <summary>
    /// Describes the client operating system; NetVersions starts empty so ToString can join it
    /// safely.
    /// </summary>
    public class ClientOS
    {
        public ClientOS()
        {
            NetVersions = new List<string>();
        }

        public string Family { get; set; }

        public string Edition { get; set; }

        public string Version { get; set; }

        public string Details { get; set; }

        public string Platform { get; set; }

        public int Architecture { get; set; }

        public int Revision { get; set; }

        public string Language { get; set; }

        public int ServicePack { get; set; }

        public int BuildNumber { get; set; }

        public List<string> NetVersions { get; set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Family:" + Family);
            sb.AppendLine("Edition:" + Edition);
            sb.AppendLine("Version:" + Version);
            sb.AppendLine("Details:" + Details);
            sb.AppendLine("Architecture:" + Architecture.ToString());
            sb.AppendLine("Revision:" + Revision.ToString());
            sb.AppendLine("Platform:" + Platform);
            sb.AppendLine("Language:" + Language);
            sb.AppendLine("ServicePack:" + ServicePack.ToString());
            sb.AppendLine("BuildNumber:" + BuildNumber.ToString());
            sb.AppendLine("NetVersions:" + string.Join(", ", NetVersions));
            return sb.ToString();
        }
    }
}
