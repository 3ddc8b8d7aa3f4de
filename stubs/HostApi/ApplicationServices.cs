// Stand-in for the host's API (Autodesk.AutoCAD.ApplicationServices): the open drawings, the
// active one, and its command line, which here is standard output.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static Windows.Window MainWindow { get; } = new Windows.Window();

        /// <summary>The stand-in keeps no system variables, so every name reads as unset.</summary>
        public static object GetSystemVariable(string name) => null;
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;

        public static Windows.Window MainWindow => Core.Application.MainWindow;

        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; internal set; }

        public event DocumentCollectionEventHandler DocumentActivated;

        /// <summary>Opens a new, empty drawing under the given name and makes it the active one.</summary>
        public Document Add(string fileName)
        {
            MdiActiveDocument = new Document(new Database(fileName));
            DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(MdiActiveDocument));
            return MdiActiveDocument;
        }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    public class Document
    {
        internal Document(Database database)
        {
            Database = database;
            Editor = new Editor(database);
        }

        public Database Database { get; }
        public Editor Editor { get; }

        /// <summary>Closes the drawing without saving; no drawing is active after it.</summary>
        public void CloseAndDiscard()
        {
            if (Core.Application.DocumentManager.MdiActiveDocument == this)
            {
                Core.Application.DocumentManager.MdiActiveDocument = null;
            }
        }

        /// <summary>Queues the text as typed input; here it is echoed to standard output.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            Console.Write(command);
        }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>The host's main window; the stand-in has no window on screen.</summary>
    public class Window
    {
        public IntPtr Handle => IntPtr.Zero;
        public System.Windows.Point DeviceIndependentLocation => new System.Windows.Point(0, 0);
        public System.Windows.Size DeviceIndependentSize => new System.Windows.Size(0, 0);
    }
}

namespace Autodesk.AutoCAD.Internal
{
    /// <summary>The plug-ins import this namespace of the host's API and call nothing in it.</summary>
    public static class Utils
    {
    }
}
