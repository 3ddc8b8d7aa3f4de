/*
 * Opens the ObjectsToProfile window as a modal dialog and helps give a WPF window a Windows Forms
 * owner through its native handle.
 */
using Civil3DIL.ObjectsToProfile.View;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Civil3DIL.ObjectsToProfile
{
    public static class CMD
    {
        public static void ExecuteCMD()
        {
            // Each read of Instance builds a fresh window, so this shows a new one.
            MainView.Instance.ShowDialog();
        }

        public static Window GetCMDdialog()
        {
            return MainView.Instance;
        }

        public static void setOwner(System.Windows.Forms.Form ownerForm, Window window)
        {
            WindowInteropHelper helper = new WindowInteropHelper(window);
            helper.Owner = ownerForm.Handle;
        }
    }
}
