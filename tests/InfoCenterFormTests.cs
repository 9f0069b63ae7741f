/*
 * Shows the messaging center for the poller's post data, pumps messages while the page loads, then
 * closes the form as a user would. It checks that the form only hides, that the notifier server
 * logged a close event, and that the poller's timer runs again.
 */
namespace DraleVan.Tests {
    using System;
    using Xunit;

    /// <summary>
    /// The user's close of the messaging center
    /// </summary>
    public class InfoCenterFormTests {
        [Fact]
        public void UserCloseHidesTracksEventAndRestartsPoller() {
            StandIns.Start();
            MessagePoller poller = new MessagePoller();
            InfoCenterForm form = new InfoCenterForm(poller);
            DateTime called = DateTime.Now;
            form.ShowMessagingCenter(poller.PostData);
            // ShowMessagingCenter must return before the page finishes loading.
            Assert.True(DateTime.Now - called < TimeSpan.FromSeconds(5), "The wait for the page holds up the message loop");
            StandIns.PumpUntil(() => false, 11);

            form.Close();

            Assert.False(form.Visible);
            // 1001 is the Nirvana cid that StandIns writes to the registry.
            Assert.Equal(new[] { "1001 infocenter_closed" }, StandIns.Lines(StandIns.Events));
            Assert.True(StandIns.Polling(poller));
            poller.Stop();
            form.Dispose();
        }
    }
}
