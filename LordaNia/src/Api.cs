using LordaNia.Model;
using System;

namespace LordaNia
{
    /// <summary>
    /// All API methods
    /// </summary>
    public static class Api
    {
        /// <summary>
        /// Get the display name (translated) for a specific folder.
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static string GetDisplayNameForFolder(Environment.SpecialFolder folder)
        {
            // The special folder is resolved to its file system path first, so the display name is
            // looked up by path, not by enum value.
            return FolderApi.GetDisplayName(Environment.GetFolderPath(folder));
        }
    }
}
