/*
 * Drives the terminal's comms stack end to end against a unit process that each test instance
 * starts for itself. Most tests open a CPortConnection over a socket device made by the shared
 * factory, then run a command with a CRC, an XModem transfer, network discovery, an acoustic
 * replay or a log playback, and check what the unit answers. Replies reach the tests only through
 * the CEventMediator singleton: Record queues each telegram's text in m_Rx, and WaitFor polls that
 * queue while window messages are still handled. The mediator is process-wide, so each test that
 * subscribes also unsubscribes in its finally block; otherwise its handlers would go on receiving
 * events in later tests.
 */
using System;
using System.Collections.Concurrent;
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

// Program part 001, comms side: links to the stand-in unit, the comms window, XModem, replays.
[Collection("Forms")]
public class PortConnectionTests : IDisposable
{
    /// <summary>
    /// The unit process for this instance; Dispose kills it.
    /// </summary>
    private readonly Process m_Unit;
    /// <summary>
    /// The port the unit reported when it started; every link address is built from it.
    /// </summary>
    private readonly int m_nPort;
    /// <summary>
    /// A GUID makes the folder name unique, so settings, logs and files from different instances
    /// never mix.
    /// </summary>
    private readonly string m_szDir = Path.Combine(Path.GetTempPath(), "portconnection" + Guid.NewGuid().ToString("N"));
    private readonly CommsFactoryInterface m_Factory = new CommsFactoryInterface();
    /// <summary>
    /// Mediator callbacks fill this queue while the test thread reads it through WaitFor, so a
    /// concurrent queue is used.
    /// </summary>
    private readonly ConcurrentQueue<string> m_Rx = new ConcurrentQueue<string>();

    public PortConnectionTests()
    {
        // Each open link holds a pool thread for its receive queue; socket callbacks need more.
        ThreadPool.SetMinThreads(32, 32);
        Directory.CreateDirectory(m_szDir);
        // Start blocks until the unit prints its port, so m_nPort is set before any test body
        // runs.
        m_Unit = TestUnit.Start(out m_nPort);
    }

    public void Dispose()
    {
        m_Unit.Kill();
    }

    private void Record(Enum id, object o)
    {
        CCommsTelegram t = (CCommsTelegram)o;
        // Text telegrams carry m_Text; binary ones leave it null, so their raw bytes are decoded
        // as ASCII instead.
        m_Rx.Enqueue(t.m_Text ?? Encoding.ASCII.GetString(t.m_RawData));
    }


    private ICommunicationDevice Device()
    {
        ICommunicationDevice dev = m_Factory.ConnectToPort("127.0.0.1:" + m_nPort);
        // The socket connects asynchronously, so the status is polled for up to the 20 s default.
        Assert.True(WaitFor(() => dev.Connected == ConnectionStatus.CONNECTED));
        return dev;
    }

    private CPortConnection Link(bool bBinary)
    {
        // bBinary picks the mode; the settings file sits in the temp folder, so user settings are
        // never touched.
        CPortConnection pc = new CPortConnection(Device(), bBinary, m_Factory, "127.0.0.1:" + m_nPort, CPortConnectionType.PORT_TYPE_GENERIC, "", new CPortConnectionDetails(), false, false, Path.Combine(m_szDir, "settings.xml"), "p");
        // Connect must succeed before any Write; a failure fails the test right here.
        Assert.True(pc.Connect());
        return pc;
    }

    private static string Crc(string s)
    {
        // Starts at 0 and folds in each character in turn; the result is four upper-case hex
        // digits.
        ushort crc = 0;
        foreach (char c in s) crc = Module1.CRC16_SingleByte(crc, c);
        return crc.ToString("X4");
    }

    private static string Crc(byte[] b, int n)
    {
        // Each of the first n bytes becomes a char from 0 to 255, so binary data goes through the
        // same CRC as text.
        return Crc(new string(b.Take(n).Select(x => (char)x).ToArray()));
    }

    [Fact]
    public void CommandChecksumIsCrc16Ccitt()
    {
        // "123456789" giving 31C3 is the standard check value for CRC-16 CCITT with a zero start,
        // the XMODEM variant.
        Assert.Equal("31C3", Crc("123456789"));
    }

