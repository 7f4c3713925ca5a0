/*
 * Starts a fresh unit process for each test and kills it afterwards, then drives two tool windows
 * through the shared event mediator singleton. The release-tab test connects to the unit over
 * loopback and routes current-port telegrams into that connection. It then clicks the tab's
 * buttons and checks the replies the tab lists. The attitude test posts attitude events and reads
 * the display's formatted text. The "Forms" collection keeps xUnit from running these tests in
 * parallel with others in that collection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ixmebex.Communication;
using Ixmebex_6G_Terminal_System;
using WelvoRia;
using Xunit;
using static TestUnit;

// Program part 001: the release tab and the tool windows that do work on data.
[Collection("Forms")]
public class ToolWindowsTests : IDisposable
{
    private readonly Process m_Unit;
    private readonly int m_nPort;
    private readonly CommsFactoryInterface m_Factory = new CommsFactoryInterface();

    public ToolWindowsTests()
    {
        // Raises the pool minimum to 32 worker and 32 I/O threads, so that many can start at once
        // without the pool's gradual thread injection.
        ThreadPool.SetMinThreads(32, 32);
        // xUnit builds a new class instance per test, so each test gets its own unit and the port
        // it listens on.
        m_Unit = TestUnit.Start(out m_nPort);
    }

    public void Dispose()
    {
        m_Unit.Kill();
    }


    [Fact]
    public void ReleaseTabSendsReleaseCommandsToCurrentPortAndListsUnitReplies()
    {
        ICommunicationDevice dev = m_Factory.ConnectToPort("127.0.0.1:" + m_nPort);
        // Waits for the device to report CONNECTED before wrapping it in a port connection.
        Assert.True(WaitFor(() => dev.Connected == ConnectionStatus.CONNECTED));
        CPortConnection pc = new CPortConnection(dev, false, m_Factory, "127.0.0.1:" + m_nPort, CPortConnectionType.PORT_TYPE_GENERIC, "", new CPortConnectionDetails(), false, false, Path.Combine(Path.GetTempPath(), "releasetab.xml"), "p");
        Assert.True(pc.Connect());
        // The main window sends EVENT_SEND_TELEGRAM_CURRENT_PORT telegrams to its current port.
        MediatedEventHandler send = (id, o) => pc.Write(((CCommsTelegram)o).m_Text, null, true, false);
        // Without this subscription, the tab's button telegrams would go nowhere and no replies
        // would arrive.
        CEventMediator.GetInstance().SubscribeToEvent(send, CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT);
        CReleaseControl release = new CReleaseControl();
        Form tab = new Form();
        tab.Controls.Add(release);
        tab.Show();
        // Finds a button by its Name; Single throws if the name is missing or duplicated.
        Func<string, Button> button = name => release.Controls.OfType<Button>().Single(b => b.Name == name);
        try
        {
            // Replies are only listed while the tab is subscribed, so this must come before the
            // first click.
            release.SubscribeForCommsReception();
            release.m_UID.Text = "00A1B2C3";
            button("ARM").PerformClick();
            Assert.True(WaitFor(() => release.m_Replies.Items.Count == 1));
            Assert.Equal(">REL:1234,UID00A1B2C3,ARM1,CLOSED", release.m_Replies.Items[0]);
            release.m_UID.Text = "00A1B2C4";
            release.m_ScrewRelease.Checked = true;
            button("OPEN").PerformClick();
            Assert.True(WaitFor(() => release.m_Replies.Items.Count == 2));
            // A UID of 00A1B2C4 differs from the armed 00A1B2C3, so the unit refuses with FAILED
            // UID.
            Assert.Equal(">REL:FAILED UID", release.m_Replies.Items[1]);
            // Armed, the release opens once; then it is no longer armed.
            release.m_UID.Text = "00A1B2C3";
            button("OPEN").PerformClick();
            Assert.True(WaitFor(() => release.m_Replies.Items.Count == 3));
            button("CLOSE").PerformClick();
            Assert.True(WaitFor(() => release.m_Replies.Items.Count == 4));
            // Skip(2) leaves replies three and four: the open that disarms, then the refused
            // close.
            Assert.Equal(new object[] { ">REL:1234,UID00A1B2C3,ARM0,OPEN", ">REL:FAILED NOT ARMED" }, release.m_Replies.Items.Cast<object>().Skip(2));
            // Off the release tab, replies are no longer listed.
            release.UnSubscribeForCommsReception();
            button("STATUS").PerformClick();
            // The condition is never true, so this waits a fixed second for any late reply; the
            // result is ignored.
            WaitFor(() => false, 1000);
            Assert.Equal(4, release.m_Replies.Items.Count);
        }
        finally
        {
            // The mediator is a singleton, so the handler is removed here to stop it writing to a
            // closed port in later tests.
            CEventMediator.GetInstance().UnSubscribeToEvent(send, CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT);
            release.UnSubscribeForCommsReception();
            tab.Close();
            pc.Close();
        }
    }

    [Fact]
    public void AttitudeDisplayShowsLatestPostedAttitude()
    {
        // The array holds four null entries.
        CAttitudeDisplay display = new CAttitudeDisplay(new CPortConnection[4]);
        try
        {
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_ATTITUDE, new CInstrumentTelegramAttitude(1, 2, 3, null, null));
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_ATTITUDE, new CInstrumentTelegramAttitude(1.5, -2.25, 271.125, null, null));
            Assert.True(display.Visible);
            // Only the second event's values are shown, rounded to two places: 271.125 becomes
            // "271.13".
            Assert.Equal(new[] { "1.50", "-2.25", "271.13" }, new[] { display.m_Pitch.Text, display.m_Roll.Text, display.m_Heading.Text });
        }
        finally
        {
            display.Close();
        }
    }
}
