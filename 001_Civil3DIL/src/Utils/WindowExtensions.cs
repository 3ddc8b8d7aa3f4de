/*
 * Extension methods that place a WPF window 50 device-independent units right of and below the
 * top-left corner of the AutoCAD main window. The second variant truncates the position to whole
 * units.
 */
using System.Windows;
using System.Windows.Forms;
// I need this for the Application.MainWindow
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;


namespace Civil3DIL.Utils
{
    public static class WindowExtensions
    {
        public static void SetWindowPosition(this Window value)
        {
            var offsetValue = 50.0;

            var applicationDevIndPos = Autodesk.AutoCAD
              .ApplicationServices.Core.Application.MainWindow.DeviceIndependentLocation;
            var applicationDevIndSize = Autodesk.AutoCAD.
              ApplicationServices.Core.Application.MainWindow.DeviceIndependentSize;

            value.Left = (applicationDevIndPos.X) + offsetValue;
            value.Top = (applicationDevIndPos.Y) + offsetValue;
        }

        public static void SetWrapperWinFormPosition(this Window value)
        {
            var offsetValue = 50.0;


            var applicationDevIndPos = Autodesk.AutoCAD.
              ApplicationServices.Core.Application.MainWindow.DeviceIndependentLocation;
            var applicationDevIndSize = Autodesk.AutoCAD.
              ApplicationServices.Core.Application.MainWindow.DeviceIndependentSize;

            // The int cast truncates, so a corner at 100.7 puts the window at 150, not 150.7.
            value.Left = (int)((applicationDevIndPos.X) + offsetValue);
            value.Top = (int)((applicationDevIndPos.Y) + offsetValue);

        }
    }
}
