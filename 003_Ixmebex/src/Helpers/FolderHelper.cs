using System;

namespace Ixmebex.Helpers
{
    internal static class FolderHelper
    {
        /// <summary>
        /// The folder shared by all users (%PUBLIC%, e.g. C:\Users\Public); where that is not set,
        /// the common application data folder.
        /// </summary>
        public static string GetPublicFolderPath()
        {
            string path = Environment.GetEnvironmentVariable("PUBLIC");
            if (string.IsNullOrEmpty(path))
                path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return path;
        }
    }
}
