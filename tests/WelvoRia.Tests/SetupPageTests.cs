/*
 * Drives the unit settings page and the bootloader dialog against the UnitSimulator process that
 * TestUnit.Start launches, one process per test because xUnit builds the class anew for each test
 * and calls Dispose after it. Each test opens its own TCP link through Link, pumps the window
 * messages through WaitFor while the windows talk to the unit, and lets AnswerModals fill in the
 * file and folder dialogs and confirm the message boxes a job opens. A finally block in each test
 * stops the timer, drops the mediator handlers and closes the windows and the link, even when an
 * assertion fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Ixmebex.Communication;
using Ixmebex_6G_Terminal_System;
using WelvoRia;
using Xunit;
using static TestUnit;

// Program part 001: the unit settings page and the bootloader dialog against the stand-in unit.
[Collection("Forms")]
public class SetupPageTests : IDisposable
{
    private readonly Process m_Unit;
    private readonly int m_nPort;
    /// <summary>
    /// A temporary folder per instance, with a 32-hex-digit GUID suffix, so tests never share
    /// files; it holds the S-record image, the settings file and the generated report.
    /// </summary>
    private readonly string m_szDir = Path.Combine(Path.GetTempPath(), "setuppage" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// One factory serves both the device connection and the CPortConnection built on it in Link.
    /// </summary>
    private readonly CommsFactoryInterface m_Factory = new CommsFactoryInterface();

    public SetupPageTests()
    {
        // Raising the pool minimum lets up to 32 queued work items start at once instead of
        // waiting for the pool to add threads gradually.
        ThreadPool.SetMinThreads(32, 32);
        Directory.CreateDirectory(m_szDir);
        // Blocks until the simulator prints its port; m_nPort is set from that line.
        m_Unit = TestUnit.Start(out m_nPort);
        // The images are copied and the working directory is set before any window is built.
        TestImages.EnsureProgramImages();
    }

    /// <summary>
    /// Only the process is ended here; each test closes its own links and windows.
    /// </summary>
    public void Dispose()
    {
        m_Unit.Kill();
    }


    /// <summary>
    /// Walks the base types with DeclaredOnly, because GetField does not return private fields
    /// declared on a base class; a name that is found nowhere gives default(T), which is null for
    /// controls.
    /// </summary>
    private static T Field<T>(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (fi != null) return (T)fi.GetValue(o);
        }
        return default(T);
    }

    // A 256-byte S2 image with an "@(#)" version marker.
    private string MakeSRecord(string version)
    {
        // Byte i holds i & 0x7F, so offsets 0..127 and 128..255 both run 0..127.
        byte[] image = Enumerable.Range(0, 256).Select(i => (byte)(i & 0x7F)).ToArray();
        // The marker plus the version padded to 52 characters makes 56 bytes, which overwrite
        // offsets 16 to 71.
        Encoding.ASCII.GetBytes("@(#)" + version.PadRight(52)).CopyTo(image, 16);
        var sb = new StringBuilder("S00600004844521B\n");
        // One S2 record per 16 bytes, which makes 16 records for the 256-byte image.
        for (int a = 0; a < image.Length; a += 16)
        {
            // The count byte is 20: 3 address bytes, 16 data bytes and 1 checksum byte; the 24-bit
            // address has a zero high byte, so a = 0x20 gives 00 00 20.
            byte[] rec = new byte[] { 20, 0, (byte)(a >> 8), (byte)a }.Concat(image.Skip(a).Take(16)).ToArray();
            // The checksum is the ones' complement of the low byte of the sum of the count,
            // address and data bytes, appended in two hex digits after the hyphen-free hex of the
            // record.
            sb.Append("S2" + BitConverter.ToString(rec).Replace("-", "") + ((0xFF - rec.Sum(b => b)) & 0xFF).ToString("X2") + "\n");
        }
        // The file name is fixed, so a second call overwrites the first image.
        string file = Path.Combine(m_szDir, "app.hex");
        File.WriteAllText(file, sb.Append("S804000000FB\n").ToString());
        return file;
    }

    private CPortConnection Link()
    {
        ICommunicationDevice dev = m_Factory.ConnectToPort("127.0.0.1:" + m_nPort);
        // Connecting is asynchronous, so Connected is polled for up to 20 s.
        Assert.True(WaitFor(() => dev.Connected == ConnectionStatus.CONNECTED));
        CPortConnection pc = new CPortConnection(dev, false, m_Factory, "127.0.0.1:" + m_nPort, CPortConnectionType.PORT_TYPE_GENERIC, "", new CPortConnectionDetails(), false, false, Path.Combine(m_szDir, "settings.xml"), "p");
        // The connection must be open before the caller writes through it.
        Assert.True(pc.Connect());
        return pc;
    }

    [Fact]
    public void BootLoadDialogDownloadsApplicationToUnit()
    {
        CPortConnection pc = Link();
        // Bootloader comms are switched on before the dialog takes the device.
        pc.EnableBootLoaderComms(true);
        string file = MakeSRecord("Test application 3.1.4");
        // As the Tools menu builds it: no break, CHPT (not legacy C55), not USB, 50 ms break, no UNLK.
        CBootLoad boot = new CBootLoad(pc.GetCommsDevice(), false, false, false, 50, false, 115200);
        // Every file dialog gets the image path, and any message box that appears is confirmed
        // with OK.
        System.Windows.Forms.Timer answer = AnswerModals(() => file);
        try
        {
            boot.Show();
            TreeView apps = Field<TreeView>(boot, "m_AppsTree");
            // The dialog fills the tree only after the unit replies, so the test waits for both
            // slots.
            Assert.True(WaitFor(() => apps.Nodes.Count == 2));
            Assert.Equal("Unit application 2.6.0.25", apps.Nodes[0].Text.Trim());
            // The value given as the constructor's last argument is reported back; the legacy test
            // passes 0 and gets 57600.
            Assert.Equal(115200, boot.GetBuadRate());
            apps.SelectedNode = apps.Nodes[1];
            Field<Button>(boot, "m_ProgramSystem").PerformClick();
            // The second slot showing the version written into the marker shows that the image
            // reached the unit and was read back; programming gets up to 60 s.
            Assert.True(WaitFor(() => apps.Nodes.Count == 2 && apps.Nodes[1].Text.Trim() == "Test application 3.1.4", 60000));
        }
        finally
        {
            // The timer is stopped first, so it stops clicking while the dialog closes.
            answer.Stop();
            boot.Close();
            pc.Close();
        }
    }

    // The main window's part: a command for the current port goes to this link.
    private static MediatedEventHandler ToPort(CPortConnection pc)
    {
        // The handler writes each telegram's text to this link; it is returned so the finally
        // block can unsubscribe it from the singleton mediator.
        MediatedEventHandler h = (id, o) => pc.Write(((CCommsTelegram)o).m_Text, null, true, false);
        CEventMediator.GetInstance().SubscribeToEvent(h, CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT);
        return h;
    }

    [Fact]
    public void SettingsPageShowsUnitAndReadsBackChangedSettingAndWritesReport()
    {
        CPortConnection pc = Link();
        MediatedEventHandler h = ToPort(pc);
        CTransponderSetup page = new CTransponderSetup(new HPTTerminalSettings());
        Form host = new Form();
        host.Controls.Add(page);
        System.Windows.Forms.Timer answer = AnswerModals(() => m_szDir);
        try
        {
            host.Show();
            page.ResetTransponderDetails();
            // ResetTransponderDetails starts a chain of queries; it is done once the CS reply is
            // in, an IDS command has been sent and no IDS reply is pending.
            Assert.True(WaitFor(() => page.m_LastCSCommand != null && page.m_nIDSReplyExpected == 0 && page.m_szIDSCommand != null));
            Assert.Equal("1234", Field<Label>(page, "m_AcousticAddress").Text);
            Assert.Equal("00A1B2C3", Field<TextBox>(page, "m_UID").Text);
            Assert.Equal(EUnitType.ETrx12, page.m_eUnitType);
            Assert.Equal("Type = TL123456", Field<Label>(page, "m_BatteryType").Text);
            Assert.Equal("85%", Field<Label>(page, "m_BatteryCapacity").Text);
            // FS lists the unit's sensors (then read by SENS) and its release
            Assert.Equal(new[] { "TEMP", "PRES" }, page.m_LastFSCommand.cSensors.Take(page.m_LastFSCommand.nValidSensors).Select(c => c.szSensorType));
            Assert.Equal(SENSORType.ST_PRESSURE, page.m_LastFSCommand.cSensors[1].eType);
            Assert.Equal(2, page.m_LastSENSCommand.nValidSensors);
            Assert.True(Field<GroupBox>(page, "m_ReleaseGroupBox").Enabled);

            // TAT 80 -> 120 on the page goes to the unit once the refresh is over and is read back.
            ComboBox tat = Field<ComboBox>(page, "m_TATDisplay");
            Assert.Equal("80", tat.Text);
            tat.SelectedItem = "120";
            // Changing the selection stores the value to the unit, and the store is finished when
            // the CS reply shows 120 and m_bStoreToUnit is cleared again.
            Assert.True(WaitFor(() => page.m_LastCSCommand.nTAT == 120 && !page.m_bStoreToUnit, 30000));
            // The refresh reads the value back from the unit, so the 120 checked next comes from
            // the unit and not from the combo box alone.
            Field<Button>(page, "m_Refresh").PerformClick();
            Assert.True(WaitFor(() => page.m_LastCSCommand != null && page.m_szIDSCommand != null));
            Assert.Equal("120", tat.Text);

            // Range test to a beacon the unit tracks: "MR:1201;W1" gets its round-trip time.
            Field<TextBox>(page, "m_RangeAddress").Text = "1201";
            Field<Button>(page, "m_PerformRangeTest").PerformClick();
            Assert.True(WaitFor(() => Field<Label>(page, "m_RangeTestPassFail").Text == "PASS"));

            // The report: two A4 pages in the chosen folder.
            Field<Button>(page, "m_GenerateReport").PerformClick();
            // Single fails on zero or on several matches; the wildcard covers the part of the name
            // inside the parentheses.
            string pdf = Directory.GetFiles(m_szDir, "6G TestReport UID00A1B2C3 (*).pdf").Single();
            string text = Encoding.ASCII.GetString(File.ReadAllBytes(pdf));
            Assert.StartsWith("%PDF", text);
            // The lookahead leaves out the /Pages tree node, so the count is the number of page
            // objects.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(text, @"/Type\s*/Page(?!s)").Count);
        }
        finally
        {
            answer.Stop();
            CEventMediator.GetInstance().UnSubscribeToEvent(h, CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT);
            page.UnsubscribeForCommsReception();
            host.Close();
            pc.Close();
        }
    }

    /// <summary>
    /// Depth-first and recursive: each control comes before its children, so labels nested in group
    /// boxes are included.
    /// </summary>
    private static System.Collections.Generic.IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

    [Fact]
    public void SettingsPageLabelsAreDrawn()
    {
        CTransponderSetup page = new CTransponderSetup(new HPTTerminalSettings());
        Form host = new Form();
        host.Controls.Add(page);
        try
        {
            host.Show();
            // Every caption with text leaves some pixels of its own colour
            foreach (Label l in All(page).OfType<Label>().Where(o => o.Text.Trim().Length > 0))
                using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(l.Width, l.Height))
                {
                    l.DrawToBitmap(b, new System.Drawing.Rectangle(0, 0, l.Width, l.Height));
                    // A label passes when at least one pixel differs from its BackColor; the
                    // label's name is the failure message.
                    Assert.True(Enumerable.Range(0, b.Width * b.Height).Any(i => b.GetPixel(i % b.Width, i / b.Width).ToArgb() != l.BackColor.ToArgb()), l.Name);
                }
        }
        finally
        {
            page.UnsubscribeForCommsReception();
            host.Close();
        }
    }

    [Fact]
    public void BootLoadLegacyFlagUsesLegacyBootloader()
    {
        CPortConnection pc = Link();
        pc.EnableBootLoaderComms(true);
        // The third argument set to true selects the legacy bootloader, and a baud rate of 0 is
        // passed.
        CBootLoad boot = new CBootLoad(pc.GetCommsDevice(), false, true, false, 50, false, 0);
        try
        {
            boot.Show();
            // The legacy bootloader lists its two application slots (its bootloader line dropped);
            // the CHPT-only buttons stay off.
            TreeView apps = Field<TreeView>(boot, "m_AppsTree");
            Assert.True(WaitFor(() => apps.Nodes.Count == 2));
            Assert.Equal("Unit application 2.6.0.25", apps.Nodes[0].Text.Trim());
            Assert.False(Field<Button>(boot, "m_EraseApp").Enabled);
            // A baud rate of 0 in the constructor comes back as 57600 from the legacy bootloader.
            Assert.Equal(57600, boot.GetBuadRate());
        }
        finally
        {
            boot.Close();
            pc.Close();
        }
    }
}
