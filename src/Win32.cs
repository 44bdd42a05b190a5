using System;
using System.Runtime.InteropServices;

namespace PboView
{
    /// <summary>
    /// Shell and user functions that fetch a file type's small icon and release its handle.
    /// </summary>
    public class Win32
    {
        [DllImport("shell32.dll")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);
    }
}
