/*
 * Calls the page's three buttons through the browser control's ObjectForScripting, showing the
 * form again before each one. Every button hides the form, but only LaunchPCMatic and
 * UninstallPCMatic start a program, taken from Nirvana's AppDir. Without an AppDir value, neither
 * one starts anything.
 */
namespace DraleVan.Tests {
    using System;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// The page's buttons, called on the form's window.external as the page would
    /// </summary>
    public class ScriptingClassTests {
        [Fact]
        public void ButtonsStartProgramsFromAppDirAndCloseWindow() {
            StandIns.Start();
            MessagePoller poller = new MessagePoller();
            InfoCenterForm form = new InfoCenterForm(poller);
            foreach (Action<ScriptingClass> button in new Action<ScriptingClass>[] { page => page.LaunchPCMatic(), page => page.UninstallPCMatic(), page => page.HideInfoCenterWindow() }) {
                form.ShowMessagingCenter(poller.PostData);
                // The condition never holds, so this just pumps for 11 seconds while the page
                // loads.
                StandIns.PumpUntil(() => false, 11);
                // The form's first control is the WebBrowser that hosts the page.
                button((ScriptingClass)((WebBrowser)form.Controls[0]).ObjectForScripting);
                Assert.False(form.Visible);
            }
            poller.Stop();
            form.Dispose();

            // Programs start without waiting, so the calls log fills in later. Exactly two lines
            // means HideInfoCenterWindow started nothing.
            Assert.True(StandIns.PumpUntil(() => StandIns.Lines(StandIns.Calls).Length == 2, 5));
            Assert.Equal(new[] { "PCMatic.exe", "unins000.exe" }, StandIns.Lines(StandIns.Calls));
        }

        [Fact]
        public void NoAppDirStartsNothing() {
            StandIns.Start();
            RegistryKey nirvana = Registry.LocalMachine.OpenSubKey(Config.NirvanaRegRoot, true);
            // DeleteValue throws when the value is missing. The finally block puts it back so
            // later tests still find AppDir.
            nirvana.DeleteValue("AppDir");
            try {
                ScriptingClass page = new ScriptingClass(new InfoCenterForm(new MessagePoller()));
                page.LaunchPCMatic();
                page.UninstallPCMatic();
            } finally {
                nirvana.SetValue("AppDir", StandIns.AppDir);
            }
            // Pumps for a second so any program that did start has time to write its line.
            StandIns.PumpUntil(() => false, 1);
            Assert.Empty(StandIns.Lines(StandIns.Calls));
        }
    }
}
