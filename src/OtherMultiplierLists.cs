using System.Collections.Generic;

namespace ZalleDor
{
    public class OtherMultiplierLists
    {
        // The sections worked so far, each once.
        public static List<string> OtherMultipliers160 = new List<string>();
    }
}
