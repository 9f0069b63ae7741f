namespace DraleVan {
    using Microsoft.Win32;
    using System;

    /// <summary>
    /// Public class containing configurable items.  Ordinarily this should
    /// be hardcoded, but can be changed via registry to allow for
    /// setting up on staging.local or testing
    /// </summary>
    public static class Config {
        /// <summary>
        /// Default link to use, unless overridden by registry
        /// </summary>
        public static string WebRoot = "http://utilities.cyvavex.com/notifier";

        /// <summary>
        /// The location to download Info Center from
        /// </summary>
        public static string InstallerLoc = "http://www.cyvavex.com/utilities/InfoCenter-Setup.exe";

        /// <summary>
        /// Log Level, 1 for releases, 5 for development
        /// </summary>
        public static int LogLevel = 2;
        
        // All of the registry paths that we are going to need to reference
        public static string PCPRegRoot = @"SOFTWARE\CyvaVex";
        /// <summary>
        /// These roots are built from PCPRegRoot when the class is first used, so PCPRegRoot must
        /// stay declared above them. Changing PCPRegRoot later does not update them. Example:
        /// NirvanaRegRoot is "SOFTWARE\CyvaVex\Nirvana".
        /// </summary>
        public static string NirvanaRegRoot = string.Format(@"{0}\Nirvana", PCPRegRoot);
        public static string PCMaticHSRegRoot = string.Format(@"{0}\SuperShieldSS", PCPRegRoot);
        public static string PCMagnumRegRoot = string.Format(@"{0}\PC Magnum", PCPRegRoot);
        public static string PCTuneupRegRoot = string.Format(@"{0}\PC Tuneup", PCPRegRoot);
        public static string InfoCtrRegRoot = string.Format(@"{0}\Info Center", PCPRegRoot);

        // How often we should poll the central server for a new message
        public static int POLL_SECONDS = 3600;

        // How often we should poll the schedulars
        public static int SCHEDULER_POLL_SECONDS = 21600;

        /// <summary>
        /// Sets up configurations went in to class from registry keys.
        /// </summary>
        public static void SetupVars() {
            Logging.Log(2, "Setting up config vars");

            try {
                RegistryKey reg = Registry.LocalMachine;

                // Open the subkey under LocalMachine for Info Center
                reg = reg.OpenSubKey(InfoCtrRegRoot);
                // If the Info Center key is missing, OpenSubKey returns null and this call throws.
                // A value that is not a DWORD throws on the cast. Either way the catch below keeps
                // this and all later settings at their defaults.
                int newLevel = (int)reg.GetValue("LogLevel", 2);
                LogLevel = newLevel;
                Logging.LogLevel = newLevel;

                // See if we are using a local or staging config
                int local = (int)reg.GetValue("local", 0);
                // Any other value of "local" keeps the production WebRoot.
                if (local == 1) {
                    // Local (staging.local)
                    WebRoot = "http://staging.local/notifier";
                } else if (local == 2) {
                    // Staging server
                    WebRoot = "http://staging.cyvavex.com/notifier";
                }

                // These are in seconds and are read once by the MessagePoller and Scheduler
                // constructors. SetupVars must therefore run before those objects are built.
                POLL_SECONDS = (int)reg.GetValue("PollSecs", POLL_SECONDS);

                SCHEDULER_POLL_SECONDS = (int)reg.GetValue("SchedulerPollSecs", SCHEDULER_POLL_SECONDS);
            } catch (Exception e) {
                Logging.Log(1, "Registry error setting up config vars");
                Logging.Log(5, string.Format("Exception info: {0}", e.Message));
            }
        }
    }
}
