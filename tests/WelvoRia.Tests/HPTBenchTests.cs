using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Ixmebex.Communication;
using Ixmebex_6G_Terminal_System;
using Mpdb.Client;
using WelvoRia;
using Xunit;
using static TestUnit;

// Program part 001: the HPT bench test window driven against the stand-in unit and the MPDB stand-in.
[Collection("Forms")]
public class HPTBenchTests : IDisposable
{
    private readonly Process m_Unit;
    private readonly int m_nPort;
    private readonly string m_szDir = Path.Combine(Path.GetTempPath(), "hptbench" + Guid.NewGuid().ToString("N"));
    private readonly CommsFactoryInterface m_Factory = new CommsFactoryInterface();

    public HPTBenchTests()
    {
        ThreadPool.SetMinThreads(32, 32);
        TestImages.EnsureProgramImages();
        Directory.CreateDirectory(m_szDir);
        m_Unit = TestUnit.Start(out m_nPort);
    }

    public void Dispose()
    {
        m_Unit.Kill();
    }


    private static T F<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    // The store the window reads: the unit's assembly, the bench procedure with its limits
    // (noise A from noiseLowA, any extra tests), calibrated transducers.
    private MpdbClient Store(double noiseLowA, string[] extra)
    {
        string[] tests = { "1.05", "1.1", "1.2", "1.3", "1.3a", "1.4", "1.5", "1.6", "1.8", "1.9", "1.10", "1.11", "1.12", "6.0:3.2:3.5", "6.1:4.7:5.2",
            "6.2:-5.27:-4.8", "6.3", "6.4", "6.5", "6.6", "2.0", "2.11:" + noiseLowA + ":100", "2.12:5:100", "2.13:5:100", "2.14:5:100", "2.15:5:100", "2.16", "2.17", "2.1:-210:-190", "3.0", "3.1", "4.0", "4.1" };
        string xml = "<Mpdb><Assembly SerialNumber='1234-007' Drawing='8142-000-01'/><TestProcedure Uid='1' Name='BT-8142-000-01' Revision='1'>"
            + string.Concat(tests.Concat(extra).Select((t, i) => { string[] f = (t + ":0:1").Split(':'); return $"<Test Uid='{100 + i}' Number='{f[0]}' Lower='{f[1]}' Upper='{f[2]}'/>"; }))
            + "</TestProcedure>" + string.Concat(new[] { "eHydrophone", "eProjectorLMI" }.SelectMany(t => new[] { $"<Transducer Name='{t}1' Type='{t}' Calibration='-200'/>", $"<Transducer Name='{t}2' Type='{t}' Calibration='140'/>" }))
            + "</Mpdb>";
        File.WriteAllText(Path.Combine(m_szDir, "mpdb.xml"), xml);
        return new MpdbClient(m_szDir);
    }

    // Opens the window as the main window does (modal, on the port to the unit), identifies the
    // unit, runs the bench chain to its end and saves the report; gives the last stored results.
    private DataTable RunBenchChain(double noiseLowA, out string pdf, out string status, Action<CHPTBenchTest> tank = null, params string[] extra)
    {
        ICommunicationDevice dev = m_Factory.ConnectToPort("127.0.0.1:" + m_nPort);
        Assert.True(WaitFor(() => dev.Connected == ConnectionStatus.CONNECTED, 60000));
        CPortConnection pc = new CPortConnection(dev, false, m_Factory, "127.0.0.1:" + m_nPort, CPortConnectionType.PORT_TYPE_GENERIC, "", new CPortConnectionDetails(), false, false, Path.Combine(m_szDir, "settings.xml"), "p");
        Assert.True(pc.Connect());
        // What the main window does with telegrams for the current port.
        MediatedEventHandler send = (id, o) => pc.Write(((CCommsTelegram)o).m_Text, null, true, false);
        CEventMediator.GetInstance().SubscribeToEvent(send, CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT);
        // The tank's pinger: over TCP its ping is the BR command on the link (the main window pulses RTS on a serial CALTX port).
        CEventMediator.GetInstance().SubscribeToEvent(send, CMediatorEvent.EVENT_SEND_TELEGRAM_CAL_TX_PORTS);
        MpdbClient mpdb = Store(noiseLowA, extra);
        // The operator: heard the pulses (Yes), does not retry a failed noise test (the warning: No), does not
        // save the admittance results (No), takes note of any other message (OK), cancels any file dialog, and
        // closes the admittance tool once nothing is open over it.
        System.Windows.Forms.Timer operatorTimer = new System.Windows.Forms.Timer { Interval = 300 };
        operatorTimer.Tick += delegate
        {
            // Nothing may be open yet while the window is being built
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault();
            if (f == null) return;
            string[] answers = f.Text == "Warning" || f.Text == "Message" ? new[] { "No" } : f.GetType().Name.Contains("MessageBox") ? new[] { "Yes", "OK" } : new[] { "Cancel" };
            Button b = answers.Select(a => f.Controls.OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == a)).FirstOrDefault(x => x != null);
            if (f is CAdmittanceTool) f.Close();
            else if (!(f is CHPTBenchTest) && b != null) b.PerformClick();
        };
        Exception error = null;
        string szPdf = Path.Combine(m_szDir, "BenchTest1234-007"), szStatus = null;
        System.Windows.Forms.Timer driver = new System.Windows.Forms.Timer { Interval = 200 };
        driver.Tick += delegate
        {
            // Not from inside a message box's loop (the window's first reply opens one): the steps below
            // wait for replies that the box's handler holds up until it returns.
            if (Application.OpenForms.Cast<Form>().Any(f => f.Modal && !(f is CHPTBenchTest))) return;
            driver.Stop();
            CHPTBenchTest win = Application.OpenForms.OfType<CHPTBenchTest>().Single();
            try
            {
                F<TextBox>(win, "m_User").Text = "ABC";
                F<Button>(win, "m_GetSerialNumber").PerformClick();
                Assert.True(WaitFor(() => F<TextBox>(win, "m_DrawingNo").Text == "8142-000-01", 60000), "drawing");
                Assert.Equal("BT-8142-000-01", F<TextBox>(win, "m_TPText").Text);
                Assert.True(F<TabPage>(win, "m_TabTankTest").Enabled, "tank");
                Assert.Equal(new[] { "eHydrophone1" }, F<ComboBox>(win, "m_TxSourceHydrophone").Items.Cast<string>());
                CheckBox update = F<CheckBox>(win, "m_UpdateMPDB");
                Assert.True(update.Enabled, "update");
                update.Checked = true;
                F<Button>(win, "m_TestOne").PerformClick();
                Assert.True(WaitFor(() => F<bool>(win, "mb_ReadyToSave"), 60000), F<TextBox>(win, "m_Status").Text);
                tank?.Invoke(win);
                typeof(CHPTBenchTest).GetMethod("SavePDFReport", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(win, new object[] { szPdf });
                szStatus = F<TextBox>(win, "m_Status").Text;
            }
            catch (Exception ex) { error = ex; }
            finally { win.Close(); }
        };
        try
        {
            operatorTimer.Start();
            driver.Start();
            new CHPTBenchTest(new[] { pc }, mpdb);
        }
        finally
        {
            operatorTimer.Stop();
            CEventMediator.GetInstance().UnSubscribeToEvent(send, CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT);
            CEventMediator.GetInstance().UnSubscribeToEvent(send, CMediatorEvent.EVENT_SEND_TELEGRAM_CAL_TX_PORTS);
            pc.Close();
        }
        if (error != null) throw new Exception("bench chain", error);
        Assert.True(mpdb.GetLocalResultsDataTable(1, out DataTable dt));
        pdf = szPdf + ".pdf";
        status = szStatus;
        return dt;
    }

