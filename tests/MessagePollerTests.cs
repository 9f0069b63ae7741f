/*
 * Follows a message check from start to finish: the post data built from the product registry
 * keys, how MessagePending reads the server's answer, and the form opening once a message is
 * waiting.
 */
namespace DraleVan.Tests {
    using System.IO;
    using Xunit;

    /// <summary>
    /// The message check: the poller's post data, the server's answer, the messaging center
    /// </summary>
    public class MessagePollerTests {
        [Fact]
        public void PendingMessageStopsPollerAndShowsMessagingCenter() {
            StandIns.Start();
            MessagePoller poller = new MessagePoller();
            InfoCenterForm form = new InfoCenterForm(poller);
            poller.Start();

            // POLL_SECONDS is 1, and the poller's timer only ticks while the message loop is
            // pumped.
            Assert.True(StandIns.PumpUntil(() => form.Visible, 20));
            // Once it finds a message, the poller stops its own timer.
            Assert.False(StandIns.Polling(poller));
            form.Dispose();
        }

        [Fact]
        public void PostDataCarriesEachProductFromRegistry() {
            StandIns.Start();
            // Products appear in a fixed order, each with its own parameter names. Tuneup has no
            // Affiliate value, so it sends no affiliate field.
            Assert.Equal("nirvanaCID=1001&language=en&aff=7&ver=0&magnumCID=3003&magnumLang=de&magnumAff=9&tuneupCID=4004&tuneupLang=fr&pcmaticHSCID=2002&pcmaticHSLang=en&pcmaticHSAff=8",
                new MessagePoller().PostData);
        }

        [Fact]
        public void OnlyAnswerOneIsPending() {
            StandIns.Start();
            MessagePoller poller = new MessagePoller();
            Assert.True(poller.MessagePending());

            // The only message is for cid 5005, not Nirvana's 1001, so nothing is pending.
            File.WriteAllText(StandIns.Messages, "5005\tA message for another customer\n");
            Assert.False(poller.MessagePending());

            // Port 1 on loopback refuses the connection, so Post returns "error", and
            // MessagePending does not count that as a message.
            Config.WebRoot = "http://127.0.0.1:1/notifier";
            Assert.Equal("error", HTTPPost.Post("CheckForMessage.asp", poller.PostData));
            Assert.False(poller.MessagePending());
        }
    }
}
