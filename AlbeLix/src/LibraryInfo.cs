using System;

namespace AlbeLix
{
    /// <summary>
    /// Library identity reported alongside app version details.
    /// </summary>
    public static class LibraryInfo
    {
        public const string Type = "dotnet";

        /// <summary>
        /// Formats the mutable field below, so reassigning it changes this text.
        /// </summary>
        public static string VersionFormatted => Version.ToString();

        public static System.Version Version = new System.Version(6, 27);
    }
}
