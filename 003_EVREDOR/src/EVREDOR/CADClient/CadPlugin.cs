using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using EVREDOR.COM.Pub;
using CADApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace EVREDOR.CADClient
{
    /// <summary>
    /// A custom implementation of the <see cref="IExtensionApplication"/> interface
    /// </summary>
    public class CadPlugin : IExtensionApplication
    {
        /// <summary>
        /// The trailing space acts as Enter so Team3FTStart runs. This needs an active document at
        /// load time.
        /// </summary>
        public void Initialize()
        {
            CADApp.DocumentManager.MdiActiveDocument.SendStringToExecute("Team3FTStart ", false, false, false);
        }

        public void Terminate()
        {

        }

    }
}
