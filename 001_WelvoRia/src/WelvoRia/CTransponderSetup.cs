/*
 * Provides a Windows Forms control for setting up a transponder unit, tied to the HPT terminal
 * settings object passed to its constructor. The constructor stores those settings and builds the
 * designer controls. It then resets the many public state flags and loads the scenario picture. It
 * also creates two track bars in code and places them in the power group box. SnapGain turns two
 * gain values into one of a fixed set of steps, and shows a note panel when the two differ.
 * UnsubscribeForCommsReception stops the timer and removes the stored callback from the mediator's
 * telegram event, and Dispose frees the component container.
 */
#pragma warning disable IDE1006 // Naming Styles

#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;


#endregion


namespace WelvoRia
{
    public partial class CTransponderSetup : UserControl
	{
		#region Fields

        /// <summary>
        /// Settings object handed in by the constructor; the control keeps this same reference
        /// rather than building its own.
        /// </summary>
        public HPTTerminalSettings m_poSettings;
        public bool m_bPortTypeNano;  // Selections are being made for a responder interface on a HPT terminal.
        public bool m_bBeyondExpectedRange;
        public bool m_bBeyondExpectedBaseline;
        public bool m_bGC6;  // Used to switch battery icon to GC6 icon and PLB values to GC6 values.  Picked up when we see GC6 in Info Report
        public bool m_bNanoWithFPGA;  // Used to pick up response to have nano with FPGA.
        public string[] m_szIDSCommand;

        /// <summary>
        /// Most recent command object of each kind; the constructor assigns none of them, so each
        /// starts null.
        /// </summary>
        public CCSCommand m_LastCSCommand;
        public CSCCommand m_LastSCCommand;
        public CFSCommand m_LastFSCommand;
        public CVSCommand m_LastVSCommand;
        public CUSCommand m_LastUSCommand;
        public CSENSCommand m_LastSENSCommand;
        public CDCMDCommand m_LastDCMDCommand;

        /// <summary>
        /// None of these strings are set by the constructor, so every one of them starts null.
        /// </summary>
        public string m_szUnitSettingsUID;
        public string szReportCSCmd;
        public string szReportVSCmd;
        public string szReportFSCmd;
        public string szReportMSCmd;
        public string szReportSCCmd;
        public string szReportFVICmd;
        public string szReportUSCmd;
        public string szReportMRCmd;
        public string szReportCKHWCmd;
        public string szReportRELCmd;
        public string szReportSENSCmd;
        public string szReportBVCmd;
        public string szReportDCMDCmd;
        public string szReportPORTCmd;
        public string szReportOPTCmd;
        public string szReportSMSCmd1;
        public string szReportSMSCmd2;
        public string m_szUnitSettingsTAT;
        public string m_szUnitSettingsRXW;
        public string m_szUnitSettingsCIS;
        public string m_szUnitSettingsNPL;
        public string m_szUnitSettingsSPL;
        public string m_szUnitSettingsTPL;
        public string m_szUnitSettingsBLK;
        public string m_szUnitSettingsLG;
        public string m_szUnitSettingsAT;
        public string m_szUnitSettingsEU;
        public string m_szUnitSettingsEC;
        public string m_szUnitSettingsRSP;
        public string m_szUnitSettingsPPR;
        /// <summary>
        /// The constructor sets current range and baseline to 0; the horizontal and vertical range
        /// fields are not set there and keep the int default of 0.
        /// </summary>
        public int m_CurrentRange;
        public int m_CurrentBaseline;
        public int m_HorizontalRange;
        public int m_VeritalRange;
        /// <summary>
        /// The constructor sets most of these update flags to false explicitly; the few it skips
        /// (LG, BLK, PPR) are still false by default.
        /// </summary>
        public bool m_bUpdateAT;
        public bool m_bUpdateEU;
        public bool m_bUpdateRSP;
        public bool m_bUpdateEC;
        public bool m_bUpdateTAT;
        public bool m_bUpdateRXW;
        public bool m_bUpdateCIS;
        public bool m_bUpdateNPL;
        public bool m_bUpdateSPL;
        public bool m_bUpdateTPL;
        public bool m_bUpdateBLK;
        public bool m_bUpdateLG;
        public bool m_bUpdatePPR;
        public bool m_bUpdateDET;
        public bool m_bDASCALBeingSent;

