using System.Windows.Forms;

namespace ZalleDor
{
    public static class ADIF
    {
        public static void ExportADIFFile(string path, ProgressBar progress, bool allRecords, bool appendToFile)
        {
        }

        public static void ImportADIFFile(string path, ProgressBar progress, Label dialogue)
        {
        }

        public static void FinalCheckBeforeAdding(ref VariablesQSORecord record)
        {
        }
    }
}
