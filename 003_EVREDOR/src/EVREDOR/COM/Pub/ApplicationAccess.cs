/*
 * Keeps one lazily created shared instance and reads a client id from the local machine's
 * registry. It tries the 64-bit key first, then the 32-bit view under WOW6432Node, and returns the
 * first ClientID value found as text.
 */
using Microsoft.Win32;

namespace EVREDOR.COM.Pub
{
    public class ApplicationAccess
    {
        private static ApplicationAccess _instance;

        public static ApplicationAccess GetInstance()
        {
            return _instance ?? (_instance = new ApplicationAccess());
        }

        /// <summary>
        /// TeamViewer's ClientID from its 64-bit or 32-bit registry key; empty where TeamViewer is
        /// not installed.
        /// </summary>
        public string GetRemoteId()
        {
            foreach (string path in new[] { @"SOFTWARE\TeamViewer", @"SOFTWARE\WOW6432Node\TeamViewer" })
            {
                // OpenSubKey gives null when the key is absent, so key?. skips to the next path;
                // disposing a null key in using is allowed.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                {
                    object clientId = key?.GetValue("ClientID");
                    if (clientId != null)
                    {
                        return clientId.ToString();
                    }
                }
            }
            return string.Empty;
        }
    }
}
