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
        /// The trailing space acts as Enter so Team3FTStart runs. With no drawing open at load
        /// time, it is sent to the first drawing that becomes active.
        /// </summary>
        public void Initialize()
        {
            if (CADApp.DocumentManager.MdiActiveDocument == null)
                CADApp.DocumentManager.DocumentActivated += OnDocumentActivated;
            else
                CADApp.DocumentManager.MdiActiveDocument.SendStringToExecute("Team3FTStart ", false, false, false);
        }

        private void OnDocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            CADApp.DocumentManager.DocumentActivated -= OnDocumentActivated;
            e.Document.SendStringToExecute("Team3FTStart ", false, false, false);
        }

        public void Terminate()
        {

        }

    }
}
