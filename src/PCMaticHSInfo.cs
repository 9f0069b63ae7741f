namespace DraleVan {
    using System;
    using Microsoft.Win32;

    /// <summary>
    /// Helper functions for reading in information from the registry
    /// </summary>
    public static class PCMaticHSInfo {
        /// <summary>
        /// Opened read-only once per process. It stays null if the key is absent or cannot be
        /// opened. A key created later is not seen until the process restarts.
        /// </summary>
        private static RegistryKey _pcmaticHSReg;

        /// <summary>
        /// Initialize the registry key for PCMatic HS under LocalMachine
        /// </summary>
        static PCMaticHSInfo() {
            try {
                _pcmaticHSReg = Registry.LocalMachine.OpenSubKey(Config.PCMaticHSRegRoot);
            } catch (Exception) {
                _pcmaticHSReg = null;
            }
        }

        /// <summary>
        /// Gets the CID of PCMatic HS from registry
        /// </summary>
        public static string Cid {
            get {
                if (_pcmaticHSReg == null) {
                    // "-2" is the shared "no customer ID" value.
                    return "-2";
                }
                
                try {
                    // A non-string "cid" value throws on the cast. The catch below returns "-2"
                    // instead.
                    return (string)_pcmaticHSReg.GetValue("cid", "-2");
                } catch (Exception) {
                }

                // Default to no customer ID
                return "-2";
            }
        }

        /// <summary>
        /// Gets the Affiliate of PCMatic HS from registry
        /// </summary>
        public static string Aff {
            get {
                if (_pcmaticHSReg == null) {
                    return "";
                }

                // Unlike Cid, there is no catch here. A non-string value throws to the caller.
                return (string) _pcmaticHSReg.GetValue("Affiliate", "");
            }
        }

        /// <summary>
        /// Gets the language of PCMatic HS from the registry
        /// </summary>
        public static string Lang {
            get {
                if (_pcmaticHSReg == null) {
                    return "";
                }

                return (string) _pcmaticHSReg.GetValue("Language", "");
            }
        }
    }
}
