/*
 * Runs scheduled scans for the installed products on a Windows Forms timer. The constructor
 * records the current Windows user under the current user's PC Magnum key and sets the interval
 * from Config.SCHEDULER_POLL_SECONDS, so Config.SetupVars must run first for a registry override
 * to take effect. Nothing happens until Start is called. On each tick, every flagged product under
 * PCPRegRoot has checkschedule.wsf run, and scan.wsf runs if that product's ScheduleEnabled delay
 * is positive.
 */
namespace DraleVan {
    using System;
    using System.Security.Principal;
    using Microsoft.Win32;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using System.IO;

    /// <summary>
    /// Class for handling Schedule Scans
    /// </summary>
    public class Scheduler {
        /// <summary>
        /// Private timer object
        /// </summary>
        private System.Windows.Forms.Timer _timer;

        /// <summary>
        /// Whether a tick is still waiting to launch its products' scans
        /// </summary>
        private bool _ticking;

        /// <summary>
        /// Constructor for a Scheduler object.  Sets up a timer and an event handler for its tick
        /// </summary>
        public Scheduler() {
            Logging.Log(3, "Writing current user to registry");
            RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey("SOFTWARE", true);
            softwareKey = softwareKey.CreateSubKey("CyvaVex");
            softwareKey = softwareKey.CreateSubKey("PC Magnum");
            softwareKey.SetValue("currentUser", WindowsIdentity.GetCurrent().Name);

            _timer = new System.Windows.Forms.Timer();
            _timer.Tick += new EventHandler(this._timer_Tick);

            Logging.Log(1, string.Format("Setting poll interval to {0} seconds", Config.SCHEDULER_POLL_SECONDS));
            // The interval is in milliseconds, so the default of 21600 seconds gives 21,600,000
            // ms, a six-hour period.
            _timer.Interval = Config.SCHEDULER_POLL_SECONDS * 1000;
        }

        /// <summary>
        /// Called when the internal timer ticks
        /// </summary>
        /// <param name="sender">The object that is sending this event</param>
        /// <param name="e">Any event args for the sender object</param>
        private async void _timer_Tick(object sender, EventArgs e) {
            // The handler awaits, so the UI thread keeps running and the timer can tick again
            // mid-pass. This flag makes those overlapping ticks return at once.
            if (_ticking) {
                return;
            }
            _ticking = true;
            Logging.Log(3, "Scheduler timer ticked");

            string appDir = "";
            try {
                RegistryKey pcpRegRoot = Registry.LocalMachine.OpenSubKey(Config.PCPRegRoot);
                string[] subKeys = pcpRegRoot.GetSubKeyNames();

                for (int i = 0; i < subKeys.Length; i++) {
                    string keyname = string.Format(@"{0}\{1}", Config.PCPRegRoot, subKeys[i]);
                    RegistryKey product = Registry.LocalMachine.OpenSubKey(keyname);

                    // The PC Magnum key is always processed, even without InfoCenterScheduled. It
                    // matches because keyname is built the same way as Config.PCMagnumRegRoot.
                    if ((int)product.GetValue("InfoCenterScheduled", 0) == 1 || keyname == Config.PCMagnumRegRoot) {
                        Logging.Log(3, "Calling checkschedule for product " + subKeys[i]);

                        appDir = (string)product.GetValue("AppDir");
                        
                        // The //B switch runs wscript in batch mode, and the quotes keep an appDir
                        // containing spaces as one argument.
                        Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\wscript.exe", "//B \"" + appDir + @"\checkschedule.wsf""");

                        // ScheduleEnabled is read only after this 30-second pause that follows the
                        // checkschedule.wsf launch.
                        await Task.Delay(30 * 1000);

                        int runAfter = 0;
                        // For PC Magnum the value comes from HKCU at the same path, not from the
                        // HKLM product key.
                        if (keyname == Config.PCMagnumRegRoot) {
                            RegistryKey magnum = Registry.CurrentUser.OpenSubKey(Config.PCMagnumRegRoot);
                            runAfter = (int) magnum.GetValue("ScheduleEnabled", 0);
                        } else {
                            runAfter = (int) product.GetValue("ScheduleEnabled", 0);
                        }

                        // ScheduleEnabled is treated as a delay in seconds: 120 waits two minutes
                        // before launching scan.wsf. Products are handled one after another, so a
                        // long delay holds back every later product.
                        if (runAfter > 0) {
                            Logging.Log(1, "Found scheduled scan to run in " + runAfter + " seconds");
                            await Task.Delay(runAfter * 1000);
                            Logging.Log(1, "Launching scheduled scan for " + subKeys[i]);
                            Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\wscript.exe", "//B \"" + appDir + @"\scan.wsf""");
                        }
                    }
                }
            } catch (FileNotFoundException cse) {
                Logging.Log(1, string.Format(@"Error trying to launch checkschedule.wsf at {0}\PCMatic.exe : {1}",
                    appDir, cse.ToString()));
            } catch (Exception ex) {
                Logging.Log(1, string.Format("Error trying to launch checkschedule.wsf : {0}", ex.ToString()));
            }
            // Any exception above ends the pass for the remaining products, but this reset still
            // runs so later ticks are not blocked.
            _ticking = false;
        }

        #region Methods to support the timer
        /// <summary>
        /// Starts the internal timer for this object
        /// </summary>
        public void Start() {
            Logging.Log(2, "Starting scheduler timer");
            _timer.Start();
        }

        /// <summary>
        /// Stops the internal timer for this object
        /// </summary>
        public void Stop() {
            Logging.Log(2, "Stopping scheduler timer");
            _timer.Stop();
        }
        #endregion
    }
}
