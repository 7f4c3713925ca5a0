using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace WelvoRia
{
    /// <summary>
    /// Terminal window of one link: lists what is received and sent, with its time, and logs both
    /// directions to "&lt;directory&gt;/&lt;yyyyMMddHHmmss&gt;commslog.txt" while "Log to file" is ticked.
    /// Log lines are "yyyy-MM-dd HH:mm:ss.fff", a tab, then the telegram text (CSerialPlayback
    /// reads them back).
    /// </summary>
    public class CSerialCommsDisplay : Form
    {
        /// <summary>
        /// Display rows and log lines share this layout, so a change here must also be matched by
        /// the reader of the log files.
        /// </summary>
        public const string LOG_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";
        /// <summary>
        /// Each AddLine drops at most the oldest row, so the list never holds more than this many
        /// rows.
        /// </summary>
        private const int MAX_LINES = 1000;

        protected MediatedEventHandler delegatedCallback;
        protected MediatedEventHandler delegatedCallbackLogging;
        protected ListView m_CommsDialog;
        protected TextBox m_FileName;
        protected FileStream m_FileStreamBinary;
        protected StreamWriter m_StreamWriter;
        protected bool m_bBinaryfileopen;
        protected CheckBox m_bLogToFile;
        protected CPortConnection m_PortConnection;
        protected CommsFactoryInterface m_CommsFactoryInterface;
        protected string m_szDirectory;
        private Label m_RxIndicator;
        private int m_nRxCount;

        public CSerialCommsDisplay(string init_string, CPortConnection port, CommsFactoryInterface timeref, int top, int left, string szDirectory)
            : this(port, timeref, top, left, szDirectory)
        {
            // Only this public constructor subscribes to telegram events, and all five events
            // share one handler that branches on the event id.
            delegatedCallback = new MediatedEventHandler(EventHandler);
            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_GPS_TELEGRAM);
            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_ATTITUDE_TELEGRAM);
            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_CHARACTOR);
            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_PORT_CLOSED);

            Text = init_string;
            Show();
        }

        /// <summary>
        /// Builds the window; a subclass subscribes to the telegram events itself.
        /// </summary>
        protected CSerialCommsDisplay(CPortConnection port, CommsFactoryInterface timeref, int top, int left, string szDirectory)
        {
            m_PortConnection = port;
            m_CommsFactoryInterface = timeref;
            m_szDirectory = szDirectory;

            ClientSize = new Size(600, 200);
            m_CommsDialog = new ListView();
            m_CommsDialog.View = View.Details;
            m_CommsDialog.FullRowSelect = true;
            m_CommsDialog.BackColor = Color.Black;
            m_CommsDialog.Columns.Add("Time", 150);
            m_CommsDialog.Columns.Add("Data", 430);
            m_CommsDialog.Location = new Point(0, 0);
            m_CommsDialog.Size = new Size(600, 170);
            m_CommsDialog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            m_bLogToFile = new CheckBox();
            m_bLogToFile.Text = "Log to file";
            m_bLogToFile.Location = new Point(5, 174);
            m_bLogToFile.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_bLogToFile.Click += new EventHandler(this.m_bLogToFileClick);

            m_FileName = new TextBox();
            m_FileName.ReadOnly = true;
            m_FileName.Location = new Point(110, 174);
            m_FileName.Size = new Size(440, 20);
            m_FileName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            m_RxIndicator = new Label();
            m_RxIndicator.Text = "Rx";
            m_RxIndicator.Location = new Point(560, 176);
            m_RxIndicator.Size = new Size(30, 18);
            m_RxIndicator.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            Controls.Add(m_CommsDialog);
            Controls.Add(m_bLogToFile);
            Controls.Add(m_FileName);
            Controls.Add(m_RxIndicator);

            // -1 leaves the position to Windows.
            if (top >= 0 && left >= 0)
            {
                StartPosition = FormStartPosition.Manual;
                Top = top;
                Left = left;
            }

            // Subscribed here rather than in the public constructor, so subclass windows also
            // follow port-wide start and stop logging.
            delegatedCallbackLogging = new MediatedEventHandler(LoggingEventHandler);
            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallbackLogging, CMediatorEvent.EVENT_PORT_START_LOGGING);
            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallbackLogging, CMediatorEvent.EVENT_PORT_STOP_LOGGING);
        }

        private void EventHandler(Enum eventId, object dataObj)
        {
            CCommsTelegram telegram = dataObj as CCommsTelegram;
            // The mediator delivers every port's events to every window, so only telegrams of this
            // window's port are handled. EVENT_PORT_CLOSED therefore closes the window only when
            // it carries a telegram of this port.
            if (telegram == null || telegram.m_PortConnection != m_PortConnection)
                return;

            if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_CHARACTOR))
                UpdateRx();
            else if (0 == eventId.CompareTo(CMediatorEvent.EVENT_PORT_CLOSED))
                Close();
            else
                DisplayCommsInput(telegram.m_Text, telegram.m_RxTxTime, telegram.m_bUseSpecificColor, telegram.m_TextColor);
        }

        /// <summary>
        /// Start logging opens new log files; stop closes them.
        /// </summary>
        private void LoggingEventHandler(Enum eventId, object dataObj)
        {
            // Any event other than start is treated as stop.
            bool bStart = 0 == eventId.CompareTo(CMediatorEvent.EVENT_PORT_START_LOGGING);
            // Acts only on a change of state, so a second start does not open a second file over
            // the first writer.
            if (m_bLogToFile.Checked != bStart)
            {
                // Setting Checked from code raises CheckedChanged but not Click, so the Click
                // handler is called directly.
                m_bLogToFile.Checked = bStart;
                m_bLogToFileClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shows that characters are arriving: the indicator changes colour on every packet.
        /// </summary>
        protected void UpdateRx()
        {
            m_nRxCount++;
            // Alternates on every call: odd counts show Green and even counts show LightGreen. If
            // the int wraps, the parity still alternates.
            m_RxIndicator.BackColor = (m_nRxCount & 1) == 0 ? Color.LightGreen : Color.Green;
        }

        public void DisplayCommsInput(string szText, ValueType time, bool bUseSpecificColor, Color color)
        {
            AddLine(szText, time, bUseSpecificColor ? color : Color.Aquamarine);
        }

        public void DisplayCommsOutput(string szText, ValueType time)
        {
            AddLine(szText, time, Color.Yellow);
        }

        private void AddLine(string szText, ValueType time, Color color)
        {
            if (szText == null)
                return;
            // Trailing CR/LF is trimmed so that one telegram makes one row and one log line. CR/LF
            // inside the text is kept.
            szText = szText.TrimEnd('\r', '\n');
            // Only a boxed DateTime is used. Null or any other value type falls back to the time
            // of display.
            DateTime td = time is DateTime ? (DateTime)time : DateTime.Now;

            ListViewItem item = new ListViewItem(td.ToString(LOG_TIME_FORMAT));
            item.SubItems.Add(szText);
            item.ForeColor = color;
            m_CommsDialog.Items.Add(item);
            if (m_CommsDialog.Items.Count > MAX_LINES)
                m_CommsDialog.Items.RemoveAt(0);
            item.EnsureVisible();

            if (m_bLogToFile.Checked && m_StreamWriter != null)
            {
                m_StreamWriter.WriteLine(td.ToString(LOG_TIME_FORMAT) + "\t" + szText);
                // Flushed after every line, so the file holds each line even if the writer is
                // never closed.
                m_StreamWriter.Flush();
            }
        }

        public virtual void m_bLogToFileClick(object sender, EventArgs e)
        {
            if (m_bLogToFile.Checked)
            {
                DateTime now = DateTime.Now;
                // The name has one-second resolution. Two starts within the same second get the
                // same name, and AppendText then adds to that file.
                string szFile = Path.Combine(m_szDirectory, now.ToString("yyyyMMddHHmmss") + "commslog.txt");
                // This creates any missing parent folders and does nothing if the folder exists.
                Directory.CreateDirectory(m_szDirectory);
                m_FileName.Text = szFile;
                m_StreamWriter = File.AppendText(szFile);
                // This header line does not follow the time-tab-text layout of the lines after it.
                m_StreamWriter.WriteLine("File Recording started at {0} on the {1}", now.ToLongTimeString(), now.ToLongDateString());
            }
            else
            {
                CloseLogFiles();
            }
        }

        /// <summary>
        /// Can be called with nothing open. The writer is reset to null so that AddLine stops
        /// writing.
        /// </summary>
        private void CloseLogFiles()
        {
            if (m_StreamWriter != null)
                m_StreamWriter.Close();
            m_StreamWriter = null;
            if (m_FileStreamBinary != null)
                m_FileStreamBinary.Close();
            m_FileStreamBinary = null;
            m_bBinaryfileopen = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (delegatedCallback != null)
                {
                    // The handler was subscribed to several events, so it is removed from every
                    // CMediatorEvent value. It is null when only the protected constructor ran.
                    foreach (CMediatorEvent ev in Enum.GetValues(typeof(CMediatorEvent)))
                        CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, ev);
                }
                CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallbackLogging, CMediatorEvent.EVENT_PORT_START_LOGGING);
                CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallbackLogging, CMediatorEvent.EVENT_PORT_STOP_LOGGING);
                CloseLogFiles();
            }
            base.Dispose(disposing);
        }
    }
}