        /// <summary>
        /// Tick and counter state: hold-off and IDS reply counts start at 0, while
        /// m_nSensorRetryTick starts at 10.
        /// </summary>
        public int m_nHoldOffTick;
        public int m_nIDSReplyExpected;
        public int m_nSensorRetryTick;
        /// <summary>
        /// Starts as EUnitType.UNIT_UNKNOWN until something else assigns the unit type.
        /// </summary>
        public EUnitType m_eUnitType;

        public bool m_bRangeTestActive;
		public bool m_bStoreToUnit;
        public bool m_bLMF;
        public bool m_bRetrySensorMeasurement;

        public bool m_bReleaseTestDone;
        public bool m_bCheckHardwarePassed;
        public int m_nReleaseCountDown;
        public bool m_bSendPort;
        /// <summary>
        /// Of the boolean flags set in the constructor, this is the only one set to true.
        /// </summary>
        public bool bTriggerNextCommand;
        public bool m_bUpdateReleaseCounter;   
        public bool m_bSendReleaseCommand;

        public bool m_bTrackBarChangeInProgress;
        public int m_nNextRefreshTimeout;

        private Button m_BatteryConnect;

        /// <summary>
        /// Cleared in the constructor and again by UnsubscribeForCommsReception.
        /// </summary>
        public bool m_bSubscribed;
        public string m_szLastDirectory;
        private Label m_PowerGainNote2;
        private Label m_PowerGainNote;
        private Panel m_PowerGainNoteGroupBox;
        private Label m_AboveExpectedRangeNote;
        private Label m_UnitDoesNotHavePowerGainSettingsNote;

        public bool m_bHPRAllowed;

        /// <summary>
        /// Set once in the constructor to the EventHandler method, so that
        /// UnsubscribeForCommsReception hands the mediator this same delegate instance.
        /// </summary>
        public MediatedEventHandler delegatedCallback;

