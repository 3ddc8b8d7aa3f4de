using System.Net.NetworkInformation;

namespace EVREDOR.COM.Pub
{
    /// <summary>
    /// The database settings kept in the [Database] section of the version INI.
    /// </summary>
    public class DatabaseAccess
    {
        private static DatabaseAccess _instance;

        public static DatabaseAccess GetInstance()
        {
            return _instance ?? (_instance = new DatabaseAccess());
        }

        public string DatabaseName
        {
            get { return ReadDatabaseValue("Name"); }
        }

        /// <summary>
        /// The month (1 to 12) kept in the section; 0 where none is kept.
        /// </summary>
        public int CurrentMonth
        {
            get
            {
                int month;
                return int.TryParse(ReadDatabaseValue("CurrentMonth"), out month) ? month : 0;
            }
        }

        /// <summary>
        /// True when the operating system has a network interface up; no address is contacted.
        /// </summary>
        public bool IsInternetAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        private static string ReadDatabaseValue(string key)
        {
            iHistory.ReadIniFile(AppUtils.GetVersionFilePath(), "Database");
            return iHistory.IniReadValue("Database", key);
        }
    }
}