    [Fact]
    public void LinkSendsCommandWithChecksumAndPostsReplyToLoggedCommsWindow()
    {
        // The handler is kept in a variable so that the same delegate can be unsubscribed later.
        MediatedEventHandler h = Record;
        CEventMediator.GetInstance().SubscribeToEvent(h, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
        CPortConnection pc = Link(false);
        // The display's comms log is written into m_szDir, where the test reads it back later.
        CSerialCommsDisplay display = new CSerialCommsDisplay("SOCKET", pc, m_Factory, -1, -1, m_szDir);
        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_PORT_START_LOGGING, null);
        try
        {
            // The CRC covers only "<VS", the text before the braces, and goes inside them as four
            // hex digits.
            string cmd = "<VS{" + Crc("<VS") + "}";
            Assert.True(pc.Write(cmd, null, true, false));
            display.DisplayCommsOutput(cmd, DateTime.Now);
            Assert.True(WaitFor(() => m_Rx.Any(s => s.StartsWith(">VS"))));
            // A zero checksum must be refused: the unit answers ">CRC:ERR" instead of ">VS".
            pc.Write("<VS{0000}", null, true, false);
            Assert.True(WaitFor(() => m_Rx.Contains(">CRC:ERR")));
            // The first ListView must show at least three rows: the sent command plus the replies
            // that came back.
            Assert.True(WaitFor(() => display.Controls.OfType<ListView>().First().Items.Count >= 3));
            // Logging is stopped before the read so the file holds every line written so far.
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_PORT_STOP_LOGGING, null);
            // Single requires exactly one file matching *commslog.txt.
            string log = File.ReadAllText(Directory.GetFiles(m_szDir, "*commslog.txt").Single());
            // Each log line is a timestamp, a tab and then the text, so searching for a tab plus
            // the text pins the text to the start of an entry.
            Assert.Contains("\t" + cmd, log);
            Assert.Contains("\t>VS", log);
        }
        finally
        {
            CEventMediator.GetInstance().UnSubscribeToEvent(h, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
            display.Close();
            pc.Close();
        }
    }

