namespace DraleVan.Tests {
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Threading;
    using Microsoft.Win32;

    /// <summary>
    /// Sets the stand-ins of stubs/ going once for the tests: the products' registry keys, the
    /// notifier server on a loopback port, /wscript.exe, and the files that they write.
    /// </summary>
    public static class StandIns {
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
        public static readonly string AppDir = Stubs + "/products";
        static readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public static readonly string Messages = Path.Combine(Folder, "messages.txt");
        public static readonly string Events = Path.Combine(Folder, "events.log");
        public static readonly string Calls = Path.Combine(Folder, "calls.log");
        static readonly string WebRoot;

        static StandIns() {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("INFOCENTER_CALLS", Calls);
            RegistryKey nirvana = Registry.LocalMachine.CreateSubKey(Config.NirvanaRegRoot);
            nirvana.SetValue("cid", "1001");
            nirvana.SetValue("Language", "en");
            nirvana.SetValue("Affiliate", "7");
            nirvana.SetValue("AppDir", AppDir);
            nirvana.SetValue("InfoCenterScheduled", 1);
            nirvana.SetValue("ScheduleEnabled", 1);
            RegistryKey magnum = Registry.LocalMachine.CreateSubKey(Config.PCMagnumRegRoot);
            magnum.SetValue("cid", "3003");
            magnum.SetValue("Language", "de");
            magnum.SetValue("Affiliate", "9");
            RegistryKey tuneup = Registry.LocalMachine.CreateSubKey(Config.PCTuneupRegRoot);
            tuneup.SetValue("cid", "4004");
            tuneup.SetValue("Language", "fr");
            RegistryKey supershield = Registry.LocalMachine.CreateSubKey(Config.PCMaticHSRegRoot);
            supershield.SetValue("cid", "2002");
            supershield.SetValue("Language", "en");
            supershield.SetValue("Affiliate", "8");
            Process.Start("ln", string.Format("-sf \"{0}/wscript.exe\" /wscript.exe", Stubs)).WaitForExit();

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            File.WriteAllText(Messages, "");
            ProcessStartInfo server = new ProcessStartInfo("python3", string.Format("\"{0}/notifier.py\" {1} \"{2}\" \"{3}\"", Stubs, port, Messages, Events));
            server.UseShellExecute = false;
            Process serverProcess = Process.Start(server);
            AppDomain.CurrentDomain.ProcessExit += (o, e) => serverProcess.Kill();
            WebRoot = string.Format("http://127.0.0.1:{0}/notifier", port);
            Config.WebRoot = WebRoot;
            while (HTTPPost.Post("CheckForMessage.asp", "") == "error") {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Points the program at the stand-ins with short poll times, a message for Nirvana's cid,
        /// and no events or calls recorded yet
        /// </summary>
        public static void Start() {
            Config.WebRoot = WebRoot;
            Config.POLL_SECONDS = 1;
            Config.SCHEDULER_POLL_SECONDS = 1;
            File.WriteAllText(Messages, "1001\tA message for Nirvana's customer\n");
            File.Delete(Events);
            File.Delete(Calls);
        }

        /// <summary>
        /// Pumps the message loop until done() holds or the seconds run out
        /// </summary>
        public static bool PumpUntil(Func<bool> done, int seconds) {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end) {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(100);
            }
            return done();
        }

        /// <summary>
        /// The lines of a file that a stand-in writes, none while it isn't there
        /// </summary>
        public static string[] Lines(string file) {
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        /// <summary>
        /// Whether the poller's timer is running
        /// </summary>
        public static bool Polling(MessagePoller poller) {
            return ((System.Windows.Forms.Timer)typeof(MessagePoller).GetField("_timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(poller)).Enabled;
        }
    }
}
