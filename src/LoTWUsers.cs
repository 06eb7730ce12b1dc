using EngineLibrary;
using System.Collections.Generic;
using System.Linq;

namespace ZalleDor
{
    public static class LoTWUsers
    {
        private static string loadedFrom;
        private static HashSet<string> users = new HashSet<string>();

        public static bool CheckIfInList(string call)
        {
            // The LoTW user list file in the shared folder is read once per folder; the first
            // field of each line is a call. Without the file no call is listed.
            string path = MainWorker.userPathShared + "\\lotw-user-activity.csv";
            if (loadedFrom != path && ApplicationPath.FileExists(path))
            {
                users = new HashSet<string>(FileFunctions.ReadAsciiFile(path, true).Select(l => l.Split(',')[0].Trim().ToUpper()));
                loadedFrom = path;
            }
            return loadedFrom == path && users.Contains(call.ToUpper());
        }

    }
}
