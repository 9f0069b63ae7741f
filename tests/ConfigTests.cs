/*
 * Checks that Config.SetupVars copies the Info Center registry values into Config and Logging
 * fields, and that the "local" value chooses Config.WebRoot. Both tests write under HKLM and
 * change shared static fields, so they depend on the assembly-wide setting that runs tests one at
 * a time.
 */
namespace DraleVan.Tests {
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// The settings job: Config.SetupVars against the Info Center registry key
    /// </summary>
    public class ConfigTests {
        [Fact]
        public void SetupVarsReadsInfoCenterKey() {
            // CreateSubKey also opens an existing key, so any values a previous test left there
            // stay unless they are set again here.
            RegistryKey key = Registry.LocalMachine.CreateSubKey(Config.InfoCtrRegRoot);
            key.SetValue("LogLevel", 4);
            key.SetValue("PollSecs", 7);
            key.SetValue("SchedulerPollSecs", 9);
            key.SetValue("local", 1);
            Config.SetupVars();
            Assert.Equal("http://staging.local/notifier", Config.WebRoot);
            Assert.Equal(4, Logging.LogLevel);
            Assert.Equal(7, Config.POLL_SECONDS);
            Assert.Equal(9, Config.SCHEDULER_POLL_SECONDS);

            // Only "local" changes, so the new WebRoot shows that SetupVars works it out again on
            // each call.
            key.SetValue("local", 2);
            Config.SetupVars();
            Assert.Equal("http://staging.cyvavex.com/notifier", Config.WebRoot);
        }

        [Fact]
        public void MissingKeyKeepsDefaults() {
            // Passing false makes the delete silent when the key is already gone.
            Registry.LocalMachine.DeleteSubKeyTree(Config.InfoCtrRegRoot, false);
            // The expected values are whatever earlier tests left, so this checks that nothing
            // changes, not any particular default.
            string webRoot = Config.WebRoot;
            int pollSecs = Config.POLL_SECONDS;
            Config.SetupVars();
            Assert.Equal(webRoot, Config.WebRoot);
            Assert.Equal(pollSecs, Config.POLL_SECONDS);
        }
    }
}
