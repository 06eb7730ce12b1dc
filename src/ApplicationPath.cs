/*
 * Thin wrappers over System.IO. CopyFile overwrites an existing destination, DeleteFile does
 * nothing when the file is absent, and the Exists checks return false rather than throw on a bad
 * path.
 */
using System.IO;

namespace ZalleDor
{
    public static class ApplicationPath
    {
        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public static void CopyFile(string source, string destination)
        {
            File.Copy(source, destination, true);
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }
    }
}
