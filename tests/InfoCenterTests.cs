namespace DraleVan.Tests {
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// The start and the tray icon: Main, its Show and Exit menu
    /// </summary>
    public class InfoCenterTests {
        [Fact]
        public void MainShowsMessagingCenterFromTrayAndEndsOnExit() {
            StandIns.Start();
            RegistryKey key = Registry.LocalMachine.CreateSubKey(Config.InfoCtrRegRoot);
            key.SetValue("LogLevel", 5);
            key.SetValue("local", 0);
            key.SetValue("PollSecs", 3600);
            key.SetValue("SchedulerPollSecs", 3600);
            key.Flush();
            // Main ends the message loop for good, so it runs in a domain of its own.
            AppDomain program = AppDomain.CreateDomain("InfoCenter", null, AppDomain.CurrentDomain.SetupInformation);
            program.DoCallBack(RunMainShowThenExit);
            bool shown = (bool)program.GetData("shown");

            Assert.True(shown);
            string log = File.ReadAllText(string.Format("{0}\\CyvaVex\\InfoCenter-{1:yyyyMMdd}.log",
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), DateTime.Now), Encoding.Unicode);
            Assert.Contains("Exiting from OnExit", log);
        }

        /// <summary>
        /// Runs Main while the user picks Show, then Exit, from the tray icon's menu
        /// </summary>
        static void RunMainShowThenExit() {
            Func<string, object> program = name => typeof(InfoCenter).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Timer user = new Timer();
            user.Interval = 100;
            int ticks = 0;
            user.Tick += (o, e) => {
                Menu.MenuItemCollection menu = ((NotifyIcon)program("_trayIcon")).ContextMenu.MenuItems;
                if (ticks++ == 0) {
                    menu[0].PerformClick();
                }
                bool shown = ((Form)program("_formInstance")).Visible;
                if (shown || ticks > 150) {
                    user.Stop();
                    AppDomain.CurrentDomain.SetData("shown", shown);
                    menu[1].PerformClick();
                }
            };
            user.Start();
            typeof(InfoCenter).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }
    }
}
