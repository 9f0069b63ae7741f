namespace DraleVan {
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// The form lives for the whole run and starts hidden. A user close only hides it. It is shown
    /// again when the poller reports a pending message.
    /// </summary>
    public class InfoCenterForm : Form {
        private System.ComponentModel.IContainer components;
        private WebBrowser notifierBrowser;
        private System.Windows.Forms.Timer pageLoadTimer;
        
        /// <summary>
        /// A reference to the poller.  Enables us to subscribe to its tick handler
        /// so that we can display its contents when it is pending
        /// </summary>
        private MessagePoller _poller;

        /// <summary>
        /// Release resources before destructing class
        /// </summary>
        /// <param name="disposing">Whether we are disposing or not</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Automatically generated initialization of components
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.notifierBrowser = new System.Windows.Forms.WebBrowser();
            this.pageLoadTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // notifierBrowser
            // 
            this.notifierBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.notifierBrowser.Location = new System.Drawing.Point(0, 0);
            this.notifierBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.notifierBrowser.Name = "notifierBrowser";
            this.notifierBrowser.ScrollBarsEnabled = false;
            this.notifierBrowser.Size = new System.Drawing.Size(800, 570);
            this.notifierBrowser.TabIndex = 0;
            // 
            // pageLoadTimer
            // 
            this.pageLoadTimer.Interval = 10000;
            this.pageLoadTimer.Tick += new System.EventHandler(this.pageLoadTimer_Tick);
            // 
            // InfoCenterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 570);
            this.Controls.Add(this.notifierBrowser);
            this.Name = "InfoCenterForm";
            this.Text = "Info Center";
            this.ResumeLayout(false);

        }

        #region Constructor
        /// <summary>
        /// Constructor sets up the form, subscribes to its poller
        /// messages to display a message when the poller is pending
        /// </summary>
        /// <param name="poller">The poller that we are subscribing to</param>
        public InfoCenterForm(MessagePoller poller) {
            this.InitializeComponent();

            _poller = poller;
            Logging.Log(3, "Subscribing form to poller tick");
            // The poller stops itself before raising this event. This form restarts it only when
            // the user closes the window, so at most one message is shown per cycle.
            _poller.OnMessagePending += this.ShowMessagingCenter;
        }
        #endregion

        #region Form handling methods
        /// <summary>
        /// On Form Load, we want to hide our form and don't want it
        /// showing up in the tray or taskbar 
        /// </summary>
        /// <param name="e">Event args for this form</param>
        protected override void OnLoad(EventArgs e) {
            try {
                // The icon path is relative to the working directory. Only a missing file is
                // handled; other load errors propagate out of OnLoad.
                this.Icon = new Icon("InfoCenter.ico", 40, 40);
            } catch (FileNotFoundException) {
                Logging.Log(1, "InfoCenter.ico wasn't found, using default");
                this.Icon = SystemIcons.Application;
            }

            this.HideInfoCenter();

            // Exposes ScriptingClass's public methods to the page's script. This must be set
            // before any Url is assigned, so the first page can call it.
            this.notifierBrowser.ObjectForScripting = new ScriptingClass(this);

            base.OnLoad(e);
        }
        
        /// <summary>
        /// On Form Closing, want to be able to stop the app from closing upon
        /// user closing the window.
        /// </summary>
        /// <param name="e">Event args for the form</param>
        protected override void OnFormClosing(FormClosingEventArgs e) {
            // Only a user close is cancelled. Shutdown, logoff and other close reasons let the
            // form really close.
            if (e.CloseReason == CloseReason.UserClosing) {
                Logging.Log(2, "Form is closing");
                if (this.Visible) {
                    // Tracked only when visible, so closing an already hidden form sends no event.
                    this.TrackEvent("infocenter_closed");
                }
                // The poller stopped itself when it raised the message, so polling resumes only
                // from here.
                this.HideInfoCenter();

                // Restart the poller
                _poller.Start();

                // Don't want to allow the user to close notifier
                e.Cancel = true;
            } else {
                Logging.Log(1, "Form closing not from user, probably a shutdown or logoff");
            }
        }
        #endregion

        #region HTTP Post Methods
        /// <summary>
        /// Sends a tracking message to the server
        /// </summary>
        /// <param name="eventCode">The event code for the event that we are tracking</param>
        private void TrackEvent(string eventCode) {
            string cid = PCMaticInfo.Cid;
            if (cid == "-1") {
                Logging.Log(1, string.Format("Unable to track event {0} due to missing cid", eventCode));
                return;
            }

            string postStr = string.Format("cid={0}&EventCode={1}", cid, eventCode);
            // The reply is ignored. The post runs synchronously on the UI thread, so the close
            // waits for the server.
            HTTPPost.Post("data/eventTrack.asp", postStr);
        }
        #endregion

        #region Display methods
        /// <summary>
        /// Sets the Visible property of the form to true and also
        /// sets its ShowInTaskbar property to true.
        /// </summary>
        private void DisplayInfoCenter() {
            Logging.Log(2, "Displaying info center");
            this.Visible = true;
            this.ShowInTaskbar = true;
        }

        /// <summary>
        /// Hides the info center form from the user.  Also removes
        /// the program from the taskbar.
        /// </summary>
        private void HideInfoCenter() {
            Logging.Log(2, "Hiding info center");
            this.Visible = false;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Muddled handler for the pending message callback.  Due to means of subscribing
        /// to poller events, the parameters weren't working.
        /// </summary>
        /// <param name="o">Poller object generating the event</param>
        /// <param name="e">Event arguments</param>
        public void ShowMessagingCenter(Object o, EventArgs e) {
            Logging.Log(1, "In message pending callback in form");

            // The sender must be a MessagePoller; any other sender throws on the cast.
            ShowMessagingCenter(((MessagePoller)o).PostData);
        }

        /// <summary>
        /// Shows the messaging center, posts to the central notifier page.
        /// </summary>
        /// <param name="postData">The data packet for the server to parse what to display</param>
        public void ShowMessagingCenter(string postData) {
            // Guards against navigating away from a page the user is already reading.
            if (this.Visible) {
                Logging.Log(1, "Problem, attempted to show info center when it was already visible");
                return;
            }

            Logging.Log(1, "Setting webbrowser url");
            // postData is appended unencoded. Millisecond ranges from 0 to 999, so 12:00:05.347
            // gives cachebuster=347.
            this.notifierBrowser.Url = new Uri(string.Format("{0}/default.htm?{1}&cachebuster={2}",
                                                                          Config.WebRoot, postData,
                                                                          DateTime.Now.Millisecond));

            Logging.Log(2, "Waiting 10 seconds to make sure page is loaded");
            // The form is shown after a fixed 10000 ms Interval, not when the page reports
            // completion.
            this.pageLoadTimer.Start();
        }

        /// <summary>
        /// Shows the info center once its page has had the time to load
        /// </summary>
        /// <param name="sender">The timer that ticked</param>
        /// <param name="e">Event arguments</param>
        private void pageLoadTimer_Tick(object sender, EventArgs e) {
            // Stopped first so that each call to ShowMessagingCenter shows the form exactly once.
            this.pageLoadTimer.Stop();
            this.DisplayInfoCenter();
        }
        #endregion
    }
}
