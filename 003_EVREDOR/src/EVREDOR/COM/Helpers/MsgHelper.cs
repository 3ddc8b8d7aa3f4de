namespace EVREDOR.COM.Helpers
{
    /// <summary>
    /// Messages of the licence verification, one for each outcome.
    /// </summary>
    public static class MsgHelper
    {
        /// <summary>Offline, and the licence was last checked in another month.</summary>
        public static string VerificationMsg()
        {
            return "Licence verification failed and no connection is available. Connect to the internet and try again.";
        }

        /// <summary>Online, and the licence did not verify.</summary>
        public static string VerificationMsg2()
        {
            return "Licence verification failed. Please contact the administrator.";
        }

        /// <summary>The licence data of the drawing could not be read.</summary>
        public static string VerificationMsg3()
        {
            return "Licence data could not be read.";
        }

        /// <summary>Offline, within the month of the last check.</summary>
        public static string VerificationMsg4()
        {
            return "Licence verification failed while offline. Connect to the internet to verify this month's licence.";
        }

        /// <summary>Verified by the master lock.</summary>
        public static string VerificationMsg5()
        {
            return "Licence verified by master lock.";
        }

        /// <summary>Verification passed, but the user may not run the executors.</summary>
        public static string SecurityMsg2()
        {
            return "You have no permission to run the executors.";
        }
    }
}
