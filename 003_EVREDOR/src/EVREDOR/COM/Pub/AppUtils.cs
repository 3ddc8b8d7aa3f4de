using System.IO;
using System.Windows.Forms;

namespace EVREDOR.COM.Pub
{
    public static class AppUtils
    {
        /// <summary>
        /// The version INI, which ships beside this assembly.
        /// </summary>
        public static string GetVersionFilePath()
        {
            return Path.Combine(Path.GetDirectoryName(typeof(AppUtils).Assembly.Location), "Version.ini");
        }

        /// <summary>
        /// Shows the message in a box titled EVREDOR: with an information icon when isInformation
        /// is set, else with an error icon when isError is set, else with a warning icon.
        /// </summary>
        public static void ShowDialog(string message, bool isInformation = false, bool isError = false)
        {
            MessageBoxIcon icon = isInformation ? MessageBoxIcon.Information
                : isError ? MessageBoxIcon.Error : MessageBoxIcon.Warning;
            MessageBox.Show(message, "EVREDOR", MessageBoxButtons.OK, icon);
        }
    }
}
