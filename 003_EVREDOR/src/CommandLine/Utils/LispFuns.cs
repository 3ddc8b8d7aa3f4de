using CADApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace CommandLine.Utils
{
    public static class LispFuns
    {
        /// <summary>
        /// Sends "(expression)" to the active drawing's command line; it runs once the current
        /// command returns.
        /// </summary>
        public static void RunCmd(string expression)
        {
            CADApp.DocumentManager.MdiActiveDocument.SendStringToExecute("(" + expression + ")\n", false, false, false);
        }
    }
}
