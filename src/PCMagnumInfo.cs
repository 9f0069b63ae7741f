namespace DraleVan {
    using Microsoft.Win32;

    /// <summary>
    /// Helper functions for reading in information from the registry
    /// </summary>
    public static class PCMagnumInfo {
        /// <summary>
        /// Opened read-only once per process. It stays null if the key is absent or cannot be
        /// opened. A key created later is not seen until the process restarts.
        /// </summary>
        private static RegistryKey _magnumReg;

        /// <summary>
        /// Initialize the registry key for PC Magnum under LocalMachine
        /// </summary>
        static PCMagnumInfo() {
            try {
                _magnumReg = Registry.LocalMachine.OpenSubKey(Config.PCMagnumRegRoot);
            } catch (System.Exception) {
                _magnumReg = null;
            }
        }

        /// <summary>
        /// Gets the CID of PC Magnum from registry
        /// </summary>
        public static string Cid {
            get {
                if (_magnumReg == null) {
                    // "-2" stands for "no customer ID" for every product.
                    return "-2";
                }

                try {
                    // A non-string "cid" value throws on the cast, and the catch turns that into
                    // "-2".
                    return (string)_magnumReg.GetValue("cid", "-2");
                } catch (System.Exception) {
                }

                // Default to no customer ID
                return "-2";
            }
        }

        /// <summary>
        /// Gets the Affiliate of PC Magnum from registry
        /// </summary>
        public static string Aff {
            get {
                if (_magnumReg == null) {
                    return "";
                }

                // There is no catch here, so a non-string value throws to the caller, such as
                // PostData.
                return (string)_magnumReg.GetValue("Affiliate", "");
            }
        }

        /// <summary>
        /// Gets the language of PC Magnum from the registry
        /// </summary>
        public static string Lang {
            get {
                if (_magnumReg == null) {
                    return "";
                }

                return (string)_magnumReg.GetValue("Language", "");
            }
        }
    }
}
