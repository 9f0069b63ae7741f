/*
 * Starts a Windows Forms app that lives in the notification area. Main sets up logging to a file
 * named after the start date under the common application data folder, then calls Config.SetupVars
 * and builds the poller and scheduler. It hands the poller to the form, starts both workers, adds
 * the tray icon and runs a message loop with no main form. The tray's Show item passes the
 * poller's PostData to the form, and Exit ends the loop.
 */
using System;
using System.Windows.Forms;

namespace DraleVan {
    public static class InfoCenter {
        static InfoCenterForm _formInstance;
        static NotifyIcon _trayIcon;
        static MessagePoller _poller;
        static Scheduler _scheduler;

        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Replaces the Config.LogLevel initial value, so Log writes every message whose level
            // is 10 or less.
            Logging.LogLevel = 10;
            // Builds the year, then the month and day each padded to two digits; month 3 and day 7
            // add "03" and "07".
            var theDate = DateTime.Now.Year.ToString();
            if (DateTime.Now.Month < 10) theDate += "0";
            theDate += DateTime.Now.Month;
            if (DateTime.Now.Day < 10) theDate += "0";
            theDate += DateTime.Now.Day;
            Logging.LogFile = string.Format("{0}\\CyvaVex\\InfoCenter-{1}.log", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), theDate);
            Logging.Log(1, "********** Starting **********");
            Config.SetupVars();
            _poller = new MessagePoller();
            _scheduler = new Scheduler();
            Logging.Log(3, "Creating InfoCenterForm");
            _formInstance = new InfoCenterForm(_poller);
            _poller.Start();
            _scheduler.Start();
            CreateTrayIcon();
            Logging.Log(3, "Running application");
            // With no form argument, the loop keeps running until Application.Exit in OnExit, even
            // when the form is closed.
            Application.Run();
        }

        public static void CreateTrayIcon() {
            var menu = new ContextMenu();
            menu.MenuItems.Add("Show", OnShow);
            menu.MenuItems.Add("Exit", OnExit);

            _trayIcon = new NotifyIcon();
            _trayIcon.Text = "Info Center";
            try {
                // The path is relative to the working directory. Only a missing file falls back to
                // the default icon; other errors propagate.
                _trayIcon.Icon = new System.Drawing.Icon("InfoCenter.ico", 40, 40);
            }
            catch (System.IO.FileNotFoundException) {
                Logging.Log(1, "InfoCenter.ico wasn't found, using default");
                _trayIcon.Icon = System.Drawing.SystemIcons.Application;
            }
            _trayIcon.ContextMenu = menu;
            _trayIcon.Visible = true;
        }

        static void OnExit(object sender, EventArgs e) {
            Logging.Log(1, "Exiting from OnExit");
            _trayIcon.Dispose();
            Application.Exit();
        }

        static void OnShow(object sender, EventArgs e) {
            Logging.Log(1, "Form OnShow");
            _formInstance.ShowMessagingCenter(_poller.PostData);
        }
    }


    public static class Logging {
        private static int _logLevel = Config.LogLevel;
        public static int LogLevel {
            get { return _logLevel; }
            set { _logLevel = value; }
        }

        private static string _logFile = "";
        public static string LogFile { set { _logFile = value; } }

        private static bool _appendDate = true;
        public static bool AppendDate { set { _appendDate = value; } }

        public static void Log(int level, string msg) {
            // No log file is written until LogFile is set to a non-empty path.
            if (level > _logLevel || _logFile == "") return;
            System.IO.StreamWriter theFile;
            try {
                theFile = new System.IO.StreamWriter(_logFile, true, System.Text.Encoding.Unicode); 
            } catch (System.IO.DirectoryNotFoundException) {
                System.IO.Directory.CreateDirectory(_logFile.Substring(0, _logFile.LastIndexOf('\\')));
                theFile = new System.IO.StreamWriter(_logFile, true, System.Text.Encoding.Unicode);
            } catch (System.IO.IOException) {
                return; // If we can't open the file don't worry about logging
            }
            if (_appendDate) msg = DateTime.Now.ToLongTimeString() + " " + msg;
            theFile.WriteLine(msg);
            theFile.Flush();
            theFile.Close();
        }
    }

}
