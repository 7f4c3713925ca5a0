/*
 * Builds the terminal window and runs its line-by-line scripting engine. The constructor creates
 * the settings, the comms objects, the per-connection arrays and the plot views. It restores the
 * script variables from settings and subscribes its handlers to the mediator. Each received
 * telegram goes through ReceivedTelegramDispatcher to every reply handler and, while a script
 * waits, on to the script. RunScriptingState walks the script text, sending plain lines to the
 * current port and passing %keyword lines to RunScriptingKeyword. It returns after arming the
 * script timer or starting a wait, and leaves the next line in m_ScriptingLineIndex, which it
 * shares with the loop stack, the wait flags and the log file. DisposeManaged drops the
 * subscriptions and closes the files.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WelvoRia;
using Ixmebex.Communication;
using Ixmebex_6G_Terminal_System;

public partial class CUserTerminal : Form
{
    // Number of links the window can hold at once; every per-connection array has this length.
    private const int MAX_CONNECTIONS = 8;

    public CUserTerminal()
    {
        // Creates the designer controls first; every later line adds a view to them or fills them
        // from settings.
        InitializeComponent();

        // Settings (loaded from 6GTerminalSettingsLite.xml by their constructor), comms and dock
        m_TerminalSettings = new HPTTerminalSettings();
        m_NSHConnected = new ReceiveData(NSHConnectedCallback);
        m_ESHConnected = new ReceiveData(ESHConnectedCallback);
        // The comms interface owns the time provider that stamps every received telegram.
        m_CommsFactoryInterface = new CommsFactoryInterface(m_NSHConnected);
        m_NanoDock = new NanoDockDriver.CNanoDockDriver();
        m_MPDBClient = new Mpdb.Client.MpdbClient();

        // Per-connection arrays, all indexed by the device index
        m_PortConnections = new CPortConnection[MAX_CONNECTIONS];
        m_bPortInUse = new bool[MAX_CONNECTIONS];
        m_pcCommsDisplay = new CSerialCommsDisplay[MAX_CONNECTIONS];
        m_DeviceListViewItem = new ListViewItem[MAX_CONNECTIONS];
        m_pszComPortText = new string[MAX_CONNECTIONS];
        m_nDeviceIndex = new int[MAX_CONNECTIONS];
        m_AttitudeTelegrams = new CInstrumentTelegramAttitude[100];
        // Each array is one larger than its control's Maximum, so every value from 0 to Maximum
        // has a slot; a Maximum of 7 gives 8 entries.
        m_CurrentTxSonics = new string[(int)m_SonicsTxEvent.Maximum + 1];
        m_CurrentRxSonics = new string[(int)m_SonicsRxEvent.Maximum + 1];
        // The loop stack starts empty: LOOP grows it by one and the final LOOPEND shrinks it, so
        // its length is the current nesting depth.
        m_sScripitingLoop = new SScriptingLoop[0];
        cUSBLrotation = new CUSBLrotation();

        // Views on the pages left empty for them
        m_CTransponderSetup = new CTransponderSetup(m_TerminalSettings) { Dock = DockStyle.Fill };
        m_TabUnitSettings.Controls.Add(m_CTransponderSetup);
        m_cReleaseControl = new CReleaseControl() { Dock = DockStyle.Fill };
        m_TabPageRelease.Controls.Add(m_cReleaseControl);
        m_NanoDockUI = new CDockingControl();
        m_TabNanoDock.Controls.Add(m_NanoDockUI);
        m_UnitSettings = new CUnitSettings();
        m_MonitorSubTabWB1.Controls.Add(m_MonitorWB1Plot = new CWidebandOneChannel(0, 0, 970, 170) { Dock = DockStyle.Fill });
        m_MonitorSubTabWB1LMF.Controls.Add(m_MonitorWB1PlotLMF = new CWidebandOneChannelLMF(0, 0, 970, 170) { Dock = DockStyle.Fill });
        m_MonitorSubTabWB2Q63.Controls.Add(m_MonitorWB2PlotQ63 = new CWidebandTwoChannelQ63(0, 0, 970, 170) { Dock = DockStyle.Fill });
        m_MonitorSubTabWB2Q63LMF.Controls.Add(m_MonitorWB2PlotQ63LMF = new CWidebandTwoChannelQ63LMF(0, 0, 970, 170) { Dock = DockStyle.Fill });
        m_MonitorSubTabWB2Q127.Controls.Add(m_MonitorWB2PlotQ127 = new CWidebandTwoChannelQ127(0, 0, 970, 170) { Dock = DockStyle.Fill });
        m_MonitorSubTabWB2Q127LMF.Controls.Add(m_MonitorWB2PlotQ127LMF = new CWidebandTwoChannelQ127LMF(0, 0, 970, 170) { Dock = DockStyle.Fill });
        m_MonitorSubTabSubChannels.Controls.Add(m_MonitorSubChans = new CWidebandTwoChannelSubChannels(0, 0, 970, 170) { Dock = DockStyle.Fill });
        m_tabFFTPlot.Controls.Add(m_FFTGraph = new CGraph("Hz", "dB", 0, 0, 780, 370) { Dock = DockStyle.Fill });
        m_tabFFTWaterfallPlot.Controls.Add(m_WaterfallFFT = new CWaterfallGraph(0, 0, 780, 370, 100, 512, 255));
        m_tabChanPlot.Controls.Add(m_CaptureGraph = new CGraph("s", "Counts", 0, 0, 770, 340) { Dock = DockStyle.Fill });
        m_Cal.Controls.Add(m_CalPhaseGraph = new CGraph("Hz", "Degrees", 4, 190, 976, 210));

        // What the user left on screen last time
        m_ScriptNameA.Text = m_TerminalSettings.m_szScriptingVariableNameA;
        m_ScriptVarA.Text = m_TerminalSettings.m_szScriptingVariableValueA;
        m_ScriptNameB.Text = m_TerminalSettings.m_szScriptingVariableNameB;
        m_ScriptVarB.Text = m_TerminalSettings.m_szScriptingVariableValueB;
        m_ScriptNameC.Text = m_TerminalSettings.m_szScriptingVariableNameC;
        m_ScriptVarC.Text = m_TerminalSettings.m_szScriptingVariableValueC;
        m_ScriptNameD.Text = m_TerminalSettings.m_szScriptingVariableNameD;
        m_ScriptVarD.Text = m_TerminalSettings.m_szScriptingVariableValueD;
        m_FFTAutoGainOptions.Text = m_TerminalSettings.GetNoisePlotMode();
        m_FlowMarker.Checked = m_TerminalSettings.b_FlowCharactorChecked;

        HPTCommandInit();
        HPTScriptInit();
        LoadCustomButtons();
        SetButtonsEnabled(false);

        // Mediator subscriptions
        CEventMediator mediator = CEventMediator.GetInstance();
        // Each handler is stored in a field as it is subscribed, so DisposeManaged can later
        // unsubscribe that same delegate instance.
        mediator.SubscribeToEvent(delegatedCallback = ReceivedTelegramDispatcher, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
        mediator.SubscribeToEvent(delegatedCallbackWriteToComm = WriteToCommPortDelegate, CMediatorEvent.EVENT_SEND_TELEGRAM);
        mediator.SubscribeToEvent(delegatedCallbackWriteToSingleComm = WriteToCurrentPortDelegate, CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT);
        mediator.SubscribeToEvent(delegatedCallbackPortClosed = ClosePortDelegate, CMediatorEvent.EVENT_PORT_CLOSED);
        mediator.SubscribeToEvent(delegatedCallbackWriteBinaryToComm = WriteToBinaryPortDelegate, CMediatorEvent.EVENT_SEND_BINARYDATA);
        mediator.SubscribeToEvent(delegatedCallbackSyncOutputonCalTx = OutputSyncOnCalTxPorts, CMediatorEvent.EVENT_SEND_TELEGRAM_CAL_TX_PORTS);
        mediator.SubscribeToEvent(delegatedCallbackBaudRateChange = ChangeBaudRate, CMediatorEvent.EVENT_CHANGE_BAUD_RATE);
        mediator.SubscribeToEvent(delegatedCallbackGPSInput = GPSInput, CMediatorEvent.EVENT_RECEIVED_GPS_TELEGRAM);
        mediator.SubscribeToEvent(delegatedCallbackAttitudeInput = AttitudeInput, CMediatorEvent.EVENT_RECEIVED_ATTITUDE_TELEGRAM);
        delegatedCallbackNanoDockingCallback = NanoDockingCommandCallback;
        // One delegate instance serves all six dock events, so it has to tell them apart by the
        // event id it receives as its first argument.
        foreach (CMediatorEvent nanoEvent in new[] { CMediatorEvent.EVENT_NANO_DOCK_ENABLE_NANO, CMediatorEvent.EVENT_NANO_DOCK_DISABLE_NANO,
            CMediatorEvent.EVENT_NANO_DOCK_ENABLE_CHARGER, CMediatorEvent.EVENT_NANO_DOCK_DISABLE_CHARGER,
            CMediatorEvent.EVENT_NANO_DOCK_RESET_NANO, CMediatorEvent.EVENT_NANO_DOCK_REFRESH })
            mediator.SubscribeToEvent(delegatedCallbackNanoDockingCallback, nanoEvent);
        // Subscribed only while a script waits for an XModem transfer or logs replies
        delegatedCallbackScripting = ScriptingCmdCallback;
        delegatedCallbackScriptingLogging = ScriptingLoggingCallback;

        // Closing the window saves the settings and shuts down through SaveSettingsAndShutdown.
        FormClosing += (sender, e) => SaveSettingsAndShutdown();
        m_DateTimeTimer.Tick += m_DateTimeTimerTick;
        m_DateTimeTimer.Enabled = true;
        m_LogOverallPositionsAndCommsTrace.CheckedChanged += m_LogOverallPositionsClick;
    }

    /// <summary>
    /// Sends a telegram posted for the current port: it is given the selected port and handed on
    /// as an ordinary send.
    /// </summary>
    private void WriteToCurrentPortDelegate(Enum eventId, object dataObj)
    {
        // The cast throws if anything other than a CCommsTelegram is posted on this event.
        CCommsTelegram cCommsTelegram = (CCommsTelegram)dataObj;
        // GetCurrentPort can give null (elsewhere its result is used with ?.), in which case the
        // telegram goes on with no port.
        cCommsTelegram.m_PortConnection = GetCurrentPort();
        // Called directly, not posted, so the send runs at once on this thread.
        WriteToCommPortDelegate(CMediatorEvent.EVENT_SEND_TELEGRAM, cCommsTelegram);
    }

    /// <summary>
    /// Hands every received line to the reply handlers; each acts only on its own reply. The unit
    /// starts its replies with the '>' prompt, which the handlers read past.
    /// </summary>
    private void ReceivedTelegramDispatcher(Enum eventId, object dataObj)
    {
        CCommsTelegram cCommsTelegram = (CCommsTelegram)dataObj;
        // Telegrams without text are dropped before any handler sees them.
        if (cCommsTelegram.m_Text == null)
            return;
        // TrimStart removes every leading '>', so ">>SP:1,2" reaches the handlers as "SP:1,2".
        string szLine = cCommsTelegram.m_Text.TrimStart('>');
        FFTReplyHandler(szLine);
        CalibrationReplyHandler(szLine);
        USBLReplyHandler(szLine);
        MonitorReplyHandler(szLine);
        SonicsReplyHandler(szLine);
        // Only the baud-rate handler also gets the port the line came in on.
        BaudRateChangeHandler(szLine, cCommsTelegram.m_PortConnection);
        CaptureReplyHandler(szLine);
        // The script sees the line last, after every reply handler, and only while a WAITFOR is
        // armed.
        if (m_ScriptingWaitForReply)
            ScriptingCmdCallback(eventId, dataObj);
    }

    /// <summary>
    /// Writes received lines to the script's log file (%LOGSTART); between %LOGLINE and
    /// %LOGLINEEND they are joined on one line.
    /// </summary>
    private void ScriptingLoggingCallback(Enum eventId, object dataObj)
    {
        CCommsTelegram cCommsTelegram = (CCommsTelegram)dataObj;
        if (m_ScriptingLogFile == null || cCommsTelegram.m_Text == null)
            return;
        // CR and LF are stripped from both ends so that each reply becomes one CSV field.
        string szText = cCommsTelegram.m_Text.Trim('\r', '\n');
        if (m_bScriptingLogLine)
        {
            // In line mode replies "A" then "B" build the row "A,B,"; the flag tells %LOGLINEEND
            // that a newline is owed.
            m_ScriptingLogFile.Write(szText + ",");
            m_bScriptingLogFileWrite = true;
        }
        else
            m_ScriptingLogFile.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + "," + szText);
    }

    /// <summary>
    /// Runs script lines from m_ScriptingLineIndex until one sets the timer (a command, a delay, a
    /// wait) or the script ends. The timer tick, a reply during a wait or the end of an XModem
    /// transfer calls it again for the next line.
    /// </summary>
    private void RunScriptingState()
    {
        // Every resume clears the wait flags first, whether a reply or the timeout caused it.
        if (m_ScriptingWaitForReply)
        {
            // A reply or the timeout ends the wait
            m_ScriptingWaitForReply = false;
            b_SpecificWait = false;
        }
        // The button caption is the run state; while it reads anything else, late ticks and
        // replies do nothing.
        if (m_ScriptingRun.Text != "Stop Script")
            return;
        // Lines are read from the text box on every call, so edits to lines not yet run take
        // effect.
        string[] szLines = m_ScriptingText.Lines;
        while (m_ScriptingLineIndex < szLines.Length)
        {
            // Kept so an unknown keyword can be highlighted on the line that held it.
            m_LastScriptingLineIndex = m_ScriptingLineIndex;
            // The index moves on before the line runs, so after any return it already points at
            // the next line.
            string szLine = szLines[m_ScriptingLineIndex++].Trim();
            // szKey is upper-cased for matching, while szLine keeps its case for text that is sent
            // or used as a file name.
            string szKey = szLine.ToUpper();
            double dValue;
            if (szLine.Length == 0 || szLine.StartsWith("//"))
                continue;
            if (szKey.StartsWith("DELAYUNTILMINUTE"))
            {
                // Waits for the next multiple of the given minutes: DELAYUNTILMINUTE5 at 10:07:30
                // gives 607/5*5+5 = 610 minutes, which is 10:10:00, a 150000 ms wait. A missing or
                // zero number is raised to 1, which means the next whole minute, and 23:59 rolls
                // over to midnight of the next day.
                int nMinute = Math.Max(1, ScriptNumber(szKey, "DELAYUNTILMINUTE"));
                DateTime now = DateTime.Now;
                DateTime next = now.Date.AddMinutes((now.Hour * 60 + now.Minute) / nMinute * nMinute + nMinute);
                ReloadScriptTimer(Math.Max(1, (int)(next - now).TotalMilliseconds));
                return;
            }
            // Tested after DELAYUNTILMINUTE, which also starts with DELAY. DELAY2.5 gives 2500 ms;
            // unparsable text leaves dValue at 0, so the wait is 1 ms.
            if (szKey.StartsWith("DELAY"))
            {
                double.TryParse(szKey.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out dValue);
                ReloadScriptTimer(Math.Max(1, (int)(dValue * 1000.0)));
                return;
            }
            if (szKey.StartsWith("WAITFORREPLY") || szKey.StartsWith("WAITFORANYREPLY"))
            {
                // WAITFORREPLY<timeout s> [text]: waits for a reply (containing text) or the timeout
                mgb_WaitForAnyPort = szKey.StartsWith("WAITFORANYREPLY");
                // The offsets 15 and 12 are the keyword lengths. "WAITFORREPLY 5 SET OK" gives a
                // 5000 ms timeout and the text "SET OK" with its case kept.
                string[] szParts = szLine.Substring(mgb_WaitForAnyPort ? 15 : 12).Trim().Split(new[] { ' ' }, 2);
                double.TryParse(szParts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue);
                // Without text, any reply ends the wait.
                b_SpecificWait = szParts.Length > 1;
                sz_WaitForText = b_SpecificWait ? szParts[1] : null;
                m_ScriptingWaitForReply = true;
                // The timer here is the timeout: if it fires first, the wait ends without a reply.
                ReloadScriptTimer(Math.Max(1, (int)(dValue * 1000.0)));
                return;
            }
            // Tested before LOOP, which it also starts with. LOOP3 runs its body 3 times (count
            // 3→2 jump, →1 jump, →0 pop). LOOP0 or a bare LOOP still runs once. A LOOPEND with an
            // empty stack is ignored.
            if (szKey.StartsWith("LOOPEND") || szKey.StartsWith("ENDLOOP"))
            {
                int nTop = m_sScripitingLoop.Length - 1;
                if (nTop >= 0 && --m_sScripitingLoop[nTop].nCount > 0)
                    m_ScriptingLineIndex = m_sScripitingLoop[nTop].nLineIndex;
                else if (nTop >= 0)
                    Array.Resize(ref m_sScripitingLoop, nTop);
                continue;
            }
            if (szKey.StartsWith("LOOP"))
            {
                Array.Resize(ref m_sScripitingLoop, m_sScripitingLoop.Length + 1);
                // The saved index is the line after LOOP, because the index has already moved on.
                // ScriptNumber accepts "LOOP 3", since int.TryParse skips leading spaces.
                m_sScripitingLoop[m_sScripitingLoop.Length - 1] = new SScriptingLoop { nLineIndex = m_ScriptingLineIndex, nCount = ScriptNumber(szKey, "LOOP") };
                continue;
            }
            if (szKey == "BREAK")
            {
                // With no current port the break is skipped and the script goes on.
                GetCurrentPort()?.SendBreak(m_TerminalSettings.GetSerialBreakLength());
                continue;
            }
            // Variables and the time fields are replaced before a line is sent
            TextBox[] names = { m_ScriptNameA, m_ScriptNameB, m_ScriptNameC, m_ScriptNameD };
            TextBox[] values = { m_ScriptVarA, m_ScriptVarB, m_ScriptVarC, m_ScriptVarD };
            for (int i = 0; i < names.Length; i++)
                if (names[i].Text.Length > 0)
                    szLine = szLine.Replace(names[i].Text, values[i].Text);
            DateTime t = m_CommsFactoryInterface.GetDateTime(true);
            // At 09:05:03, "T%HOUR%MIN%SEC" becomes "T090503"; the year is written in full.
            szLine = szLine.Replace("%SEC", t.Second.ToString("00")).Replace("%MIN", t.Minute.ToString("00")).Replace("%HOUR", t.Hour.ToString("00"))
                .Replace("%DAY", t.Day.ToString("00")).Replace("%MONTH", t.Month.ToString("00")).Replace("%YEAR", t.Year.ToString());
            // Spaces are removed for matching, so "% PORT 2" is treated as "%PORT2".
            szKey = szLine.ToUpper().Replace(" ", "");
            if (!szKey.StartsWith("%"))
            {
                // Any line not starting with % is sent as it stands.
                WriteToCurrentCommPort(szLine);
                // A wait on the next line is armed at once, so the reply to this line releases it
                if (m_ScriptingLineIndex < szLines.Length && szLines[m_ScriptingLineIndex].Trim().ToUpper().StartsWith("WAITFOR"))
                    continue;
                // Otherwise sent lines are spaced 100 ms apart by the timer.
                ReloadScriptTimer(100);
                return;
            }
            // A keyword that returns false has already stopped the script or set up its own way to
            // resume.
            if (!RunScriptingKeyword(szKey, szLine))
                return;
        }
        // End of the script
        if (m_ScriptingRun.Text == "Stop Script")
            m_ScriptingStartStopClick(null, null);
    }

    /// <summary>
    /// Runs one %keyword line; false when the script is to wait (or has stopped) before going on.
    /// An unknown keyword stops the script with that line marked.
    /// </summary>
    private bool RunScriptingKeyword(string szKey, string szLine)
    {
        // The port can be null; the keywords that use it directly check for that first.
        CPortConnection port = GetCurrentPort();
        if (szKey.StartsWith("%PORT"))
        {
            // %PORT2 selects the second entry in the connection list; numbers out of range are
            // ignored.
            int nPort = ScriptNumber(szKey, "%PORT");
            if (nPort >= 1 && nPort <= m_ConnectionView.Items.Count)
                m_ConnectionView.Items[nPort - 1].Selected = true;
        }
        else if (szKey == "%STOP")
        {
            m_ScriptingStartStopClick(null, null);
            return false;
        }
        else if (szKey.StartsWith("%VOLTAGE"))
            port?.SetPortVoltage(ScriptNumber(szKey, "%VOLTAGE"));
        else if (szKey.StartsWith("%BAUD"))
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_CHANGE_BAUD_RATE, new CCommsBaudRateTelegram(port, ScriptNumber(szKey, "%BAUD")));
        else if (szKey == "%SETTCVRTIME" || szKey == "%SETTCVRTIMETRIG")
            SetUnitTime(szKey == "%SETTCVRTIMETRIG");
        else if (szKey == "%RTSTRIG")
        {
            // A roughly 50 ms RTS pulse; the sleep blocks the calling thread for that time.
            port?.SetRtsState(true);
            Thread.Sleep(50);
            port?.SetRtsState(false);
        }
        else if (szKey == "%RTSTRIGSET" || szKey == "%RTSTRIGCLR")
            port?.SetRtsState(szKey == "%RTSTRIGSET");
        else if (szKey.StartsWith("%TESTDATAASCII"))
        {
            // Tested before %TESTDATA, which it also starts with. %TESTDATAASCII30 sends the
            // alphabet and then "abcd".
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < ScriptNumber(szKey, "%TESTDATAASCII"); i++)
                sb.Append((char)('a' + i % 26));
            WriteToCurrentCommPort(sb.ToString());
        }
        else if (szKey.StartsWith("%TESTDATA"))
        {
            byte[] data = new byte[ScriptNumber(szKey, "%TESTDATA")];
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)i;
            WriteToCurrentCommPort(data);
        }
        else if (szKey.StartsWith("%SENDBINARYDATA"))
        {
            // %SENDBINARYDATA 01 02 FF: the bytes given in hex
            string[] szBytes = szLine.Trim().Substring(15).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            WriteToCurrentCommPort(Array.ConvertAll(szBytes, b => Convert.ToByte(b, 16)));
        }
        else if (szKey.StartsWith("%XMODEMSEND"))
        {
            // With no port the line is skipped and the script carries on.
            if (port == null)
                return true;
            // The timer is stopped so no tick resumes the script during the transfer; the
            // completion event, now subscribed, is what resumes it.
            m_ScriptingTimer.Enabled = false;
            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallbackScripting, CMediatorEvent.EVENT_XMODEM_SEND_FILE_COMPLETE);
            // Bootloader comms are enabled before the XModem window takes the port's device.
            port.EnableBootLoaderComms(true);
            m_CXModem = new xmodem.CXModem(port.GetCommsDevice());
            m_CXModem.Show(this);
            // The file path is what follows the 11-character keyword, with its case kept.
            m_CXModem.ScriptedSendFile(szLine.Trim().Substring(11).Trim());
            return false;
        }
        else if (szKey == "%COMMSLOGSTART" || szKey == "%COMMSLOGSTOP")
            CEventMediator.GetInstance().PostEvent(szKey == "%COMMSLOGSTART" ? CMediatorEvent.EVENT_PORT_START_LOGGING : CMediatorEvent.EVENT_PORT_STOP_LOGGING, null);
        else if (szKey == "%LOGSTART")
        {
            // A second %LOGSTART while a log is open is ignored. The file is named from local time
            // to the second followed by ScriptLog.csv.
            if (m_ScriptingLogFile == null)
            {
                Directory.CreateDirectory(m_TerminalSettings.GetStorageDirectory());
                m_ScriptingLogFile = File.CreateText(Path.Combine(m_TerminalSettings.GetStorageDirectory(), DateTime.Now.ToString("yyyyMMddHHmmss") + "ScriptLog.csv"));
                // From here until %LOGSTOP, every received line is also passed to
                // ScriptingLoggingCallback.
                CEventMediator.GetInstance().SubscribeToEvent(delegatedCallbackScriptingLogging, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
            }
        }
        else if (szKey == "%LOGLINE")
            m_bScriptingLogLine = true;
        else if (szKey == "%LOGLINEEND")
        {
            // The row is ended only if line mode wrote something into it.
            if (m_bScriptingLogFileWrite)
                m_ScriptingLogFile?.WriteLine();
            m_bScriptingLogLine = false;
            m_bScriptingLogFileWrite = false;
        }
        else if (szKey == "%LOGSTOP")
        {
            // Unsubscribing comes first, so no reply arrives while the file is being closed.
            CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallbackScriptingLogging, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
            m_ScriptingLogFile?.Close();
            m_ScriptingLogFile = null;
        }
        else if (szKey.StartsWith("%CONNECTTCP") || szKey.StartsWith("%CONNECTCOM"))
        {
            // Both keywords are 11 characters long. "%CONNECTTCP host:4001" uses port 4001, and
            // without ":port" the default IP port is used. "%CONNECTCOM3" opens COM3. Both use
            // 9600 baud, ASCII and GENERIC.
            string szTarget = szLine.Trim().Substring(11).Trim();
            CPortConnectionDetails details = new CPortConnectionDetails { szBaudRate = "9600", szCommPortDataType = "ASCII", szCommPortSUBType = "GENERIC" };
            if (szKey.StartsWith("%CONNECTTCP"))
            {
                details.szCommPortType = "SOCKET";
                details.szCommPortIPAddress = szTarget.Split(':')[0];
                details.szCommPortIPPort = szTarget.Contains(":") ? szTarget.Split(':')[1] : m_TerminalSettings.szDefaultIPPort;
            }
            else
                details.szCommPortType = "COM" + szTarget;
            ConnectToPort(details, false);
        }
        else if (szKey == "%DISCONNECT")
            DisconnectDevice();
        else if (szKey == "%NANO_DOCK_STATUS")
        {
            string szStatus = "NANO DOCK NOT FOUND";
            // The status is shown only on the local comms display and is not sent to the unit. For
            // example: "NANO DOCK VALID1,DOCKED1,MODE0,LIC12AB,VER3", with the licence as four hex
            // digits.
            if (NanoRefresh())
            {
                m_NanoDock.GetNanoStatus(out bool bValid, out bool bDocked, out bool bInMode, out ushort nLicence, out byte nVersion);
                szStatus = string.Format("NANO DOCK VALID{0},DOCKED{1},MODE{2},LIC{3:X4},VER{4}", bValid ? 1 : 0, bDocked ? 1 : 0, bInMode ? 1 : 0, nLicence, nVersion);
            }
            GetCurrentCommsDisplay()?.DisplayCommsOutput(szStatus + "\r", null);
        }
        else
        {
            // An unknown keyword stops the script and paints its line red.
            m_ScriptingStartStopClick(null, null);
            m_ScriptingText.Select(m_ScriptingText.GetFirstCharIndexFromLine(m_LastScriptingLineIndex), szLine.Length);
            m_ScriptingText.SelectionBackColor = Color.Red;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Parses the digits after the keyword, and gives 0 when they are missing or unparsable:
    /// ("%PORT2", "%PORT") gives 2, and a bare "LOOP" gives 0.
    /// </summary>
    private static int ScriptNumber(string szKey, string szKeyword)
    {
        int nValue;
        int.TryParse(szKey.Substring(szKeyword.Length), out nValue);
        return nValue;
    }

    /// <summary>
    /// Sends the unit "TIME:&lt;s&gt;", the UTC seconds since 1970 of a second boundary (an assumed
    /// command: the repo names none). It is sent on that boundary, or with bSET_TIME_PACKET 100 ms
    /// before it for a unit that applies it on its next second.
    /// </summary>
    private void SetUnitTime(bool bSET_TIME_PACKET)
    {
        DateTime now = m_CommsFactoryInterface.GetDateTime(false);
        // Truncates to the whole second and adds one. At 12:00:00.700 the boundary is 12:00:01, a
        // 300 ms wait, or 200 ms with the TRIG variant.
        DateTime boundary = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc).AddSeconds(1);
        int nWait = (int)(boundary - now).TotalMilliseconds - (bSET_TIME_PACKET ? 100 : 0);
        // Within the last 100 ms before the boundary, the TRIG variant's wait is not positive, so
        // it sends at once. Otherwise the sleep can block the calling thread for up to a second.
        if (nWait > 0)
            Thread.Sleep(nWait);
        // The seconds value is that of the boundary, not of the moment of sending.
        long nSeconds = (long)(boundary - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        WriteToCurrentCommPort("TIME:" + nSeconds);
        m_TimeDisplay.Text = boundary.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// Every second: counts down the periodic unit time set (m_EnableSetUnitTime).
    /// </summary>
    private void m_DateTimeTimerTick(object sender, EventArgs e)
    {
        // The countdown runs only while a reload is set and a port is open. With a reload of 60,
        // the unit's time is set every 60 ticks.
        if (m_SetTimeIntervalReload > 0 && GetCurrentPort() != null && --m_SetTimeInterval <= 0)
        {
            m_SetTimeInterval = m_SetTimeIntervalReload;
            SetUnitTime(false);
        }
    }

    /// <summary>
    /// Options → Log Overall Positions: opens or closes the CSV log of the USBL (SP:) replies.
    /// </summary>
    private void m_LogOverallPositionsClick(object sender, EventArgs e)
    {
        // Any open log is closed first, so unchecking closes it and checking again starts a new
        // file.
        m_StreamWriterUSBL?.Close();
        m_StreamWriterUSBL = null;
        if (m_LogOverallPositionsAndCommsTrace.Checked)
        {
            Directory.CreateDirectory(m_TerminalSettings.GetStorageDirectory());
            m_StreamWriterUSBL = File.CreateText(Path.Combine(m_TerminalSettings.GetStorageDirectory(), DateTime.Now.ToString("yyyyMMddHHmmss") + "USBL.csv"));
            // AutoFlush writes each row to disk as it is written.
            m_StreamWriterUSBL.AutoFlush = true;
        }
    }

    /// <summary>
    /// Pairs the current port with the first other open port that is not paired yet; both sides
    /// point at each other.
    /// </summary>
    private void PairPortConnections()
    {
        // The pair is the first unpaired open port counting from index 0; if there is none,
        // nothing changes.
        int nCurrent = GetCurrentDeviceIndex();
        CPortConnection port = m_PortConnections[nCurrent];
        if (port == null || port.IsPaired())
            return;
        for (int i = 0; i < m_PortConnections.Length; i++)
        {
            if (i != nCurrent && m_PortConnections[i] != null && !m_PortConnections[i].IsPaired())
            {
                port.AddPairing(m_PortConnections[i]);
                m_PortConnections[i].AddPairing(port);
                // The list items use the same device index as the connection array, so both ends
                // of the pair get the paired icon.
                m_DeviceListViewItem[nCurrent].ImageKey = "PairedConnectionView";
                m_DeviceListViewItem[i].ImageKey = "PairedConnectionView";
                return;
            }
        }
    }

    /// <summary>
    /// Drops the mediator subscriptions and closes the log files that are still open.
    /// </summary>
    private void DisposeManaged()
    {
        CEventMediator mediator = CEventMediator.GetInstance();
        // Every handler is removed from every event value, so no record of which events each
        // handler joined is needed. Handlers that were never created are skipped.
        foreach (CMediatorEvent ev in Enum.GetValues(typeof(CMediatorEvent)))
        {
            foreach (MediatedEventHandler handler in new[] { delegatedCallback, delegatedCallbackWriteToComm, delegatedCallbackWriteToSingleComm,
                delegatedCallbackPortClosed, delegatedCallbackWriteBinaryToComm, delegatedCallbackScripting, delegatedCallbackScriptingLogging,
                delegatedCallbackSyncOutputonCalTx, delegatedCallbackBaudRateChange, delegatedCallbackGPSInput, delegatedCallbackAttitudeInput,
                delegatedCallbackNanoDockingCallback })
                if (handler != null)
                    mediator.UnSubscribeToEvent(handler, ev);
        }
        // The log files are closed after the unsubscribing, so no callback can write to them
        // afterwards.
        m_ScriptingLogFile?.Close();
        m_ScriptingLogFile = null;
        m_StreamWriterUSBL?.Close();
        m_StreamWriterUSBL = null;
        m_StreamWriterFFT?.Close();
        m_StreamWriterFFT = null;
        if (components != null)
            components.Dispose();
    }
}
