namespace DraleVan.Tests {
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
            form.ShowMessagingCenter(poller.PostData);
            StandIns.PumpUntil(() => false, 1);

            form.Close();

            Assert.False(form.Visible);
            Assert.Equal(new[] { "1001 infocenter_closed" }, StandIns.Lines(StandIns.Events));
            Assert.True(StandIns.Polling(poller));
            poller.Stop();
            form.Dispose();
        }
    }
}