    [Fact]
    public void XModemSendsFileThatUnitReceives()
    {
        // 2500 bytes is not a multiple of 128 or 1024, so the last block is partial; i * 7 wraps
        // around into a byte.
        byte[] data = Enumerable.Range(0, 2500).Select(i => (byte)(i * 7)).ToArray();
        data[data.Length - 1] = 0x55;
        string file = Path.Combine(m_szDir, "x.bin");
        File.WriteAllBytes(file, data);
        MediatedEventHandler h = Record;
        CEventMediator.GetInstance().SubscribeToEvent(h, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
        bool bDone = false;
        // bDone takes the pass flag, so a failed completion leaves it false and the wait times
        // out.
        MediatedEventHandler done = (id, o) => bDone = ((CXModemTelegram)o).m_bPass;
        CEventMediator.GetInstance().SubscribeToEvent(done, CMediatorEvent.EVENT_XMODEM_SEND_FILE_COMPLETE);
        CPortConnection pc = Link(false);
        xmodem.CXModem xm = new xmodem.CXModem(pc.GetCommsDevice());
        try
        {
            xm.Show();
            // Typed as the terminal sends a command by default: CR and LF after it
            pc.Write("XMODEM", null, true, true);
            xm.ScriptedSendFile(file);
            Assert.True(WaitFor(() => bDone, 30000));
            // The unit reports the byte count and CRC of what it received, so any lost, extra or
            // altered byte fails.
            Assert.Contains("XR:2500," + Crc(data, data.Length) + "\r\n", m_Rx);
        }
        finally
        {
            CEventMediator.GetInstance().UnSubscribeToEvent(h, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
            CEventMediator.GetInstance().UnSubscribeToEvent(done, CMediatorEvent.EVENT_XMODEM_SEND_FILE_COMPLETE);
            xm.Close();
            pc.Close();
        }
    }

    // A send cancelled before the unit asks for a block, its dialog closed as the script closes it: the
    // next send on the link still reaches the unit.
    [Fact]
    public void XModemSendsAfterCancelledSend()
    {
        string file = Path.Combine(m_szDir, "c.bin");
        // 1024 zero bytes.
        File.WriteAllBytes(file, new byte[1024]);
        int nDone = 0;
        bool bPass = false;
        // nDone counts the completions, and bPass keeps the flag from the latest one.
        MediatedEventHandler done = (id, o) => { bPass = ((CXModemTelegram)o).m_bPass; nDone++; };
        CEventMediator.GetInstance().SubscribeToEvent(done, CMediatorEvent.EVENT_XMODEM_SEND_FILE_COMPLETE);
        CPortConnection pc = Link(false);
        xmodem.CXModem xm = new xmodem.CXModem(pc.GetCommsDevice());
        try
        {
            xm.Show();
            xm.ScriptedSendFile(file);
            // Cancel is clicked before XMODEM is sent, so the unit has not yet asked for any
            // block.
            xm.Controls.OfType<Button>().Single(b => b.Text == "Cancel").PerformClick();
            // The cancel must give exactly one completion, and it must report failure.
            Assert.True(WaitFor(() => nDone == 1) && !bPass);
            xm.Close();
            // The new window reuses the same device, which shows the link still works after the
            // cancel.
            xm = new xmodem.CXModem(pc.GetCommsDevice());
            xm.Show();
            pc.Write("XMODEM", null, true, true);
            xm.ScriptedSendFile(file);
            // The second completion must pass within 30 s.
            Assert.True(WaitFor(() => nDone == 2, 30000) && bPass);
        }
        finally
        {
            CEventMediator.GetInstance().UnSubscribeToEvent(done, CMediatorEvent.EVENT_XMODEM_SEND_FILE_COMPLETE);
            xm.Close();
            pc.Close();
        }
    }

    // Connect → NETWORK DISCOVER - TCP: the dialog's list shows the unit as it announces itself, and the link made
    // from the list reaches it; a configure message renames it, and a break on the link is the magic-packet reset.
    [Fact]
    public void DiscoveredUnitIsListedReachedConfiguredAndReset()
    {
        Form dialog = new Form();
        CPnPDisplay list = new CPnPDisplay(m_Factory);
        dialog.Controls.Add(list);
        dialog.Show();
        var pnp = new LanleNia.CPnPComms(new Ixmebex.Time.TimeProvider());
        // The unit's row is the one whose sub-item 2 reads this instance's port.
        Func<ListViewItem> unit = () => list.Items.Cast<ListViewItem>().FirstOrDefault(i => i.SubItems[2].Text == m_nPort.ToString());
        MediatedEventHandler h = Record;
        CEventMediator.GetInstance().SubscribeToEvent(h, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
        CPortConnection pc = null;
        try
        {
            Assert.True(WaitFor(() => unit() != null));
            unit().Selected = true;
            // The MAC address shows as 12 lower-case hex digits; the UID below is the same 48-bit
            // value.
            Assert.Equal("8ce7b3a1b2c3", list.GetMacAddress());
            // As the main window connects a unit chosen in the list
            string szAddress = list.GetIPAddress() + ":" + list.GetIPPort();
            ICommunicationDevice dev = m_Factory.ConnectToPort(szAddress);
            Assert.True(WaitFor(() => dev.Connected == ConnectionStatus.CONNECTED));
            // The MAC and the port from the list are passed on, as the main window does.
            pc = new CPortConnection(dev, false, m_Factory, szAddress, CPortConnectionType.PORT_TYPE_GENERIC, list.GetMacAddress(), new CPortConnectionDetails(), false, false, Path.Combine(m_szDir, "settings.xml"), list.GetIPPort());
            Assert.True(pc.Connect());
            pc.Write("DIAG:XC", null, true, false);
            Assert.True(WaitFor(() => m_Rx.Contains(">DIAG:XC")));

            const long uid = 0x8CE7B3A1B2C3;
            // pnp must have heard the unit announce itself before a configuration can be addressed
            // to its UID.
            Assert.True(WaitFor(() => pnp.GetDeviceDetailsByUID(uid) != null));
            pnp.SendConfiguration(new LanleNia.CPnPDeviceConfigure { UniqueID = uid, DeviceName = "Tank unit", DeviceIPAddress = System.Net.IPAddress.Loopback, DeviceSubnetMask = System.Net.IPAddress.Parse("255.0.0.0") });
            // The name may come back padded with NULs, so trailing '\0' characters are trimmed
            // before the compare.
            Assert.True(WaitFor(() => unit().Text.TrimEnd('\0') == "Tank unit"));

            // The unit restarts: its diagnostics are off when the link comes back
            pc.SendBreak(false, 50);
            pc.Write("DIAG", null, true, false);
            // ">DIAG:NONE" after the break shows that the XC setting made before the reset is
            // gone.
            Assert.True(WaitFor(() => m_Rx.Contains(">DIAG:NONE")));
        }
        finally
        {
            CEventMediator.GetInstance().UnSubscribeToEvent(h, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
            // pc is null when a wait failed before the link was made.
            pc?.Close();
            pnp.CleanUp();
            list.CleanUp();
            dialog.Close();
        }
    }

    [Fact]
    public void AcousticReplaySendsPacketsOnUnitAcks()
    {
        // 10000 bytes whose values run from 0x80 to 0xE0 (0x80 + 96) and then repeat.
        byte[] data = Enumerable.Range(0, 10000).Select(i => (byte)(0x80 + i % 97)).ToArray();
        CPortConnection pc = Link(true);
        // What the main window's binary-port handler does with the replay's packets.
        MediatedEventHandler send = (id, o) => pc.Write(((CCommsTelegram)o).m_RawData, null, false, false);
        MediatedEventHandler h = Record;
        CEventMediator.GetInstance().SubscribeToEvent(send, CMediatorEvent.EVENT_SEND_BINARYDATA);
        CEventMediator.GetInstance().SubscribeToEvent(h, CMediatorEvent.EVENT_RECEIVED_BINARY_DATA);
        CAcousticDataReplay replay = new CAcousticDataReplay();
        try
        {
            // The file the Load button would read.
            foreach (var f in new[] { Tuple.Create("m_AcousticDataChan0", (object)data), Tuple.Create("m_LengthInSamples", (object)(data.Length / 2)), Tuple.Create("m_bDataLoaded", (object)true) })
                typeof(CAcousticDataReplay).GetField(f.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(replay, f.Item2);
            replay.Controls.OfType<Button>().Single(b => b.Text == "Send").PerformClick();
            Assert.True(WaitFor(() => m_Rx.Any(s => s.StartsWith(">REPLAY:"))));
            // Removes ">REPLAY:" (8 characters), trims the rest and splits it into the byte count
            // and the CRC.
            string[] f2 = m_Rx.First(s => s.StartsWith(">REPLAY:")).Substring(8).Trim().Split(',');
            int n = int.Parse(f2[0]);
            // All 10000 bytes must have reached the unit, with a matching CRC.
            Assert.Equal(data.Length, n);
            Assert.Equal(Crc(data, n), f2[1]);
        }
        finally
        {
            CEventMediator.GetInstance().UnSubscribeToEvent(send, CMediatorEvent.EVENT_SEND_BINARYDATA);
            CEventMediator.GetInstance().UnSubscribeToEvent(h, CMediatorEvent.EVENT_RECEIVED_BINARY_DATA);
            replay.Close();
            pc.Close();
        }
        // Once closed, the replay window must no longer be subscribed to the mediator.
        Assert.False(HeldByMediator(replay));
    }

    [Fact]
    public void PlaybackReplaysTwoLogsInTimeOrder()
    {
        string f1 = Path.Combine(m_szDir, "1.txt"), f2 = Path.Combine(m_szDir, "2.txt");
        // LoadFile counts the header line too: 3 entries plus the header gives 4, and 2 entries
        // plus the header gives 3.
        File.WriteAllLines(f1, new[] { "File Recording started", "2024-01-01 10:00:00.000\t<FS", "2024-01-01 10:00:01.000\t>FS:A", "2024-01-01 10:00:03.000\t>FS:C" });
        File.WriteAllLines(f2, new[] { "File Recording started", "2024-01-01 10:00:02.000\t>VS:B", "2024-01-01 10:00:04.000\t>VS:D" });
        // The constructor asks for file 1; the test cancels that file dialog.
        System.Windows.Forms.Timer cancel = new System.Windows.Forms.Timer() { Interval = 200 };
        // Closes any file dialog or modal form the constructor opens.
        cancel.Tick += delegate { foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) if (f.GetType().Name.Contains("FileDialog") || f.Modal) f.Close(); };
        cancel.Start();
        TCX.CSerialPlayback playback = new TCX.CSerialPlayback();
        // The timer is stopped once the constructor returns, so it cannot close windows opened
        // later.
        cancel.Stop();
        MediatedEventHandler h = Record;
        CEventMediator.GetInstance().SubscribeToEvent(h, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
        try
        {
            Assert.Equal(4, playback.LoadFile(1, f1));
            Assert.Equal(3, playback.LoadFile(2, f2));
            ((CheckBox)playback.Controls.Find("m_bAllFilesDisplay", true).Single()).Checked = true;
            Button fwd = (Button)playback.Controls.Find("m_FwdStep", true).Single();
            // Five steps cover the five timed lines in time order; the "<FS" command posts no
            // received telegram, so the four replies from both files come out interleaved as A, B,
            // C, D.
            for (int i = 0; i < 5; i++) fwd.PerformClick();
            Assert.Equal(new[] { ">FS:A", ">VS:B", ">FS:C", ">VS:D" }, m_Rx.ToArray());
        }
        finally
        {
            CEventMediator.GetInstance().UnSubscribeToEvent(h, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
            playback.Close();
        }
    }
}