    private static bool? Pass(DataTable dt, string test) => dt.Rows.Cast<DataRow>().Where(r => (string)r["test_number"] == test).Select(r => r["pass"] as bool?).Single();

    [Fact]
    public void BenchChainStoresResultsAndSavesReport()
    {
        // Then the tank Rx test 1 (II101): the unit reports each of the pinger's pings; 10 of 10 pass at the level
        // the projector (TVR -200 dB) gives at 2.828 V pk-pk and 1 m.
        DataTable dt = RunBenchChain(5, out string pdf, out string status, win =>
        {
            F<TabControl>(win, "m_TabControl").SelectedTab = F<TabPage>(win, "m_TabTankTest");
            F<TabControl>(win, "tabControl1").SelectedIndex = 1;
            Assert.True(WaitFor(() => F<ProgressBar>(win, "m_TankTestRxProgress").Value == 100, 30000));
            F<NumericUpDown>(win, "m_RxSensProjectorVoltage").Value = 2.828m;
            F<Button>(win, "m_RxSensUpdateResult").PerformClick();
            Assert.Equal("Passed", F<TextBox>(win, "m_RxSensPassFail").Text);
        });
        Assert.Contains("100% replies", dt.Rows.Cast<DataRow>().Single(r => (string)r["test_number"] == "2.1")["result_text"] as string);
        // Every step of the chain stored its result as a pass (port 2 was not tested).
        Assert.All(dt.Rows.Cast<DataRow>().Where(r => (string)r["test_number"] != "1.05"), r => Assert.True(r["pass"] as bool?, (string)r["test_number"]));
        Assert.Equal("ABC", dt.Rows.Cast<DataRow>().First(r => (string)r["test_number"] == "4.1")["user"]);
        Assert.Contains("Report saved", status);
        byte[] b = File.ReadAllBytes(pdf);
        string text = System.Text.Encoding.ASCII.GetString(b);
        Assert.StartsWith("%PDF", text);
        // The results page and the loopback calibration page.
        Assert.Equal(2, Regex.Matches(text, @"/Type\s*/Page(?!s)").Count);
        // The comms log holds the commands sent as well as the replies
        Assert.Contains("STST:1", File.ReadAllLines(Path.ChangeExtension(pdf, ".txt")));
    }

    [Fact]
    public void NavTestFailedAt12OClockStoresAFail()
    {
        // The beacon is heard at 12 o'clock with a correlation (XC 90) under the procedure's lower limit of 95.
        DataTable dt = RunBenchChain(5, out _, out _, win =>
        {
            F<TabControl>(win, "m_TabControl").SelectedTab = F<TabPage>(win, "m_TabTankTest");
            F<TabControl>(win, "tabControl1").SelectedIndex = 3;
            Assert.True(WaitFor(() => F<TextBox>(win, "m_NavXC").Text == "90", 30000));
            F<Button>(win, "m_NavConfirmTest1").PerformClick();
            Assert.Equal("Fail", F<TextBox>(win, "m_NavTest1PassFail").Text);
        }, "3.11", "3.12:95:100", "3.13:0:100", "3.14:-100:0");
        Assert.False(Pass(dt, "3.12"));
        Assert.False(Pass(dt, "3.11"));
    }

    [Fact]
    public void NoiseSpikeBelowProcedureLimitFailsOnlyThatElement()
    {
        // The unit's spike on element A (about 65 dB) is under a lower limit of 90.
        DataTable dt = RunBenchChain(90, out string pdf, out string status);
        Assert.False(Pass(dt, "2.11"));
        Assert.True(Pass(dt, "2.12"));
        // The operator did not retry, so the chain went on to calibration and the reset.
        Assert.True(Pass(dt, "3.0"));
        Assert.True(Pass(dt, "4.1"));
    }
}
