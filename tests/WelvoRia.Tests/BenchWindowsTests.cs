/*
 * Drives the program's bench, analysis, scripting and admittance windows over a TCP link to a
 * separate unit process, then checks what the windows show, log or store. The constructor starts
 * that process, connects a CPortConnection to it on the loopback address and subscribes a router,
 * so any telegram a window posts to the event mediator goes out on the link; Dispose takes the
 * router off before closing the port and killing the process. Helpers read non-public fields by
 * reflection, answer modal dialogs from a WinForms timer, run steps inside a modal window, and
 * write an MPDB file whose stored results the tests read back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ixmebex.Communication;
using Ixmebex_6G_Terminal_System;
using Mpdb.Client;
using WelvoRia;
using Xunit;
using static TestUnit;

// Program part 001: bench and analysis windows driven against the stand-in unit.
[Collection("Forms")]
public class BenchWindowsTests : IDisposable
{
    private readonly Process m_Unit;
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own directory for
    /// settings, MPDB, scripts, logs and CSV files.
    /// </summary>
    private readonly string m_szDir = Path.Combine(Path.GetTempPath(), "benchwindows" + Guid.NewGuid().ToString("N"));
    private readonly CommsFactoryInterface m_Factory = new CommsFactoryInterface();
    private readonly CPortConnection m_Port;
    private readonly MediatedEventHandler m_Router;

    public BenchWindowsTests()
    {
        // Raising the pool's minimum lets up to 32 worker and 32 I/O threads start at once,
        // without the pool's gradual thread injection.
        ThreadPool.SetMinThreads(32, 32);
        TestImages.EnsureProgramImages();
        Directory.CreateDirectory(m_szDir);
        m_Unit = TestUnit.Start(out int nPort);
        string szAddress = "127.0.0.1:" + nPort;
        ICommunicationDevice dev = m_Factory.ConnectToPort(szAddress);
        // The device must report CONNECTED before the CPortConnection is built on it and asked to
        // connect.
        Assert.True(WaitFor(() => dev.Connected == ConnectionStatus.CONNECTED));
        m_Port = new CPortConnection(dev, false, m_Factory, szAddress, CPortConnectionType.PORT_TYPE_GENERIC, "", new CPortConnectionDetails(), false, false, Path.Combine(m_szDir, "settings.xml"), "p");
        Assert.True(m_Port.Connect());
        // The main window's part: commands for the current port, or a named one, go out on the link.
        m_Router = (id, o) => { CCommsTelegram t = (CCommsTelegram)o; (t.m_PortConnection ?? m_Port).Write(t.m_Text, null, true, false); };
        CEventMediator.GetInstance().SubscribeToEvent(m_Router, CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT);
        CEventMediator.GetInstance().SubscribeToEvent(m_Router, CMediatorEvent.EVENT_SEND_TELEGRAM);
    }

    public void Dispose()
    {
        // The router is unsubscribed before the port closes, so no later telegram from a window
        // still open is written to a closed port.
        CEventMediator.GetInstance().UnSubscribeToEvent(m_Router, CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT);
        CEventMediator.GetInstance().UnSubscribeToEvent(m_Router, CMediatorEvent.EVENT_SEND_TELEGRAM);
        m_Port.Close();
        m_Unit.Kill();
    }


    /// <summary>
    /// GetField searches the runtime type only, so a private field declared on a base class is not
    /// found; an unknown name gives null and the GetValue call then throws.
    /// </summary>
    private static T F<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    /// <summary>
    /// Lists every descendant depth first, each child before its own children; the control passed
    /// in is not included.
    /// </summary>
    private static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

    // Answers the next modal dialogs (message boxes, file dialogs) as an operator would: each
    // action gets the newest open form once it is not one of the forms open now.
    private static void Answer(params Action<Form>[] actions)
    {
        // The snapshot is taken before the timer starts, so the window under test and any other
        // form already open is never answered.
        var known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
        var queue = new Queue<Action<Form>>(actions);
        var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            // OpenForms keeps opening order, so the last unknown visible form is the newest
            // dialog; a dialog not yet visible is left for a later tick.
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => !known.Contains(x) && x.Visible);
            if (f == null) return;
            known.Add(f);
            // One action per new dialog, in order: Answer(Click("OK"), Click("OK")) answers two
            // message boxes one after the other, then the timer is disposed and later dialogs are
            // left alone.
            queue.Dequeue()(f);
            if (queue.Count == 0) timer.Dispose();
        };
        timer.Start();
    }

    /// <summary>
    /// Mnemonic ampersands are stripped before comparing, so a button captioned "&amp;Yes" matches
    /// "Yes".
    /// </summary>
    private static Action<Form> Click(string szText) => f => All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == szText).PerformClick();

    private static Action<Form> ChooseFile(string szPath) => f =>
    {
        // The last combo box in the dialog is taken as the file name box; the path typed there is
        // then confirmed by whichever of Open or Save the dialog has.
        Control name = All(f).Last(c => c.GetType() == typeof(ComboBox));
        name.Text = szPath;
        All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save").PerformClick();
    };

    // Opens a modal window as the program does, runs the operator's steps once it shows, then closes it.
    private static void RunModal<T>(Action open, Action<T> steps) where T : Form
    {
        // Steps run on the UI thread inside a timer tick, so an exception is kept here and
        // rethrown only after open() has returned.
        Exception error = null;
        var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += delegate
        {
            T win = Application.OpenForms.OfType<T>().FirstOrDefault();
            if (win == null) return;
            // Stopping the timer before the steps runs them once, even if they pump messages and
            // take longer than a tick.
            timer.Stop();
            // Closing in finally ends the window even when a step throws, so open() can return and
            // the error can be rethrown.
            try { steps(win); } catch (Exception ex) { error = ex; } finally { win.Close(); }
        };
        // The timer starts before open() so that its ticks can find the window while open() is
        // still running.
        timer.Start();
        open();
        timer.Dispose();
        if (error != null) throw new Exception("operator", error);
    }

    // The MPDB stand-in holding the unit's assembly (1234-007) and a bench procedure of tests "number[:lower:upper]".
    private MpdbClient Store(string szDrawing, string szProcedure, params string[] tests)
    {
        // Each test is padded with ":0:1" before splitting: "8.01:50:150" gives limits 50 and 150,
        // while "2.01" gives 0 and 1; test Uids count up from 100.
        File.WriteAllText(Path.Combine(m_szDir, "mpdb.xml"), $"<Mpdb><Assembly SerialNumber='1234-007' Drawing='{szDrawing}'/><TestProcedure Uid='1' Name='{szProcedure}' Revision='1'>"
            + string.Concat(tests.Select((t, i) => { string[] f = (t + ":0:1").Split(':'); return $"<Test Uid='{100 + i}' Number='{f[0]}' Lower='{f[1]}' Upper='{f[2]}'/>"; }))
            + "</TestProcedure></Mpdb>");
        return new MpdbClient(m_szDir);
    }

    private static DataRow Result(MpdbClient mpdb, string szTest)
    {
        // Reads the stored results of procedure Uid 1, the one Store writes; Single throws if the
        // test has no row or more than one.
        Assert.True(mpdb.GetLocalResultsDataTable(1, out DataTable dt));
        return dt.Rows.Cast<DataRow>().Single(r => (string)r["test_number"] == szTest);
    }

    [Fact]
    public void IWandBenchJudgesAndStoresCurrentTests()
    {
        // Limits 50–150 mA for screen-on current and 1–20 for powered-down current, so 95 passes
        // and 40 fails.
        MpdbClient mpdb = Store("8315-000-01", "BT-8315-000-01", "8.01:50:150", "8.02:1:20");
        CiWandBenchTest bench = null;
        RunModal<CiWandBenchTest>(() => new CiWandBenchTest(new[] { m_Port, null }, mpdb), win =>
        {
            bench = win;
            Answer(Click("OK"), Click("OK"));    // only one port open: no USB test; then the Bluetooth button's instruction
            F<TextBox>(win, "m_User").Text = "ABC";
            F<Button>(win, "m_GetSerialNumber").PerformClick();
            Assert.True(WaitFor(() => F<GroupBox>(win, "m_CurrentTestsGroupBox").Enabled));
            F<NumericUpDown>(win, "m_CurrentScreenOn").Value = 95;
            F<NumericUpDown>(win, "m_CurrentPoweredDown").Value = 40;
            F<Button>(win, "m_CurrentTestsUpdate").PerformClick();
            Assert.Equal("PASS", F<Label>(win, "m_CurrentScreenOnPassFail").Text);
            Assert.Equal("FAIL", F<Label>(win, "m_CurrentPoweredDownPassFail").Text);
            F<Button>(win, "m_BlueTooth").PerformClick();
        });
        // Closed, the window is no longer called by the Bluetooth discovery that goes on for other windows.
        Action listeners = F<Action>(BthWrapper.DiscoveryComponent.getInstance(), "actDeviceListUpdated");
        Assert.DoesNotContain(bench, listeners == null ? new object[0] : listeners.GetInvocationList().Select(d => d.Target));
        // BluetoothTests presses the button first in its process: a new singleton stands for that.
        typeof(BthWrapper.DiscoveryComponent).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Activator.CreateInstance(typeof(BthWrapper.DiscoveryComponent), true));
        DataRow on = Result(mpdb, "8.01"), down = Result(mpdb, "8.02");
        // The stored row carries the serial from the MPDB assembly, the numeric value and its text
        // with units, and the user typed in.
        Assert.Equal(new object[] { "1234-007", true, 95.0, "95.0 mA", "ABC" }, new[] { on["serial_number"], on["pass"], on["value"], on["result_text"], on["user"] });
        Assert.Equal(false, down["pass"]);
    }

    [Fact]
    public void UCommBenchStoresIdentityAndLoopbackResults()
    {
        // With no limits given, each of these tests is stored with lower 0 and upper 1.
        MpdbClient mpdb = Store("8260-000-01", "BT-8260-000-3131", "2.01", "2.02", "3.02");
        RunModal<CuCOMMBenchTest>(() => new CuCOMMBenchTest(new[] { m_Port, null }, mpdb), win =>
        {
            F<TextBox>(win, "m_User").Text = "ABC";
            F<Button>(win, "m_GetSerialNumber").PerformClick();
            // The FS reply gives the address the loopback ranges to.
            Assert.True(WaitFor(() => F<TextBox>(win, "m_LoopbackTestAddress").Text == "1234"));
            F<Button>(win, "m_LoopbackTest").PerformClick();
            Assert.True(WaitFor(() => F<Label>(win, "m_LoopbackTestPassFail").Text == "PASS"));
            // The window's timer sends LBK:0 next; closed before that, it would still send it into the next test.
            Assert.True(WaitFor(() => !F<bool>(win, "m_bSendLBKOff")));
        });
        // Test 2.01 stores the unit's UID, 0x00A1B2C3, as eight hex digits.
        Assert.Equal("00A1B2C3", Result(mpdb, "2.01")["result_text"]);
        // 136.0 is the unit's LoopbackTime, returned in its MR reply.
        Assert.Equal(new object[] { true, ">MR:1234,RT136.0" }, new[] { Result(mpdb, "3.02")["pass"], Result(mpdb, "3.02")["result_text"] });
    }

    [Fact]
    public void UsblAnalyserWorksOutElementPhasesFromSxcAndLogsThem()
    {
        // Five elements, 24 lags peaking at lag 12, each element at its own phase (radians).
        double[] phases = { 0.0, 0.5, 1.0, -0.5, 2.0 };
        // For each of the five elements, 24 lags with magnitude 12 − |k − 12| (0 at lag 0, 12 at
        // lag 12) and the element's phase at every lag: 5 × 24 × 2 = 240 numbers after "SXC5;24".
        string sxc = "SXC5;24;" + string.Join(";", phases.SelectMany(p => Enumerable.Range(0, 24).SelectMany(k => new[] { (12 - Math.Abs(k - 12)) * Math.Cos(p), (12 - Math.Abs(k - 12)) * Math.Sin(p) }))
            .Select(v => v.ToString("0.00000", CultureInfo.InvariantCulture)));
        CUSBLSignalAnalyser win = new CUSBLSignalAnalyser(null, new CUnitSettings(), 1500);
        F<ComboBox>(win, "m_BandCombo").Text = "MF";
        CheckBox log = F<CheckBox>(win, "m_bLogToFile");
        MethodInfo click = typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic);
        // Invoking the protected OnClick acts as a user click on the check box; this one turns
        // logging on before the telegram, and the second call after it turns it off again.
        click.Invoke(log, new object[] { EventArgs.Empty });
        string szLog = ((FileStream)F<StreamWriter>(win, "m_StreamWriter").BaseStream).Name;
        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_RECEIVED_TELEGRAM,
            new CCommsTelegram(">SP:IR1201;R130;KX3.92;KY5.23;QB0.010[XC90;88;87;86;85,SNR27;26;25;24;23,DBV-22;-22;-22;-22;-22," + sxc + "]"));
        click.Invoke(log, new object[] { EventArgs.Empty });
        Assert.Equal("IR1201", F<ComboBox>(win, "m_UnitSelect").Text);
        Assert.Contains(F<ListView>(win, "m_DebugList").Items.Cast<ListViewItem>(), i => i.Text == "XC E" && i.SubItems[1].Text == "85.00");
        string[] fields = File.ReadAllLines(szLog).Last().Split(',');
        Assert.Equal("IR1201", fields[1]);
        // The last five fields of the newest log line must give back the phases that built the SXC
        // block.
        Assert.Equal(phases, fields.Skip(fields.Length - 5).Select(f => double.Parse(f, CultureInfo.InvariantCulture)));
        // On the link, with SXC diagnostics on and the band left at AUTO: every beacon of the unit's SP reply is listed.
        F<ComboBox>(win, "m_BandCombo").Text = "AUTO";
        // DIAG with SXC makes the unit append SXC data inside each fix's brackets; SP with no
        // argument returns a fix for every beacon in BeaconPositions: 1201, 1302 and 5510.
        m_Port.Write("DIAG:XC,SXC", null, true, false);
        m_Port.Write("SP", null, true, false);
        ComboBox units = F<ComboBox>(win, "m_UnitSelect");
        Assert.True(WaitFor(() => units.Items.Count == 3));
        Assert.Equal(new[] { "IR1201", "IR1302", "IR5510" }, units.Items.Cast<string>());
        win.Close();
        Assert.False(HeldByMediator(win));
    }

    [Fact]
    public void BeaconSettingsViewShowsTheUnitsSettings()
    {
        // LG and SPL are changed on the unit first, so the view must show the new values; TAT
        // keeps its default of 80.
        m_Port.Write("CS:LG35,SPL190", null, true, false);
        Form host = new Form();
        CBeaconSettingsView view = new CBeaconSettingsView();
        host.Controls.Add(view);
        host.Show();
        F<Button>(view, "m_GetSettings").PerformClick();
        Assert.True(WaitFor(() => F<TextBox>(view, "m_Gain").Text == "35dB" && F<TextBox>(view, "m_UID").Text != ""));
        Assert.Equal(35, view.GetCurrentGain());
        Assert.Equal(new[] { "1234", "190dB", "80ms" }, new[] { "m_Address", "m_SPL", "m_TAT" }.Select(n => F<TextBox>(view, n).Text));
        host.Close();
        Assert.False(HeldByMediator(view));
    }

    [Fact]
    public void ScriptingToolRunsScriptAndWritesResultsFile()
    {
        string script = Path.Combine(m_szDir, "battery.txt");
        // The comment line is not listed, leaving four rows. LABEL passes; battery left is 100 ×
        // (14 − 2.1) / 14 = 85 percent, above 50; DELAY has no result; the depth rating 3000 is
        // not above 5000.
        File.WriteAllLines(script, new[]
        {
            "; battery check",
            "LABEL,Start",
            "TEST,Battery,TXPORT1,VS,RXPORT1,WAIT3,FAILED,,,,,>VS:,LEFT>50",
            "DELAY,WAIT1",
            "TEST,Depth,TXPORT1,US,RXPORT1,WAIT3,FAILED,,,,,DR>5000",
        });
        CGenericTest tool = new CGenericTest(new[] { m_Port, null, null, null, null, null }, m_szDir);
        tool.Show();
        Answer(ChooseFile(script));
        F<Button>(tool, "m_LoadScript").PerformClick();
        ListView list = F<ListView>(tool, "m_ScriptList");
        Assert.Equal(4, list.Items.Count);
        F<CheckBox>(tool, "m_LogResults").Checked = true;
        F<Button>(tool, "m_RunScript").PerformClick();
        Assert.True(WaitFor(() => F<Button>(tool, "m_RunScript").Text == "Run Script"));
        Assert.Equal(new[] { "Passed", "Passed", "", "Failed" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
        Assert.Equal("Failed", F<TextBox>(tool, "m_TotalPassFailText").Text);
        // Single fails if the run wrote no results file matching the script's name, or wrote more
        // than one.
        string[] log = File.ReadAllLines(Directory.GetFiles(m_szDir, "battery*Results.txt").Single());
        Assert.Contains(log, l => l.EndsWith(",2,Battery,Passed,"));
        Assert.Contains(log, l => l.EndsWith(",3,Depth,Failed,CONDITION NOT MET"));
        tool.Close();
    }

    // Receive rules ahead of the port's command, judged on a decimal reading: the 3.3 V rail reads 3.31
    [Fact]
    public void ScriptingToolJudgesDecimalConditionWithRulesBeforeCommand()
    {
        string script = Path.Combine(m_szDir, "rails.txt");
        File.WriteAllLines(script, new[] { "TEST,Rails,RXPORT1,WAIT3,FAILED,,,,,3V3>3.3,TXPORT1,PSU" });
        CGenericTest tool = new CGenericTest(new[] { m_Port, null, null, null, null, null }, m_szDir);
        tool.Show();
        Answer(ChooseFile(script));
        F<Button>(tool, "m_LoadScript").PerformClick();
        F<Button>(tool, "m_RunScript").PerformClick();
        Assert.True(WaitFor(() => F<Button>(tool, "m_RunScript").Text == "Run Script"));
        Assert.Equal("Passed", F<ListView>(tool, "m_ScriptList").Items[0].SubItems[2].Text);
        tool.Close();
    }

    [Fact]
    public void AdmittanceSweepFillsTablesAndSavesCsv()
    {
        string csv = Path.Combine(m_szDir, "adm.csv");
        CAdmittanceTool tool = new CAdmittanceTool(false, new MpdbClient(m_szDir), true);
        F<ComboBox>(tool, "m_Hardware").Text = "HPT Test (Type 8142)";
        // The first dialog is confirmed with Yes and the second is given the CSV path to save to.
        Answer(Click("Yes"), ChooseFile(csv));
        F<Button>(tool, "m_Run").PerformClick();
        Assert.True(WaitFor(() => File.Exists(csv) && F<Button>(tool, "m_Run").Text == "Calibrate", 60000));
        ListView built = F<ListView>(tool, "m_BuildResultsTable"), measured = F<ListView>(tool, "m_ResultsTable");
        Assert.Equal("ABCDE", string.Concat(built.Items.Cast<ListViewItem>().Select(i => i.Text)));
        Assert.Equal(5, measured.Items.Count);
        // Serial and batch come from the unit's ArraySerial 4321 and ArrayBatch 5.
        Assert.Equal("4321-5", F<TextBox>(tool, "m_SerialNumber").Text);
        // 37.5 is the unit's CpuTemperature.
        Assert.Equal("37.5", F<TextBox>(tool, "m_CalTemperature").Text);
        // Element C was built at 340 pF and now models 330 pF, so its as-built and measured rows
        // differ in this column.
        Assert.NotEqual(built.Items[2].SubItems[2].Text, measured.Items[2].SubItems[2].Text);
        string[] lines = File.ReadAllLines(csv);
        Assert.Equal("SN 4321-5", lines[1]);
        Assert.Equal(5, lines.Count(l => l.StartsWith(">ADMM:E")));
        int header = Array.IndexOf(lines, "Frequency" + string.Concat(Enumerable.Repeat(",Conductance,Susceptance", 5)));
        // One data row per sweep step: AdmSteps is 512 and AdmStart is 30000 Hz.
        Assert.Equal(512, lines.Length - header - 1);
        Assert.StartsWith("30000.000000,", lines[header + 1]);
        Assert.Equal(12, lines[header + 1].Split(',').Length);
        tool.Close();
    }

    [Fact]
    public void AdmittanceTestBoxRunJudgesElementsOverI2C()
    {
        string csv = Path.Combine(m_szDir, "box.csv");
        CAdmittanceTool tool = new CAdmittanceTool(false, new MpdbClient(m_szDir), true);
        F<ComboBox>(tool, "m_Hardware").Text = "HPT Admittance test box (8209-149)";
        Answer(Click("Yes"), ChooseFile(csv));
        F<Button>(tool, "m_Run").PerformClick();
        Assert.True(WaitFor(() => File.Exists(csv) && F<Button>(tool, "m_Run").Text == "Calibrate", 60000));
        ListView measured = F<ListView>(tool, "m_ResultsTable");
        Assert.Equal("ABCDE", string.Concat(measured.Items.Cast<ListViewItem>().Select(i => i.Text)));
        // The model's damaged element D fails its capacitance; the others pass loss factor, capacitance and resonance.
        Assert.Equal(new[] { "GGG", "GGG", "GGG", "GOG", "GGG" }, measured.Items.Cast<ListViewItem>()
            .Select(i => string.Concat(i.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(s => s.BackColor == System.Drawing.Color.LightGreen ? "G" : "O"))));
        // 24.5 is the test box's BoxTemperature, not the CPU temperature that the 8142 hardware
        // reads.
        Assert.Equal("24.5", F<TextBox>(tool, "m_CalTemperature").Text);
        Assert.Equal(System.Drawing.Color.LightGreen, F<TextBox>(tool, "m_CalGainFactor").BackColor);
        string[] lines = File.ReadAllLines(csv);
        Assert.Contains(lines, l => l.StartsWith("ADMC:G2.2") && !l.Contains(";F"));
        Assert.Equal(5, lines.Count(l => l.StartsWith("ADMM:E")));
        int header = Array.IndexOf(lines, "Frequency" + string.Concat(Enumerable.Repeat(",Conductance,Susceptance", 5)));
        Assert.Equal(512, lines.Length - header - 1);
        Assert.StartsWith("30000.000000,", lines[header + 1]);
        tool.Close();
    }

    [Fact]
    public void TelemetryWindowCountsDiagnosticsOfAcousticReplies()
    {
        CTelemDisplay telem = new CTelemDisplay();
        // The diagnostics are turned on before the two ALS commands so that both replies carry
        // them.
        m_Port.Write("DIAG:XC,SNR,DBV,TEL", null, true, false);
        m_Port.Write("ALS:5;W1;W2", null, true, false);
        m_Port.Write("ALS:5;W1;W2", null, true, false);
        // Two replies of two good data blocks each, at 6 bytes a block for RPSKv2_200.
        Assert.True(WaitFor(() => F<TextBox>(telem, "m_TotalPackets").Text == "Total Data Frames OK =4"));
        // Four good frames at 6 bytes each make 24 bytes.
        Assert.Equal("Total Bytes Received =24", F<TextBox>(telem, "m_TotalBytes").Text);
        Assert.Contains(F<ListView>(telem, "m_DebugList").Items.Cast<ListViewItem>(), i => i.Text == "SNR" && i.SubItems[1].Text == "24");
        telem.Close();
        Assert.False(HeldByMediator(telem));
    }

    [Fact]
    public void GenericDataViewAveragesFieldOfReplies()
    {
        CGenericDataView view = new CGenericDataView();
        // LEFT reads the battery left from VS replies: 100 × (14 − 2.1) / 14 = 85, checked with
        // StartsWith so a small rise in BatteryUsed still matches.
        F<TextBox>(view, "m_Field1").Text = "LEFT";
        F<TextBox>(view, "m_Field2").Enabled = false;
        F<TextBox>(view, "m_Field3").Enabled = false;
        m_Port.Write("VS", null, true, false);
        m_Port.Write("VS", null, true, false);
        Assert.True(WaitFor(() => F<TextBox>(view, "m_Field1Average").Text.StartsWith("85")));
        view.Close();
        Assert.False(HeldByMediator(view));
    }
}
