using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace EVREDOR.COM.PL.Views
{
    /// <summary>
    /// WinForms window that shows one WPF view at a time.
    /// </summary>
    public class WinFormDialogHost : Form
    {
        /// <summary>
        /// Replaces the shown view with the given one, filling the window.
        /// </summary>
        public void SetCurrentView(System.Windows.UIElement view)
        {
            Controls.Clear();
            Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = view });
        }
    }
}