        /// <summary>
        /// These two track bars are built and placed by the constructor, not by the designer code.
        /// </summary>
        private CSharpCALROTIATrackBar m_TrackBarHorizontal;
        private CSharpCALROTIATrackBar m_TrackBarVertical;
        private Button m_Refresh;
        private GroupBox m_HPRGroupBox;
        private Button m_SetHPR;
        private CheckBox m_AlwaysON;
        private CheckBox m_EnableHPR;
        private TextBox m_HPRAddress;
        private CheckBox m_ResponderEnabled;
        private GroupBox m_NavigationGroupBox;
        private CheckBox m_CommonInterrogateEnabled;
        private ComboBox m_CommonInterrogateChannel;
        private CheckBox checkBox2;
        private CheckBox checkBox1;
        private GroupBox groupBox2;
        private Label label10;
        private TextBox m_DepthRating;
        private Button m_AddressSet;
        private Label label2;
        private TextBox m_PV;
        private Label label7;
        private GroupBox groupBox4;
        private PictureBox m_BatteryPic;
        private Label m_BatteryCapacity;
        private Label label3;
        private TextBox m_SerialNumber;
        private GroupBox m_ReleaseGroupBox;
        private Button m_ReleaseOpenClose;
        private Button m_ReleaseArm;
        private GroupBox m_GroupBoxPower;
        private ComboBox m_ScenarioType;
        private PictureBox m_ScenarioPicture;
        private Label m_HorizontalTrackBarLabel;
        private Label m_VerticalTrackBarLabel;
        private Label m_ReleaseTimer;
        private Timer m_Timer;
        private Label m_BatteryType;
        private GroupBox m_RangeTestGroupBox;
        private Button m_PerformRangeTest;
        private Button m_SetRangeAddress;
        private TextBox m_RangeAddress;
        private Label m_BatteryVoltage;
        private Label m_RangeTestPassFail;
        private Label label4;
        private Button m_GenerateReport;
        private Label label9;
        private GroupBox m_DASCalGroupBox;
        private Button m_DASCalOff;
        private Button m_DASCalOn;
        private Label label12;
        private ComboBox m_TATDisplay;
        private GroupBox groupBox7;
        private TextBox m_Sensors;
        private GroupBox groupBox3;
        private GroupBox m_GroupBoxGC6;
        private Button m_GC6Off;
        private Button m_GC6On;
        private Label label6;
        private ComboBox m_PPRModes;
        private Label label11;
        private Label m_BatteryTemp;
        private Label label13;
        private TextBox m_FL;
        private Label label14;
        private GroupBox m_SensorTestGroupBox;
        private Button m_SensorTest;
        private Label m_SensorTestPassFail;
        private TextBox m_SensorsResults;
        private ToolTip m_ToolTip;
        private Label m_ExternalPwr;
        private GroupBox groupBox8;
        private Label m_CheckHardwarePassFail;
        private Button m_CheckHardware;
        private TextBox m_UID;
        private Label label1;
        private Label m_AcousticAddress;
        private TextBox m_FV;
        private Label label5;
        private TextBox m_DV;
        private Label label8;
        private TextBox m_TDR;
        /// <summary>
        /// Disposed through ReleaseComponents; it may be null, which is why that method checks
        /// before disposing.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// The order matters: InitializeComponent runs first, then the fields and controls get
        /// their start values, then the two track bars are configured and added to m_GroupBoxPower.
        /// </summary>
        public CTransponderSetup( HPTTerminalSettings poSettings )
        {
            m_poSettings = poSettings;

            // Must come before the lines below, since they set properties on designer controls
            // such as m_ReleaseTimer and m_RangeTestPassFail.
            InitializeComponent();

            m_bPortTypeNano = false;
            m_szLastDirectory = "";

            // Create callback for event (to be used when subscribing to event in mediator)
            delegatedCallback = EventHandler;

            

            // The image path is relative to the application's startup folder; Image.FromFile
            // throws if images/USBL.jpg is missing, and then the constructor fails.
            m_ScenarioPicture.Image = Image.FromFile( Application.StartupPath + "/" + "images/USBL.jpg" );

            m_nHoldOffTick = 0;
            m_nIDSReplyExpected = 0;

            m_bBeyondExpectedRange = false;
            m_bBeyondExpectedBaseline = false;

            m_bSendPort = false;
            bTriggerNextCommand = true;            
            m_bUpdateReleaseCounter = false;
            m_ReleaseTimer.Visible = false;
            m_bSendReleaseCommand = false;

            m_bUpdateDET = false;
            m_bUpdateTAT = false;
            m_bUpdateRXW = false;
            m_bUpdateCIS = false;
            m_bUpdateNPL = false;
            m_bUpdateSPL = false;
            m_bUpdateTPL = false;

            m_bHPRAllowed = false;
            m_bUpdateAT = false;
            m_bUpdateEU = false;
            m_bUpdateRSP = false;
            m_bUpdateEC = false;

            m_bCheckHardwarePassed = false;

            m_bRangeTestActive = false;
            m_eUnitType = EUnitType.UNIT_UNKNOWN;
            m_CurrentRange = 0;
            m_CurrentBaseline = 0;
            // The range test status starts visible and reads "Not Tested" until a test result
            // replaces it.
            m_RangeTestPassFail.Visible = true;
            m_RangeTestPassFail.Text = "Not Tested";            
            m_bReleaseTestDone = false;
            m_nSensorRetryTick = 10;
            m_nNextRefreshTimeout = 0;

            m_bNanoWithFPGA = false;

			m_bStoreToUnit = false;
            m_bLMF = false;
            m_bRetrySensorMeasurement = false;

            // The report button starts disabled, so no report can be generated straight after
            // construction.
            m_GenerateReport.Enabled = false;

            m_bTrackBarChangeInProgress = false;

            m_bDASCALBeingSent = false;

            // The tooltip explains that the battery picture only shows a rough level.
            m_ToolTip.SetToolTip( m_BatteryPic, "Battery image is an indication of level only" );

            m_bSubscribed = false;
            

            // Add horizontal track bar to group bop
            m_TrackBarHorizontal = new CSharpCALROTIATrackBar();
            
            m_TrackBarVertical = new CSharpCALROTIATrackBar();

            // Assign mouse wheel event handlers to dummy handler
            m_TrackBarHorizontal.MouseWheel += DummyMouseWheelHandler;
            m_TrackBarVertical.MouseWheel += DummyMouseWheelHandler;

            // Both bars share these settings: LargeChange 1 and Maximum 11, and the same
            // ValueChanged and MouseUp handlers, so one handler serves both orientations.
            m_TrackBarHorizontal.LargeChange = 1;
            m_TrackBarHorizontal.Location = new System.Drawing.Point( 59, 195 );
            m_TrackBarHorizontal.Maximum = 11;
            m_TrackBarHorizontal.Name = "m_TrackBarHorizontal";
            m_TrackBarHorizontal.Size = new System.Drawing.Size( 236, 45 );
            m_TrackBarHorizontal.TabIndex = 101;
            m_TrackBarHorizontal.TickStyle = System.Windows.Forms.TickStyle.None;
            m_TrackBarHorizontal.ValueChanged += new System.EventHandler( this.m_TrackBarChanged );
            m_TrackBarHorizontal.MouseUp += new System.Windows.Forms.MouseEventHandler( m_TrackBarClicked );
            // Only the horizontal bar starts hidden; the vertical bar is not hidden here.
            m_TrackBarHorizontal.Visible = false;
            // A requirement to have a re-size in the horizontal direction, so we need the panel to 
            // re-size in the horizontal direction, but maintain a fixed size in the vertical direction.
            m_TrackBarHorizontal.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            // Add vertical track bar to group bop            
            m_TrackBarVertical.LargeChange = 1;
            // Positions such as (6, 76) are relative to m_GroupBoxPower, because the bars are
            // added to that box's Controls below.
            m_TrackBarVertical.Location = new System.Drawing.Point( 6, 76 );
            m_TrackBarVertical.Maximum = 11;
            m_TrackBarVertical.Name = "m_TrackBarVertical";
            m_TrackBarVertical.Orientation = Orientation.Vertical;
            m_TrackBarVertical.Size = new System.Drawing.Size( 45, 125 );
            m_TrackBarVertical.TabIndex = 0;
            m_TrackBarVertical.TickStyle = System.Windows.Forms.TickStyle.None;
            m_TrackBarVertical.ValueChanged += new System.EventHandler( this.m_TrackBarChanged );
            m_TrackBarVertical.MouseUp += new System.Windows.Forms.MouseEventHandler( m_TrackBarClicked );
            // A requirement to have a re-size in the horizontal direction, so we need the panel to 
            // re-size in the horizontal direction, but maintain a fixed size in the vertical direction.
            m_TrackBarVertical.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;

            // Adding the bars makes them children of the power group box, so they show and move
            // with it.
            m_GroupBoxPower.Controls.Add( m_TrackBarHorizontal );
            m_GroupBoxPower.Controls.Add( m_TrackBarVertical );
        }

