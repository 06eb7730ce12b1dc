using System.Collections.Generic;
using System.IO;

namespace EngineLibrary
{
    public static class FileFunctions
    {
        /// <summary>
        /// Reads a text file into lines; with skipBlankLines the empty lines are left out.
        /// </summary>
        public static string[] ReadAsciiFile(string path, bool skipBlankLines)
        {
            List<string> lines = new List<string>();
            foreach (string line in File.ReadAllLines(path))
            {
                if (!skipBlankLines || line.Trim().Length > 0)
                    lines.Add(line);
            }
            return lines.ToArray();
        }
    }
}
