/*
 * Holds a second static list of contact records, separate from QSOList.
 */
using System.Collections.Generic;

namespace ZalleDor
{
    public class QSOListTemp
    {
        public static List<VariablesQSORecord> QSOlistTemp = new List<VariablesQSORecord>();
    }
}
