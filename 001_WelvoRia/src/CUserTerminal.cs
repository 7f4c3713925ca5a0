/*
 * Backs a Windows Forms terminal window. It binds four native entry points in DDS.dll and declares
 * the form's controls, timers, log writers and tool objects as fields, along with a few handlers
 * that tie them together. SocketConnectedCallback records a socket connection in
 * m_bSocketConnected and then signals m_ewh. A change of the selected tab in m_tabControl resets
 * or unsubscribes the transponder setup, and it subscribes the release control for comms reception
 * only while the Release tab is shown. ReloadScriptTimer restarts m_ScriptingTimer with a new
 * delay and adds that delay to a running total. ChangePortBaudRate refreshes a device's tooltip
 * after its port reports a successful baud change.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
using WelvoRia;
using TCX;
using Mpdb.Client;
using NanoDockDriver;
using Renci.SshNet;
using Ixmebex;
using Ixmebex.Communication;
using SSH;
using Timer = System.Windows.Forms.Timer;

public partial class CUserTerminal : Form {
    /// <summary>
    /// Bound by its exact exported name with the Cdecl convention. The IntPtr it returns is the
    /// native object pointer that the other three imports take as pObject. The managed side cannot
    /// look inside it, so it must be passed back unchanged.
    /// </summary>
    [DllImport("DDS.dll", EntryPoint = "_CreateDDSClass@0", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr CreateDDSClass();

    /// <summary>
    /// Takes a pointer obtained from CreateDDSClass and returns nothing, so a failure inside the
    /// native call cannot be seen from managed code. After this call the pointer should not be
    /// passed to the other imports again.
    /// </summary>
    [DllImport("DDS.dll", EntryPoint = "_DisposeDDSClass@4", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private static extern void DisposeDDSClass(IntPtr pObject);

    /// <summary>
    /// The managed bool marshals by default as a four-byte Win32 BOOL, so bUpdate arrives as 0 or
    /// 1. The returned IntPtr is opaque here, and it is the value that CallReleaseProduct accepts
    /// as product.
    /// </summary>
    [DllImport("DDS.dll", EntryPoint = "_CallGetProduct@20", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr CallGetProduct(IntPtr pObject, eProductMapType pt, bool bUpdate);

    /// <summary>
    /// The EntryPoint attribute binds the managed name CallReleaseProduct to the export
    /// _CallRemoveProduct@16. Callers use the first name while the DLL sees the second, so trace
    /// calls into the DLL under the export name.
    /// </summary>
    [DllImport("DDS.dll", EntryPoint = "_CallRemoveProduct@16", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private static extern void CallReleaseProduct(IntPtr pObject, IntPtr product);

    // Nano Dock
    private bool m_bSocketConnected;

    private ToolTip toolTip1;
    private TabPage m_Cal;
    private Button m_ScriptPause;
    private Button m_OffsetCalibration;
    private Button m_Connect;
    private ContextMenuStrip m_DeviceMenu;
    private ToolStripMenuItem m_ShowDeviceComms;
    private Button m_CustomButton1;
    private Button m_CustomButton2;
    private Button m_CustomButton3;
    private Button m_CustomButton4;
    private Button m_CustomButton5;
    private Button m_CustomButton6;
    private Button m_CustomButton7;
    private Button m_CustomButton8;
    private Button m_CustomButton9;
    private Button m_CustomButton10;
    private Button m_CustomButton11;
    private Button m_CustomButton12;
    private Button m_AddToCustomButton;
    /// <summary>
    /// Timer here is System.Windows.Forms.Timer because of the alias in the using list. Its Tick
    /// events therefore run on the UI thread, so handlers may touch controls directly. The same
    /// applies to every other Timer field in this form.
    /// </summary>
    private Timer m_USBLTimer;
    private GroupBox groupBox1;
    private Button button1;
    private TabPage m_TabPageGPS;
    private TabPage m_TabPageRelease;
    private Timer m_DateTimeTimer;
    private TextBox m_TimeDisplay;
    private Label label2;
    private TextBox m_ScriptVarA;
    private TextBox m_ScriptNameB;
    private TextBox m_ScriptVarB;
    private Label label3;
    private TextBox m_ScriptNameA;
    private Button m_SetUnitTime;
    private CheckBox m_EnableSetUnitTime;
    private Label label12;
    private GroupBox groupBox2;
    private ComboBox m_SonicsTypeExtendedList;
    private Label label13;
    private ComboBox m_SonicsSpecialType;
    private Button m_SonicsAddSpecialTx;
    private CheckBox m_SonicsRepeatTwoSecondBoundary;
    private CheckBox m_SonicsRepeatSecondBoundary;
    private TextBox m_ScriptNameD;
    private TextBox m_ScriptVarD;
    private TextBox m_ScriptNameC;
    private TextBox m_ScriptVarC;
    private Label label19;
    private Timer m_RepeatCMDTimer;
    private NumericUpDown m_RepeatCmdRate;
    private CheckBox m_bRepeatCmd;
    private ListView m_CalOffsetView;
    private ColumnHeader m_ColFreq;
    private ColumnHeader m_ColTime;
    private ColumnHeader m_ColXC;
    private ColumnHeader m_ColPhaseA;
    private ColumnHeader m_ColPhaseB;
    private ColumnHeader m_ColPhaseC;
    private ColumnHeader m_ColPhaseD;
    private ColumnHeader m_ColPhaseE;
    private Label label1;
    private NumericUpDown m_OffsetCalAv;
    private FolderBrowserDialog m_FolderBrowser;
    private TabPage m_TabFFT;
    private NumericUpDown m_FFTPoints;
    private NumericUpDown m_FFTElement;
    private Button m_PerformFFT;
    private Label label5;
    private Label label6;
    private NumericUpDown m_FFTAverage;
    private Label label7;
    private NumericUpDown m_FFTFrequency;
    private ComboBox m_FFTAutoGainOptions;
    private CheckBox m_FFTADC;
    private CheckBox m_FFTDettachReceiverElement;
    private TabControl tabControl1;
    private TabPage m_TabSingleCapture;
    private TabPage tabPage2;
    private Button m_StreamConnect;
    private ComboBox m_StreamTriggerMode;
    private ComboBox m_AcqTriggerMode;
    private TabPage m_CaptureTab;
    private Label label8;
    private Label label9;
    private Label label10;
    private CheckBox m_AcqADC;
    private NumericUpDown m_AcqFrequency;
    private NumericUpDown m_AcqElement;
    private NumericUpDown m_AcqSamples;
    private Button m_Capture;
    private NumericUpDown m_AcqNumElements;
    private Label label11;
    private ContextMenuStrip m_DiscoveryAddMenu;
    private ToolStripMenuItem m_AddChannelString;
    private ToolStripMenuItem m_DeleteChannelString;
    private ToolStripMenuItem m_ClearChannelStrings;
    private ToolStripMenuItem m_DefaultWB1Strings;
    private ToolStripMenuItem m_DisconnectDevice;
    private TabPage m_TabMonitor;
    private Label label14;
    private TextBox m_ScriptTextDescription;
    private ListBox m_ScriptingDescriptionList;
    private Label label18;
    private TextBox m_MonitorRxItem;
    private ListBox m_MonitorRxList;
    private Button m_StopMonitor;
    private Button m_StartMonitor;
    private Label label17;
    private NumericUpDown m_MonitorUpdateRate;
    private CheckBox m_MonitorAllChannels;
    private Timer m_MonitorRepeatTimer;
    /// <summary>
    /// Signalled by SocketConnectedCallback only after m_bSocketConnected has been set to true.
    /// Anything that wakes on this handle finds the flag already written.
    /// </summary>
    private EventWaitHandle m_ewh;
    private TabPage m_TabSonics;
    private NumericUpDown m_SonicsRepeatTimer;
    private CheckBox m_SonicsRepeat;
    private Button m_SonicsGo;
    private Button m_SonicsAddRx;
    private Button m_SonicsAddTx;
    private Label label20;
    private Label label4;
    private NumericUpDown m_SonicsTxDelay;
    private Label label23;
    private TextBox m_SonicsTxChan;
    private Label label21;
    private Label label22;
    private NumericUpDown m_SonicsTxPower;
    private Label label24;
    private NumericUpDown m_SonicsTxEvent;
    private Button m_SonicsDeleteRx;
    private Button m_SonicsDeleteTx;
    private Label label25;
    private ListView m_SonicsTxList;
    private ColumnHeader columnHeader1;
    private ColumnHeader columnHeader2;
    private ColumnHeader columnHeader3;
    private ColumnHeader columnHeader4;
    private Label label32;
    private TextBox m_SonicsRxChan;
    private Label label31;
    private Label label30;
    private NumericUpDown m_SonicsRxDet;
    private Label label29;
    private Label label28;
    private NumericUpDown m_SonicsRxRangeGateWindow;
    private Label label27;
    private Label label26;
    private NumericUpDown m_SonicsRxRangeGateStart;
    private Label label34;
    private NumericUpDown m_SonicsRxGain;
    private Label label33;
    private ListView m_SonicsRxList;
    private ColumnHeader columnHeader5;
    private ColumnHeader columnHeader6;
    private ColumnHeader columnHeader7;
    private ColumnHeader columnHeader8;
    private ColumnHeader columnHeader9;
    private Label label35;
    private ColumnHeader columnHeader10;
    private Label label36;
    private NumericUpDown m_SonicsRxEvent;
    private ListView m_SonicsCommsDisplay;
    private ColumnHeader m_ColData;
    private Label label39;
    private Label label38;
    private Label label37;
    private NumericUpDown m_SonicsGoEvent;
    private Timer m_SonicsTimer;
    private CheckBox m_bDoNotUpdateCalTable;
    private TabControl tabControl2;
    private TabPage m_MonitorSubTabWB2Q63;
    private TabPage m_MonitorSubTabWB2Q63LMF;
    private TabPage m_MonitorSubTabWB2Q127;
    private TabPage m_MonitorSubTabWB2Q127LMF;
    private TabPage m_MonitorSubTabWB1;
    private TabPage m_MonitorSubTabWB1LMF;
    private TabPage m_MonitorSubTabSubChannels;
    private ToolStripMenuItem m_DefaultWB2Strings;
    private ToolStripMenuItem m_DefaultNAV63Strings;
    private ToolStripMenuItem m_DefaultNAV127Strings;
    private CheckBox m_MonitorWB2;
    private System.ComponentModel.IContainer components;
    private MenuStrip m_MenuStrip;
    private ToolStripMenuItem m_FileToolStripMenuItem;
    private ToolStripMenuItem m_TestStripMenuItem;
    private ToolStripMenuItem m_HelpStripMenuItem;
    private ToolStripMenuItem m_ToolsToolStripMenuItem;
    private ToolStripMenuItem m_LodestarToolStripMenuItem;
    private ToolStripMenuItem m_SettingsToolStripMenuItem;
    private ToolStripMenuItem m_NanoDockingRefreshToolStripMenuItem;
    private ToolStripMenuItem m_PingerTrackingStripMenuItem;
    private ToolStripMenuItem m_PassiveTrackerStripMenuItem;
    private ToolStripMenuItem m_PoleFlapToolStripMenuItem;
    private ToolStripMenuItem m_AttitudeDisplayStripMenuItem;
    private ToolStripMenuItem m_ExitToolStripMenuItem;
    private ToolStripMenuItem m_XmodemToolStripMenuItem;
    private ToolStripMenuItem m_SendFileToolStripMenuItem;
    private ToolStripMenuItem m_BenchTestMenuItem;
    private ToolStripMenuItem m_iWandBenchTestMenuItem;
    private ToolStripMenuItem m_uCOMMBenchTestMenuItem;
    private ToolStripMenuItem m_AboutMenuItem;
    private ToolStripMenuItem m_GenericTestMenuItem;
    private ToolStripMenuItem m_PreampTestMenuItem;
    private ToolStripMenuItem m_BootLoaderToolStripMenuItem;
    private ToolStripMenuItem m_InterferenceToolToolStripMenuItem;
    private ToolStripMenuItem m_RotationToolToolStripMenuItem;
    private ToolStripMenuItem m_LodestarToolStripMenuItemSaveFactorySettings;
    private ToolStripMenuItem m_LodestarToolStripMenuItemSaveSystemSettings;
    private ToolStripMenuItem m_LodestarToolStripMenuItemEnterSaints;
    private ToolStripMenuItem m_LodestarToolStripMenuItemExitSaints;
    private ToolStripMenuItem m_LodestarToolStripMenuItemShutdown;
    private ToolStripMenuItem m_RepeatabilityToolToolStripMenuItem;
    private ToolStripMenuItem m_ShowRadarToolStripMenuItem;
    private Button m_Authenticate;
    private ToolStripMenuItem m_ShowUSBLToolStripMenuItem;
    private CheckBox m_EnableCtsSync;
    private CheckBox m_bPlotMagSquared;
    private Label label40;
    private TextBox m_SonicRxElement;
    private ToolStripMenuItem m_ShowAdmittanceTool;
    private ListView m_ConnectionView;
    private Button m_Disconnect;
    private CheckBox m_ScaleFFT;
    private ColumnHeader m_SNR;
    private ColumnHeader m_DBV;
    private ColumnHeader columnHeader11;
    private ToolStripMenuItem m_OptionsMenu;
    private ToolStripMenuItem m_bootloaderBreakEnable;
    private ToolStripMenuItem m_bootloaderBreakUNLK;
    private ToolStripMenuItem m_bBootloaderLegacyC55;
    private ToolStripMenuItem m_LogOverallPositionsAndCommsTrace;
    private ToolStripMenuItem m_authenticationP1_03Enabled;
    private ToolStripMenuItem m_CommsToAllPortsEnable;
    private ToolStripMenuItem m_CommsOnSecondBoundary;
    private ToolStripMenuItem m_ShowHPTPreferences;
    private Button m_StreamStart;
    private Label label53;
    private Label label54;
    private Label label55;
    private NumericUpDown m_StreamElement;
    private NumericUpDown m_StreamMixFreq;
    private NumericUpDown m_StreamNumElements;
    private Label label56;
    private Label label57;
    private ComboBox m_StreamAttachPoint;
    private Label label58;
    private NumericUpDown m_StreamNumber;
    private Button m_StreamStop;
    private NumericUpDown m_StreamSamples;
    private ToolStripMenuItem acousticReplayViaEthernetToolStripMenuItem;
    private TabPage m_tabscript;
    private Button m_ScriptingRun;
    /// <summary>
    /// Its Interval is rewritten on every ReloadScriptTimer call. The same call stops and restarts
    /// it, so the countdown always begins from the moment of the reload.
    /// </summary>
    private Timer m_ScriptingTimer;
    private Button m_ScriptingSave;
    private Button m_ScriptingLoad;
    private RichTextBox m_ScriptingText;

    // Create instance of the DLLImport Manager reference here.
    private IntPtr m_IntPtrDongle;

    private ReceiveData m_NSHConnected;
    private ReceiveData m_ESHConnected;
    private ToolStripMenuItem m_ChangeBaud;

    // hph.ini Terminal Settings.
    private HPTTerminalSettings m_TerminalSettings;
    private ToolStripMenuItem m_PairPorts;
    private ToolStripMenuItem m_SwitchPower;
    private TabControl tabControl3;
    private TabPage m_tabChanPlot;
    private TabPage m_tabWaterfallChanPlot;
    private TabControl tabControl4;
    private TabPage m_tabFFTPlot;
    private TabPage m_tabFFTWaterfallPlot;
    private Button m_ClearTextView;
    private RichTextBox m_RichTextComms;
    private Button m_SendBreak;
    private TextBox m_CALCPUTemperature;

    private CheckBox m_FlowMarker;
    private TextBox m_szNSHConnected;
    private Label label16;
    private Label label15;
    private Label label63;
    private ToolStripMenuItem nSHToolStripMenuItem;
    private ToolStripMenuItem connectToolStripMenuItem;
    private ToolStripMenuItem disconnectToolStripMenuItem;
    private ToolStripMenuItem AuotNSHConnectionToolStripMenuItem;
    private ToolStripMenuItem PTPEnabledNSHToolStripMenuItem;
    private ToolStripMenuItem utilitiesToolStripMenuItem;
    private bool m_bCustomButtonSetting;
    private string[,] m_CustomButtonIdentities;
    /// <summary>
    /// Subscribed for comms reception only while m_TabPageRelease is the selected tab of
    /// m_tabControl. It is unsubscribed on any other tab change, including one that leaves no tab
    /// selected.
    /// </summary>
    private CReleaseControl m_cReleaseControl;
    private CAttitudeDecoder m_Attitude;
    private CGPSDecoder m_GPSDecoder;
    private xmodem.CXModem m_CXModem;
    private String sz_WaitForText;
    private Boolean b_SpecificWait;
    private CInstrumentTelegramAttitude[] m_AttitudeTelegrams;
    private int m_IndexAttitude;
    private NanoDockDriver.CNanoDockDriver m_NanoDock;
    private SSH.SSHInterface m_sshInterface;
    private TabPage m_TabNanoDock;
    private CDockingControl m_NanoDockUI;
    private bool m_bOverAllLogOpen;
    private StreamWriter m_StreamWriterOverall;
    private StreamWriter m_StreamWriterFFT;
    private CWaterfallGraph m_WaterFallChannel;
    private CWaterfallGraph m_WaterfallFFT;

    /// <summary>
    /// A running sum in milliseconds of every delay passed to ReloadScriptTimer. For example,
    /// delays of 500 and then 250 leave it at 750.
    /// </summary>
    private int m_nTotalScriptDuration;

    private byte mby_SequenceId;
    private MpdbClient m_MPDBClient;

    private StreamWriter m_ScriptingLogFile;

    private bool m_bScriptingLogLine;
    private bool m_bScriptingLogFileWrite;
    private String m_szLastGDTChannel;
    private int m_nLastGDTChannel;
    private int m_nNumberCommsDisplays;
    private CSerialCommsDisplay[] m_pcCommsDisplay;
    private bool[] m_bPortInUse;
    /// <summary>
    /// Indexed by the same device index as m_PortConnections, as ChangePortBaudRate shows. Each
    /// item's ToolTipText carries the port type, port name and baud rate after a successful baud
    /// change.
    /// </summary>
    private ListViewItem[] m_DeviceListViewItem;
    private int[] m_nDeviceIndex;


    private bool bAuthenticated;

    private CPingerTracking m_CPingerTracking;
    private String[] m_CurrentTxSonics;
    private String[] m_CurrentRxSonics;
    private int m_nStepperCount;
    private double m_nStepperAngle;

    // Monitor Cycle State
    private int m_nMonitorCycleState;

    /// <summary>
    /// Looked up by the value of GetCurrentDeviceIndex. The array must therefore have an entry at
    /// that index, or ChangePortBaudRate throws IndexOutOfRangeException on its first access.
    /// </summary>
    private CPortConnection[] m_PortConnections;
    private String[] m_pszComPortText;

    private CUSBLrotation cUSBLrotation;

    private StreamWriter m_StreamWriterUSBL;
    private CPoleFlapTool m_CPoleFlapTool;

    // Stepper Mmotor Time Setting control.
    private int m_SetTimeInterval = 0;

    private int m_SetTimeIntervalReload = 0;
    private CAttitudeDisplay m_CAttitudeDisplay;
    private ToolStripMenuItem m_ShowAccuracyTool;
    private NumericUpDown m_DiscoveryTxRepRate;
    private CPassiveTracker m_CPassiveTracker;
    private TextBox m_MonitorTxItem;
    private ListBox m_MonitorTxList;
    private Label label62;
    private Label label61;
    private ToolStripMenuItem m_ShowGenericDisplay;
    private ToolStripMenuItem m_convertNMEAGGALogToklm;
    private ToolStripMenuItem m_ReplaceJxJyInCasiuswithAlternate;
    private ToolStripMenuItem RemoveSXC;
    private ToolStripMenuItem FixMarksmanLogFiles;
    private ToolStripMenuItem m_ShowTelemTool;
    private Label label64;
    private NumericUpDown m_DiscoveryTxSpacing;
    /// <summary>
    /// The null check on this page gates the whole transponder branch of
    /// m_TabControlSelectedIndexChanged. While it is null, tab changes leave m_CTransponderSetup
    /// untouched.
    /// </summary>
    private TabPage m_TabUnitSettings;

    private Radar m_Radar;
    private double m_f32_SoundSpeed;
    private double m_f32_carrierFC;
    private int m_nTAT;
    private int[] nRadarUnitID;

    // Calibration Graph
    private CGraph m_FFTGraph, m_DebugGraph, m_CaptureGraph, m_CalPhaseGraph;


    // Datagrams
    private CWidebandOneChannel m_MonitorWB1Plot;

    private CWidebandOneChannelLMF m_MonitorWB1PlotLMF;
    private CWidebandTwoChannelQ127 m_MonitorWB2PlotQ127;
    private CWidebandTwoChannelQ127LMF m_MonitorWB2PlotQ127LMF;
    private CWidebandTwoChannelQ63 m_MonitorWB2PlotQ63;
    private CWidebandTwoChannelQ63LMF m_MonitorWB2PlotQ63LMF;
    private CWidebandTwoChannelSubChannels m_MonitorSubChans;

    // Unit Settings
    private CUnitSettings m_UnitSettings;

    // Position Writer
    private StreamWriter m_RadarPositionStreamWriter;

    // Delegated Message Processor
    private MediatedEventHandler delegatedCallback;

    private MediatedEventHandler delegatedCallbackWriteToComm;
    private MediatedEventHandler delegatedCallbackWriteToSingleComm;
    private MediatedEventHandler delegatedCallbackPortClosed;
    private MediatedEventHandler delegatedCallbackWriteBinaryToComm;
    private MediatedEventHandler delegatedCallbackScripting;
    private MediatedEventHandler delegatedCallbackScriptingLogging;
    private MediatedEventHandler delegatedCallbackSyncOutputonCalTx;
    private MediatedEventHandler delegatedCallbackBaudRateChange;
    private MediatedEventHandler delegatedCallbackGPSInput;
    private MediatedEventHandler delegatedCallbackAttitudeInput;
    private MediatedEventHandler delegatedCallbackNanoDockingCallback;
    private CInterferenceTool m_CInterferenceTool;

    // Rotation Test
    private CRotationTest m_CRotationTest;

    private CBootLoad m_CBootLoad;
    private CRepeatabilityTest m_CRepeatabilityTest;
    private CUSBLSignalAnalyser m_CUSBLSignalAnalyser;
    private double[,] m_PhaseCals;
    private CSerialPlayback m_PlayBack;
    private CAdmittanceTool m_CAdmittanceTool;
    private Label label41;
    private CBinarySocketCommsDisplay m_CBinarySocketCommsDisplay;
    private CAcousticDataReplay m_CAcousticDataReplay;

    // Scripting
    private int m_ScriptingLineIndex;

    // Scripting
    private int m_LastScriptingLineIndex;

    private bool m_ScriptingWaitForReply;
    private bool m_ScriptingConditionalEquals;
    private bool m_ScriptingConditionalNotEquals;
    private bool mgb_WaitForAnyPort;
    private String m_ScriptingConditionalStopTxt;

    // Interface singleton
    private CommsFactoryInterface m_CommsFactoryInterface;

    private SScriptingLoop[] m_sScripitingLoop;
    private CWBBeamForm m_CBeamForm;
    private CTelemDisplay m_CTelemTool;
    private int nSerialPortRxFunction;
    private CBeaconSettingsView m_CBeaconSettingsView;

    private NotifyIcon notifyIcon1;
    /// <summary>
    /// Only its Enabled flag and two subscription methods are used in this part.
    /// m_TabControlSelectedIndexChanged reads Enabled on each tab change where a tab is selected
    /// and m_TabUnitSettings exists.
    /// </summary>
    private CTransponderSetup m_CTransponderSetup;
    private CGenericDataView m_GenericDataView;
    private CAccuracyTool m_AccuracyTool;
    private CHPTBenchTest m_HPTBenchTest;
    private CiWandBenchTest m_iWandBenchTest;
    private CuCOMMBenchTest m_uCOMMBenchTest;
    private CGenericTest m_GenericTest;
    private CTestPreAmpBoard m_PreampBoardTest;

    private TextBox m_inputTextBox;
    private Button m_btnSend;
    private CheckBox m_checksumEnable;
    /// <summary>
    /// The tab selected here decides which helpers listen for comms.
    /// m_TabControlSelectedIndexChanged compares the selection against m_TabUnitSettings and
    /// m_TabPageRelease.
    /// </summary>
    private TabControl m_tabControl;
    private TabPage m_HPTCmds;
    private TabPage m_manualPage;
    private CheckBox m_capitaliseEnable;
    private CheckedListBox m_DebugOptions;

    private Button m_HPTCmd;
    private TextBox m_inputTextBox2;

    /// <summary>
    /// Has the standard EventHandler signature, so it can be attached to any EventArgs event. The
    /// flag is written before Set is called, so a thread released by m_ewh sees the connection
    /// recorded.
    /// </summary>
    private void SocketConnectedCallback(object sender, EventArgs e) {
        m_bSocketConnected = true;
        m_ewh.Set();
    }


    /// <summary>
    /// Works in two independent steps: the transponder block runs first, and then the release block
    /// runs whatever the first block decided. Neither step looks at the previously selected tab;
    /// each acts only on the tab selected now.
    /// </summary>
    private void m_TabControlSelectedIndexChanged(object sender, EventArgs e) {
        // If no tab is selected, or m_TabUnitSettings is null, the transponder setup is neither
        // reset nor unsubscribed.
        if (m_tabControl.SelectedTab != null && m_TabUnitSettings != null) {
            // When the setup control is disabled, it is unsubscribed whatever the selected tab.
            // Only the enabled case distinguishes the unit-settings tab from the others.
            if (m_CTransponderSetup.Enabled) {
                // Arriving on the unit-settings tab calls ResetTransponderDetails, and leaving it
                // for any other tab unsubscribes. For example, switching from Unit Settings to
                // Release unsubscribes the transponder setup here and then subscribes the release
                // control below.
                if (m_tabControl.SelectedTab == m_TabUnitSettings)
                    m_CTransponderSetup.ResetTransponderDetails();
                else
                    m_CTransponderSetup.UnsubscribeForCommsReception();
            }
            else
                m_CTransponderSetup.UnsubscribeForCommsReception();
        }

        // A null SelectedTab falls to the else branch, so having no selection counts as leaving
        // the Release tab.
        if (m_tabControl.SelectedTab != null && m_tabControl.SelectedTab == m_TabPageRelease)
            m_cReleaseControl?.SubscribeForCommsReception();
        else
            m_cReleaseControl.UnSubscribeForCommsReception();
    }

    // Reload scripitiming timer
    private void ReloadScriptTimer(int delayms) {
        // The timer is disabled before the new Interval is set, and it is then enabled again.
        // Together these steps discard any partly elapsed countdown, so the next Tick comes a full
        // delayms after this call.
        m_ScriptingTimer.Enabled = false;
        // The Windows Forms timer rejects an Interval below 1 with ArgumentOutOfRangeException.
        // Because that throw happens here, a zero or negative delay leaves the timer disabled and
        // the total unchanged.
        m_ScriptingTimer.Interval = delayms;

        // Total
        m_nTotalScriptDuration = m_nTotalScriptDuration + delayms;

        // Re-enabling is the last step, so the total already includes this delay before the next
        // Tick can fire.
        m_ScriptingTimer.Enabled = true;
    }

    #region Baud

    /// <summary>
    /// Nothing changes in the UI unless the port reports success. On a false result the tooltip
    /// keeps its old text even if the port changed some state.
    /// </summary>
    private void ChangePortBaudRate() {
        // GetCurrentDeviceIndex is called again for every array access in this method. The lookups
        // stay consistent only while it keeps returning the same value during the method.
        if (m_PortConnections[GetCurrentDeviceIndex()].ChangeBaudRate()) {
            // The description is built from the port's own getters after the change, so it shows
            // the new baud rate rather than the old one.
            string szPortType = m_PortConnections[GetCurrentDeviceIndex()].GetPortType();
            szPortType += (" Device Connected on " + m_PortConnections[GetCurrentDeviceIndex()].GetPortName() + " at " + m_PortConnections[GetCurrentDeviceIndex()].GetPortBaudRate());
            // The tooltip text takes the form type + " Device Connected on " + name + " at " +
            // baud. For example, type X on COM3 at 9600 gives "X Device Connected on COM3 at
            // 9600".
            m_DeviceListViewItem[GetCurrentDeviceIndex()].ToolTipText = szPortType;
        }
    }

    #endregion
}
