/*
 * A Windows Forms dialog that holds the controls and measurement state for bench and tank tests:
 * Tx source and Rx sensitivity, navigation, noise, repeatability and telemetry, plus PDF report
 * fields and an MpdbClient link. The constructor keeps the port connections and MpdbClient it is
 * given and builds the controls. It routes received-telegram and current-port-send mediator events
 * to this form's EventHandler, sets starting values, adds two radar plots and an FFT graph to
 * their tabs, and then opens the form modally. ReleaseResources removes the mediator subscriptions
 * and disposes the component container, so it belongs at the end of the form's life.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Schema;
using System.ComponentModel;
using System.Collections;
using System.Threading;
using System.Data;
using InTheHand.Net;
using InTheHand.Net.Ports;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using Mpdb.Client;
using Gios.Pdf;

namespace WelvoRia
	{
	public partial class CHPTBenchTest : Form
		{
		private TextBox m_NoisePassFail;
		private TextBox m_NoiseDescription;
		private Button m_NoiseConfirm;
		private Button button2;
		private TextBox m_NoiseResultA;
		private CParsedDetails m_parsedDetailsNavigationReult;
		string m_cRevsion;
		/// <summary>
		/// Seven noise channels, A to G, each pair a level array and a frequency array; the
		/// constructor sizes every one of the fourteen arrays to 10 elements, all zero.
		/// </summary>
		double[] m_LastNoiseArrayA;
		double[] m_LastNoiseArrayFreqA;
		double[] m_LastNoiseArrayB;
		double[] m_LastNoiseArrayFreqB;
		double[] m_LastNoiseArrayC;
		double[] m_LastNoiseArrayFreqC;
		double[] m_LastNoiseArrayD;
		double[] m_LastNoiseArrayFreqD;
		double[] m_LastNoiseArrayE;
		double[] m_LastNoiseArrayFreqE;
		double[] m_LastNoiseArrayF;
		double[] m_LastNoiseArrayFreqF;
		double[] m_LastNoiseArrayG;
		double[] m_LastNoiseArrayFreqG;
		/// <summary>
		/// Result records gathered for the PDF report.
		/// </summary>
		private ResultToWrite[] m_PDFResults;
		/// <summary>
		/// The constructor sets the element count to 5 and the current element to 0.
		/// </summary>
		private int m_NumberElementsForNoiseTest, m_NoiseTestCurrentElement;
		private int nBenchTestPassedElements;
        private bool mb_ReadyToSave;
		/// <summary>
		/// Log text, empty after construction.
		/// </summary>
		string m_szLogFileTxt;

		/// <summary>
		/// Repeatability samples for X, Y and Z, 100 slots each; index and total both start at 0,
		/// so index values from 0 to 99 fall inside the arrays.
		/// </summary>
		private double[] m_RepeatabilityTestX;
		private double[] m_RepeatabilityTestY;
		private double[] m_RepeatabilityTestZ;
		private int m_nRepeatabilityTestIndex;
		private int m_nRepeatabilityTestTotal;
		/// <summary>
		/// Of the repeatability statistics and limits below, the constructor sets only
		/// m_TankRepeatSpanWorst (to 0.0); the rest keep the default 0.0 until assigned elsewhere.
		/// </summary>
		private double m_TankRepeatStdX;
		private double m_TankRepeatStdY;
		private double m_TankRepeatStdZ;
		private double m_RepeatabilityStdXMin;
		private double m_RepeatabilityStdXMax;
		private double m_RepeatabilityStdYMin;
		private double m_RepeatabilityStdYMax;
		private double m_RepeatabilityStdZMin;
		private double m_RepeatabilityStdZMax;

		private double m_RepeatabilitydBVSpanMin;
		private double m_RepeatabilitydBVSpanMax;
		private double m_TankRepeatSpanWorst;

		/// <summary>
		/// Last attitude and heading readings, all 0.0 after construction.
		/// </summary>
		private double m_LastPitchValue, m_LastRollValue;
		private double m_LastHeadingValue, m_HeadingValuePoistionA; 
		/// <summary>
		/// Parallel 10-element arrays of noise averages and their display text.
		/// </summary>
		private double[] m_LastNoiseAverage;
		private string[] m_LastNoiseText;
		private GroupBox groupBox11;
		private TextBox m_ExtendPassFail;
		private Button m_ExtendConfirm;
		private Button m_TTRunScriptingTool;
		private CGraph m_FFTGraph;
		private CGenericTest m_cGenericTest;
		private GroupBox groupBox12;
		private TextBox m_BTPort2Result;
		private Button m_BTTestPort2;
		private Button button3;
		private CheckBox m_UpdateMPDB;
		private ComboBox m_Revision;
		private Label label53;
		private TabPage m_TabTankTestRepeatability;
		private TabPage tabPage1;
		private Label label55;
		private Label label54;
		private TextBox m_TankTestRepeatabilityX;
		private Label label57;
		private TextBox m_TankTestRepeatabilityZ;
		private Label label56;
		private TextBox m_TankTestRepeatabilityY;
		private Button m_TankTestRepeatabilityWrite;		
		private TextBox textBox3;
		private TextBox m_TankTestRepeatabilitySDZ;
		private TextBox m_TankTestRepeatabilitySDY;
		private TextBox m_TankTestRepeatabilitySDX;
		private Label label58;
		private ProgressBar m_TankTestRepeatabilityProgress;
		private TextBox m_RxSensPassFailValue;
		private TextBox m_NoiseResultB;
		private TextBox m_NoiseResultG;
		private TextBox m_NoiseResultF;
		private TextBox m_NoiseResultE;
		private TextBox m_NoiseResultD;
		private TextBox m_NoiseResultC;
		private Label label60;
		private Label label59;
		private Label label65;
		private Label label64;
		private Label label63;
		private Label label62;
		private Label label61;
		private Label label71;
		private Label label70;
		private Label label69;
		private Label label68;
		private Label label67;
		private Label label66;
		private TextBox m_VB2;
		private TextBox m_VB1;
		private TextBox m_Minus5V;
		private TextBox m_5V;
		private TextBox m_3V3;
		private Label labelHeading;
		private TextBox m_NavHeading;
		private Label labelRoll;
		private TextBox m_NavRoll;
		private Label labelPitch;
		private TextBox m_NavPitch;
		private System.Windows.Forms.GroupBox m_NavLodestar;
		private TextBox m_NavPosition1Heading;
		private TextBox m_NavPosition4Heading;
		private TextBox m_NavPosition2Heading;
		private TextBox m_NavPosition3Heading;
		private GroupBox m_GroupBoxTest4a;
		private Label label72;
		private TextBox m_ResetResult;
		private GroupBox m_GroupBoxTest2a;
		private Label m_BTNoiseGDesc;
		private Label m_BTNoiseFDesc;
		private Label label78;
		private Label label77;
		private Label label76;
		private Label label75;
		private Label label74;
		private TextBox m_BTNoiseA;
		private TextBox m_BTNoiseG;
		private TextBox m_BTNoiseF;
		private TextBox m_BTNoiseE;
		private TextBox m_BTNoiseD;
		private TextBox m_BTNoiseC;
		private TextBox m_BTNoiseB;
		private Label label73;
		private TextBox m_TankTestRepeatabilityMaxDBVSpan;
		private Label label79;
		private GroupBox groupBox1;
		private Label label80;
		private TextBox m_CKHWResult;
		/// <summary>
		/// Port connections passed in by the caller of the constructor.
		/// </summary>
		private CPortConnection[] m_PortConnections;
		private int m_nTXTSTCommands;

		string m_LastNavText;
		double m_LastNavSNR, m_LastNavXC, m_LastNavDBV;
        /// <summary>
        /// Of these limits only m_NoiseMin (27) and m_NoiseMax (33) are set in the constructor; the
        /// navigation XC, DBV and SNR limits stay at 0.0 until assigned.
        /// </summary>
        double m_NavXCMin, m_NavXCMax, m_NavDBVMin,m_NavDBVMax,m_NavSNRMin,m_NavSNRMax,m_NoiseMin,m_NoiseMax;

		double[] TxSourceLevel;
		double[] TxSourceFreq;
		double[] RxSensitivityLevel;
		double[] RxSensitivityFreq;
		private CRadarControl m_cRadarNav;
		private CRadarControl m_cRadarRepeatability;
		/// <summary>
		/// Second mediator handler; ReleaseResources unsubscribes it from received-telegram and
		/// attitude events.
		/// </summary>
		private MediatedEventHandler delegatedCallbackTankTest;
		private TextBox m_NavXC;
		private TextBox m_NavDBV;
		private TextBox m_NavSNR;
		private TextBox textBox2;
		private Label label52;
		private Label label51;
		private Label label50;
		/// <summary>
		/// Handler subscribed in the constructor and removed in ReleaseResources, kept in a field
		/// so the same reference is passed to both calls.
		/// </summary>
		private MediatedEventHandler delegatedCallback;
		private int m_TTRxSensNumberRxed;
		private int m_TTRxSensExpectedRxed;
		/// <summary>
		/// The constructor sets these three identifiers to "x", "xx" and "xxx".
		/// </summary>
		private string m_szSerialNo;
		private string m_szDrawingNo;
		private string m_szTestProcedureNo;
		private CAdmittanceTool m_CAdmittanceTool;
		private CCALLCommand m_CalibrationResults;
		private PdfDocument			m_PDFBenchTestReport;
		private System.Collections.ArrayList m_PDFPages;
		private PdfPage m_newPdfPage;
		private PdfTable m_PDFtable;
		private int		m_PDFTableItemCnt;
		private int	m_nPDFCurrentTestGroup;
		/// <summary>
		/// Set to 72 / 25.4, about 2.835, which is points per millimetre (72 points per inch, 25.4
		/// mm per inch), so multiplying a millimetre size by it gives PDF points; 10 mm is about
		/// 28.35 points.
		/// </summary>
		private double	m_PDFScale;
		private bool	m_bPDFNotWrittenFooter;
		private System.Drawing.Font	m_PDFFontRegular;
		private System.Drawing.Font	m_PDFFontBold;
		private System.Drawing.Font	m_PDFFontSection;
		private System.Drawing.Font	m_PDFFontTitle;
		private double	m_PDFCurrentY;
		private string m_szUser;

		private bool m_bConnectedToDataBase;
		private MpdbClient m_MPDB;
		/// <summary>
		/// Local results table held for the MPDB link.
		/// </summary>
		private DataTable m_LocalResultsHolder;

		private bool m_bTestingPort2;
		/// <summary>
		/// Both flags start false in the constructor.
		/// </summary>
		private bool m_bResetTest, m_bResetMagicPacket;
		private MpdbClient.eTDCRType m_eProjectorCalType;
		private TextBox m_NavTest1PassFail;
		private TextBox m_NavTest2PassFail;
		private TextBox m_NavTest3PassFail;
		private TextBox m_NavTest4PassFail;
		private GroupBox groupBox10;
		private TextBox m_TelemTestPassFail;
		private Button m_TelemConfirm;
		private Label label12oclock;
		private Label label3oclock;
		private Label label6oclock;
		private Label label9oclock;
		private TextBox m_NavDescription;
		private PictureBox pictureBox4;
		private PictureBox pictureBox3;
		private PictureBox pictureBox2;
		private Button m_NavConfirmTest4;
		private Button m_NavConfirmTest3;
		private Button m_NavConfirmTest2;
		private Button m_NavConfirmTest1;
		private Button button1;
		private TextBox m_RxSensPassFail;
		private PictureBox pictureBox1;
		private Button m_SavePDF;
		private GroupBox groupBox5;
		private Label label20;
		private Label label25;
		private NumericUpDown m_CurrentMax;
		private TextBox m_CurrentMaxAmps;
		private Label label24;
		private Label label23;
		private NumericUpDown m_CurrentNom;
		private TextBox m_CurrentNomAmps;
		private Label label21;
		private NumericUpDown m_CurrentMin;
		private TabControl tabControl1;
		private TabPage m_TabTankTestTx;
		private TabPage m_TabTankTestRx;
		private TabPage m_TabTankTestNav;
		private TabPage m_TabTankTestNoise;
		private TabPage m_TabTankTestTelemetry;
		private Label label29;
		private Label label28;
		private NumericUpDown m_TxRange;
		private ComboBox m_TxSourceHydrophone;
		private GroupBox groupBox6;
		private Label label32;
		private Button m_TxSourceUpdate;
		private Label label33;
		private TextBox m_TxSourceResultPassFail;
		private Label label31;
		private Label label30;
		private Label label27;
		private NumericUpDown m_Voltage;
		private Label label34;
		private TextBox m_TxSourceResult;
		private ComboBox m_TankTestTxTest;
		private Label label37;
		private Label label38;
		private ComboBox m_TankTestRxTest;
		private Label label39;
		private ProgressBar m_TankTestRxProgress;
		private Label label22;
		private Label label42;
		private Label label41;
		private TextBox m_CurrentMinAmps;
		private Label label40;
		private GroupBox m_GroupBoxTest2;
		private Label label43;
		private TextBox m_BTTxResult;
		private TextBox textBox1;
		private Button m_BTTestConnection;
		private System.Windows.Forms.Timer m_TTTimerTxSource;
		private System.Windows.Forms.Timer m_BTTimerCommsCheck;
		private System.Windows.Forms.Timer m_TTTimerRxSens;
		private System.Windows.Forms.Timer m_TTTimerNavTests;
		private System.Windows.Forms.Timer m_TTTimerNoiseTests;
		private GroupBox groupBox8;
		private Label label36;
		private TextBox m_RxSensProjectorCal;
		private ComboBox m_RxSensProjector;
		private NumericUpDown m_RxSensProjectorRange;
		private NumericUpDown m_RxSensProjectorVoltage;
		private Label label44;
		private Label label45;
		private Label label46;
		private NumericUpDown numericUpDown1;
		private NumericUpDown numericUpDown2;
		private Label label47;
		private Label label48;
		private Button m_RxSensUpdateResult;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private ListView m_TxSourceResults;
		private ListView listView1;
		private Label label49;
		private ColumnHeader columnHeader4;
		private ColumnHeader columnHeader5;
		private ColumnHeader columnHeader6;
		private ColumnHeader columnHeader7;
		private ColumnHeader columnHeader9;
		private ColumnHeader columnHeader10;
		private ListView m_RxSourceResults;
		private ColumnHeader columnHeader8;
		private Label label10;
		private TextBox m_AcousticAddress;
		private Label label17;
		private GroupBox m_GroupBoxTest3;
		private TextBox m_CALLResult;
		private GroupBox m_GroupBoxTest1;
		private GroupBox m_GroupBoxTest5;
		private Label label18;
		private TextBox m_Admittance;
		private GroupBox m_GroupBoxTest4;
		private Label label19;
		private TextBox m_Inliconmeter;
		private TextBox m_Status;
		private TabControl m_TabControl;
		private TabPage m_TabBench;
		private Label label14;
		private TextBox m_LAN;
		private Label label13;
		private TextBox m_I2C;
		private Label label12;	
		private TextBox m_Elements;
		private Label label11;
		private TextBox m_ArrayDiameter;
		private Label label9;
		private TextBox m_RXB;
		private TextBox m_RXA;
		private Label label8;
		private Label label7;
		private TextBox m_AdmitanceResult;
		private Label label6;
		private TextBox m_UID;
		private TextBox m_FL;
		private TextBox m_FPGAVersion;
		private TextBox m_FirmwareVersion;
		private Label label5;
		private Label label4;
		private Button m_TestOne;
		private TabPage m_TabTankTest;
		private SplitContainer splitContainer1;
		private Label label15;
		private TextBox m_TPText;
		private TextBox m_User;
		private Label label16;
		private Label label35;
		private Label label26;
		private TextBox m_SerialNumber;
		private Label label1;
		private TextBox m_DrawingNo;
		private TextBox m_TxSourceCalValid;
		private Label label2;
		private System.Windows.Forms.Button m_GetSerialNumber;
		private Label label3;
		private System.ComponentModel.IContainer components;
        private GroupBox groupBox9;

        /// <summary>
        /// Sets up the form and shows it modally. Because ShowDialog is the last call, the
        /// constructor does not return until the user closes the dialog, so any code after the new
        /// expression runs only on a closed form.
        /// </summary>
        public CHPTBenchTest(CPortConnection [] portConnections, MpdbClient mpdb)
			{
			// Both references are kept for later use by the form's tests.
			this.m_PortConnections = portConnections;
			m_MPDB = mpdb;
			// Control fields such as m_TabTankTestNav, pictureBox1 and m_UpdateMPDB are read only
			// after this call.
			InitializeComponent();
            // The delegate is created once and subscribed to two events; ReleaseResources passes
            // the same delegate when unsubscribing.
            delegatedCallback = new MediatedEventHandler(this.EventHandler);
            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT);
			m_szLogFileTxt = "";

			// Serial, drawing and test procedure identifiers start as short fixed strings until a
			// real value is set.
			m_szSerialNo = "x";
			m_szDrawingNo = "xx";
			m_szTestProcedureNo = "xxx";

			m_PDFScale = 72 / 25.4;

			mb_ReadyToSave = false;
			//instantiate radar control and create and add new objects
			m_cRadarNav = new CRadarControl(400, 10, 360, 280);
			m_cRadarNav.AddObject(1, 0, 1, "HPT", 0, 0);
			m_cRadarNav.AddObject(170, 0, 2, "C6", 0, 0);
			m_cRadarNav.InfoTextBottomLeftVisible = true;
			this.m_TabTankTestNav.Controls.Add(m_cRadarNav);

			m_cRadarRepeatability = new CRadarControl(400, 10, 360, 280);
			m_cRadarRepeatability.AddObject(1, 0, 1, "HPT", 0, 0);
			m_cRadarRepeatability.AddObject(170, 0, 2, "C6", 0, 0);
			m_cRadarRepeatability.InfoTextBottomLeftVisible = true;
			this.m_TabTankTestRepeatability.Controls.Add(m_cRadarRepeatability);

			// Noise averages and text have 10 slots while the element count is 5, so only the
			// first part of these arrays is addressed while the count stays at 5.
			m_LastNoiseAverage = new double[10];
			m_LastNoiseText = new string [10];
			m_NumberElementsForNoiseTest = 5;
			m_NoiseTestCurrentElement = 0;

			m_bResetTest = false;
			m_bResetMagicPacket = false;

			// Each picture box loads a bitmap from the images folder under
			// Application.StartupPath; Image.FromFile throws if a file is missing, which would end
			// the constructor before the dialog opens.
			pictureBox1.BackgroundImage = Image.FromFile(Application.StartupPath + "/" + @"images/Radar12oclock.bmp");
			pictureBox2.BackgroundImage = Image.FromFile(Application.StartupPath + "/" + @"images/Radar3oclock.bmp");
			pictureBox3.BackgroundImage = Image.FromFile(Application.StartupPath + "/" + @"images/Radar6oclock.bmp");
			pictureBox4.BackgroundImage = Image.FromFile(Application.StartupPath + "/" + @"images/Radar9oclock.bmp");

 			// Operator instructions for the navigation and noise tabs.
 			m_NavDescription.Text = "Ensure HPT FWD mark is facing C6 then start ranging. Ensure the postion displayed on the Radar plot (right) is in the 12 O'Clock position, the depth is approx 2m and the SNR,DBV and XC boxes are green, then hit confirm. Rotate the HPT Anti-Clockwise 90 degrees repeat for the 3 O'Clock position" ;
			m_NoiseDescription.Text = "Noise measurements are taken every 3 seconds, ensure avergae noise is higlighted green and the noise plot shows noise with no noise spikes more than 5 dB above the background level, then click update MPDB";

			// The FFT graph is switched to manual mode before its range is fixed at 0 to 100, with
			// a black background.
			m_FFTGraph = new CGraph("Hz", "dB", 270, 10, 480, 300);
			this.m_TabTankTestNoise.Controls.Add(m_FFTGraph);
			m_FFTGraph.SetAutoMode(false);// change to manual mode
	
			m_FFTGraph.SetMinMax(0, 100);// set range
			Color backcolor = Color.Black;
			m_FFTGraph.BackColor = backcolor;//set back colour

			// Array.Resize on a null array creates a new one, so each of these fields becomes a
			// 10-element zero array.
			Array.Resize(ref m_LastNoiseArrayA,10);
			Array.Resize(ref m_LastNoiseArrayFreqA,10);
			Array.Resize(ref m_LastNoiseArrayB,10);
			Array.Resize(ref m_LastNoiseArrayFreqB,10);
			Array.Resize(ref m_LastNoiseArrayC,10);
			Array.Resize(ref m_LastNoiseArrayFreqC,10);
			Array.Resize(ref m_LastNoiseArrayD,10);
			Array.Resize(ref m_LastNoiseArrayFreqD,10);
			Array.Resize(ref m_LastNoiseArrayE,10);
			Array.Resize(ref m_LastNoiseArrayFreqE,10);
			Array.Resize(ref m_LastNoiseArrayF,10);
			Array.Resize(ref m_LastNoiseArrayFreqF,10);
			Array.Resize(ref m_LastNoiseArrayG,10);
			Array.Resize(ref m_LastNoiseArrayFreqG,10);

			// Port 2 testing starts off and revision starts as "B".
			m_bTestingPort2 = false;

			m_cRevsion = "B";

			// Repeatability buffers are allocated at 100 samples, with index, total and worst span
			// cleared.
			m_RepeatabilityTestX = new double[100];
			m_RepeatabilityTestY = new double[100];
			m_RepeatabilityTestZ = new double[100];
			m_nRepeatabilityTestIndex = 0;
			m_nRepeatabilityTestTotal = 0;
			m_TankRepeatSpanWorst = 0.0;

			m_UpdateMPDB.Checked = false;
			m_UpdateMPDB.Enabled = false; // disable this on load as reset needed

			// The tank test tab is disabled and the serial number button enabled, so the operator
			// starts from the serial number step; the user box is also disabled.
			m_TabTankTest.Enabled = false;
			m_GetSerialNumber.Enabled = true;

			m_User.Enabled = false;

			m_parsedDetailsNavigationReult = new CParsedDetails();

            // Starting noise limits, 27 to 33.
            m_NoiseMin = 27;
            m_NoiseMax = 33;

			ShowDialog(); 
			}

		
		
		/// <summary>
		/// Reverses both mediator subscriptions for each handler field, then disposes the component
		/// container if it was created.
		/// </summary>
		private void ReleaseResources()
			{
			CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
			CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT);

			CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallbackTankTest, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
			CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallbackTankTest, CMediatorEvent.EVENT_ATTITUDE);

			// The null check covers a form whose component container was never created.
			if (components != null)
				components.Dispose();
			}
        }
	}
