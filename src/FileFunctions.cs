using System.IO;
using System.Linq;

namespace EngineLibrary
{
    public static class FileFunctions
    {
        /// <summary>
        /// Reads a text file into lines; with skipBlankLines the empty lines are left out.
        /// </summary>
        public static string[] ReadAsciiFile(string path, bool skipBlankLines)
        {
            return File.ReadAllLines(path).Where(l => !skipBlankLines || l.Trim().Length > 0).ToArray();
        }
    }
}
