using System.Windows.Forms;

namespace ZalleDor
{
    public static class N3FJPAPIClient
    {
        public static void AddDirect(string all)
        {
        }

        public static void CheckMasterFileForEntity(string entity, Label dialogue, string field)
        {
        }

        public static void CloseClient()
        {
        }
    }
}
