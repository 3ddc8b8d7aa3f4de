/*
 * Builds the about text and reads version strings from the INI file at AppUtils.GetVersionFilePath
 * through iHistory. Each INI getter calls ReadIniFile for the section before IniReadValue reads
 * the key. GetAssemblyVer instead returns iHistory.iVersion without reading the file.
 */
using System;
using EVREDOR.COM.Pub;

namespace EVREDOR.CADClient
{
    public class MsgHelper
    {
        /// <summary>
        /// Gets the MSG details.
        /// </summary>
        /// <returns></returns>
        public static string GetMsgDetails()
        {
            // Three values come from the INI file: section "App" key "Version", then
            // "Version"/"VersionClient", then "Version"/"VersionCom". These are followed by a
            // remote id, the database name and a fixed contact line, each ending with a newline.
            return "Cad Plugin : " + MsgHelper.GetAppVer("App", "Version") + " \n" +
                                            "Cad Client : " + GetCadClientVer() +
                                            " \n" +
                                           "COM Plugin : " + GetAppVer("Version", "VersionCom") + " \n" +
                                           "TeamViewer ID : " + ApplicationAccess.GetInstance().GetRemoteId() + "\n" +
                                           "Database : " + DatabaseAccess.GetInstance().DatabaseName + "\n" +
                                           "For further information, please contact admin@vendor.example.\n";
        }

        /// <summary>
        /// Gets the app varsion.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public static string GetAppVer(string section, string key)
        {
            // The section is loaded first, so the read that follows uses the current file
            // contents.
            iHistory.ReadIniFile(AppUtils.GetVersionFilePath(), section);

            return iHistory.IniReadValue(section, key);
        }

        /// <summary>
        /// Gets the cad client ver.
        /// </summary>
        /// <returns></returns>
        public static string GetCadClientVer()
        {
            // Works like GetAppVer("Version", "VersionClient").
            iHistory.ReadIniFile(AppUtils.GetVersionFilePath(), "Version");
            iHistory.IniReadValue("Version", "VersionClient");
            return iHistory.IniReadValue("Version", "VersionClient");
        }

        /// <summary>
        /// Gets the assembly varsion.
        /// </summary>
        /// <returns></returns>
        public static string GetAssemblyVer()
        {
            return iHistory.iVersion;
        }
    }
}
