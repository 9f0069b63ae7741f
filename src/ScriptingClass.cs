namespace DraleVan {
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    using System.Diagnostics;
    
    /// <summary>
    /// Class to be the scripting object visible to javascript in the form's browser
    /// </summary>
    [ComVisible(true)]
    public class ScriptingClass {
        /// <summary>
        /// This field is static. Every instance closes the form passed to the most recent
        /// constructor.
        /// </summary>
        private static InfoCenterForm _formInstance;
        /// <summary>
        /// An empty string means "not found yet". Lookups are retried until AppDir is found.
        /// </summary>
        private string _pcmaticAppdir = "";

        /// <summary>
        /// Constructor will take in a reference to the form to enable us to hide and close it
        /// </summary>
        /// <param name="formInstance">Reference to the form for this app</param>
        public ScriptingClass(InfoCenterForm formInstance) {
            _formInstance = formInstance;
        }

        #region Helper methods
        /// <summary>
        /// Gets the PCMatic appdir from the registry
        /// </summary>
        private string GetPCMaticAppdir() {
            if (_pcmaticAppdir != "") {
                return _pcmaticAppdir;
            }

            Logging.Log(2, "Getting pcmatic appdir from registry");
            try {
                RegistryKey reg = Registry.LocalMachine;
                reg = reg.OpenSubKey(Config.NirvanaRegRoot);
                // A missing Nirvana key makes reg null. The catch then logs the error and leaves
                // the cache empty.
                _pcmaticAppdir = (string)reg.GetValue("AppDir", "");
            } catch (Exception e) {
                Logging.Log(1, string.Format("Error fetching pcmatic appdir from registry: {0}", e.Message));
            }

            return _pcmaticAppdir;
        }
        #endregion

        #region Browser callbacks for displaying/hiding the info center
        /// <summary>
        /// Launches PCMatic if user clicked [Start PCMatic] on central notifier page
        /// </summary>
        public void LaunchPCMatic() {
            Logging.Log(2, "In LaunchPCMatic");
            string appDir = GetPCMaticAppdir();
            if (appDir == "") {
                Logging.Log(1, "No appdir for pcmatic");
                return;
            }

            try {
                // A missing executable throws a Win32Exception here, and the form then stays open.
                Process.Start(appDir + @"\PCMatic.exe");

                // Close notifier
                _formInstance.Close();
            } catch (Win32Exception cse) {
                Logging.Log(1, string.Format(@"Error trying to launch PC Matic at {0}\PCMatic.exe : {1}", appDir, cse.ToString()));
            }
        }

        /// <summary>
        /// Hides the info center form from the user.  Called when user clicks
        /// the [Finish] button on the central notifier page
        /// </summary>
        public void HideInfoCenterWindow() {
            // Close goes through InfoCenterForm.OnFormClosing, which decides whether the form is
            // only hidden.
            _formInstance.Close();
        }

        /// <summary>
        /// Uninstalls PCMatic when user clicks [Uninstall] on central
        /// notifier page.
        /// </summary>
        public void UninstallPCMatic() {
            Logging.Log(2, "Uninstalling PCMatic");
            string appDir = GetPCMaticAppdir();
            if (appDir == "") {
                Logging.Log(1, "No appdir for pcmatic");
                return;
            }

            try {
                // A missing uninstaller throws a Win32Exception here, and the form then stays
                // open.
                Process.Start(appDir + @"\unins000.exe");

                // Close notifier
                _formInstance.Close();
            } catch (Win32Exception cse) {
                Logging.Log(1, @"Error trying to launch PC Matic uninstaller at " + appDir + @"\unins000.exe : " + cse.ToString());
            }
        }
        #endregion
    }
}
