using System.Windows.Forms;

namespace ZalleDor
{
    public static class HistoryFile
    {
        public static void OpenHistoryFile()
        {
        }

        public static void CreateHistoryFile()
        {
        }

        public static void LookupCall(string call, Label dialogue, TextBox computerID, TextBox check, TextBox operatorName,
            TextBox exchangeRST, TextBox exchange, TextBox name, TextBox precedence, TextBox section, TextBox note,
            TextBox state, TextBox county, TextBox grid, TextBox other1, TextBox other2, TextBox other3, TextBox other4,
            TextBox other5, int mode)
        {
        }

        public static void NameForDialogue(TextBox name, Label dialogue, string call)
        {
        }
    }
}
