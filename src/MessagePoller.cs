namespace DraleVan {
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Class for polling whether or not there is a message pending
    /// </summary>
    public class MessagePoller {
        /// <summary>
        /// Declaration of method signature for this delegate
        /// </summary>
        /// <param name="o">the sender of this event</param>
        /// <param name="e">any args that may have been posted</param>
        public delegate void MessagePendingHandler(Object o, EventArgs e);

        /// <summary>
        /// Private timer object
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Event for when a message is pending
        /// </summary>
        public MessagePendingHandler OnMessagePending;

        /// <summary>
        /// Member variable to keep track of program start times
        /// </summary>
        private DateTime _startTime;

        /// <summary>
        /// Constructor for a poller object.  Sets up a timer and an event handler for its tick
        /// </summary>
        public MessagePoller() {
            Logging.Log(3, "Constructing message poller");
            _startTime = DateTime.Now;

            // A Windows Forms timer ticks on the thread that created it. The poller must be built
            // on the UI thread, and polling begins only when Start is called.
            _timer = new Timer();
            _timer.Tick += new EventHandler(this._timer_Tick);

            Logging.Log(1, string.Format("Setting poll interval to {0} seconds", Config.POLL_SECONDS));
            // 3600 seconds gives 3,600,000 ms. The interval must be positive. Values above
            // 2,147,483 seconds overflow int.
            _timer.Interval = Config.POLL_SECONDS * 1000;
        }

        /// <summary>
        /// Called when the internal timer ticks
        /// </summary>
        /// <param name="sender">The object that is sending this event</param>
        /// <param name="e">Any event args for the sender object</param>
        private void _timer_Tick(object sender, EventArgs e) {
            Logging.Log(3, "Message timer ticked");

            if (MessagePending()) {
                // Stopped before notifying, so no polls happen while a message is shown. If there
                // are no subscribers, nothing shown here restarts polling.
                Stop();
                if (OnMessagePending != null) {
                    Logging.Log(1, "Notifying all delegates that a message is pending");
                    OnMessagePending(this, new EventArgs());
                }
            }
        }

        #region Methods to support the timer
        /// <summary>
        /// Starts the internal timer for this object
        /// </summary>
        public void Start() {
            Logging.Log(2, "Starting timer");
            _timer.Start();
        }

        /// <summary>
        /// Stops the internal timer for this object
        /// </summary>
        public void Stop() {
            Logging.Log(2, "Stopping timer");
            _timer.Stop();
        }
        #endregion

        /// <summary>
        /// Builds the post data describing the installed products
        /// </summary>
        public string PostData {
            get {
                Logging.Log(2, "Building Postdata");
                // The parameter names and their order form the request the server parses. Values
                // are inserted unencoded. A missing product gives "-2" for its CID and empty
                // strings for the other fields, e.g. "magnumCID=-2&magnumLang=&magnumAff=".
                return string.Format("nirvanaCID={0}&language={1}&aff={2}&ver={3}&magnumCID={4}&magnumLang={5}&magnumAff={6}&tuneupCID={7}&tuneupLang={8}&pcmaticHSCID={9}&pcmaticHSLang={10}&pcmaticHSAff={11}",
                    PCMaticInfo.Cid, PCMaticInfo.Lang, PCMaticInfo.Aff, Updater.Version,
                    PCMagnumInfo.Cid, PCMagnumInfo.Lang, PCMagnumInfo.Aff,
                    PCTuneupInfo.Cid, PCTuneupInfo.Lang,
                    PCMaticHSInfo.Cid, PCMaticHSInfo.Lang, PCMaticHSInfo.Aff);
            }
        }

        /// <summary>
        /// Posts the product data and checks if there is a message pending
        /// </summary>
        /// <returns>True if there is a message, false otherwise</returns>
        public bool MessagePending() {
            Logging.Log(2, "Getting post data for message check");
            string postStr = PostData;
            Logging.Log(2, "Post data: " + postStr);

            if (postStr == "") {
                Logging.Log(1, "No post data to check for message");
                return false;
            }

            // This runs synchronously on the UI thread inside the timer tick. The window does not
            // respond until the server answers.
            string resultStr = HTTPPost.Post("CheckForMessage.asp", postStr);

            // Only an exact "1" counts as a message. "error" or any other reply is treated as no
            // message, and the next tick asks again.
            if (resultStr == "1") {
                Logging.Log(1, "Message is pending");
                return true;
            } else if (resultStr == "0") {
                Logging.Log(1, "No Message pending");
            } else {
                Logging.Log(1, "Error figuring out if message is pending");
            }

            // If we made it here, there is no message pending
            return false;
        }

    }
}
