namespace DraleVan {
    using System;
    using Microsoft.Win32;

    /// <summary>
    /// Helper functions for reading in information from the registry
    /// </summary>
    public static class PCMaticInfo {
        /// <summary>
        /// Opened read-only once per process. It is null when the key is absent or cannot be
        /// opened. A key created later needs a process restart to be seen.
        /// </summary>
        private static RegistryKey _nirvanaReg;

        /// <summary>
        /// Initialize the registry key for PCMatic (Nirvana) under LocalMachine
        /// </summary>
        static PCMaticInfo() {
            try {
                _nirvanaReg = Registry.LocalMachine.OpenSubKey(Config.NirvanaRegRoot);
            } catch (Exception) {
                _nirvanaReg = null;
            }
        }

        /// <summary>
        /// Gets the CID of PCMatic from registry
        /// </summary>
        public static string Cid {
            get {
                if (_nirvanaReg == null) {
                    // "-2" is the shared "no customer ID" value.
                    return "-2";
                }
                
                try {
                    // A non-string "cid" value throws on the cast. The catch below turns that into
                    // "-2".
                    return (string)_nirvanaReg.GetValue("cid", "-2");
                } catch (Exception) {
                }

                // Default to no customer ID
                return "-2";
            }
        }

        /// <summary>
        /// Gets the Affiliate of PCMatic from registry
        /// </summary>
        public static string Aff {
            get {
                if (_nirvanaReg == null) {
                    return "";
                }

                // There is no catch here. A non-string value throws to the caller.
                return (string) _nirvanaReg.GetValue("Affiliate", "");
            }
        }

        /// <summary>
        /// Gets the language of PCMatic from the registry
        /// </summary>
        public static string Lang {
            get {
                if (_nirvanaReg == null) {
                    return "";
                }

                return (string) _nirvanaReg.GetValue("Language", "");
            }
        }
    }
}
