// Stand-in for the licence service behind the tcadclient command, which can't be had here. No
// licence, key or permission exists, so every check refuses.
using Autodesk.AutoCAD.ApplicationServices;

namespace EVREDOR.COM
{
    public static class MasterLock
    {
        public static bool Verify() => false;
    }

    public static class TCryptocurrency
    {
        public static bool GetTableData(Document doc) => false;

        public static bool InitTest(Document doc, string fileName) => false;
    }

    public static class SecurityManager
    {
        public static bool IsAllowedToExecute(string permissionId) => false;
    }
}