        #endregion

        #region Methods
        

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only when disposing is true; the base Dispose runs
            // in both cases.
            if ( disposing )
            {
                ReleaseComponents();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Merges two gain values into one. If they are equal, it hides the note panel and returns
        /// the value unchanged, even if that value is not one of the steps (5 and 5 gives 5).
        /// Otherwise it shows the note panel and snaps the integer average to a step. For example,
        /// 12 and 20 average to 16, which is below 17, so the result is 14.
        /// </summary>
        public int SnapGain( int A_0, int A_1 )
        {
            if (A_0 == A_1)
            {
                m_PowerGainNoteGroupBox.Visible = false;
                return A_0;
            }
            else
            {
                // Integer division truncates, so 3 and 4 average to 3. That is not below 3, so it
                // falls into the band below 10 and gives 6.
                A_0 = (A_0 + A_1) / 2;
                m_PowerGainNoteGroupBox.Visible = true;

                // Bands and their steps: below 3 gives 0, 3 to 9 gives 6, 10 to 16 gives 14, 17 to
                // 22 gives 20, 23 to 29 gives 26, 30 to 36 gives 34, and 37 or more gives 40.
                // Negative averages also end at 0.
                if (A_0 < 3)
                {
                    A_0 = 0;
                }
                else if (A_0 < 10)
                {
                    A_0 = 6;
                }
                else if (A_0 < 17)
                {
                    A_0 = 14;
                }
                else if (A_0 < 23)
                {
                    A_0 = 20;
                }
                else if (A_0 < 30)
                {
                    A_0 = 26;
                }
                else if (A_0 < 37)
                {
                    A_0 = 34;
                }
                else
                { 
                    A_0 = 40;
                }
            }
            return A_0;
        }

        /// <summary>
        /// Method to call when we are leaving the settings page
        /// Don't care who tells us to unsubscribe but this should be called right before we exit the page
        /// </summary>
        public void UnsubscribeForCommsReception()
        {
            // The flag is cleared before the timer is stopped and the mediator call is made.
            m_bSubscribed = false;

            // Stop (just in case, we don't care who tells us to do this, but this should be done right before we exit the page)
            m_Timer.Enabled = false;

            // Removes the same delegate stored in delegatedCallback, and only for
            // EVENT_RECEIVED_TELEGRAM.
            CEventMediator.GetInstance().UnSubscribeToEvent( delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM );
        }

        /// <summary>
        /// Disposes the designer component container if one was assigned; when components is null
        /// it does nothing.
        /// </summary>
        private void ReleaseComponents()
        {
            System.ComponentModel.IContainer container = components;
            if ( container != null )
            {
                container.Dispose();
            }
        }

        #endregion
    }
}
