/*
 * Tests open the main terminal window over a TCP link to a test unit process started for each
 * test. They reach the window's private fields and handlers by reflection. Each test checks
 * replies shown in the first comms window, files written to a temporary storage folder, and
 * objects posted through the event mediator. The constructor creates the folder, points the
 * settings location at it, starts the unit, opens the window and subscribes to three events;
 * Dispose undoes this in reverse. The Forms collection keeps these tests from running in parallel
 * with the other form tests.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ixmebex_6G_Terminal_System;
using WelvoRia;
using Xunit;
using static TestUnit;

// Program part 001, main window: the window the constructor builds, linked to the stand-in unit.
[Collection("Forms")]
public class MainWindowTests : IDisposable
{
    /// <summary>
    /// Killed in Dispose; m_nPort is the port TestUnit.Start returns through its out parameter, and
    /// Details uses it by default.
    /// </summary>
    private readonly Process m_Unit;
    private readonly int m_nPort;
    /// <summary>
    /// The GUID in "N" format gives each test instance its own folder, so storage files and the
    /// settings file never mix between tests.
    /// </summary>
    private readonly string m_szDir = Path.Combine(Path.GetTempPath(), "mainwindow" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Not readonly: the preferences test closes this window and assigns a freshly opened one.
    /// </summary>
    private CUserTerminal m_Window;
    // What the window posts for the radar and the tool windows
    private readonly CMediatorEvent[] m_Watched = { CMediatorEvent.EVENT_BEACON_DETECTED, CMediatorEvent.EVENT_BEACON_POSITION, CMediatorEvent.EVENT_GPS_POSITION };
    /// <summary>
    /// Filled in arrival order by Posted; tests pick out the kind they expect with OfType, so other
    /// posts in between do no harm.
    /// </summary>
    private readonly System.Collections.Generic.List<object> m_Posted = new System.Collections.Generic.List<object>();

    public MainWindowTests()
    {
        // Raising the pool minimum lets the polling waits and socket callbacks get threads at once
        // instead of waiting for the pool to grow.
        ThreadPool.SetMinThreads(32, 32);
        Directory.CreateDirectory(m_szDir);
        // The settings file goes to the user's application data folder
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_szDir);
        // XDG_CONFIG_HOME is set before Open so the window looks for its settings file inside
        // m_szDir.
        m_Unit = TestUnit.Start(out m_nPort);
        TestImages.EnsureProgramImages();
        m_Window = Open();
        // Subscribed only after the window exists, so m_Posted holds nothing from an earlier
        // test's window.
        foreach (CMediatorEvent e in m_Watched)
            CEventMediator.GetInstance().SubscribeToEvent(Posted, e);
    }

    /// <summary>
    /// Matches the mediator's handler signature; the event id is dropped because the tests tell
    /// objects apart by type.
    /// </summary>
    private void Posted(Enum eventId, object dataObj) => m_Posted.Add(dataObj);

    public void Dispose()
    {
        // The mediator is a process-wide instance, so the handler must be removed here or later
        // tests' posts would land in this instance's list.
        foreach (CMediatorEvent e in m_Watched)
            CEventMediator.GetInstance().UnSubscribeToEvent(Posted, e);
        m_Window.Close();
        m_Unit.Kill();
    }

    /// <summary>
    /// The storage folder is set after Show, so it replaces whatever folder the loaded settings
    /// held and written files land in m_szDir.
    /// </summary>
    private CUserTerminal Open()
    {
        CUserTerminal w = new CUserTerminal();
        w.Show();
        Get<HPTTerminalSettings>(w, "m_TerminalSettings").m_StorageDirectory.Text = m_szDir;
        return w;
    }

    /// <summary>
    /// Looks up a public or non-public instance field by name on the runtime type; a misspelt name
    /// makes GetField return null and the call throw.
    /// </summary>
    private static T Get<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
    private T Get<T>(string name) => Get<T>(m_Window, name);
    /// <summary>
    /// Takes the first non-public method with this name and argument count, so overloads are told
    /// apart only by how many arguments they take.
    /// </summary>
    private object Call(string name, params object[] args) =>
        typeof(CUserTerminal).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(m_Window, args);


    private CPortConnectionDetails Details(string subType = "GENERIC", int port = 0) => new CPortConnectionDetails
    {
        szCommPortType = "SOCKET", szCommPortIPAddress = "127.0.0.1", szCommPortIPPort = (port == 0 ? m_nPort : port).ToString(),
        szCommPortSUBType = subType, szCommPortDataType = "ASCII", szBaudRate = "9600",
    };

    private void Connect() => Assert.True((bool)Call("ConnectToPort", Details(), true));

    // Lines shown in the current link's comms window
    private string[] Shown()
    {
        // Reads slot 0 of the comms displays and joins each row's sub-items with spaces, so a
        // Contains check can match text spread across columns.
        ListView view = (ListView)typeof(CSerialCommsDisplay).GetField("m_CommsDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Get<CSerialCommsDisplay[]>("m_pcCommsDisplay")[0]);
        return view.Items.Cast<ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
    }

    /// <summary>
    /// The count n tells a repeated command apart from earlier sends: the third "&lt;FS" line only
    /// appears on the third send.
    /// </summary>
    private bool Replied(string text, int n = 1) => WaitFor(() => Shown().Count(s => s.Contains(text)) >= n);

    /// <summary>
    /// Handlers are called as if from a control, with a null sender and empty event data.
    /// </summary>
    private void Click(string handler) => Call(handler, null, EventArgs.Empty);

    // Files the window wrote to its storage folder
    private string[] Written(string pattern) => Directory.GetFiles(m_szDir, pattern);

    private void Type(string command)
    {
        Get<TextBox>("m_inputTextBox").Text = command;
        Get<Button>("m_btnSend").PerformClick();
    }

    [Fact]
    public void StartShowsTabsAndPreferencesAreSavedAndReloaded()
    {
        TabControl tabs = Get<TabControl>("m_tabControl");
        Assert.Equal(new[] { "Manual Commands", "Scripting", "FFT", "Unit Settings", "Release" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
        // At start the window is expected to show the Unit Settings tab rather than the first one.
        Assert.Same(Get<TabPage>("m_TabUnitSettings"), tabs.SelectedTab);
        // Preferences as the user changes them, then the window closes
        HPTTerminalSettings settings = Get<HPTTerminalSettings>("m_TerminalSettings");
        settings.bDisplayReleaseTab = false;
        Get<TextBox>("m_ScriptNameA").Text = "%UNIT";
        // A link left open, its comms window moved
        Connect();
        Get<CSerialCommsDisplay[]>("m_pcCommsDisplay")[0].Location = new System.Drawing.Point(140, 120);
        // Closing writes the settings file; the reopened window below reloads the script name, the
        // comms window position and the hidden Release tab from it.
        m_Window.Close();
        Assert.True(File.Exists(settings.GetSettingsFileName()));
        m_Window = Open();
        Assert.Equal("%UNIT", Get<TextBox>("m_ScriptNameA").Text);
        Assert.Equal(new System.Drawing.Point(140, 120), Get<CSerialCommsDisplay[]>("m_pcCommsDisplay")[0].Location);
        // No Connect before this command: the reply shows that the reopened window restored the
        // link left open at close.
        Type("VS");
        Assert.True(Replied(">VS:1234"));
        Assert.DoesNotContain(Get<TabPage>("m_TabPageRelease"), Get<TabControl>("m_tabControl").TabPages.Cast<TabPage>());
    }

    [Fact]
    public void ConnectTypeCommandAndDisconnect()
    {
        Connect();
        Assert.Single(Get<ListView>("m_ConnectionView").Items);
        Assert.True(Get<Button>("m_btnSend").Enabled);
        Type("vs");
        Assert.True(Replied(">VS:1234"));
        // Custom button: the next button pressed takes the typed command, then sends it
        Type("FS");
        // Setting this flag puts the button into capture mode, so the first trigger takes the
        // typed "FS" as its text and the second sends it, giving the second ">FS:1234".
        typeof(CUserTerminal).GetField("m_bCustomButtonSetting", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_Window, true);
        Call("TriggerCustomButton", Get<Button>("m_CustomButton5"), 5);
        Assert.Equal("FS", Get<Button>("m_CustomButton5").Text);
        Call("TriggerCustomButton", Get<Button>("m_CustomButton5"), 5);
        Assert.True(Replied(">FS:1234", 2));
        // Read back from its file, as at start, the button sends the same command
        Call("LoadCustomButtons");
        Call("TriggerCustomButton", Get<Button>("m_CustomButton5"), 5);
        Assert.True(Replied("<FS", 3));
        Assert.DoesNotContain(Shown(), s => s.Contains("<\"FS\""));
        // DIAG list: ticking XC then SNR with the mouse sends the options as ticked
        Get<TabControl>("m_tabControl").SelectedTab = Get<TabPage>("m_manualPage");
        CheckedListBox diag = Get<CheckedListBox>("m_DebugOptions");
        // Posts left-button down (0x201, wParam 1) and up (0x202) for items 0 and 1; lParam packs
        // y in the high word and x = 30 in the low word, and y is the item's top plus 5 so the
        // click falls inside the row.
        foreach (int i in new[] { 0, 1 })
            foreach (int msg in new[] { 0x201, 0x202 })
                typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(diag, new object[] {
                    Message.Create(diag.Handle, msg, (IntPtr)(msg == 0x201 ? 1 : 0), (IntPtr)((diag.GetItemRectangle(i).Y + 5) << 16 | 30)) });
        Assert.True(Replied(">DIAG:XC,SNR"));
        // Lodestar item and unit time
        Get<ToolStripMenuItem>("m_LodestarToolStripMenuItemSaveSystemSettings").PerformClick();
        Assert.True(Replied("SYS SAVE FLASH"));
        Get<Button>("m_SetUnitTime").PerformClick();
        Assert.True(Replied(">TIME:"));
        // The unit's time is the last colon-separated field of the latest TIME line and must be
        // within 3 s of the current UTC Unix time.
        long nUnit = long.Parse(Shown().Last(s => s.Contains(">TIME:")).Split(':').Last().Trim());
        Assert.InRange(nUnit - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -3, 3);
        Get<Button>("m_Disconnect").PerformClick();
        Assert.Empty(Get<ListView>("m_ConnectionView").Items);
        // Disconnecting empties the connection list and clears slot 0 of the port array.
        Assert.Null(Get<CPortConnection[]>("m_PortConnections")[0]);
    }

    [Fact]
    public void RepliesReachTheirHandlers()
    {
        Connect();
        // CALL: the offset table and its CSV
        Click("OffsetCalibrationClick");
        Assert.True(WaitFor(() => Get<ListView>("m_CalOffsetView").Items.Count == 9));
        Assert.True(WaitFor(() => Written("*OffsetCal.csv").Length == 1));
        // FFT: the spectrum's band on the waterfall, and its log
        Get<CheckBox>("m_FFTADC").Checked = true;
        Click("PerformFFT_Click");
        Assert.True(WaitFor(() => Get<ToolTip>("toolTip1").GetToolTip(Get<Control>("m_WaterfallFFT")) == "0.0kHz - 62.5kHz"));
        Assert.True(WaitFor(() => Written("*FFT.csv").Length == 1));
        // RAW capture
        Click("PerformCapture_Click");
        Assert.True(WaitFor(() => Written("*Capture*.csv").Length == 1));
        // MON: a discovery list answered into the wideband grid
        Get<ListBox>("m_MonitorRxList").Items.Add("IR100");
        Click("m_StartMonitorlick");
        // The monitor's discovery reply reaches the mediator as a telegram with text "101,0.82".
        Assert.True(WaitFor(() => m_Posted.OfType<CCommsTelegram>().Any(t => t.m_Text == "101,0.82")));
        // IT/IR/BR: an event's channels listed, then run
        Type("IT:EVT1,A;D5;NPL3");
        Assert.True(WaitFor(() => Get<ListView>("m_SonicsTxList").Items.Count == 1));
        Type("IR:EVT1,B;RG2;W3");
        Assert.True(WaitFor(() => Get<ListView>("m_SonicsRxList").Items.Count == 1));
        // Event 1 is the EVT1 entry listed by the IT and IR replies above, and the BR sent for it
        // names that event's TX1 and RX1.
        Get<NumericUpDown>("m_SonicsGoEvent").Value = 1;
        Click("m_SonicsGoClick");
        Assert.True(Replied(">BR:1234,EVT1,TX1,RX1"));
        // SP: one logged row per beacon, the radar told where each is
        Get<ToolStripMenuItem>("m_LogOverallPositionsAndCommsTrace").PerformClick();
        Type("SP");
        Assert.True(Replied(">SP:IR1201"));
        Assert.Equal(3, File.ReadAllLines(Written("*USBL.csv")[0]).Length);
        CInstrumentTelegramUSBL beacon = m_Posted.OfType<CInstrumentTelegramUSBL>().First();
        Assert.Equal(1201, beacon.m_UniqueID);
        // Where the unit placed it: 30 m east, 40 m north, 120 m down
        Assert.Equal(new[] { 30.0, 40.0, 120.0 }, new[] { beacon.m_X, beacon.m_Y, beacon.m_Z }.Select(v => Math.Round(v)));
    }

    // A PC set to a comma-decimal language still reads the unit's dot-decimal replies as sent: the CALL
    // reply's values, and the SP fix that places the beacon
    [Fact]
    public void RepliesReadAsSentUnderCommaDecimalCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Both the current thread and threads created later get de-DE, so parsing on worker
        // threads also sees comma decimals; the finally block restores both.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Connect();
            Click("OffsetCalibrationClick");
            Assert.True(WaitFor(() => Get<ListView>("m_CalOffsetView").Items.Count == 9));
            // "20000" shows no group separator, and the temperature appears with a comma as the
            // comma-decimal display of the value read.
            Assert.Equal("20000", Get<ListView>("m_CalOffsetView").Items[0].Text);
            Assert.Equal("CAL Temp =37,5", Get<TextBox>("m_CALCPUTemperature").Text);
            Type("SP");
            Assert.True(WaitFor(() => m_Posted.OfType<CInstrumentTelegramUSBL>().Any()));
            CInstrumentTelegramUSBL beacon = m_Posted.OfType<CInstrumentTelegramUSBL>().First();
            Assert.Equal(new[] { 30.0, 40.0, 120.0 }, new[] { beacon.m_X, beacon.m_Y, beacon.m_Z }.Select(v => Math.Round(v)));
        }
        finally
        {
            CultureInfo.DefaultThreadCurrentCulture = null;
            CultureInfo.CurrentCulture = culture;
        }
    }

    // Binary acquisition: the stream tab starts a logged capture on an acoustic-capture link, whose window
    // totals the bytes; stopping it splits the recording into one file per element.
    [Fact]
    public void StreamCaptureIsTotalledLoggedAndSplitPerElement()
    {
        // The capture log goes to c:\temp, which Mono takes as a folder "c:/temp" under the working directory
        string temp = Path.Combine(m_szDir, "c:", "temp");
        Directory.CreateDirectory(temp);
        string cwd = Environment.CurrentDirectory;
        // The working directory is moved so the relative "c:/temp" folder resolves inside m_szDir;
        // it is put back at the end.
        Environment.CurrentDirectory = m_szDir;
        CPortConnectionDetails details = Details();
        details.szCommPortDataType = "ACOUSTIC CAPTURE";
        Assert.True((bool)Call("ConnectToPort", details, true));
        var win = (CBinarySocketCommsDisplay)Get<CSerialCommsDisplay[]>("m_pcCommsDisplay")[0];
        Get<NumericUpDown>("m_StreamNumElements").Value = 2;
        Get<NumericUpDown>("m_StreamSamples").Value = 256;
        Get<ComboBox>("m_StreamAttachPoint").Text = "ADC";
        Click("m_StreamStartClick");
        // The unit's reply: 2 x 256 samples of four hex digits and a separator
        NumericUpDown total = Get<NumericUpDown>(win, "m_TotalDataQuantityBytes");
        // One reply is 2 x 256 samples x 5 characters = 2560 bytes, so waiting for more than that
        // means data is still coming in.
        Assert.True(WaitFor(() => total.Value > 512 * 5));
        // The short sleep and DoEvents let trailing data arrive and the counter update before its
        // value is taken.
        Thread.Sleep(300);
        Application.DoEvents();
        decimal captured = total.Value;
        Click("m_StreamStopClick");
        string bin = Directory.GetFiles(temp, "*commslog.bin").Single();
        // The binary log holds exactly the bytes the window counted.
        Assert.Equal(captured, new FileInfo(bin).Length);
        // Blocks of 256 two-byte samples go to the elements in turn
        long[] channels = { new FileInfo(bin.Replace(".bin", "Channel0.dat")).Length, new FileInfo(bin.Replace(".bin", "Channel1.dat")).Length };
        long[] expected = new long[2];
        // Example with 2600 bytes: blocks start at 0, 512, 1024, 1536, 2048 and 2560, alternating
        // channels, so channel 0 gets 1536 and channel 1 gets 512 + 512 + 40 = 1064.
        for (long at = 0, k = 0; at < captured; at += 512, k++)
            expected[k % 2] += Math.Min(512, (long)captured - at);
        Assert.Equal(expected, channels);
        Environment.CurrentDirectory = cwd;
    }

    [Fact]
    public void ScriptRunsToItsEndAndStopsAtAnUnknownKeyword()
    {
        // On the scripting tab (the settings page's FS is not sent)
        Get<TabControl>("m_tabControl").SelectedIndex = 1;
        Connect();
        RichTextBox script = Get<RichTextBox>("m_ScriptingText");
        Button run = Get<Button>("m_ScriptingRun");
        // With %UNIT replaced by FS the first line sends FS, WAITFORREPLY5 waits up to 5 s for
        // ">FS:", then a 0.1 s delay, then VS.
        script.Text = "%UNIT\r\nWAITFORREPLY5 >FS:\r\nDELAY0.1\r\nVS";
        Get<TextBox>("m_ScriptNameA").Text = "%UNIT";
        Get<TextBox>("m_ScriptVarA").Text = "FS";
        Click("m_ScriptingStartStopClick");
        // The reply to FS releases the wait: the script ends well before the wait's 5 s
        Assert.True(WaitFor(() => run.Text == "Start Script", 4000));
        Assert.True(Replied(">VS:1234"));
        Assert.True(Shown().Any(s => s.Contains(">FS:1234")));
        script.Text = "US\r\n%NOSUCH\r\nDIAG";
        Click("m_ScriptingStartStopClick");
        Assert.True(WaitFor(() => run.Text == "Start Script"));
        // The run stops on the unknown keyword and selects it in the editor; US before it was
        // sent, DIAG after it was not.
        Assert.Equal("%NOSUCH", script.SelectedText);
        Assert.True(Replied(">US:1234"));
        Assert.DoesNotContain(Shown(), s => s.Contains(">DIAG:"));
    }

    [Fact]
    public void FeedPortsPostGpsAndAttitude()
    {
        // Port 0 lets the system pick a free port, read back from LocalEndpoint.
        TcpListener feed = new TcpListener(IPAddress.Loopback, 0), attitude = new TcpListener(IPAddress.Loopback, 0);
        feed.Start();
        attitude.Start();
        // Accepting starts before connecting so the window's outgoing connection is caught.
        var accepted = feed.AcceptTcpClientAsync();
        Assert.True((bool)Call("ConnectToPort", Details("GPSFEED", ((IPEndPoint)feed.LocalEndpoint).Port), true));
        Assert.True(WaitFor(() => accepted.IsCompleted));
        using (TcpClient c = accepted.Result)
        {
            accepted = attitude.AcceptTcpClientAsync();
            Assert.True((bool)Call("ConnectToPort", Details("ATTITUDE", ((IPEndPoint)attitude.LocalEndpoint).Port), true));
            Assert.True(WaitFor(() => accepted.IsCompleted));
            using (TcpClient a = accepted.Result)
            {
                byte[] gga = System.Text.Encoding.ASCII.GetBytes("$GPGGA,123520,5000.000,N,00100.000,W,1,08,0.9,45.4,M,46.9,M,,*6C\r\n");
                c.GetStream().Write(gga, 0, gga.Length);
                byte[] son = System.Text.Encoding.ASCII.GetBytes("$SON2,1.25,-0.50,271.0\r\n");
                a.GetStream().Write(son, 0, son.Length);
                // Waits for both: a GPS object posted and attitude slot 0 filled.
                Assert.True(WaitFor(() => m_Posted.OfType<CInstrumentTelegramGPS>().Any() && Get<CInstrumentTelegramAttitude[]>("m_AttitudeTelegrams")[0] != null));
            }
        }
        feed.Stop();
        attitude.Stop();
        // NMEA gives longitude as dddmm.mmm, so 00100.000 W is 1 degree 0 minutes west, or -1.0,
        // compared to 6 decimal places.
        Assert.Equal(-1.0, m_Posted.OfType<CInstrumentTelegramGPS>().First().m_fLong, 6);
        Assert.Equal(271.0, Get<CInstrumentTelegramAttitude[]>("m_AttitudeTelegrams")[0].m_Heading);
    }

    [Fact]
    public void EveryMenuItemOpensItsWindow()
    {
        Connect();
        foreach (string item in new[] { "m_SettingsToolStripMenuItem", "m_BenchTestMenuItem", "m_iWandBenchTestMenuItem", "m_uCOMMBenchTestMenuItem",
            "m_GenericTestMenuItem", "m_PreampTestMenuItem", "m_PingerTrackingStripMenuItem", "m_PassiveTrackerStripMenuItem", "m_PoleFlapToolStripMenuItem",
            "m_AttitudeDisplayStripMenuItem", "m_BootLoaderToolStripMenuItem", "m_InterferenceToolToolStripMenuItem", "m_RotationToolToolStripMenuItem",
            "m_RepeatabilityToolToolStripMenuItem", "m_ShowRadarToolStripMenuItem", "m_ShowAdmittanceTool", "m_ShowAccuracyTool",
            "m_ShowGenericDisplay", "m_ShowTelemTool", "m_ShowUSBLToolStripMenuItem", "acousticReplayViaEthernetToolStripMenuItem", "m_ShowHPTPreferences", "m_AboutMenuItem" })
        {
            // A snapshot of the forms already open; any form not in it was opened by this menu
            // item.
            Form[] open = Application.OpenForms.Cast<Form>().ToArray();
            bool bOpened = false;
            // A window shown modally is closed from inside its own message loop
            using (var close = new System.Windows.Forms.Timer { Interval = 300, Enabled = true })
            {
                close.Tick += (o, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Except(open).ToArray())
                    {
                        bOpened = true;
                        f.Close();
                    }
                };
                Get<ToolStripMenuItem>(item).PerformClick();
                Assert.True(WaitFor(() => bOpened, 5000), item);
            }
        }
    }

    // NSH menu: Connect adds a hub controller to the port factory (the stand-in hub never reports connected);
    // unticking Auto Connect drops it, and the tick is kept in the settings.
    [Fact]
    public void NshMenuAddsHubControllerAndAutoConnectUntickDropsIt()
    {
        CommsFactoryInterface comms = Get<CommsFactoryInterface>("m_CommsFactoryInterface");
        Ixmebex.Communication.CommunicationFactory factory = Get<Ixmebex.Communication.CommunicationFactory>(comms, "m_CommsFactory");
        ToolStripMenuItem auto = Get<ToolStripMenuItem>("AuotNSHConnectionToolStripMenuItem");
        // Ticked first so the later click is sure to untick it.
        if (!auto.Checked)
            auto.PerformClick();
        Get<ToolStripMenuItem>("connectToolStripMenuItem").PerformClick();
        // Clicked twice, yet only one hub controller must be added.
        Get<ToolStripMenuItem>("connectToolStripMenuItem").PerformClick();
        Assert.Single(factory.GetControllers().OfType<Ixmebex.Communication.INavigationController>());
        Assert.False(comms.IsNSHConnected());
        auto.PerformClick();
        Assert.Empty(factory.GetControllers().OfType<Ixmebex.Communication.INavigationController>());
        // Unticking both removes the controller and clears the saved setting.
        Assert.False(Get<HPTTerminalSettings>("m_TerminalSettings").mb_AutoConnectNSH);
    }

    // Utilities: a GGA log becomes UTM CSV and KML beside it; a reply log loses its SXC fields.
    [Fact]
    public void UtilitiesConvertGgaLogAndStripSxc()
    {
        string log = Path.Combine(m_szDir, "track.txt");
        File.WriteAllLines(log, new[] { "$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,", "noise", "$GPGGA,123520,4807.048,N,01131.010,E,1,08,0.9,545.0,M,46.9,M,," });
        string replies = Path.Combine(m_szDir, "replies.txt");
        File.WriteAllLines(replies, new[] { ">SP:IR1201,R130,[XC0.8,SXC2;1;0.5;0.1;0.4;0.2,SNR20]", ">SP:IR1202,[XC0.7,SXC2;1;0.3;0.2;0.1;0.6]", "SXC at the start stays" });
        // The lambda reads chosen each time it is called, so changing chosen between the two
        // clicks gives each handler its own file.
        string chosen = log;
        using (AnswerModals(() => chosen))
        {
            string cwd = Environment.CurrentDirectory; // the file dialog moves it
            Click("m_convertNMEAGGALogToklmClick");
            chosen = replies;
            Click("RemoveSXCClick");
            Environment.CurrentDirectory = cwd;
        }
        string[] csv = File.ReadAllLines(Path.Combine(m_szDir, "trackUTMGPS Output.csv"));
        // Two rows for the two GGA lines; the "noise" line gives none.
        Assert.Equal(2, csv.Length);
        Assert.All(csv, l => Assert.Contains(",UTMNorth", l));
        // 01131.000 E is 11 degrees 31 minutes, about 11.5167, so the KML holds "11.5".
        Assert.Contains("11.5", File.ReadAllText(Path.Combine(m_szDir, "track.kml")));
        // Each SXC field is cut up to the next comma or bracket, leaving an empty field; a line
        // that only starts with "SXC" is unchanged.
        Assert.Equal(new[] { ">SP:IR1201,R130,[XC0.8,,SNR20]", ">SP:IR1202,[XC0.7,]", "SXC at the start stays" }, File.ReadAllLines(Path.Combine(m_szDir, "repliesNoSXC.txt")));
    }
}
