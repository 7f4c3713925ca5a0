using System;
using System.Drawing;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

public partial class CUserTerminal {
    /// <summary>
    /// Creates the window's controls and wires their handlers. Only the manual, scripting, FFT,
    /// unit settings and release pages stay in m_tabControl once RefreshTabs runs; the other pages
    /// are built here so that every control the code touches exists. The graphs, wideband grids and
    /// tool views are made by the constructor and placed on the pages left empty for them.
    /// </summary>
    private void InitializeComponent() {
        components = new System.ComponentModel.Container();
        this.SuspendLayout();
        this.ClientSize = new Size(1000, 740);

        T Put<T>(Control parent, T c, string text, int x, int y, int w = 0, int h = 0) where T : Control {
            if (text != null) c.Text = text;
            c.Location = new Point(x, y);
            if (w > 0) c.Width = w;
            if (h > 0) c.Height = h;
            if (c is Label || c is CheckBox) c.AutoSize = true;
            parent.Controls.Add(c);
            return c;
        }
        NumericUpDown Num(Control parent, NumericUpDown n, int x, int y, decimal min, decimal max, decimal value) {
            n.Minimum = min;
            n.Maximum = max;
            n.Value = value;
            return Put(parent, n, null, x, y, 90);
        }
        ToolStripMenuItem Item(ToolStripItemCollection menu, ToolStripMenuItem item, string text, EventHandler click = null, bool check = false) {
            item.Text = text;
            item.CheckOnClick = check;
            if (click != null) item.Click += click;
            menu.Add(item);
            return item;
        }
        TabPage Page(TabControl tabs, TabPage page, string text) {
            page.Text = text;
            page.UseVisualStyleBackColor = true;
            tabs.Controls.Add(page);
            return page;
        }
        ListView List(Control parent, ListView view, int x, int y, int w, int h, params ColumnHeader[] columns) {
            view.View = View.Details;
            view.FullRowSelect = true;
            view.GridLines = true;
            view.HideSelection = false;
            view.Columns.AddRange(columns);
            return Put(parent, view, null, x, y, w, h);
        }
        ColumnHeader Col(ColumnHeader column, string text, int width = 60) {
            column.Text = text;
            column.Width = width;
            return column;
        }

        toolTip1 = new ToolTip(components);
        notifyIcon1 = new NotifyIcon(components);
        m_FolderBrowser = new FolderBrowserDialog();
        m_USBLTimer = new Timer(components);
        m_DateTimeTimer = new Timer(components) { Interval = 1000 };
        m_RepeatCMDTimer = new Timer(components) { Interval = 1000 };
        // All-channel monitoring forces an update rate of 4; the cycle follows it in seconds.
        m_MonitorRepeatTimer = new Timer(components) { Interval = 4000 };
        m_SonicsTimer = new Timer(components) { Interval = 1000 };
        m_ScriptingTimer = new Timer(components) { Interval = 100 };

        // Menus
        m_MenuStrip = new MenuStrip();
        ToolStripItemCollection bar = m_MenuStrip.Items;
        ToolStripItemCollection file = Item(bar, m_FileToolStripMenuItem = new ToolStripMenuItem(), "&File").DropDownItems;
        Item(file, m_SendFileToolStripMenuItem = new ToolStripMenuItem(), "Send Text File...", m_SendFileToolStripMenuItemClick);
        Item(file, m_XmodemToolStripMenuItem = new ToolStripMenuItem(), "XModem Send File...", m_XmodemToolStripMenuItemClick);
        Item(file, m_SettingsToolStripMenuItem = new ToolStripMenuItem(), "Unit Settings", m_SettingsToolStripMenuItemClick);
        Item(file, m_NanoDockingRefreshToolStripMenuItem = new ToolStripMenuItem(), "Nano Docking Refresh", m_NanoDockingRefreshToolStripMenuItemClick);
        Item(file, m_ExitToolStripMenuItem = new ToolStripMenuItem(), "E&xit", m_ExitToolStripMenuItemClick);
        ToolStripItemCollection test = Item(bar, m_TestStripMenuItem = new ToolStripMenuItem(), "&Test").DropDownItems;
        Item(test, m_BenchTestMenuItem = new ToolStripMenuItem(), "HPT Bench Test", m_BenchTestMenuItemClick);
        Item(test, m_iWandBenchTestMenuItem = new ToolStripMenuItem(), "iWand Bench Test", m_iWandBenchTestMenuItemClick);
        Item(test, m_uCOMMBenchTestMenuItem = new ToolStripMenuItem(), "uCOMM Bench Test", m_uCOMMBenchTestMenuItemClick);
        Item(test, m_GenericTestMenuItem = new ToolStripMenuItem(), "Generic Test", m_GenericTestMenuItemClick);
        Item(test, m_PreampTestMenuItem = new ToolStripMenuItem(), "Preamp Board Test", m_PreampTestMenuItemClick);
        ToolStripItemCollection tools = Item(bar, m_ToolsToolStripMenuItem = new ToolStripMenuItem(), "T&ools").DropDownItems;
        Item(tools, m_PingerTrackingStripMenuItem = new ToolStripMenuItem(), "Pinger Tracking", m_PingerTrackingStripMenuItemClick);
        Item(tools, m_PassiveTrackerStripMenuItem = new ToolStripMenuItem(), "Passive Tracker", m_PassiveTrackerStripMenuItemClick);
        Item(tools, m_PoleFlapToolStripMenuItem = new ToolStripMenuItem(), "Pole Flap", m_PoleFlapToolStripMenuItemClick);
        Item(tools, m_AttitudeDisplayStripMenuItem = new ToolStripMenuItem(), "Attitude Display", m_AttitudeDisplayStripMenuItemClick);
        Item(tools, m_BootLoaderToolStripMenuItem = new ToolStripMenuItem(), "Boot Loader", m_BootLoaderToolStripMenuItemClick);
        Item(tools, m_InterferenceToolToolStripMenuItem = new ToolStripMenuItem(), "Interference Tool", m_InterferenceToolToolStripMenuItemClick);
        Item(tools, m_RotationToolToolStripMenuItem = new ToolStripMenuItem(), "Rotation Tool", m_RotationToolToolStripMenuItemClick);
        Item(tools, m_RepeatabilityToolToolStripMenuItem = new ToolStripMenuItem(), "Repeatability Tool", m_RepeatabilityToolToolStripMenuItemClick);
        Item(tools, m_ShowRadarToolStripMenuItem = new ToolStripMenuItem(), "Radar", m_ShowRadarToolStripMenuItemClick);
        Item(tools, m_ShowUSBLToolStripMenuItem = new ToolStripMenuItem(), "USBL Signal Analyser", m_ShowUSBLToolStripMenuItemClick);
        Item(tools, m_ShowAdmittanceTool = new ToolStripMenuItem(), "Admittance Tool", m_ShowAdmittanceToolClick);
        Item(tools, m_ShowAccuracyTool = new ToolStripMenuItem(), "Accuracy Tool", m_ShowAccuracyToolClick);
        Item(tools, m_ShowGenericDisplay = new ToolStripMenuItem(), "Generic Data Display", m_ShowGenericDisplayClick);
        Item(tools, m_ShowTelemTool = new ToolStripMenuItem(), "Telemetry Display", m_ShowTelemToolClick);
        Item(tools, acousticReplayViaEthernetToolStripMenuItem = new ToolStripMenuItem(), "Acoustic Replay via Ethernet", m_ShowAcousticReplayToolClick);
        ToolStripItemCollection lodestar = Item(bar, m_LodestarToolStripMenuItem = new ToolStripMenuItem(), "&Lodestar").DropDownItems;
        Item(lodestar, m_LodestarToolStripMenuItemEnterSaints = new ToolStripMenuItem(), "Enter SAINTS", m_LodestarToolStripMenuItemEnterSaintsClick);
        Item(lodestar, m_LodestarToolStripMenuItemExitSaints = new ToolStripMenuItem(), "Exit SAINTS", m_LodestarToolStripMenuItemExitSaintsClick);
        Item(lodestar, m_LodestarToolStripMenuItemSaveSystemSettings = new ToolStripMenuItem(), "Save System Settings", m_LodestarToolStripMenuItemSaveSystemSettingsClick);
        Item(lodestar, m_LodestarToolStripMenuItemSaveFactorySettings = new ToolStripMenuItem(), "Save Factory Settings", m_LodestarToolStripMenuItemSaveFactorySettingsClick);
        Item(lodestar, m_LodestarToolStripMenuItemShutdown = new ToolStripMenuItem(), "Shutdown", m_LodestarToolStripMenuItemShutdownClick);
        ToolStripItemCollection options = Item(bar, m_OptionsMenu = new ToolStripMenuItem(), "O&ptions").DropDownItems;
        Item(options, m_ShowHPTPreferences = new ToolStripMenuItem(), "Preferences...", m_ShowHPTPreferencesClick);
        Item(options, m_bootloaderBreakEnable = new ToolStripMenuItem(), "Bootloader Break", null, true);
        Item(options, m_bootloaderBreakUNLK = new ToolStripMenuItem(), "Bootloader Break UNLK", null, true);
        Item(options, m_bBootloaderLegacyC55 = new ToolStripMenuItem(), "Legacy C55 Bootloader", null, true);
        Item(options, m_LogOverallPositionsAndCommsTrace = new ToolStripMenuItem(), "Log Overall Positions And Comms Trace", null, true);
        Item(options, m_authenticationP1_03Enabled = new ToolStripMenuItem(), "Authentication P1.03", null, true);
        Item(options, m_CommsToAllPortsEnable = new ToolStripMenuItem(), "Comms To All Ports", null, true);
        Item(options, m_CommsOnSecondBoundary = new ToolStripMenuItem(), "Comms On Second Boundary", null, true);
        ToolStripItemCollection nsh = Item(bar, nSHToolStripMenuItem = new ToolStripMenuItem(), "&NSH").DropDownItems;
        Item(nsh, connectToolStripMenuItem = new ToolStripMenuItem(), "Connect", m_NSHConnect);
        Item(nsh, disconnectToolStripMenuItem = new ToolStripMenuItem(), "Disconnect", m_NSHDisConnect);
        Item(nsh, AuotNSHConnectionToolStripMenuItem = new ToolStripMenuItem(), "Auto Connect", m_AutoNSHConnect, true);
        Item(nsh, PTPEnabledNSHToolStripMenuItem = new ToolStripMenuItem(), "PTP Enabled", m_PTPenabledClick, true);
        ToolStripItemCollection utilities = Item(bar, utilitiesToolStripMenuItem = new ToolStripMenuItem(), "&Utilities").DropDownItems;
        Item(utilities, m_convertNMEAGGALogToklm = new ToolStripMenuItem(), "Convert NMEA GGA Log To KML...", m_convertNMEAGGALogToklmClick);
        Item(utilities, m_ReplaceJxJyInCasiuswithAlternate = new ToolStripMenuItem(), "Replace Jx/Jy In Casius With Alternate...", m_ReplaceJxJyInCasiuswithAlternateClick);
        Item(utilities, RemoveSXC = new ToolStripMenuItem(), "Remove SXC...", RemoveSXCClick);
        Item(utilities, FixMarksmanLogFiles = new ToolStripMenuItem(), "Fix Marksman Log Files...", FixMarksmanLogFilesClick);
        Item(Item(bar, m_HelpStripMenuItem = new ToolStripMenuItem(), "&Help").DropDownItems, m_AboutMenuItem = new ToolStripMenuItem(), "About...", m_HelpMenuItemClick);

        // Device menu (rebuilt on each double-click of the connection list) and monitor list menu
        m_DeviceMenu = new ContextMenuStrip(components);
        Item(m_DeviceMenu.Items, m_ShowDeviceComms = new ToolStripMenuItem(), "Show Comms");
        Item(m_DeviceMenu.Items, m_DisconnectDevice = new ToolStripMenuItem(), "Disconnect");
        Item(m_DeviceMenu.Items, m_PairPorts = new ToolStripMenuItem(), "Pair Ports");
        m_ChangeBaud = new ToolStripMenuItem { Text = "Change Baud Rate" };
        m_SwitchPower = new ToolStripMenuItem { Text = "Switch Power On" };
        m_DiscoveryAddMenu = new ContextMenuStrip(components);
        Item(m_DiscoveryAddMenu.Items, m_AddChannelString = new ToolStripMenuItem(), "Add Channel String");
        Item(m_DiscoveryAddMenu.Items, m_DeleteChannelString = new ToolStripMenuItem(), "Delete Channel String");
        Item(m_DiscoveryAddMenu.Items, m_ClearChannelStrings = new ToolStripMenuItem(), "Clear Channel Strings");
        Item(m_DiscoveryAddMenu.Items, m_DefaultWB1Strings = new ToolStripMenuItem(), "Default WB1 Strings");
        Item(m_DiscoveryAddMenu.Items, m_DefaultWB2Strings = new ToolStripMenuItem(), "Default WB2 Strings");
        Item(m_DiscoveryAddMenu.Items, m_DefaultNAV63Strings = new ToolStripMenuItem(), "Default NAV63 Strings");
        Item(m_DiscoveryAddMenu.Items, m_DefaultNAV127Strings = new ToolStripMenuItem(), "Default NAV127 Strings");

        // Connection strip
        m_ConnectionView = List(this, new ListView(), 4, 28, 420, 62, columnHeader11 = Col(new ColumnHeader(), "Connections", 400));
        m_ConnectionView.HeaderStyle = ColumnHeaderStyle.None;
        m_ConnectionView.MultiSelect = false;
        m_ConnectionView.ShowItemToolTips = true;
        Put(this, m_Connect = new Button(), "Connect", 430, 28, 90, 28);
        Put(this, m_Disconnect = new Button(), "Disconnect", 430, 62, 90, 28);
        Put(this, m_Authenticate = new Button(), "Authenticate", 526, 28, 90, 28);
        Put(this, label16 = new Label(), "Unit Time", 626, 33);
        Put(this, m_TimeDisplay = new TextBox { ReadOnly = true }, null, 690, 30, 150);
        Put(this, label15 = new Label(), "Hub", 626, 67);
        Put(this, m_szNSHConnected = new TextBox { ReadOnly = true, Visible = false, BackColor = Color.Red }, null, 690, 64, 150);
        Put(this, m_SetUnitTime = new Button(), "Set Unit Time", 850, 28, 110, 28);
        Put(this, m_EnableSetUnitTime = new CheckBox(), "Periodic", 850, 66);

        m_tabControl = Put(this, new TabControl(), null, 4, 96, 992, 440);
        m_tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

        // Manual commands
        Page(m_tabControl, m_manualPage = new TabPage(), "Manual Commands");
        Put(m_manualPage, m_RichTextComms = new RichTextBox { ReadOnly = true }, null, 4, 4, 760, 400);
        Put(m_manualPage, m_DebugOptions = new CheckedListBox { CheckOnClick = true }, null, 770, 4, 210, 340);
        Put(m_manualPage, m_ClearTextView = new Button(), "Clear", 770, 352, 100, 28);

        // Scripting
        Page(m_tabControl, m_tabscript = new TabPage(), "Scripting");
        Put(m_tabscript, m_ScriptingText = new RichTextBox(), null, 4, 4, 560, 400);
        Put(m_tabscript, m_ScriptingRun = new Button(), "Start Script", 570, 4, 110, 28);
        Put(m_tabscript, m_ScriptPause = new Button { Enabled = false }, "Pause Script", 570, 36, 110, 28);
        Put(m_tabscript, m_ScriptingSave = new Button(), "Save Script", 570, 68, 110, 28);
        Put(m_tabscript, m_ScriptingLoad = new Button(), "Load Script", 570, 100, 110, 28);
        Put(m_tabscript, label14 = new Label(), "Keywords", 690, 4);
        Put(m_tabscript, m_ScriptingDescriptionList = new ListBox(), null, 690, 22, 290, 160);
        Put(m_tabscript, label18 = new Label(), "Description", 690, 186);
        Put(m_tabscript, m_ScriptTextDescription = new TextBox { Multiline = true, ReadOnly = true }, null, 690, 204, 290, 60);
        Put(m_tabscript, label2 = new Label(), "Variable Names", 570, 272);
        Put(m_tabscript, label3 = new Label(), "Variable Values", 690, 272);
        TextBox[] scriptNames = { m_ScriptNameA = new TextBox(), m_ScriptNameB = new TextBox(), m_ScriptNameC = new TextBox(), m_ScriptNameD = new TextBox() };
        TextBox[] scriptVars = { m_ScriptVarA = new TextBox(), m_ScriptVarB = new TextBox(), m_ScriptVarC = new TextBox(), m_ScriptVarD = new TextBox() };
        for (int i = 0; i < 4; i++) {
            Put(m_tabscript, scriptNames[i], null, 570, 290 + i * 28, 110);
            Put(m_tabscript, scriptVars[i], null, 690, 290 + i * 28, 150);
        }

        // FFT
        Page(m_tabControl, m_TabFFT = new TabPage(), "FFT");
        Put(m_TabFFT, label7 = new Label(), "Averages", 4, 8);
        Num(m_TabFFT, m_FFTAverage = new NumericUpDown(), 90, 4, 1, 1000, 4);
        Put(m_TabFFT, label5 = new Label(), "Points", 4, 36);
        Num(m_TabFFT, m_FFTPoints = new NumericUpDown(), 90, 32, 16, 65536, 1024);
        Put(m_TabFFT, label6 = new Label(), "Element", 4, 64);
        Num(m_TabFFT, m_FFTElement = new NumericUpDown(), 90, 60, 0, 32, 0);
        Put(m_TabFFT, label41 = new Label(), "Frequency", 4, 92);
        Num(m_TabFFT, m_FFTFrequency = new NumericUpDown(), 90, 88, 0, 1000000, 0);
        Put(m_TabFFT, m_FFTADC = new CheckBox(), "ADC", 4, 118);
        Put(m_TabFFT, m_FFTDettachReceiverElement = new CheckBox(), "Detach Receiver Element", 4, 142);
        Put(m_TabFFT, m_ScaleFFT = new CheckBox(), "Scale FFT", 4, 166);
        Put(m_TabFFT, m_bPlotMagSquared = new CheckBox(), "Plot Mag Squared", 4, 190);
        Put(m_TabFFT, m_FFTAutoGainOptions = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, null, 4, 216, 176);
        m_FFTAutoGainOptions.Items.AddRange(new object[] { "Use Auto Gain", "Gain 10dB", "Gain 20dB", "Gain 30dB", "Gain 40dB", "Gain 50dB", "Gain 60dB", "Gain 70dB" });
        m_FFTAutoGainOptions.SelectedIndex = 0;
        Put(m_TabFFT, m_PerformFFT = new Button(), "Perform FFT", 4, 246, 110, 28);
        tabControl4 = Put(m_TabFFT, new TabControl(), null, 190, 4, 790, 400);
        Page(tabControl4, m_tabFFTPlot = new TabPage(), "FFT");
        Page(tabControl4, m_tabFFTWaterfallPlot = new TabPage(), "Waterfall");

        // Unit settings, release (their views are added by the constructor), then the pages
        // RefreshTabs leaves out
        Page(m_tabControl, m_TabUnitSettings = new TabPage(), "Unit Settings");
        Page(m_tabControl, m_TabPageRelease = new TabPage(), "Release");

        Page(m_tabControl, m_HPTCmds = new TabPage(), "HPT Commands");
        Put(m_HPTCmds, m_inputTextBox2 = new TextBox(), null, 8, 8, 500);
        Put(m_HPTCmds, m_HPTCmd = new Button(), "Send", 515, 6, 90, 26);

        // Monitor: the Rx list sits left of x = 600 and the Tx list right of it, which is how
        // m_DiscoveryAddMenuClick tells them apart.
        Page(m_tabControl, m_TabMonitor = new TabPage(), "Monitor");
        Put(m_TabMonitor, label61 = new Label(), "Rx Channels", 4, 4);
        Put(m_TabMonitor, m_MonitorRxItem = new TextBox(), null, 4, 22, 150);
        Put(m_TabMonitor, m_MonitorRxList = new ListBox(), null, 4, 48, 150, 150);
        Put(m_TabMonitor, label17 = new Label(), "Update Rate", 170, 8);
        Num(m_TabMonitor, m_MonitorUpdateRate = new NumericUpDown(), 260, 4, 0, 100, 0);
        Put(m_TabMonitor, m_MonitorAllChannels = new CheckBox(), "All Channels", 170, 32);
        Put(m_TabMonitor, m_MonitorWB2 = new CheckBox(), "Wideband 2", 170, 56);
        Put(m_TabMonitor, m_StartMonitor = new Button(), "Start Monitor", 170, 82, 110, 28);
        Put(m_TabMonitor, m_StopMonitor = new Button(), "Stop Monitor", 170, 114, 110, 28);
        Put(m_TabMonitor, label62 = new Label(), "Tx Channels", 620, 4);
        Put(m_TabMonitor, m_MonitorTxItem = new TextBox(), null, 620, 22, 150);
        Put(m_TabMonitor, m_MonitorTxList = new ListBox(), null, 620, 48, 150, 150);
        Put(m_TabMonitor, label63 = new Label(), "Tx Rep Rate", 780, 8);
        Num(m_TabMonitor, m_DiscoveryTxRepRate = new NumericUpDown(), 880, 4, 0, 100, 0);
        Put(m_TabMonitor, label64 = new Label(), "Tx Spacing", 780, 36);
        Num(m_TabMonitor, m_DiscoveryTxSpacing = new NumericUpDown(), 880, 32, 0, 100, 0);
        tabControl2 = Put(m_TabMonitor, new TabControl(), null, 4, 204, 976, 200);
        Page(tabControl2, m_MonitorSubTabWB1 = new TabPage(), "WB1");
        Page(tabControl2, m_MonitorSubTabWB1LMF = new TabPage(), "WB1 LMF");
        Page(tabControl2, m_MonitorSubTabWB2Q63 = new TabPage(), "WB2 Q63");
        Page(tabControl2, m_MonitorSubTabWB2Q63LMF = new TabPage(), "WB2 Q63 LMF");
        Page(tabControl2, m_MonitorSubTabWB2Q127 = new TabPage(), "WB2 Q127");
        Page(tabControl2, m_MonitorSubTabWB2Q127LMF = new TabPage(), "WB2 Q127 LMF");
        Page(tabControl2, m_MonitorSubTabSubChannels = new TabPage(), "Sub Channels");

        // Sonics
        Page(m_tabControl, m_TabSonics = new TabPage(), "Sonics");
        Put(m_TabSonics, label4 = new Label(), "Tx Event", 4, 8);
        Num(m_TabSonics, m_SonicsTxEvent = new NumericUpDown(), 90, 4, 0, 100, 0);
        Put(m_TabSonics, label21 = new Label(), "Tx Channel", 4, 36);
        Put(m_TabSonics, m_SonicsTxChan = new TextBox(), null, 90, 32, 90);
        Put(m_TabSonics, label20 = new Label(), "Tx Delay", 4, 64);
        Num(m_TabSonics, m_SonicsTxDelay = new NumericUpDown(), 90, 60, 0, 100000, 0);
        Put(m_TabSonics, label23 = new Label(), "ms", 184, 64);
        Put(m_TabSonics, label22 = new Label(), "Tx Power", 4, 92);
        Num(m_TabSonics, m_SonicsTxPower = new NumericUpDown(), 90, 88, 0, 100, 0);
        Put(m_TabSonics, m_SonicsAddTx = new Button(), "Add Tx", 4, 118, 85, 26);
        Put(m_TabSonics, m_SonicsDeleteTx = new Button(), "Delete Tx", 95, 118, 85, 26);
        Put(m_TabSonics, label25 = new Label(), "Tx Events", 4, 150);
        List(m_TabSonics, m_SonicsTxList = new ListView(), 4, 168, 240, 110, Col(columnHeader1 = new ColumnHeader(), "Event"),
            Col(columnHeader2 = new ColumnHeader(), "Channel"), Col(columnHeader3 = new ColumnHeader(), "Delay"), Col(columnHeader4 = new ColumnHeader(), "Power"));
        groupBox2 = Put(m_TabSonics, new GroupBox(), "Special Tx", 4, 284, 240, 120);
        Put(groupBox2, label12 = new Label(), "Type", 8, 22);
        Put(groupBox2, m_SonicsSpecialType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, null, 80, 18, 100);
        m_SonicsSpecialType.Items.AddRange(new object[] { "SST", "OBC", "HPR" });
        Put(groupBox2, label13 = new Label(), "Tx Code", 8, 50);
        Put(groupBox2, m_SonicsTypeExtendedList = new ComboBox(), null, 80, 46, 100);
        Put(groupBox2, m_SonicsAddSpecialTx = new Button(), "Add Special Tx", 8, 78, 120, 26);
        Put(m_TabSonics, label26 = new Label(), "Rx Event", 260, 8);
        Num(m_TabSonics, m_SonicsRxEvent = new NumericUpDown(), 370, 4, 0, 100, 0);
        Put(m_TabSonics, label32 = new Label(), "Rx Channel", 260, 36);
        Put(m_TabSonics, m_SonicsRxChan = new TextBox(), null, 370, 32, 90);
        Put(m_TabSonics, label27 = new Label(), "Range Gate", 260, 64);
        Num(m_TabSonics, m_SonicsRxRangeGateStart = new NumericUpDown(), 370, 60, 0, 100000, 0);
        Put(m_TabSonics, label28 = new Label(), "ms", 464, 64);
        Put(m_TabSonics, label29 = new Label(), "Window", 260, 92);
        Num(m_TabSonics, m_SonicsRxRangeGateWindow = new NumericUpDown(), 370, 88, 0, 100000, 0);
        Put(m_TabSonics, label30 = new Label(), "ms", 464, 92);
        Put(m_TabSonics, label33 = new Label(), "Gain", 260, 120);
        Num(m_TabSonics, m_SonicsRxGain = new NumericUpDown(), 370, 116, 0, 100, 0);
        Put(m_TabSonics, label31 = new Label(), "Detect", 260, 148);
        Num(m_TabSonics, m_SonicsRxDet = new NumericUpDown(), 370, 144, 0, 100, 0);
        Put(m_TabSonics, label40 = new Label(), "Element", 260, 176);
        Put(m_TabSonics, m_SonicRxElement = new TextBox(), null, 370, 172, 90);
        Put(m_TabSonics, m_SonicsAddRx = new Button(), "Add Rx", 260, 200, 85, 26);
        Put(m_TabSonics, m_SonicsDeleteRx = new Button(), "Delete Rx", 350, 200, 85, 26);
        Put(m_TabSonics, label34 = new Label(), "Rx Events", 260, 232);
        List(m_TabSonics, m_SonicsRxList = new ListView(), 260, 250, 340, 150, Col(columnHeader5 = new ColumnHeader(), "Event"),
            Col(columnHeader6 = new ColumnHeader(), "Channel"), Col(columnHeader7 = new ColumnHeader(), "Range Gate"), Col(columnHeader8 = new ColumnHeader(), "Window"),
            Col(columnHeader9 = new ColumnHeader(), "Gain"), Col(columnHeader10 = new ColumnHeader(), "Detect"));
        Put(m_TabSonics, label36 = new Label(), "Go Event", 620, 8);
        Num(m_TabSonics, m_SonicsGoEvent = new NumericUpDown(), 700, 4, 0, 100, 0);
        Put(m_TabSonics, m_SonicsGo = new Button(), "Go", 800, 2, 80, 26);
        Put(m_TabSonics, m_EnableCtsSync = new CheckBox(), "CTS Sync", 620, 34);
        Put(m_TabSonics, m_SonicsRepeat = new CheckBox(), "Repeat every", 620, 58);
        Num(m_TabSonics, m_SonicsRepeatTimer = new NumericUpDown(), 730, 56, 1, 3600000, 1000);
        Put(m_TabSonics, label37 = new Label(), "ms", 824, 60);
        Put(m_TabSonics, m_SonicsRepeatSecondBoundary = new CheckBox(), "On Second Boundary", 620, 82);
        Put(m_TabSonics, m_SonicsRepeatTwoSecondBoundary = new CheckBox(), "On Two Second Boundary", 620, 106);
        Put(m_TabSonics, label38 = new Label(), "Replies", 620, 132);
        List(m_TabSonics, m_SonicsCommsDisplay = new ListView(), 620, 150, 360, 250, Col(m_ColData = new ColumnHeader(), "Data", 340));
        m_SonicsCommsDisplay.HeaderStyle = ColumnHeaderStyle.None;
        Put(m_TabSonics, label24 = new Label(), "Tx", 4, 410).Visible = false;
        Put(m_TabSonics, label35 = new Label(), "Rx", 260, 410).Visible = false;
        Put(m_TabSonics, label39 = new Label(), "Go", 620, 410).Visible = false;

        // Capture and stream
        Page(m_tabControl, m_CaptureTab = new TabPage(), "Capture");
        tabControl1 = Put(m_CaptureTab, new TabControl { Dock = DockStyle.Fill }, null, 0, 0);
        Page(tabControl1, m_TabSingleCapture = new TabPage(), "Single Capture");
        Put(m_TabSingleCapture, label8 = new Label(), "Element", 4, 8);
        Num(m_TabSingleCapture, m_AcqElement = new NumericUpDown(), 90, 4, 0, 32, 0);
        Put(m_TabSingleCapture, label11 = new Label(), "Elements", 4, 36);
        Num(m_TabSingleCapture, m_AcqNumElements = new NumericUpDown(), 90, 32, 1, 32, 4);
        Put(m_TabSingleCapture, label9 = new Label(), "Samples", 4, 64);
        Num(m_TabSingleCapture, m_AcqSamples = new NumericUpDown(), 90, 60, 1, 1048576, 2048);
        Put(m_TabSingleCapture, label10 = new Label(), "Frequency", 4, 92);
        Num(m_TabSingleCapture, m_AcqFrequency = new NumericUpDown(), 90, 88, 0, 1000000, 0);
        Put(m_TabSingleCapture, m_AcqADC = new CheckBox(), "ADC", 4, 118);
        Put(m_TabSingleCapture, m_AcqTriggerMode = new ComboBox(), null, 4, 144, 176);
        m_AcqTriggerMode.Items.AddRange(new object[] { "Triggered Threshold", "Triggered Threshold Repeat", "Triggered Detect", "Triggered Detect Repeat" });
        Put(m_TabSingleCapture, m_Capture = new Button(), "Capture", 4, 174, 110, 28);
        tabControl3 = Put(m_TabSingleCapture, new TabControl(), null, 190, 4, 780, 370);
        Page(tabControl3, m_tabChanPlot = new TabPage(), "Channels");
        Page(tabControl3, m_tabWaterfallChanPlot = new TabPage(), "Waterfall");
        Page(tabControl1, tabPage2 = new TabPage(), "Stream");
        Put(tabPage2, label53 = new Label(), "Element", 4, 8);
        Num(tabPage2, m_StreamElement = new NumericUpDown(), 100, 4, 0, 32, 0);
        Put(tabPage2, label54 = new Label(), "Elements", 4, 36);
        Num(tabPage2, m_StreamNumElements = new NumericUpDown(), 100, 32, 1, 32, 4);
        Put(tabPage2, label55 = new Label(), "Samples", 4, 64);
        Num(tabPage2, m_StreamSamples = new NumericUpDown { Increment = 256 }, 100, 60, 256, 1048576, 1024);
        Put(tabPage2, label56 = new Label(), "Mixer Frequency", 4, 92);
        Num(tabPage2, m_StreamMixFreq = new NumericUpDown(), 100, 88, 0, 1000000, 0);
        Put(tabPage2, label57 = new Label(), "Attach Point", 4, 120);
        Put(tabPage2, m_StreamAttachPoint = new ComboBox(), null, 100, 116, 176);
        m_StreamAttachPoint.Items.AddRange(new object[] { "ADC", "MIXER1" });
        Put(tabPage2, label58 = new Label(), "Stream", 4, 148);
        Num(tabPage2, m_StreamNumber = new NumericUpDown(), 100, 144, 0, 100, 1);
        Put(tabPage2, m_StreamTriggerMode = new ComboBox(), null, 100, 172, 176);
        m_StreamTriggerMode.Items.AddRange(new object[] { "Triggered Threshold", "Triggered Threshold Repeat", "Triggered Detect", "Triggered Detect Repeat" });
        Put(tabPage2, m_StreamConnect = new Button(), "Connect", 4, 204, 90, 28);
        Put(tabPage2, m_StreamStart = new Button(), "Start", 100, 204, 90, 28);
        Put(tabPage2, m_StreamStop = new Button(), "Stop", 196, 204, 90, 28);

        // Offset calibration (the phase graph goes below the table)
        Page(m_tabControl, m_Cal = new TabPage(), "Calibration");
        groupBox1 = Put(m_Cal, new GroupBox(), "Offset Calibration", 4, 4, 200, 180);
        Put(groupBox1, label1 = new Label(), "Averages", 8, 24);
        Num(groupBox1, m_OffsetCalAv = new NumericUpDown(), 90, 20, 1, 1000, 10);
        Put(groupBox1, m_bDoNotUpdateCalTable = new CheckBox(), "Do not update cal table", 8, 50);
        Put(groupBox1, m_OffsetCalibration = new Button(), "Offset Calibration", 8, 76, 150, 28);
        Put(groupBox1, m_CALCPUTemperature = new TextBox { ReadOnly = true }, null, 8, 110, 150);
        Put(groupBox1, button1 = new Button { Visible = false }, "button1", 8, 140, 150, 28);
        List(m_Cal, m_CalOffsetView = new ListView(), 210, 4, 770, 180, Col(m_ColFreq = new ColumnHeader(), "Freq", 57), Col(m_ColTime = new ColumnHeader(), "Time", 57),
            Col(m_ColXC = new ColumnHeader(), "XC", 57), Col(m_SNR = new ColumnHeader(), "SNR", 57), Col(m_DBV = new ColumnHeader(), "DBV", 57),
            Col(m_ColPhaseA = new ColumnHeader(), "Phase A", 57), Col(m_ColPhaseB = new ColumnHeader(), "Phase B", 57), Col(m_ColPhaseC = new ColumnHeader(), "Phase C", 57),
            Col(m_ColPhaseD = new ColumnHeader(), "Phase D", 57), Col(m_ColPhaseE = new ColumnHeader(), "Phase E", 57));

        Page(m_tabControl, m_TabPageGPS = new TabPage(), "GPS");
        Page(m_tabControl, m_TabNanoDock = new TabPage(), "Nano Dock");

        // Custom buttons (ResizePanel keeps them in four columns above the command line)
        Button[] customButtons = { m_CustomButton1 = new Button(), m_CustomButton2 = new Button(), m_CustomButton3 = new Button(), m_CustomButton4 = new Button(),
            m_CustomButton5 = new Button(), m_CustomButton6 = new Button(), m_CustomButton7 = new Button(), m_CustomButton8 = new Button(),
            m_CustomButton9 = new Button(), m_CustomButton10 = new Button(), m_CustomButton11 = new Button(), m_CustomButton12 = new Button() };
        MouseEventHandler[] customClicks = { m_CustomButton1Click, m_CustomButton2Click, m_CustomButton3Click, m_CustomButton4Click,
            m_CustomButton5Click, m_CustomButton6Click, m_CustomButton7Click, m_CustomButton8Click,
            m_CustomButton9Click, m_CustomButton10Click, m_CustomButton11Click, m_CustomButton12Click };
        for (int i = 0; i < 12; i++) {
            Put(this, customButtons[i], "Unassigned", 11 + i % 4 * 236, 546 + i / 4 * 36, 230, 30).Enabled = false;
            customButtons[i].MouseClick += customClicks[i];
        }

        // Command line
        const AnchorStyles bottomLeft = AnchorStyles.Bottom | AnchorStyles.Left;
        Put(this, m_inputTextBox = new TextBox { AutoCompleteMode = AutoCompleteMode.SuggestAppend, AutoCompleteSource = AutoCompleteSource.CustomSource }, null, 11, 662, 480).Anchor = bottomLeft;
        Put(this, m_btnSend = new Button(), "Send", 500, 660, 90, 26).Anchor = bottomLeft;
        Put(this, m_AddToCustomButton = new Button(), "Add To Button", 596, 660, 110, 26).Anchor = bottomLeft;
        Put(this, m_SendBreak = new Button(), "Send Break", 712, 660, 100, 26).Anchor = bottomLeft;
        Put(this, m_checksumEnable = new CheckBox(), "Checksum", 11, 698).Anchor = bottomLeft;
        Put(this, m_capitaliseEnable = new CheckBox(), "Capitalise", 110, 698).Anchor = bottomLeft;
        Put(this, m_FlowMarker = new CheckBox(), "Flow Marker", 210, 698).Anchor = bottomLeft;
        Put(this, m_bRepeatCmd = new CheckBox(), "Repeat every", 330, 698).Anchor = bottomLeft;
        Num(this, m_RepeatCmdRate = new NumericUpDown(), 440, 696, 1, 3600000, 1000).Anchor = bottomLeft;
        Put(this, label19 = new Label(), "ms", 534, 700).Anchor = bottomLeft;
        m_inputTextBox2.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
        m_inputTextBox2.AutoCompleteSource = AutoCompleteSource.CustomSource;

        // Handlers
        m_Connect.Click += m_btnConnect_Click;
        m_Disconnect.Click += m_btnDisconnect_Click;
        m_Authenticate.Click += m_AuthenticateClick;
        m_ConnectionView.Click += m_ConnectionViewClick;
        m_ConnectionView.DoubleClick += m_ConnectionViewDoubleClick;
        m_ConnectionView.Leave += m_ConnectionViewLeave;
        m_DeviceMenu.MouseClick += m_DeviceMenuClick;
        m_ChangeBaud.Click += m_ChangeBaudClick;
        m_SetUnitTime.Click += m_SetUnitTimeClick;
        m_EnableSetUnitTime.CheckedChanged += m_EnableSetUnitTimeChanged;
        m_ClearTextView.Click += m_ClearTextViewClick;
        m_DebugOptions.MouseUp += m_DebugOptionsClick;
        m_inputTextBox.Enter += m_inputTextBoxEnter;
        m_inputTextBox.Leave += m_inputTextBoxLeave;
        m_btnSend.Click += SendUserInput;
        m_AddToCustomButton.Click += m_AddToCustomButtonClick;
        m_SendBreak.Click += m_SendBreakClick;
        m_bRepeatCmd.CheckedChanged += RepeatCmdTimerEnable;
        m_RepeatCmdRate.ValueChanged += m_RepeatCmdRateChange;
        m_RepeatCMDTimer.Tick += m_RepeatCMDTimer_Tick;
        m_HPTCmds.Click += m_HPTCmds_Click;
        m_inputTextBox2.Enter += m_inputTextBox2Enter;
        m_inputTextBox2.Leave += m_inputTextBox2Leave;
        m_HPTCmd.Click += m_HPTCmdClick;
        m_ScriptingRun.Click += m_ScriptingStartStopClick;
        m_ScriptPause.Click += m_ScriptPauseClick;
        m_ScriptingSave.Click += m_ScriptingSaveClick;
        m_ScriptingLoad.Click += m_ScriptingLoadClick;
        m_ScriptingTimer.Tick += m_ScriptingTimerTick;
        m_ScriptingDescriptionList.SelectedIndexChanged += m_ScriptingDescriptionListChanged;
        m_ScriptingDescriptionList.DoubleClick += m_ScriptingDescriptionListDoubleClick;
        m_PerformFFT.Click += PerformFFT_Click;
        m_TabMonitor.Click += m_TabMonitor_Click;
        m_MonitorRxList.MouseClick += m_DiscoveryRxClick;
        m_MonitorTxList.MouseClick += m_DiscoveryTxClick;
        m_MonitorRxItem.DoubleClick += m_MonitorRxClick;
        m_MonitorTxItem.DoubleClick += m_MonitorTxClick;
        m_DiscoveryAddMenu.MouseClick += m_DiscoveryAddMenuClick;
        m_StartMonitor.Click += m_StartMonitorlick;
        m_StopMonitor.Click += m_StopMonitorClick;
        m_MonitorRepeatTimer.Tick += m_MonitorRepeatTimerTick;
        m_SonicsAddTx.Click += m_SonicsAddTxClick;
        m_SonicsDeleteTx.Click += m_SonicsDeleteTxClick;
        m_SonicsAddRx.Click += m_SonicsAddRxClick;
        m_SonicsDeleteRx.Click += m_SonicsDeleteRxClick;
        m_SonicsSpecialType.SelectedIndexChanged += m_SonicsSpecialTypeChanged;
        m_SonicsAddSpecialTx.Click += m_SonicsAddSpecialTxClick;
        m_SonicsGo.Click += m_SonicsGoClick;
        m_SonicsRepeat.Click += m_SonicsRepeatClick;
        m_SonicsTimer.Tick += m_SonicsTimerTick;
        m_SonicsCommsDisplay.SelectedIndexChanged += m_SonicsCommsDisplay_SelectedIndexChanged;
        m_CaptureTab.Click += m_CaptureTab_Click;
        m_Capture.Click += PerformCapture_Click;
        m_StreamConnect.Click += m_StreamConnectClick;
        m_StreamStart.Click += m_StreamStartClick;
        m_StreamStop.Click += m_StreamStopClick;
        m_StreamSamples.ValueChanged += m_StreamSamplesValChanged;
        m_Cal.Click += m_Cal_Click;
        m_OffsetCalibration.Click += OffsetCalibrationClick;
        button1.Click += button1_Click;
        m_tabControl.SelectedIndexChanged += m_TabControlSelectedIndexChanged;

        // Form
        this.Controls.Add(m_MenuStrip);
        this.MainMenuStrip = m_MenuStrip;
        this.Text = "6G Terminal Lite";
        this.Load += CUserTerminal_Load;
        this.Resize += ResizePanel;
        this.MinimumSize = new Size(800, 600);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
