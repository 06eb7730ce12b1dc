/*
 * Holds one static list of contact records shared across the program.
 */
using System.Collections.Generic;

namespace ZalleDor
{
    public class QSOList
    {
        public static List<VariablesQSORecord> QSOlist = new List<VariablesQSORecord>();
    }
}
