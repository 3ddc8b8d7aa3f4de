/*
 * Registers the plug-in with AutoCAD and defines modal commands in the O.Civil3d group. Each
 * command passes straight to a feature's entry point, except one that only writes its own name to
 * the command line. Initialize and Terminate are empty, so loading the assembly sets up nothing
 * beyond the command table.
 */
using System.Windows;
using System.Windows.Forms;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;

using Autodesk.Civil.ApplicationServices;

using Civil3DIL.Utils;


namespace Civil3DIL
{
    public class MyPlugin : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {

        void Autodesk.AutoCAD.Runtime.IExtensionApplication.Initialize()
        {
        }

        void Autodesk.AutoCAD.Runtime.IExtensionApplication.Terminate()
        {
        }
    }


    public class MyCommands
    {

        [CommandMethod("O.Civil3d", "TortadorCivil1", "TortadorCivil1", CommandFlags.Modal)]
        public void MyCommand() // This method can have any name
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Without an active document the command does nothing.
            if (doc != null)
            {
                doc.Editor.WriteMessage("TortadorCivil1");
            }
        }

        [CommandMethod("O.Civil3d", "SupportWall", "SupportWall", CommandFlags.Modal)]
        public void SupportWall()
        {
            Calculation.SupportWallCMD.ExecuteSupportWallCMD();
        }

        [CommandMethod("O.Civil3d", "RailSlopUpdate", "RailSlopUpdate", CommandFlags.Modal)]
        public void RailSlopUpdate()
        {
            RailSlop.CMD.ExecuteRailSlopUpdateCMD();
        }

        [CommandMethod("O.Civil3d", "ObjectsToProfile", "ObjectsToProfile", CommandFlags.Modal)]
        public void ObjectsToProfile()
        {
            Civil3DIL.ObjectsToProfile.CMD.ExecuteCMD();
        }

        [CommandMethod("O.Civil3d", "RoadElevation", "RoadElevation", CommandFlags.Modal)]
        public void RoadElevation()
        {
            // RoadElevation runs the corridor elevation feature through its own command class.
            CorridorElevation.CMD.ExecuteCMD();
        }
    }



}
