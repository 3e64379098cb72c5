using System;
using System.IO;
using System.Runtime.InteropServices;

namespace LordaNia.Model
{
    /// <summary>
    /// The shell's translated display name of a folder (Windows); elsewhere the folder's own name.
    /// </summary>
    public static class FolderApi
    {
        private const uint DisplayNameFlag = 0x200;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct ShellFileInfo
        {
            public IntPtr Icon;
            public int IconIndex;
            public uint Attributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string DisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string TypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string path, uint attributes, ref ShellFileInfo info, uint size, uint flags);

        public static string GetDisplayName(string path)
        {
            var info = new ShellFileInfo();
            if (OperatingSystem.IsWindows() && SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), DisplayNameFlag) != IntPtr.Zero)
            {
                return info.DisplayName;
            }

            return Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar));
        }
    }
}
