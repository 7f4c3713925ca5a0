/*
 * Handles the terminal form's UI events. On resize it lays out twelve custom buttons in a grid.
 * Several tabs turn their control values into text commands (DIAG, CALL, FFT, RAW, MON) and send
 * them through WriteToCurrentCommPort or SendManualCmd, and repeat timers resend commands on each
 * tick. Menu handlers open tool windows, each kept in a field and created again only when that
 * field is null or the window is no longer visible. The XMODEM and bootloader handlers switch the
 * current port into bootloader comms, show a modal dialog, then switch that mode off again; the
 * bootloader path also restores the baud rate saved before it started.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using System.Net;
using System.IO;
using WelvoRia;
using Microsoft.Win32;
using Mpdb;
using Simulation;
using NanoDockDriver;
using xmodem;

public partial class CUserTerminal : Form
{
    /// <summary>
    /// Lays the buttons out as four columns and three rows anchored to the form's bottom edge. The
    /// form width minus 56 is split into four equal columns by integer division, each button is 6
    /// pixels narrower than its column, and column n starts at 11 + (n-1) * column width. Example:
    /// width 856 gives a column of 200, buttons 194 wide, and lefts 11, 211, 411 and 611.
    /// </summary>
    private void ResizePanel(object sender, EventArgs e)
    {        
        int nButtonWidth;

        // Integer division drops any remainder, so up to 3 pixels of width are left unused at the
        // right.
        int nPanelWidth = (this.Width - 56) / 4;

        // Set button width
        nButtonWidth = nPanelWidth - 6;
        // Buttons 1-4, 5-8 and 9-12 form the three rows, so button n sits in column ((n - 1) mod
        // 4) + 1.
        m_CustomButton1.Width = nButtonWidth;
        m_CustomButton2.Width = nButtonWidth;
        m_CustomButton3.Width = nButtonWidth;
        m_CustomButton4.Width = nButtonWidth;

        m_CustomButton5.Width = nButtonWidth;
        m_CustomButton6.Width = nButtonWidth;
        m_CustomButton7.Width = nButtonWidth;
        m_CustomButton8.Width = nButtonWidth;

        m_CustomButton9.Width = nButtonWidth;
        m_CustomButton10.Width = nButtonWidth;
        m_CustomButton11.Width = nButtonWidth;
        m_CustomButton12.Width = nButtonWidth;

        m_CustomButton1.Left = 11;
        m_CustomButton5.Left = 11;
        m_CustomButton9.Left = 11;

        int nCol2 = nPanelWidth+11;
        m_CustomButton2.Left = nCol2;
        m_CustomButton6.Left = nCol2;
        m_CustomButton10.Left = nCol2;
            
        int nCol3 = nPanelWidth*2 + 11;
        m_CustomButton3.Left = nCol3;
        m_CustomButton7.Left = nCol3;
        m_CustomButton11.Left = nCol3;

        int nCol4 = nPanelWidth*3 + 11;
        m_CustomButton4.Left = nCol4;
        m_CustomButton8.Left = nCol4;
        m_CustomButton12.Left = nCol4;

        // The rows sit 36 pixels apart, at 233, 197 and 161 pixels above the form's bottom, so
        // they move down as the form grows taller.
        m_CustomButton1.Top = this.Height - 233;
        m_CustomButton2.Top = this.Height - 233;
        m_CustomButton3.Top = this.Height - 233;
        m_CustomButton4.Top = this.Height - 233;

        m_CustomButton5.Top = this.Height - 197;
        m_CustomButton6.Top = this.Height - 197;
        m_CustomButton7.Top = this.Height - 197;
        m_CustomButton8.Top = this.Height - 197;

        m_CustomButton9.Top = this.Height - 161;
        m_CustomButton10.Top = this.Height - 161;
        m_CustomButton11.Top = this.Height - 161;
        m_CustomButton12.Top = this.Height - 161;
    }

    /// <summary>
    /// Sends the text of the second command box, adds it to that box's autocomplete list, and
    /// selects it so the next typing replaces it. The text is added to the list on every send.
    /// </summary>
    private void m_HPTCmdClick(object sender, EventArgs e)
    {
        SendManualCmd(m_inputTextBox2.Text);
        m_inputTextBox2.AutoCompleteCustomSource.Add(m_inputTextBox2.Text);
        m_inputTextBox2.SelectAll();
    }
    /// <summary>
    /// Builds "DIAG:" followed by the checked options in CheckedItems order, separated by commas,
    /// or "DIAG:NONE" when nothing is checked. For example, options A and B checked give
    /// "DIAG:A,B".
    /// </summary>
    private void m_DebugOptionsClick(object sender, EventArgs e)
    {
        int i;
        StringBuilder sb = new StringBuilder();
        sb.Append("DIAG:");
        if (m_DebugOptions.CheckedItems.Count == 0)
        {
            sb.Append("NONE");
        }
        else
        {
            for (i = 0; i < m_DebugOptions.CheckedItems.Count; i++)
            {
                sb.Append(m_DebugOptions.CheckedItems[i]);
                if (i != m_DebugOptions.CheckedItems.Count - 1) // Dont append a comma on teh last deebug string
                {
                    sb.Append(",");
                }
            }
        }

        WriteToCurrentCommPort(sb.ToString());


    }

    /// <summary>
    /// A break is sent only when a current port exists, and its length comes from the terminal
    /// settings with no minimum; the bootloader path below raises it to at least 50 ms.
    /// </summary>
    private void m_SendBreakClick(object sender, EventArgs e)
    {
        if (GetCurrentPort() != null)
        {
            GetCurrentPort().SendBreak(m_TerminalSettings.GetSerialBreakLength());
        }
        
    }


    private void button1_Click(object sender, EventArgs e)
    {

    }

    private void m_HPTCmds_Click(object sender, EventArgs e)
    {

    }

    private void m_Address_SelectedIndexChanged(object sender, EventArgs e)
    {
       
    }

    private void m_Discovery_Click(object sender, EventArgs e)
    {

    }


    /// <summary>
    /// Restores the saved window position, refreshes the tabs and then reconnects the port links
    /// saved at the last exit.
    /// </summary>
    private void CUserTerminal_Load(object sender, EventArgs e)
    {
        // Check if our window is inside the visible desktop area
        // if not then reset our window position
        if (m_TerminalSettings.b_AutoPosition)
        {
            // The saved position is applied only when its top-left point lies inside the working
            // area of at least one screen; otherwise the form keeps its default position.
            bool bInsideScreen = false;
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.Contains(new Point(m_TerminalSettings.m_MainPanLeft, m_TerminalSettings.m_MainPanTop)))
                    bInsideScreen = true;
            }
            if (bInsideScreen)
            {
                this.Top = m_TerminalSettings.m_MainPanTop;
                this.Left = m_TerminalSettings.m_MainPanLeft;
            }
        }
        RefreshTabs();
        // The links open at the last exit are reopened, each comms window where it was
        if (m_TerminalSettings.GetAutoPortConectionState() && m_TerminalSettings.ma_PortDetails != null)
            foreach (var details in m_TerminalSettings.ma_PortDetails)
                ConnectToPort(details, true);
    }

    /// <summary>
    /// Acts on whichever menu item is highlighted when the mouse is clicked, testing the items in
    /// this order, so the first selected one wins.
    /// </summary>
    private void m_DeviceMenuClick(object sender, MouseEventArgs e)
    {
        if (m_ShowDeviceComms.Selected)
        {
            ShowDeviceCommsDialog();
        }
        else if (m_DisconnectDevice.Selected)
        {
            DisconnectDevice();
        }
        else if (m_ChangeBaud.Selected)
        {
            ChangePortBaudRate();
        }
        else if (m_PairPorts.Selected)
        {
            PairPortConnections();
        }
        else if (m_SwitchPower.Selected)
        {
            // Power is toggled on the current device: a voltage of exactly 0 becomes 48, and any
            // other value counts as on and becomes 0.
            if (m_PortConnections[GetCurrentDeviceIndex()].GetPortVoltage() == 0)
            {
                this.m_PortConnections[GetCurrentDeviceIndex()].SetPortVoltage(48);
            }
            else
            {
                this.m_PortConnections[GetCurrentDeviceIndex()].SetPortVoltage(0);
            }
        }
    }

    /// <summary>
    /// The box text is read again at each tick, so edits made while repeating go out on the next
    /// tick.
    /// </summary>
    private void m_RepeatCMDTimer_Tick(object sender, EventArgs e)
    {
        SendManualCmd(m_inputTextBox.Text);
    }


    /// <summary>
    /// The timer interval comes from the rate control, in milliseconds. Convert.ToInt32 rounds a
    /// fractional decimal to the nearest integer, and Timer.Interval accepts only values of 1 or
    /// more.
    /// </summary>
    private void RepeatCmdTimerEnable(object sender, EventArgs e)
    {

        if (m_bRepeatCmd.Checked == true)
        {
            decimal d = m_RepeatCmdRate.Value;
            m_RepeatCMDTimer.Interval = Convert.ToInt32(d);
            m_RepeatCMDTimer.Enabled = true;
            m_RepeatCMDTimer.Start();
        }
        else
        {
            m_RepeatCMDTimer.Stop();
            m_RepeatCMDTimer.Enabled = false;
        }
    }

    /// <summary>
    /// A rate change takes effect at once, even while the timer is running.
    /// </summary>
    private void m_RepeatCmdRateChange(object sender, EventArgs e)
    {
        decimal d = m_RepeatCmdRate.Value;
        m_RepeatCMDTimer.Interval = Convert.ToInt32(d);
    }

    /// <summary>
    /// Builds "CALL:A&lt;average&gt;", and adds ",TST" when the do-not-update-table box is checked.
    /// For example, average 16 with the box checked gives "CALL:A16,TST".
    /// </summary>
    private void OffsetCalibrationClick(object sender, EventArgs e)
    {
        StringBuilder s = new StringBuilder();
        s.Append("CALL");
        
        decimal dav = m_OffsetCalAv.Value;
        s.AppendFormat(":A{0}",dav);
        if (m_bDoNotUpdateCalTable.Checked == true)
        {
            s.Append(",TST");
        }
        WriteToCurrentCommPort(s.ToString());
    }

 

    private void m_ShowRadarClick(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Builds the FFT command as
    /// "FFT:A&lt;average&gt;,N&lt;points&gt;,E&lt;element&gt;,F&lt;frequency&gt;", followed by the
    /// optional ",DRE", ",SN" and gain tokens in that fixed order. Example: average 4, 1024 points,
    /// element 2, ADC checked, scaling checked and "Gain 20dB" give "FFT:A4,N1024,E2,F0,SN,GAIN20".
    /// </summary>
    private void PerformFFT_Click(object sender, EventArgs e)
    {
        StringBuilder s = new StringBuilder();
        s.Append("FFT");

        decimal dav = m_FFTAverage.Value;
        s.AppendFormat(":A{0}", dav);

        decimal np = m_FFTPoints.Value;
        s.AppendFormat(",N{0}", np);

        decimal delem = m_FFTElement.Value;
        s.AppendFormat(",E{0}", delem);

        // With the ADC box checked, F0 is sent and the frequency control is ignored.
        if (m_FFTADC.Checked == true)
        {
            s.AppendFormat(",F0");
        }
        else
        {
            decimal df = m_FFTFrequency.Value;
            s.AppendFormat(",F{0}", df);
        }

        if (m_FFTDettachReceiverElement.Checked == true)
        {
            s.AppendFormat(",DRE");
        }

        if (m_ScaleFFT.Checked == true)
        {
            s.AppendFormat(",SN");
        }

        // The gain token is chosen by exact match on the combo text. Any other text, including an
        // empty one, adds no gain token at all, so renaming a combo entry drops its token without
        // any warning.
        if (m_FFTAutoGainOptions.Text == "Use Auto Gain")
            s.AppendFormat(",GAINA");
        else if (m_FFTAutoGainOptions.Text == "Gain 10dB")
            s.AppendFormat(",GAIN10");
        else if (m_FFTAutoGainOptions.Text == "Gain 20dB")
            s.AppendFormat(",GAIN20");
        else if (m_FFTAutoGainOptions.Text == "Gain 30dB")
            s.AppendFormat(",GAIN30");
        else if (m_FFTAutoGainOptions.Text == "Gain 40dB")
            s.AppendFormat(",GAIN40");
        else if (m_FFTAutoGainOptions.Text == "Gain 50dB")
            s.AppendFormat(",GAIN50");
        else if (m_FFTAutoGainOptions.Text == "Gain 60dB")
            s.AppendFormat(",GAIN60");
        else if (m_FFTAutoGainOptions.Text == "Gain 70dB")
            s.AppendFormat(",GAIN70");

        WriteToCurrentCommPort(s.ToString());
    }

    private void tedmouse(object sender, MouseEventArgs e)
    {
         
    }

    /// <summary>
    /// Builds "RAW:SE&lt;element&gt;,NE&lt;element count&gt;,N&lt;samples&gt;,F&lt;frequency or
    /// 0&gt;" plus an optional trigger token. Example: element 1, 4 elements, 512 samples,
    /// frequency 30 with ADC unchecked and "Triggered Detect" give "RAW:SE1,NE4,N512,F30,TR_DET".
    /// </summary>
    private void PerformCapture_Click(object sender, EventArgs e)
    {
        StringBuilder s = new StringBuilder();
        s.Append("RAW");

        decimal delem = m_AcqElement.Value;
        s.AppendFormat(":SE{0}", delem);

        decimal npe = m_AcqNumElements.Value;
        s.AppendFormat(",NE{0}", npe);

        decimal np = m_AcqSamples.Value;
        s.AppendFormat(",N{0}", np);

       
        if (m_AcqADC.Checked == true)
        {
            s.AppendFormat(",F0");
        }
        else
        {
            decimal df = m_AcqFrequency.Value;
            s.AppendFormat(",F{0}", df);
        }

        // Trigger text that matches none of these four strings adds no trigger token.
        if (m_AcqTriggerMode.Text == "Triggered Threshold")
            s.AppendFormat(",TR");
        else if (m_AcqTriggerMode.Text == "Triggered Threshold Repeat")
            s.AppendFormat(",TR_REP");
        else if (m_AcqTriggerMode.Text == "Triggered Detect")
            s.AppendFormat(",TR_DET");
        else if (m_AcqTriggerMode.Text == "Triggered Detect Repeat")
            s.AppendFormat(",TR_DET_REP");

        WriteToCurrentCommPort(s.ToString());
    }

    private void m_CaptureTab_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// The add menu is shown first and then moved to the cursor's screen position; that position
    /// later decides which list receives the item.
    /// </summary>
    private void m_DiscoveryTxClick(object sender, MouseEventArgs e)
    {
        m_DiscoveryAddMenu.Show();
        Point point = System.Windows.Forms.Cursor.Position;
        m_DiscoveryAddMenu.Location = point;
    }

    private void m_DiscoveryRxClick(object sender, MouseEventArgs e)
    {
        m_DiscoveryAddMenu.Show();
        Point point = System.Windows.Forms.Cursor.Position;
        m_DiscoveryAddMenu.Location = point;
    }

    /// <summary>
    /// The Tx and Rx click handlers all open the same menu, so the target list depends only on
    /// where the menu was opened.
    /// </summary>
    private void m_DiscoveryAddMenuClick(object sender, MouseEventArgs e)
    {
        // Find the menu x position
        Point point = m_DiscoveryAddMenu.Location;
        // The menu location is in screen coordinates and is converted to form client coordinates
        // before comparing it with 600.
        point = this.PointToClient(point);       
        

        if (point.X > 600)
        {
            // Add to transponder list
            MonitorAddTxItem();
        }
        else
        {
            // Add to cotroller list
            MonitorAddRxItem();
        }
    }

    private void m_MonitorRxClick(object sender, EventArgs e)
    {
        m_DiscoveryAddMenu.Show();
        Point point = System.Windows.Forms.Cursor.Position;
        m_DiscoveryAddMenu.Location = point;
    }

    private void m_MonitorTxClick(object sender, EventArgs e)
    {
        m_DiscoveryAddMenu.Show();
        Point point = System.Windows.Forms.Cursor.Position;
        m_DiscoveryAddMenu.Location = point;
    }

    /// <summary>
    /// Clears the six discovery plots and builds a MON command. With Tx entries it reads
    /// "MON:TX;t1;t2[;REPn][;SPCn],RX;"; otherwise it reads "MON:RX;". Rx entries follow, separated
    /// by ';'. Example: Tx 5 and 6, rep 0, spacing 10, Rx 1 and 2 and update rate 0 give
    /// "MON:TX;5;6;SPC10,RX;1;2".
    /// </summary>
    private void m_StartMonitorlick(object sender, EventArgs e)
    {
        const int ENABLE = 4;
        const int DEFAULT_TIME = 0;
        StringBuilder s = new StringBuilder();

        m_MonitorWB1Plot.ClearAllDiscoveryCells();
        m_MonitorWB1PlotLMF.ClearAllDiscoveryCells();

        m_MonitorWB2PlotQ63.ClearAllDiscoveryCells();
        m_MonitorWB2PlotQ63LMF.ClearAllDiscoveryCells();

        m_MonitorWB2PlotQ127.ClearAllDiscoveryCells();
        m_MonitorWB2PlotQ127LMF.ClearAllDiscoveryCells();
        
        s.Append("MON:");
        if (m_MonitorTxList.Items.Count > 0)
        {
            // Add all Tx's
            s.Append("TX");
            for (int i = 0; i < m_MonitorTxList.Items.Count; i++)
            {
                s.Append(";");
                s.Append(m_MonitorTxList.Items[i].ToString());
            }

            // A value equal to DEFAULT_TIME (0) leaves out the REP or SPC token entirely, instead
            // of sending a zero.
            if(m_DiscoveryTxRepRate.Value != DEFAULT_TIME)
            {
                decimal value = m_DiscoveryTxRepRate.Value;
                s.AppendFormat(";REP{0}", value);
            }

            if (m_DiscoveryTxSpacing.Value != DEFAULT_TIME)
            {
                decimal value = m_DiscoveryTxSpacing.Value;
                s.AppendFormat(";SPC{0}", value);
            }

            s.Append(",RX;");
        }
        else
        {
            s.Append("RX;");
        }

        // In all-channels mode the string built above is not sent. The cycle restarts at state 0,
        // the repeat timer is enabled, the update rate is set to 4, and the first cycle runs at
        // once through MonitorRepeatHandler.
        if(m_MonitorAllChannels.Checked == true)
        {
            m_nMonitorCycleState = 0;
            m_MonitorRepeatTimer.Enabled = true;
            m_MonitorUpdateRate.Value = ENABLE;
            MonitorRepeatHandler();
        }
        else
        {
            // With an empty Rx list nothing is sent, even when Tx entries were added above.
            if (m_MonitorRxList.Items.Count > 0)
            {
                if (m_MonitorUpdateRate.Value != DEFAULT_TIME)
                {
                    decimal value = m_MonitorUpdateRate.Value;
                    s.AppendFormat("REP{0};", value);
                }

                for (int i = 0; i < m_MonitorRxList.Items.Count; i++)
                {
                    s.Append(m_MonitorRxList.Items[i].ToString());
                    // Dont append a comma on teh last string
                    if (i != m_MonitorRxList.Items.Count - 1)
                    {
                        s.Append(";");
                    }
                }

                WriteToCurrentCommPort(s.ToString());
            }
        }
    }

    private void m_StopMonitorClick(object sender, EventArgs e)
    {
        StopMonitor();
    }

    private void m_ShowSettingsClick(object sender, EventArgs e)
    {


    }

    /// <summary>
    /// Each tick runs the same handler that the start button calls for the first cycle.
    /// </summary>
    private void m_MonitorRepeatTimerTick(object sender, EventArgs e)
    {
        MonitorRepeatHandler();
    }

    private void m_SonicsAddTxClick(object sender, EventArgs e)
    {
        SonicsAddTxEvent(false);
    }

    private void m_SonicsAddRxClick(object sender, EventArgs e)
    {
        SonicsAddRxEvent(false);
    }

    private void m_SonicsDeleteTxClick(object sender, EventArgs e)
    {
        SonicsDeleteTxEvent();
    }

    private void m_SonicsDeleteRxClick(object sender, EventArgs e)
    {
        SonicsDeleteRxEvent();
    }

    /// <summary>
    /// Runs the sonics sequence once; m_SonicsTimerTick runs the same call on every tick while
    /// repeat is on.
    /// </summary>
    private void m_SonicsGoClick(object sender, EventArgs e)
    {
        SonicsGo();
    }


    private void m_SonicsCommsDisplay_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// The interval, in milliseconds, is read from the repeat value only at the moment repeat is
    /// switched on, and Timer.Interval must be at least 1.
    /// </summary>
    private void m_SonicsRepeatClick(object sender, EventArgs e)
    {
        if (m_SonicsRepeat.Checked == true)
        {
            decimal d = m_SonicsRepeatTimer.Value;
            m_SonicsTimer.Interval = Convert.ToInt32(d);
            m_SonicsTimer.Enabled = true;
        }
        else
        {
            m_SonicsTimer.Enabled = false;
        }
    }

    private void m_SonicsTimerTick(object sender, EventArgs e)
    {
        SonicsGo();
    }

    private void m_HelpMenuItemClick(object sender, EventArgs e)
    {
        Version assemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        string s;

        string appName = "6G Terminal Lite " ;
        if (assemblyVersion.Major == 0)
        {
            s = " - NOT FOR RELEASE";   
        }
        else
        {
            string major = assemblyVersion.Major.ToString();
            string minor = assemblyVersion.Minor.ToString("00");
            string build = assemblyVersion.Build.ToString("00");
            string revision = assemblyVersion.Revision.ToString();

            s = major + "." + minor + "." + build+"."+revision;
        }

        CAbout about = new CAbout(appName, s);
    }

    /// <summary>
    /// Asks for service-level authentication, then sleeps 800 ms on the UI thread, so the form does
    /// not respond during that time, before the bench test is created.
    /// </summary>
    private void m_BenchTestMenuItemClick(object sender, EventArgs e)
    {
        Authenticate(CUserIndex.SERVICE_LEVEL, null);
        Thread.Sleep(800);       
        // A visible existing instance is kept, and this click leaves it unchanged; a new one is
        // built only when the field is null or the window is hidden.
        if (m_HPTBenchTest == null || m_HPTBenchTest.Visible == false)
        {
            m_HPTBenchTest = new CHPTBenchTest(m_PortConnections, m_MPDBClient);
        }
    }

    private void m_iWandBenchTestMenuItemClick(object sender, EventArgs e)
    {
        Thread.Sleep(800);
        if (m_iWandBenchTest == null || m_iWandBenchTest.Visible == false)
        {
            m_iWandBenchTest = new CiWandBenchTest(m_PortConnections, m_MPDBClient);
        }
    }

    private void m_uCOMMBenchTestMenuItemClick(object sender, EventArgs e)
    {
       if (m_uCOMMBenchTest == null || m_uCOMMBenchTest.Visible == false)
        {
            m_uCOMMBenchTest = new CuCOMMBenchTest(m_PortConnections, m_MPDBClient);
        }
    }

    private void m_GenericTestMenuItemClick(object sender, EventArgs e)
    {
        if (m_GenericTest == null || m_GenericTest.Visible == false)
        {
            m_GenericTest = new CGenericTest(m_PortConnections, m_TerminalSettings.GetStorageDirectory());            
            m_GenericTest.Show();
        }       
    }

    private void m_PreampTestMenuItemClick(object sender, EventArgs e)
    {
        if (m_PreampBoardTest == null || m_PreampBoardTest.Visible == false)
        {
            // The preamp test is bound to the port that is current when it is created; later port
            // changes don't rebind it.
            m_PreampBoardTest = new CTestPreAmpBoard(GetCurrentPort());
            m_PreampBoardTest.Show();
        }
    }

    private void m_ExitToolStripMenuItemClick(object sender, EventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// Bootloader comms stay enabled for exactly as long as the modal XMODEM dialog is open. Once
    /// the dialog closes, its Visible is false, so the next click builds a new one.
    /// </summary>
    private void m_XmodemToolStripMenuItemClick(object sender, EventArgs e)
    {
        if (m_CXModem == null || m_CXModem.Visible == false)
        {
            if (GetCurrentPort() != null)
            {
                // Flag to to processing on incoming messages
                GetCurrentPort().EnableBootLoaderComms(true);                

                // Set up dialog and tag it to the current comm port
                m_CXModem = new CXModem(GetCurrentPort().GetCommsDevice());
                m_CXModem.ShowDialog(this);

                // When we are done kill it
                GetCurrentPort().EnableBootLoaderComms(false);
            }
        }
    }

    /// <summary>
    /// Reads the whole chosen file as text and writes it in one call, with CR and LF appended
    /// according to the terminal settings. Any exception from the dialog, the read or the write is
    /// caught and ignored, so a failure shows nothing to the user.
    /// </summary>
    private void m_SendFileToolStripMenuItemClick(object sender, EventArgs e)
    {
        try
        {
            OpenFileDialog fdlg = null;
            fdlg = new OpenFileDialog();
            fdlg.DefaultExt = "*.txt";

            DialogResult dlgresult = fdlg.ShowDialog(this);
            if (dlgresult == DialogResult.OK)
            {
                 if (GetCurrentPort() != null)
                 {
                    GetCurrentPort().Write(File.ReadAllText(fdlg.FileName), null, m_TerminalSettings.GetCRSendingState(), m_TerminalSettings.GetLFSendingState());
                 }
            }
        }
        catch (Exception)
        {
            // Exception error writing to file
        }
    }

    private void m_SettingsToolStripMenuItemClick(object sender, EventArgs e)
    {
        m_UnitSettings.Show();
    }

    private void m_NanoDockingRefreshToolStripMenuItemClick(object sender, EventArgs e)
    {
        NanoRefresh();
    }

    /// <summary>
    /// A serial link needs at least 38400 baud for pinger tracking, while names containing "UDP" or
    /// "TCP" skip that check. Example: a COM port at 19200 shows the message, and no window opens.
    /// </summary>
    private void m_PingerTrackingStripMenuItemClick(object sender, EventArgs e)
    {
        if (m_CPingerTracking == null || m_CPingerTracking.Visible == false)
        {
            if (GetCurrentPort() == null)
                return;
            string port = GetCurrentPort().GetName();

            if (port.Contains("UDP") == false && port.Contains("TCP") == false && GetCurrentPort().GetPortBaudRate() < 38400)
            {
                MessageBox.Show("Change baud rate to at least 38400 then try again");
                return;
            }

            m_CPingerTracking = new CPingerTracking();
        }
    }

    private void m_PassiveTrackerStripMenuItemClick(object sender, EventArgs e)
    {
        if (m_CPassiveTracker == null || m_CPassiveTracker.Visible == false)
        {
            m_CPassiveTracker = new CPassiveTracker();
        }
    }

    private void m_PoleFlapToolStripMenuItemClick(object sender, EventArgs e)
    {
        if (m_CPoleFlapTool == null || m_CPoleFlapTool.Visible == false)
        {
            m_CPoleFlapTool = new CPoleFlapTool();
        }
    }

    private void m_AttitudeDisplayStripMenuItemClick(object sender, EventArgs e)
    {
        if (m_CAttitudeDisplay == null || m_CAttitudeDisplay.Visible == false)
        {
            m_CAttitudeDisplay = new CAttitudeDisplay(m_PortConnections);
        }
    }
    /// <summary>
    /// Prepares the current port for bootloading, runs the modal bootload dialog, then restores the
    /// port. Break time is raised to at least 50 ms, so a setting of 20 becomes 50 while 100 stays
    /// 100. The baud rate before the run is saved and restored afterward.
    /// </summary>
    private void m_BootLoaderToolStripMenuItemClick(object sender, EventArgs e)
    {
        int breakTime = m_TerminalSettings.GetSerialBreakLength();
        // Ensure the break time is greater than 50ms else the bootloader will not enter correctly
        breakTime = (breakTime >= 50) ? breakTime : 50;

        if (m_CBootLoad == null || m_CBootLoad.Visible == false)
        {
            if (GetCurrentPort() != null)
            {
                int oldBuad = GetCurrentPort().GetPortBaudRate();
                

                // Flag to to processing on incoming messages
                GetCurrentPort().EnableBootLoaderComms(true);



                // Send the break to place port into bootloader mode
                bool bBootLoader;

                if (m_bootloaderBreakEnable.Checked == true)
                {
                    bBootLoader = true;
                    // When the port can't accept a magic-packet reset, no break is sent here. The
                    // user is only warned for UDP names or for names whose part before the first
                    // ':' parses as an IP address, and can cancel. Other names continue with no
                    // warning.
                    if (GetCurrentPort().CanAcceptMagicPacketReset() == false)
                    {
                        IPAddress ip = null;
                        bool breaking = true;
                        // Does NOT support UDP bootloader
                        string szPort = GetCurrentPort().GetName();                        
                        if (szPort.Contains("UDP") == true && GetCurrentPort().CanAcceptMagicPacketReset() == false)
                        {
                            MessageBox.Show("You need to be connected via network discovery to bootload over ethernet", "Error");                        
                             breaking = false;
                        }

                        // bConfirm becomes true when either warning was shown. Answering No turns
                        // bootloader comms off again before returning, so the port isn't left in
                        // bootloader mode.
                        bool bConfirm = (breaking == false);
                        if (IPAddress.TryParse(GetCurrentPort().GetName().Split(':')[0], out ip))
                        {
                            MessageBox.Show("You need to be connected via network discovery to bootload over ethernet", "Error");
                            bConfirm = true;
                        }

                        if (bConfirm)
                        {
                            DialogResult dresult = System.Windows.Forms.MessageBox.Show("Confirm ", "Continue anyway?", MessageBoxButtons.YesNo);
                            if (dresult == DialogResult.No)
                            {
                                GetCurrentPort().EnableBootLoaderComms(false);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Only ports that accept the magic-packet reset get a break before the
                        // dialog, using the two-argument SendBreak overload.
                        GetCurrentPort().SendBreak(true, breakTime);
                    }

                }
                else
                {
                    bBootLoader = false;
                }

                bool bUnlock = false;
                if (m_bootloaderBreakUNLK.Checked == true)
                {
                    bUnlock = true;
                }

                bool bIsUSB = GetCurrentPort().m_biWandandUSB;

                // The dialog starts from the stored default bootloader baud, and the baud it
                // reports on close becomes the new default. Clearing the field afterward means
                // every later click builds a fresh dialog.
                m_CBootLoad = new CBootLoad(GetCurrentPort().GetCommsDevice(), bBootLoader, m_bBootloaderLegacyC55.Checked, bIsUSB, breakTime, bUnlock, m_TerminalSettings.GetBootLoaderDefaultBaudRate());
                m_CBootLoad.ShowDialog(this);

                m_TerminalSettings.SetBootLoaderDefaultBaudRate(m_CBootLoad.GetBuadRate());

                m_CBootLoad = null;

                // The port is checked again after the dialog. A second break, this time with the
                // plain overload, is sent when break-enable is checked, then the saved baud rate
                // is put back.
                if (GetCurrentPort() != null)
                {
                    // When we are done kill it
                    GetCurrentPort().EnableBootLoaderComms(false);
                    if (m_bootloaderBreakEnable.Checked == true)
                    {
                        GetCurrentPort().SendBreak(breakTime);
                    }

                    // Restore the old baud rate
                    GetCurrentPort().SetBaudRate(oldBuad);
                }

                // Re-request device configuration
                if (m_tabControl.SelectedTab != null && m_TabUnitSettings != null)
                {
                    // The unbraced if applies only to the if that follows it. The 3.5 s sleep
                    // blocks the UI thread, and transponder details are reset only when setup is
                    // enabled and the unit settings tab is selected.
                    if(m_CTransponderSetup.Enabled==true)
                    if (m_tabControl.SelectedTab == m_TabUnitSettings)
                    {
                        Thread.Sleep(3500);
                        m_CTransponderSetup.ResetTransponderDetails();
                    }                
                }
            }
        }
    }


    private void m_btnConnect_Click(object sender, EventArgs e)
    {
        ConnectToPort(null, true);
    }
    private void m_InterferenceToolToolStripMenuItemClick(object sender, EventArgs e)
    {
        if (m_CInterferenceTool == null || m_CInterferenceTool.Visible == false)
        {
            // The first two port connections are passed in, so the collection must hold at least
            // two entries.
            m_CInterferenceTool = new CInterferenceTool(this.m_TerminalSettings.GetStorageDirectory(), m_PortConnections[0], m_PortConnections[1]);
        }

    }

    private void m_RotationToolToolStripMenuItemClick(object sender, EventArgs e)
    {
        if (m_CRotationTest == null || m_CRotationTest.Visible == false)
        {
            m_CRotationTest = new CRotationTest(m_PortConnections, m_TerminalSettings.GetStorageDirectory(), m_UnitSettings);
        }

    }

    private void m_RepeatabilityToolToolStripMenuItemClick(object sender, EventArgs e)
    {
        if (m_CRepeatabilityTest == null || m_CRepeatabilityTest.Visible == false)
        {
            m_CRepeatabilityTest = new CRepeatabilityTest(m_UnitSettings, m_TerminalSettings.nSpeedOfSound);
        }

    }

    /// <summary>
    /// Each new radar window gets one initial object and a fresh 16-entry nRadarUnitID array, all
    /// zero, which replaces any earlier array.
    /// </summary>
    private void m_ShowRadarToolStripMenuItemClick(object sender, EventArgs e)
    {
        if (m_Radar == null || m_Radar.Visible == false)
        {
            m_Radar = new Radar();
            m_Radar.m_CRadarControl.AddObject(1, 0, 2, "HPT", 0.0, 0.0);
            m_Radar.Show();
            nRadarUnitID = new int[16];
            for (int i=0;i<16;i++)
            {
                nRadarUnitID[i] = 0;
            }
        }
    }

    private void m_TabMonitor_Click(object sender, EventArgs e)
    {

    }

    private void m_AuthenticateClick(object sender, EventArgs e)
    {
        Authenticate(CUserIndex.SERVICE_LEVEL, null);
    }
    /// <summary>
    /// Same send, autocomplete and select steps as the second command box, applied to the main
    /// input box.
    /// </summary>
    private void SendUserInput(object sender, EventArgs e)
    {
        SendManualCmd(m_inputTextBox.Text);
        m_inputTextBox.AutoCompleteCustomSource.Add(m_inputTextBox.Text);
        m_inputTextBox.SelectAll();
    }


    /// <summary>
    /// While a command box has focus, Enter presses its send button. Leaving the box clears
    /// AcceptButton, so Enter pressed elsewhere sends nothing.
    /// </summary>
    private void m_inputTextBoxEnter(object sender, System.EventArgs e)
    {
        this.AcceptButton = m_btnSend;
    }

    private void m_inputTextBoxLeave(object sender, System.EventArgs e)
    {
        this.AcceptButton = null;
    }

    private void m_inputTextBox2Enter(object sender, System.EventArgs e)
    {
        this.AcceptButton = m_HPTCmd;

    }

    private void m_inputTextBox2Leave(object sender, System.EventArgs e)
    {
        this.AcceptButton = null;
    }

    private void m_ShowUSBLToolStripMenuItemClick(object sender, EventArgs e)
    {
        if (m_CUSBLSignalAnalyser == null || m_CUSBLSignalAnalyser.Visible == false)
        {
            m_CUSBLSignalAnalyser = new CUSBLSignalAnalyser(m_PhaseCals, m_UnitSettings, m_TerminalSettings.nSpeedOfSound);
        }

    }
    /// <summary>
    /// bPortInUse is true when any entry of m_bPortInUse is true, and false when the collection is
    /// empty or all entries are false.
    /// </summary>
    private void m_ShowAdmittanceToolClick(object sender, EventArgs e)
    {
        if (m_CAdmittanceTool == null || m_CAdmittanceTool.Visible == false)
        {
            bool bPortInUse = false;
            foreach (bool x in m_bPortInUse)
            {
                if (x == true)
                    bPortInUse = true;
            }
            m_CAdmittanceTool = new CAdmittanceTool(false, m_MPDBClient,bPortInUse);

        }
    }



    /// <summary>
    /// The NSH address is saved before the modal settings dialog so that a change can be detected
    /// afterward. The disconnect handler is called with null sender and args, and the tabs are
    /// refreshed in every case.
    /// </summary>
    private void m_ShowHPTPreferencesClick(object sender, System.EventArgs e)
    {
        string ip = m_TerminalSettings.szNSHAddress;
        m_TerminalSettings.ShowDialog(this);

        // If IP address changed then close and reconnect termminal port
        if (m_TerminalSettings.szNSHAddress != ip)
        {
            m_NSHDisConnect(null,null);
        }

        RefreshTabs();
    }

    /// <summary>
    /// Rebuilds the device menu on each double-click: three base items, a baud item for names
    /// containing "COM", "NSH" or "ESH" (case-sensitive), and a power item only for "NSH". The
    /// power item reads "Switch Power On" when the voltage is 0 and "Switch Power Off" otherwise.
    /// The menu is then moved to the cursor.
    /// </summary>
    private void m_ConnectionViewDoubleClick(object sender, EventArgs e)
    {
        m_DeviceMenu.Items.Clear();

        ToolStripItem[] t = new ToolStripItem[3] { m_ShowDeviceComms,m_DisconnectDevice,m_PairPorts };
        m_DeviceMenu.Items.AddRange(t);
       
        if (m_PortConnections[GetCurrentDeviceIndex()].GetPortName().Contains("COM") || m_PortConnections[GetCurrentDeviceIndex()].GetPortName().Contains("NSH") || m_PortConnections[GetCurrentDeviceIndex()].GetPortName().Contains("ESH"))
        {
            m_DeviceMenu.Items.Add(m_ChangeBaud);
        }

        if (m_PortConnections[GetCurrentDeviceIndex()].GetPortName().Contains("NSH"))
        {
            if (m_PortConnections[GetCurrentDeviceIndex()].GetPortVoltage() == 0)
            {
                this.m_SwitchPower.Text = "Switch Power On";
            }
            else
            {
                this.m_SwitchPower.Text = "Switch Power Off";
            }
            m_DeviceMenu.Items.Add(m_SwitchPower);
        }

        m_DeviceMenu.Show();
        Point point = System.Windows.Forms.Cursor.Position;
        m_DeviceMenu.Location = point;

    }

    

    /// <summary>
    /// The device list is checked both on click and when the view loses focus.
    /// </summary>
    private void m_ConnectionViewClick(object sender, EventArgs e)
    {
        VerifyDeciveList();
    }

    private void m_ConnectionViewLeave(object sender, EventArgs e)
    {
        VerifyDeciveList();
    }

    /// <summary>
    /// Same disconnect as the device menu's disconnect item.
    /// </summary>
    private void m_btnDisconnect_Click(object sender, EventArgs e)
    {
        DisconnectDevice();
    }

    private void numericUpDown7_ValueChanged(object sender, EventArgs e)
    {

    }
}
