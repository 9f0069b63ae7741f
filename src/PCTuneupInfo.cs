namespace DraleVan {
    using System;
    using Microsoft.Win32;

    /// <summary>
    /// Helper functions for reading in information from the registry
    /// </summary>
    public static class PCTuneupInfo {
        /// <summary>
        /// Opened read-only once per process. It is null when the key is absent or cannot be
        /// opened. There is no Aff, so PostData sends no tuneup affiliate.
        /// </summary>
        private static RegistryKey _tuneupReg;

        /// <summary>
        /// Initialize the registry key for PCTuneup under LocalMachine
        /// </summary>
        static PCTuneupInfo() {
            try {
                _tuneupReg = Registry.LocalMachine.OpenSubKey(Config.PCTuneupRegRoot);
            } catch (Exception) {
                _tuneupReg = null;
            }
        }

        /// <summary>
        /// Gets the CID of PC Tuneup from registry
        /// </summary>
        public static string Cid {
            get {
                if (_tuneupReg == null) {
                    return "-2";
                }

                try {
                    // A non-string "cid" value throws on the cast, and the catch maps it to "-2".
                    return (string)_tuneupReg.GetValue("cid", "-2");
                } catch (Exception) {
                }

                return "-2";
            }
        }

        /// <summary>
        /// Gets the language of PC Tuneup from the registry
        /// </summary>
        public static string Lang {
            get {
                if (_tuneupReg == null) {
                    return "";
                }

                // There is no catch here. A non-string value throws to the caller.
                return (string) _tuneupReg.GetValue("Language", "");
            }
        }
    }
}
