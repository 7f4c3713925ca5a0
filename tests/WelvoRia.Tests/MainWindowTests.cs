using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ixmebex_6G_Terminal_System;
using WelvoRia;
using Xunit;

// Program part 001, main window: the window the constructor builds, linked to the stand-in unit.
[Collection("Forms")]
public class MainWindowTests : IDisposable
{
    private readonly Process m_Unit;
    private readonly int m_nPort;
    private readonly string m_szDir = Path.Combine(Path.GetTempPath(), "p9" + Guid.NewGuid().ToString("N"));
    private CUserTerminal m_Window;

    public MainWindowTests()
    {
        ThreadPool.SetMinThreads(32, 32);
        Directory.CreateDirectory(m_szDir);
        // The settings file goes to the user's application data folder
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_szDir);
        string exe = Path.Combine(Path.GetDirectoryName(typeof(MainWindowTests).Assembly.Location), "UnitSimulator.exe");
        m_Unit = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" 0") { UseShellExecute = false, RedirectStandardOutput = true });
        m_nPort = int.Parse(m_Unit.StandardOutput.ReadLine().Split(':').Last());
        // The window loads its images from beside the program, here the test host
        string szImages = Path.Combine(Application.StartupPath, "images");
        Directory.CreateDirectory(szImages);
        foreach (string f in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(exe), "../../../../001_WelvoRia/images")))
            File.Copy(f, Path.Combine(szImages, Path.GetFileName(f)), true);
        m_Window = Open();
    }

    public void Dispose()
    {
        m_Window.Close();
        m_Unit.Kill();
    }

    private CUserTerminal Open()
    {
        CUserTerminal w = new CUserTerminal();
        w.Show();
        Get<HPTTerminalSettings>(w, "m_TerminalSettings").m_StorageDirectory.Text = m_szDir;
        return w;
    }

    private static T Get<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
    private T Get<T>(string name) => Get<T>(m_Window, name);
    private object Call(string name, params object[] args) =>
        typeof(CUserTerminal).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(m_Window, args);

    private static bool WaitFor(Func<bool> done, int ms = 15000)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (!done() && sw.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(20); }
        return done();
    }

    private CPortConnectionDetails Details(string subType = "GENERIC", int port = 0) => new CPortConnectionDetails
    {
        szCommPortType = "SOCKET", szCommPortIPAddress = "127.0.0.1", szCommPortIPPort = (port == 0 ? m_nPort : port).ToString(),
        szCommPortSUBType = subType, szCommPortDataType = "ASCII", szBaudRate = "9600",
    };

    private void Connect() => Assert.True((bool)Call("ConnectToPort", Details(), true));

    // Lines shown in the current link's comms window
    private string[] Shown()
    {
        ListView view = (ListView)typeof(CSerialCommsDisplay).GetField("m_CommsDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Get<CSerialCommsDisplay[]>("m_pcCommsDisplay")[0]);
        return view.Items.Cast<ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
    }

    private bool Replied(string text, int n = 1) => WaitFor(() => Shown().Count(s => s.Contains(text)) >= n);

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
        Assert.Same(Get<TabPage>("m_TabUnitSettings"), tabs.SelectedTab);
        // Preferences as the user changes them, then the window closes
        HPTTerminalSettings settings = Get<HPTTerminalSettings>("m_TerminalSettings");
        settings.bDisplayReleaseTab = false;
        Get<TextBox>("m_ScriptNameA").Text = "%UNIT";
        m_Window.Close();
        Assert.True(File.Exists(settings.GetSettingsFileName()));
        m_Window = Open();
        Assert.Equal("%UNIT", Get<TextBox>("m_ScriptNameA").Text);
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
        typeof(CUserTerminal).GetField("m_bCustomButtonSetting", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_Window, true);
        Call("TriggerCustomButton", Get<Button>("m_CustomButton5"), 5);
        Assert.Equal("FS", Get<Button>("m_CustomButton5").Text);
        Call("TriggerCustomButton", Get<Button>("m_CustomButton5"), 5);
        Assert.True(Replied(">FS:1234", 2));
        // Lodestar item and unit time
        Get<ToolStripMenuItem>("m_LodestarToolStripMenuItemSaveSystemSettings").PerformClick();
        Assert.True(Replied("SYS SAVE FLASH"));
        Get<Button>("m_SetUnitTime").PerformClick();
        Assert.True(Replied(">TIME:"));
        long nUnit = long.Parse(Shown().Last(s => s.Contains(">TIME:")).Split(':').Last().Trim());
        Assert.InRange(nUnit - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -3, 3);
        Get<Button>("m_Disconnect").PerformClick();
        Assert.Empty(Get<ListView>("m_ConnectionView").Items);
        Assert.Null(Get<CPortConnection[]>("m_PortConnections")[0]);
    }

}
