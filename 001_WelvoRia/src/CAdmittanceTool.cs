/*
 * Drives an admittance test of transducer array elements and shows, checks, stores and reports the
 * results. Commands go out as telegrams through the shared event mediator. The Run and Get Build
 * Data buttons reset the shared run state in AdmitanceInitSequence and then call RunState. For HPT
 * hardware RunState steps the numbered state machine in RunStateHPTHardware; for other hardware it
 * queues a worker on the thread pool. Reply lines are parsed by regex into SElementResponse
 * records, coloured list rows, calibration text boxes and optional database results, and the same
 * data later feeds the CSV export and the PDF certificate. Methods that may be called off the UI
 * thread re-post themselves with BeginInvoke before they touch any control.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Gios.Pdf;
using Mpdb.Client;
using WelvoRia;

/// <summary>
/// Summary description for CAdmittanceTool.
/// </summary>
public partial class CAdmittanceTool : System.Windows.Forms.Form
{
    /// <summary>
    /// Column layout of the database's local result table for the selected test procedure.
    /// m_AdmitanceSubTypeTextChanged fills it, and while it is null StoreTestResult returns true
    /// without saving anything.
    /// </summary>
    private System.Data.DataTable m_LocalResultsHolder;
    private System.Windows.Forms.GroupBox m_MPDBDetails;
    private System.Windows.Forms.GroupBox groupBox6;
    private System.Windows.Forms.Label label23;
    private System.Windows.Forms.TextBox m_User;
    private System.Windows.Forms.Label label22;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.TextBox m_TestBoxSerialNumber;
    private System.Windows.Forms.Button m_Import;
    private System.Windows.Forms.TabPage m_SubTabAdmit;

    /// <summary>
    /// Copied from the User text box on every change and saved with each database result as the
    /// person who ran the test.
    /// </summary>
    private string m_szUser;
    /// <summary>
    /// Copied from the test box serial text box on every change and logged as the "DSN" result when
    /// calibration data is stored.
    /// </summary>
    private string m_szTestBoxSN;
    /// <summary>
    /// Empty for "Test Only". One of the two array procedure names switches on database logging in
    /// DecodeCalibrationResult and picks which result table is loaded.
    /// </summary>
    private string m_szTestProcedureName;

    /// <summary>
    /// Text of the local time at which the form was built, printed as "Test Date" on the
    /// certificate.
    /// </summary>
    private string m_szTestDate;
    /// <summary>
    /// Serial number under which StoreTestResult saves every result row.
    /// </summary>
    private string m_szSerialNo;
    /// <summary>
    /// Only read when choosing the default CSV folder. A null value leaves the 7-element cases on
    /// the fallback folder.
    /// </summary>
    private string m_szDrawingNo;
    private string m_szVersionNo;
    /// <summary>
    /// Folder chosen for the last certificate, offered again the next time; starts empty.
    /// </summary>
    private string m_szLastDirectory;

    /// <summary>
    /// Records decoded from as-built (ADMR) replies. Each decoded line appends one entry in arrival
    /// order, so an index follows reply order, not the element number. AdmitanceInitSequence sets
    /// it back to null.
    /// </summary>
    private SElementResponse[] sElementResultsAsbuilt;
    /// <summary>
    /// Records decoded from measurement (ADMM) replies, in the same arrival order. The certificate
    /// reads entries 0 to m_nNumberElementsReload-1 by position.
    /// </summary>
    private SElementResponse[] sElementResultsAsmeasured;
    private bool bNewArrayBuild;
    private bool m_bIssueDandAbovePreampBoard;

    /// <summary>
    /// Sweep data grid indexed [row, sample]. Row 0 holds the frequency axis, row 2n+1 the
    /// conductance and row 2n+2 the susceptance of 0-based element n. With 5 elements there are 11
    /// rows, and element 2 uses rows 5 and 6. SaveParamatersToFile writes it transposed, one CSV
    /// line per sample.
    /// </summary>
    private double[,] mp_DataToStore;
    /// <summary>
    /// Extra lines written into the CSV header block. It starts as one null entry, which WriteLine
    /// writes as an empty line, until ResetStoredData shrinks it to zero length.
    /// </summary>
    private string[] m_szStringsToStore;

    /// <summary>
    /// One element's decoded result: the numbers as received plus the three pass flags that the
    /// certificate turns into PASS or FAIL cells.
    /// </summary>
    public class SElementResponse
    {
        /// <summary>
        /// Element number parsed from the reply, 1-based as ReturnElementString expects (1 gives
        /// "A").
        /// </summary>
        public int nElement;
        /// <summary>
        /// Capacitance in pF as received; it is divided by 1E12 only for the limit check.
        /// </summary>
        public double nCap;
        public bool bCapPass;
        public double nLossFactor;
        /// <summary>
        /// False only when the client reports FailTool for the loss factor. Any other failing
        /// status still leaves it true.
        /// </summary>
        public bool bLossPass;
        /// <summary>
        /// On a preamp test jig this follows the reply's own P flag. On other hardware it stays
        /// true whatever the client's resonance check says.
        /// </summary>
        public bool bFreqResponse;
    }

    private double[] m_pDataG;
    /// <summary>
    /// While true, RunState returns at once, so no step of either run path is taken.
    /// </summary>
    private bool m_bImportingData;
    /// <summary>
    /// Fixed 1024-entry buffer with the write index m_nImportDataIndex; the constructor sets both.
    /// </summary>
    private int[] m_ImportData;
    private int m_nImportDataIndex;
    /// <summary>
    /// Set when an array sub-type makes the serial number editable, and cleared by UpdateBuildData
    /// before it writes the serial number text.
    /// </summary>
    private bool m_bAllowSerialNumberUpdate;
    private System.Windows.Forms.Button m_GenerateTestCert;

    /// <summary>
    /// Set and cleared only by SetDisplayEnabled. While true, the Run and Get Build Data clicks
    /// request a cancel instead of starting a run.
    /// </summary>
    private bool m_bInProgress;
    /// <summary>
    /// Current step of RunStateHPTHardware. 0 starts a run, 8 is the resting point after a
    /// build-data-only run, and values without a case do nothing.
    /// </summary>
    private int m_State;
    private WelvoRia.CAdmittanceClient mc_AdmClient;
    /// <summary>
    /// Reset to false at the start of every run.
    /// </summary>
    private bool m_ExpectingReply;
    /// <summary>
    /// Set once a preamp test jig is chosen. It changes how DecodeMeasurementResult judges the
    /// frequency response.
    /// </summary>
    private bool m_bPreampTestJig;
    /// <summary>
    /// 0-based index of the element being addressed; commands send it plus one.
    /// </summary>
    private int m_nCurrentElementNumber;
    /// <summary>
    /// Elements still to process. The state machine counts it down and refills it from
    /// m_nNumberElementsReload between the as-built pass and the measurement pass.
    /// </summary>
    private int m_nNumberElements;
    /// <summary>
    /// Sweep start, spacing and step count. AdmitanceInitSequence copies them from the numeric
    /// controls, and the calibration logging stores them.
    /// </summary>
    private int m_StartFrequency;
    private int m_StepFrequency;
    private int m_Steps;
    private Mpdb.Client.MpdbClient m_MPDB;
    private string m_szHardwareType;
    /// <summary>
    /// Count and start index saved by ChangeNumberElements so that state 10 can restore them. The
    /// saved count also sizes the data grid, the CSV columns and the certificate results table.
    /// </summary>
    private int m_nNumberElementsReload;
    private int m_nCurrentElementNumberReload;
    /// <summary>
    /// True for a Get Build Data run. After the as-built pass the state machine rests in state 8
    /// instead of going on to measure.
    /// </summary>
    private bool m_bHPTBuildDataOnly;
    /// <summary>
    /// Input checks for serial number, user and test box serial. The text handlers enable Run only
    /// when all three are true.
    /// </summary>
    private bool m_bSNPassed;
    private bool m_bUserPassed;
    private bool m_bTestBoxSerialNumberPassed;
    /// <summary>
    /// Expected number of state-machine steps for the chosen element count, set by
    /// ChangeNumberElements and used as the progress bar denominator.
    /// </summary>
    private int m_nProgressTotal;
    private bool m_bHPTHardware;
    /// <summary>
    /// Cancel request. The next state-machine step clears it, re-enables the controls and stops
    /// without sending anything.
    /// </summary>
    private bool m_bForceCancel;
    /// <summary>
    /// Static, so every instance of this form shares one count. State 0 resets it and each step
    /// increments it.
    /// </summary>
    private static int m_nProgressCount;

    /// <summary>
    /// Plots on the conductance, susceptance and admittance tabs. The constructor places them, and
    /// every run start clears them and puts them in auto mode.
    /// </summary>
    private CGraph m_SusGraph;
    private CGraph m_CondGraph;
    private CGraphXY m_AdmitGraph;
    /// <summary>
    /// Kept in a field so that the same delegate instance can be passed to UnSubscribeToEvent on
    /// closing and on disposal.
    /// </summary>
    private MediatedEventHandler delegatedCallback;

    private System.Windows.Forms.Label label12;
    private System.Windows.Forms.Label label13;
    private System.Windows.Forms.ListView m_BuildResultsTable;
    private System.Windows.Forms.ColumnHeader m_ColElement;
    private System.Windows.Forms.ColumnHeader m_ColL;
    private System.Windows.Forms.ColumnHeader m_ColC;
    private System.Windows.Forms.ColumnHeader m_ColF;
    private System.Windows.Forms.CheckBox m_bSetSweepParams;
    private System.Windows.Forms.NumericUpDown m_ADMStartFreq;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button m_Test;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.NumericUpDown m_ADMFreqSpacing;
    private System.Windows.Forms.NumericUpDown m_ADMSteps;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.ComboBox m_Hardware;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.Label m_BuildDateLabel;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.TextBox m_TypeString;
    private System.Windows.Forms.TextBox m_BuildDate;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.ColumnHeader columnHeader3;
    private System.Windows.Forms.ColumnHeader columnHeader4;
    private System.Windows.Forms.TextBox m_SerialNumber;
    private System.Windows.Forms.ListView m_ResultsTable;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.ListView listView1;
    private System.Windows.Forms.Label label14;
    private System.Windows.Forms.Button m_GetBuildData;
    private System.Windows.Forms.GroupBox groupBox4;
    private System.Windows.Forms.GroupBox m_GroupBoxAsBuilt;
    private System.Windows.Forms.Label label19;
    private System.Windows.Forms.TextBox m_CalLossFactorError;
    private System.Windows.Forms.Label label18;
    private System.Windows.Forms.TextBox m_CalTimingFactor;
    private System.Windows.Forms.Label label17;
    private System.Windows.Forms.TextBox m_CalGainFactorError;
    private System.Windows.Forms.Label label16;
    private System.Windows.Forms.TextBox m_CalFreqGainFactor;
    private System.Windows.Forms.Label label15;
    private System.Windows.Forms.TextBox m_CalGainFactor;
    private System.Windows.Forms.GroupBox groupBox5;
    private System.Windows.Forms.Label label20;
    private System.Windows.Forms.TextBox m_CalTemperature;
    private System.Windows.Forms.Label label21;
    private System.Windows.Forms.ComboBox m_AdmitanceSubType;
    private System.Windows.Forms.ComboBox comboBox1;
    private System.Windows.Forms.TabControl m_ADMSubTab;
    private System.Windows.Forms.TabPage m_ADMSubTabResults;
    private System.Windows.Forms.TabPage m_SubTabCond;
    private System.Windows.Forms.TabPage m_SubTabSus;
    private System.Windows.Forms.ComboBox m_Element;
    private System.Windows.Forms.Button m_Run;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ComboBox m_Type;
    private System.Windows.Forms.Label Type;
    private System.Windows.Forms.ProgressBar m_Progress;
    private System.ComponentModel.Container components;


    // Description: Constructor

    public CAdmittanceTool(bool bStartAutomatically, Mpdb.Client.MpdbClient mpdb, bool bConnected)
    {
        // The database client is stored first. The sub-type handler calls it without a null check,
        // while DecodeCalibrationResult guards it with ?.
        m_MPDB = mpdb;
        // Stays false if any step below throws, so the finally block disposes the half-built form
        // before the exception propagates.
        bool bCreated = false;
        try
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            m_szLastDirectory = "";
            m_bAllowSerialNumberUpdate = false;

            // delegated event handling
            CEventMediator eMediator = CEventMediator.GetInstance();

            // From here on, telegrams received through the mediator are routed to EventHandler.
            delegatedCallback = new MediatedEventHandler(this.EventHandler);
            eMediator.SubscribeToEvent(delegatedCallback,
                CMediatorEvent.EVENT_RECEIVED_TELEGRAM);

            // Graph controls

            m_SusGraph = new CGraph("Hz", " ", 10, 10, m_SubTabSus.Width - 20, m_SubTabSus.Height - 20);
            // Each graph is inset 10 pixels on every side of its tab page. The tab sizes come from
            // InitializeComponent, so the graphs must be built after it.
            m_SubTabSus.Controls.Add(m_SusGraph);
            m_SusGraph.SetUnitDecimalPlaces(3);

            m_CondGraph = new CGraph("Hz", " ", 10, 10, m_SubTabCond.Width - 20, m_SubTabCond.Height - 20);
            m_SubTabCond.Controls.Add(m_CondGraph);
            m_CondGraph.SetUnitDecimalPlaces(3);

            m_AdmitGraph = new CGraphXY("", " ", 10, 10, m_SubTabAdmit.Width - 20, m_SubTabAdmit.Height - 20);
            m_SubTabAdmit.Controls.Add(m_AdmitGraph);
            m_AdmitGraph.SetUnitDecimalPlaces(3);

            m_bPreampTestJig = false;
            bNewArrayBuild = false;
            m_bImportingData = false;

            // The sweep fields are still at their defaults (0 and null) at this point;
            // AdmitanceInitSequence fills them from the controls later.
            mc_AdmClient = new WelvoRia.CAdmittanceClient(m_StartFrequency, m_StepFrequency, m_Steps, m_szHardwareType);

            m_szStringsToStore = new string[1];

            m_bSNPassed = false;
            m_bUserPassed = false;
            m_bTestBoxSerialNumberPassed = false;
            m_szTestProcedureName = "";

            // Import buffer and its write index start empty.
            m_ImportData = new int[1024];
            m_nImportDataIndex = 0;

            m_GenerateTestCert.Visible = false;
            m_GetBuildData.Visible = false;
            m_MPDBDetails.Visible = false;
            groupBox2.Visible = false;
            groupBox1.Visible = false;
            // Only these two hardware entries go into the list. m_HardwareTextChanged is also
            // fired by typed text through TextUpdate.
            object[] items = new object[] { "HPT Test (Type 8142)", "HPT Admittance test box (8209-149)" };
            m_Hardware.Items.AddRange(items);
            m_Import.Visible = false;
            m_bIssueDandAbovePreampBoard = false;

            // Without a connection, the run, hardware choice and build-data controls stay
            // disabled.
            if (bConnected)
            {
                m_Run.Enabled = true;
                m_Hardware.Enabled = true;
                m_GetBuildData.Enabled = true;
            }
            else
            {
                m_Run.Enabled = false;
                m_Hardware.Enabled = false;
                m_GetBuildData.Enabled = false;
            }

            // The test date is fixed when the form is built, not when a run starts.
            DateTime dtStatus = DateTime.Now;
            m_szTestDate = dtStatus.ToString();

            // With auto start the run begins before the form is visible, and ShowDialog then
            // blocks the constructor until the form closes. Otherwise Show returns at once and the
            // form stays modeless.
            if (bStartAutomatically)
            {
                // Automatically run calibration on launch of application

                m_RunClick(null, null);

                this.ShowDialog();
            }
            else
            {
                this.Show();
            }
            bCreated = true;
        }
        finally
        {
            // Reached only when construction failed. A fully built form is disposed through the
            // Dispose override instead.
            if (!bCreated)
            {
                base.Dispose(true);
            }
        }
    }

    /// <summary>
    /// Called from Dispose(true). It drops the telegram subscription and disposes the designer
    /// component container when one exists.
    /// </summary>
    private void ReleaseResources()
    {
        CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback,
            CMediatorEvent.EVENT_RECEIVED_TELEGRAM);

        if (components != null)
        {
            components.Dispose();
        }
    }

    /// <summary>
    /// Reconfigures the form for the chosen sub-type and loads the matching result format from the
    /// database. The two array sub-types apply only while the database is connected. Any other
    /// text, or no connection, falls back to "Test Only" with user-editable sweep settings. m_MPDB
    /// must be non-null here because it is called directly.
    /// </summary>
    private void m_AdmitanceSubTypeTextChanged(object sender, EventArgs e)
	{
        const int nNumberETestSamples = 512;
        const int nFreqStepTestPreampJig = 60;

        if ((m_AdmitanceSubType.Text == "Array (new)")
        && (m_MPDB.IsConnectedToDataBase() == true))
        {
            // Array builds lock the sweep to 512 samples at 60 Hz and make the serial number
            // editable. They disable Run until the serial number, user and test box serial checks
            // have all passed.
            m_BuildDateLabel.Text = "Build Date";
            m_Run.Enabled = false;
            m_bAllowSerialNumberUpdate = true;
            m_SerialNumber.ReadOnly = false;
            m_bSetSweepParams.Enabled = false;
            m_Type.Enabled = false;
            m_ADMSteps.Enabled = false;
            m_ADMFreqSpacing.Enabled = false;
            m_bSetSweepParams.Enabled = false;
            m_Element.Enabled = false;
            m_Type.Text = "5 Elements";
            m_ADMSteps.Value = nNumberETestSamples;
            m_ADMFreqSpacing.Value = nFreqStepTestPreampJig;
            m_szTestProcedureName = "USBL-RX-ARRAY-B1";
        }
        else
        if ((m_AdmitanceSubType.Text == "Array Element")
        && (m_MPDB.IsConnectedToDataBase() == true))
        {
            // Same lock-down as the array build, with the date label reading "Test Date" and the
            // element procedure name.
            m_BuildDateLabel.Text = "Test Date";
            m_Run.Enabled = false;
            m_bAllowSerialNumberUpdate = true;
            m_SerialNumber.ReadOnly = false;
            m_bSetSweepParams.Enabled = false;
            m_Type.Enabled = false;
            m_ADMSteps.Enabled = false;
            m_ADMFreqSpacing.Enabled = false;
            m_bSetSweepParams.Enabled = false;
            m_Element.Enabled = false;
            m_Type.Text = "5 Elements";
            m_ADMSteps.Value = nNumberETestSamples;
            m_ADMFreqSpacing.Value = nFreqStepTestPreampJig;
            m_szTestProcedureName = "USBL-RX-ELEMENTS-B1";
        }
        else
        {
            // Any other choice, including an array choice while offline, resets to "Test Only". It
            // also clears the procedure name, which switches off database logging.
            m_MPDBDetails.Visible = false;
            m_AdmitanceSubType.Text = "Test Only";
            bNewArrayBuild = false;
            m_Run.Enabled = true;
            m_SerialNumber.ReadOnly = true;
            m_Element.Enabled = true;
            m_bSetSweepParams.Enabled = true;
            m_Type.Enabled = true;
            // Step count and spacing become editable only if the sweep check box is already
            // ticked.
            if (m_bSetSweepParams.Checked == true)
            {
                m_ADMSteps.Enabled = true;
                m_ADMFreqSpacing.Enabled = true;
            }
            m_Type.Text = "5 Elements";
            m_ADMSteps.Value = nNumberETestSamples;
            m_ADMFreqSpacing.Value = nFreqStepTestPreampJig;
            m_szTestProcedureName = "";
        }

        int nTestUid;

        // Only a named procedure whose latest version the database finds replaces
        // m_LocalResultsHolder. Otherwise the holder keeps its previous value.
        if ((m_szTestProcedureName != "")
        && (m_MPDB.GetTestProcUidOfLatestTestProcedure(m_szTestProcedureName, out nTestUid) == true))
        {
            System.Data.DataTable dtLocalResultFormat = new System.Data.DataTable();
            // A failed table fetch sets the holder to null, so StoreTestResult then saves nothing.
            if (m_MPDB.GetLocalResultsDataTable(nTestUid, out dtLocalResultFormat) == false)
            {
                m_LocalResultsHolder = null;
            }
            else
            {
                m_LocalResultsHolder = dtLocalResultFormat;
            }
        }
	}

    /// <summary>
    /// Handles both list selection and typed text, so partially typed names reach it as well. Each
    /// call first resets the hidden sub-type list, Run, the test criteria and the 30000 Hz start
    /// frequency. The branches then set element count, sample count and spacing, and text that
    /// matches no branch falls to the last one.
    /// </summary>
    private void m_HardwareTextChanged(object sender, System.EventArgs e)
    {
        const int nStartFrequencyPreampJig = 30000;
        const int nStartFrequencyPreampJigHighFreq = 48800;
        const int nNumberETestSamples = 128;
        const int nNumberETestSamplesS1Box = 512;
        const int nFreqStepTestPreampJig = 240;
        const int nFreqStepTestStandardbox = 60;

        m_AdmitanceSubType.Visible = false;
        m_Run.Enabled = true;
        bNewArrayBuild = false;

        // Default test criteria; only the HF jig branch replaces them.
        mc_AdmClient.SetTestCriteria(8021, 0, (sbyte)'C', 0);

        m_ADMStartFreq.Value = nStartFrequencyPreampJig;
        if (this.m_Hardware.Text == "Admittance Test Box (8021-008-02)")
        {
            this.m_bSetSweepParams.Enabled = true;

            this.m_Type.Enabled = true;
            if (this.m_bSetSweepParams.Checked == true)
            {
                this.m_ADMSteps.Enabled = true;
                this.m_ADMFreqSpacing.Enabled = true;
            }
            this.m_Type.Text = "5 Elements";
            this.m_ADMSteps.Value = nNumberETestSamples;
            this.m_ADMFreqSpacing.Value = nFreqStepTestPreampJig;
        }
        else
        if (this.m_Hardware.Text.Contains("Preamp Test Jig"))
        {
            // Every preamp jig uses 128 samples at 240 Hz spacing with sweep editing disabled. The
            // exact name then picks 8, 7 or 10 elements.
            m_bPreampTestJig = true;

            this.m_Type.Enabled = true;
            this.m_ADMSteps.Enabled = false;
            this.m_ADMFreqSpacing.Enabled = false;
            this.m_bSetSweepParams.Enabled = false;

            if (this.m_Hardware.Text == "Preamp Test Jig MF (8209-023)")
            {
                this.m_Type.Text = "8 Elements";
                m_bIssueDandAbovePreampBoard = true;
            }
            else
            if (m_Hardware.Text == "Preamp Test Jig HF (8209-023)")
            {
                m_Type.Text = "8 Elements";
                m_bIssueDandAbovePreampBoard = true;

                // The HF jig uses its own test criteria and a 48800 Hz start frequency.
                mc_AdmClient.SetTestCriteria(8221, 0, (sbyte)'A', 0);
                m_ADMStartFreq.Value = nStartFrequencyPreampJigHighFreq;
            }
            else
            if (m_Hardware.Text == "Preamp Test Jig MF Iss E and above (8209-023)")
            {
                m_Type.Text = "7 Elements";
                m_bIssueDandAbovePreampBoard = true;
            }
            else
            {
                // Any other jig name gets 10 elements and clears the issue flag.
                m_Type.Text = "10 Elements";
                m_bIssueDandAbovePreampBoard = false;
            }
            m_ADMSteps.Value = nNumberETestSamples;
            m_ADMFreqSpacing.Value = nFreqStepTestPreampJig;
        }
        else
        if (this.m_Hardware.Text == "HPT Admittance test box (8209-149)")
        {
            // The HPT test box offers a sub-type list reduced to the single "Test Only" entry and
            // makes it visible.
            m_AdmitanceSubType.Items.Clear();
            object[] items = new object[1];
            items[0] = "Test Only";
            m_AdmitanceSubType.Items.AddRange(items);
            m_AdmitanceSubType.Text = "Test Only";
            m_AdmitanceSubType.Visible = true;

            this.m_bSetSweepParams.Enabled = true;

            this.m_Type.Enabled = true;
            if (this.m_bSetSweepParams.Checked == true)
            {
                this.m_ADMSteps.Enabled = true;
                this.m_ADMFreqSpacing.Enabled = true;
            }
            this.m_Type.Text = "5 Elements";
            this.m_ADMSteps.Value = nNumberETestSamplesS1Box;
            this.m_ADMFreqSpacing.Value = nFreqStepTestStandardbox;
        }
        else
        {
            // Default branch, which also covers the "HPT Test (Type 8142)" entry. It enables the
            // element selector and uses 512 samples at 60 Hz.
            this.m_Element.Enabled = true;
            this.m_bSetSweepParams.Enabled = true;

            this.m_Type.Enabled = true;
            if (this.m_bSetSweepParams.Checked == true)
            {
                this.m_ADMSteps.Enabled = true;
                this.m_ADMFreqSpacing.Enabled = true;
            }
            this.m_Type.Text = "5 Elements";
            this.m_ADMSteps.Value = nNumberETestSamplesS1Box;
            this.m_ADMFreqSpacing.Value = nFreqStepTestStandardbox;
        }
    }

    /// <summary>
    /// Appends one line to the CSV header block and ignores null. Each call copies the array to
    /// grow it by one.
    /// </summary>
    private void SetStoredData(string szResult)
    {
        if (szResult != null)
        {
            System.Array.Resize<string>(ref m_szStringsToStore, m_szStringsToStore.Length + 1);
            m_szStringsToStore[m_szStringsToStore.Length - 1] = szResult;
        }
    }

    /// <summary>
    /// Stores one sweep in mp_DataToStore. When bAxis is set, the whole grid is replaced by a new
    /// one sized from m_nNumberElementsReload and this array's length, with the array in row 0.
    /// Otherwise bG picks the conductance row 2n+1 or the susceptance row 2n+2.
    /// </summary>
    private void SetStoredData(double[] pData, int nElement, bool bG, bool bAxis, string szResult)
    {
        if (bAxis)
        {
            mp_DataToStore = new double[(2 * m_nNumberElementsReload + 1), pData.Length];
            for (int i = 0; i < pData.Length; i++)
            {
                mp_DataToStore[0, i] = pData[i];
            }
        }
        else
        {
            int nMaxElements = m_nNumberElementsReload;

            // An element index at or past the element count wraps to element 0 instead of failing;
            // with 5 elements, index 5 writes rows 1 and 2.
            if (nElement >= nMaxElements)
            {
                nElement = 0;
            }

            // Without an earlier axis call the grid is created here, with row 0 left at zeros.
            // Later arrays must not be longer than the length the grid was sized with.
            if (mp_DataToStore == null)
            {
                mp_DataToStore = new double[2 * nMaxElements + 1, pData.Length];
            }

            if (bG)
            {
                for (int i = 0; i < pData.Length; i++)
                {
                    mp_DataToStore[(2 * nElement + 1), i] = pData[i];
                }
            }
            else
            {
                for (int i = 0; i < pData.Length; i++)
                {
                    mp_DataToStore[(2 * nElement + 2), i] = pData[i];
                }
            }
        }

        // Optional result text goes to the header block, as in the single-argument overload.
        if (szResult != null)
        {
            System.Array.Resize<string>(ref m_szStringsToStore, m_szStringsToStore.Length + 1);
            m_szStringsToStore[m_szStringsToStore.Length - 1] = szResult;
        }
    }

    /// <summary>
    /// Empties the header block, including the initial null slot. State 6 calls it just before the
    /// measurement pass.
    /// </summary>
    private void ResetStoredData()
    {
        System.Array.Resize<string>(ref m_szStringsToStore, 0);
    }

    /// <summary>
    /// Saves one result row under m_szSerialNo and m_szUser. The test number is first resolved to a
    /// test uid through m_LocalResultsHolder. nPass 0 is saved as a fail and any other value as a
    /// pass. It returns true in every case, including when nothing is saved.
    /// </summary>
    private bool StoreTestResult(string szTest, string Description, int nPass, double result, string szResultText)
    {
		if (m_LocalResultsHolder == null)
			return true;
		
		int nTest;
		// Turns the procedure's test number, such as "6.1.4", into the uid the save call expects.
		Mpdb.MpdbHelpers.GetTestUidByTestNumber(m_LocalResultsHolder, szTest, out nTest);

		Byte bType = 0;
        if (nPass == 0)
        {
            bType = 0; // fail
        }
        else
        {
            bType = 1; // pass
        }

        m_MPDB.SaveSingleResultToMpdb(m_szSerialNo, nTest, (bType == 1), result, szResultText, m_szUser);

		return true;
	}

    private void SaveResultsToMPDB()
    {
        return;
    }

    /// <summary>
    /// Maps a type string from build data to an element count and sweep preset, re-posting itself
    /// to the UI thread first. Matching is by substring in a fixed order, and the first hit wins. A
    /// string with no known number leaves m_Type unchanged. Single Element mode keeps the user's
    /// choice, and the client's criteria are set from the string in every case.
    /// </summary>
    private void UpdateTypeInfo(string szType)
    {
        const int nStartFrequencyPreampJig = 48800;
        const int nNumberETestSamplesS1Box = 512;
        const int nFreqStepTestStandardbox = 100;

        if (InvokeRequired)
        {
            object[] args = new object[1];
            args[0] = szType;
            BeginInvoke(new UpdateTypeInfoUI(UpdateTypeInfo), args);
            return;
        }

        if (m_Type.Text != "Single Element")
        {
            if (szType.Contains("8021-002") || szType.Contains("8285-004") || szType.Contains("8212-003"))
            {
                m_Type.Text = "5 Elements";
            }
            else
            if (szType.Contains("8090-006") || szType.Contains("8183-006") || szType.Contains("8090-009"))
            {
                m_Type.Text = "7 Elements";
            }
            else
            if (szType.Contains("8090-002"))
            {
                m_Type.Text = "10 Elements";
            }
            else
            if (szType.Contains("8090-007") || szType.Contains("8090-008"))
            {
                m_Type.Text = "13 Elements";
            }
            else
            if (szType.Contains("8024-096") || szType.Contains("8221-002"))
            {
                // These two types also get a 48800 Hz start, 512 samples and 100 Hz spacing.
                m_Type.Text = "5 Elements";
                m_ADMStartFreq.Value = nStartFrequencyPreampJig;
                m_ADMSteps.Value = nNumberETestSamplesS1Box;
                m_ADMFreqSpacing.Value = nFreqStepTestStandardbox;
            }

            // Re-reads m_Type so that the counters and the progress total follow the new count.
            ChangeNumberElements();
        }

        mc_AdmClient.SetTestCriteria(szType);
    }

    /// <summary>
    /// Turns m_Type text into the element count, the start index and the progress total, then
    /// copies count and index into the reload fields. Single Element starts at the chosen element
    /// minus one (element "3" gives index 2) and counts one. int.Parse throws if m_Element holds no
    /// whole number. Unrecognised text leaves the counters untouched but still copies them.
    /// </summary>
    private void ChangeNumberElements()
    {
        if (m_Type.Text == "Single Element")
        {
            m_nCurrentElementNumber = int.Parse(m_Element.Text) - 1;
            m_nNumberElements = 1;
            m_nProgressTotal = 5;
        }
        else
        if (m_Type.Text == "5 Elements")
        {
            m_nCurrentElementNumber = 0;
            m_nNumberElements = 5;
            m_nProgressTotal = 17;
        }
        else
        if (m_Type.Text == "7 Elements")
        {
            m_nCurrentElementNumber = 0;
            m_nNumberElements = 7;
            m_nProgressTotal = 26;
        }
        else
        if (m_Type.Text == "8 Elements")
        {
            m_nCurrentElementNumber = 0;
            m_nNumberElements = 8;
            m_nProgressTotal = 28;
        }
        else
        if (m_Type.Text == "10 Elements")
        {
            m_nCurrentElementNumber = 0;
            m_nNumberElements = 10;
            m_nProgressTotal = 32;
        }
        else
        if (m_Type.Text == "13 Elements")
        {
            m_nCurrentElementNumber = 0;
            m_nNumberElements = 13;
            m_nProgressTotal = 40;
        }

        // These copies let state 10 restore the counters before the measurement pass.
        m_nNumberElementsReload = m_nNumberElements;
        m_nCurrentElementNumberReload = m_nCurrentElementNumber;
    }

    /// <summary>
    /// Offers to save the run as CSV once the state machine finishes. It re-posts itself to the UI
    /// thread because it shows dialogs. The default folder depends on element count, sub-type and
    /// drawing number, and the file name on sub-type, serial number and a timestamp.
    /// </summary>
    private void SaveParamatersToFile()
    {
        if (this.InvokeRequired)
        {
            BeginInvoke(new SaveParamatersToFileUI(SaveParamatersToFile));
            return;
        }

        SaveResultsToMPDB();

        if (System.Windows.Forms.MessageBox.Show(this, "Would you like to save results?", "Message", MessageBoxButtons.YesNo) == DialogResult.Yes)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            TextWriter saveFile = null;
            saveFileDialog1.Title = "Save admittance results";
            // Fallback folder. It is kept for Single, 5, 8 and 13-element types, and for 7
            // elements when m_szDrawingNo is null.
            string szDir = "c:\\temp";
            if (m_Type.Text.Contains("7"))
            {
                if (m_AdmitanceSubType.Text == "Array Element")
                {
                    if (m_szDrawingNo != null)
                    {
                        if (m_szDrawingNo.Contains("8090-009"))
                        {
                            szDir = "O:\\TDRSUSBL\\TP8090-009-RX-Element-7";
                        }
                        else
                        {
                            szDir = "O:\\TDRSUSBL\\TP8090-006-RX-Element-7";
                        }
                    }
                }
                else
                {
                    if (m_szDrawingNo != null)
                    {
                        if (m_szDrawingNo.Contains("8090-009"))
                        {
                            szDir = "O:\\TDRSUSBL\\TP8090-009-RX-Array-7";
                        }
                        else
                        {
                            szDir = "O:\\TDRSUSBL\\TP8090-006-RX-Array-7";
                        }
                    }
                }
            }
            else
            if (m_Type.Text.Contains("10"))
            {
                if (m_AdmitanceSubType.Text == "Array Element")
                {
                    szDir = "O:\\TDRSUSBL\\TP8090-006-RX-Element-10";
                }
                else
                {
                    szDir = "O:\\TDRSUSBL\\TP8090-006-RX-Array-10";
                }
            }

            saveFileDialog1.InitialDirectory = szDir;

            //datestamp
            DateTime datetimeStamp = DateTime.Now;
            StringBuilder sbTimestamp = new StringBuilder();
            // Timestamp fields are joined without zero padding, so its length varies; month 3 and
            // day 5 contribute just "35".
            sbTimestamp.AppendFormat("{0}{1}{2}{3}{4}{5}", datetimeStamp.Year, datetimeStamp.Month, datetimeStamp.Day, datetimeStamp.Hour, datetimeStamp.Minute, datetimeStamp.Second);
            string szTimeStamp = sbTimestamp.ToString();

            if (m_AdmitanceSubType.Text == "Array (new)")
            {
                saveFileDialog1.FileName = m_SerialNumber.Text + " " + szTimeStamp + " Array.csv";
            }
            else
            if (m_AdmitanceSubType.Text == "Array Element")
            {
                string szElement = null;
                ReturnElementString(m_nCurrentElementNumber, ref szElement);
                saveFileDialog1.FileName = m_SerialNumber.Text + " " + szTimeStamp + " Element" + ".csv";
            }
            else
            {
                saveFileDialog1.FileName = "Test.csv";
            }

            // Cancelling the dialog writes nothing, and a file that cannot be created ends the
            // method silently.
            if (System.Windows.Forms.DialogResult.OK == saveFileDialog1.ShowDialog(this))
            {
                try
                {
                    saveFile = File.CreateText(saveFileDialog1.FileName);
                }
                catch (System.Exception)
                {
                    return;
                }

                saveFile.WriteLine("Admitance Test Results");
                saveFile.WriteLine("SN " + this.m_SerialNumber.Text);
                saveFile.WriteLine("Build Date " + this.m_BuildDate.Text);
                saveFile.WriteLine("Type " + this.m_TypeString.Text);

                // Header strings collected through SetStoredData follow the fixed serial, date and
                // type lines.
                for (int i = 0; i < m_szStringsToStore.Length; i++)
                {
                    saveFile.WriteLine(m_szStringsToStore[i]);
                }

                // Header row: "Frequency" and then one Conductance,Susceptance pair per element,
                // matching the grid row order.
                string szFileLine = "Frequency";
                for (int i = 0; i < m_nNumberElementsReload; i++)
                {
                    szFileLine += ",Conductance,Susceptance";
                }

                saveFile.WriteLine("");
                saveFile.WriteLine(szFileLine);

                int nRow = 0;
                int nColumn = 0;

                // Row count is total cells divided by rows per sample. With 5 elements and 512
                // samples that is 5632 / 11 = 512 lines. Each line holds 2N+1 values with six
                // decimals and ends in a comma. mp_DataToStore must already be filled at this
                // point.
                for (nRow = 0; nRow < (mp_DataToStore.Length / (2 * m_nNumberElementsReload + 1)); nRow++)
                {
                    szFileLine = "";
                    for (nColumn = 0; nColumn < 2 * m_nNumberElementsReload + 1; nColumn++)
                    {
                        double db = mp_DataToStore[nColumn, nRow];
                        szFileLine += db.ToString("f6");
                        szFileLine += ",";
                    }
                    saveFile.WriteLine(szFileLine);
                }
                saveFile.Close();
            }
        }
    }

    /// <summary>
    /// Builds a one-page A4 PDF certificate from the form fields, user prompts and measured
    /// results, saves it in a chosen folder and opens it. Any exception, such as a missing image
    /// file or too few result entries, ends in the "Failed to write PDF file" message box.
    /// </summary>
    private void m_GenerateTestCertificate()
    {
        try
        {
        System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

        folderBrowserDialog.SelectedPath = m_szLastDirectory;
        if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
        {

            string szFilename = null;
            //datestamp
            DateTime datetimeStampUTC = DateTime.UtcNow;
            DateTime datetimeStamp = datetimeStampUTC.ToLocalTime();

            // The chosen folder is remembered even if writing the certificate fails later.
            m_szLastDirectory = folderBrowserDialog.SelectedPath;
            StringBuilder sbBuffer = new StringBuilder();
            sbBuffer.Append(folderBrowserDialog.SelectedPath + "\\" + "USBL Test Certificate " + m_SerialNumber.Text);
            // The file name stamp is UTC and zero padded (year, month, day, hour, minute, second),
            // while the certificate date printed below is local time.
            sbBuffer.AppendFormat(" ({0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}).pdf", datetimeStampUTC.Year, datetimeStampUTC.Month, datetimeStampUTC.Day, datetimeStampUTC.Hour, datetimeStampUTC.Minute, datetimeStampUTC.Second);
            szFilename = sbBuffer.ToString();

            PdfDocument document = new PdfDocument(PdfDocumentFormat.A4);

            // 72 points per inch divided by 25.4 mm per inch. With this scale, all coordinates
            // below are millimetres on the page.
            const double dPointsPerMillimeter = 2.834645669291339;
            document.SetScaleFactor(dPointsPerMillimeter);

            Font fontDefault = new Font("Arial", 9, FontStyle.Regular);
            Font fontDefaultSmall = new Font("Arial", 6, FontStyle.Regular);
            Font fontDefaultBold = new Font("Arial", 9, FontStyle.Bold);
            Font fontLarge = new Font("Arial", 11, FontStyle.Bold);
            Font fontReallyLarge = new Font("Arial", 24, FontStyle.Bold);
            ArrayList arrayListOfPages = new ArrayList();

            PdfPage page = document.NewPage();

            arrayListOfPages.Add(page);

            PdfArea area = new PdfArea(document, 25, 28, 140, 10, true);
            Color textColor = Color.Black;
            PdfTextArea textArea = new PdfTextArea(fontReallyLarge, textColor, area, ContentAlignment.MiddleCenter, "Test Certificate ");
            page.Add(textArea);
            area = new PdfArea(document, 25, 40, 140, 10, true);
            textColor = Color.Black;
            textArea = new PdfTextArea(fontReallyLarge, textColor, area, ContentAlignment.MiddleCenter, "USBL Health Check ");
            page.Add(textArea);


            Bitmap tmpLogoSmall = null;
            PdfImage imageLogoSmall = null;
            // Logo bitmaps load from an images folder under the start-up path; a missing file
            // throws into the catch below.
            tmpLogoSmall = new Bitmap(Application.StartupPath + @"/" + "images/HPT.bmp");
            imageLogoSmall = (PdfImage)(document.NewImage(tmpLogoSmall));

            page.Add(imageLogoSmall, 170.0, 15, 120.0);

            tmpLogoSmall = new Bitmap(Application.StartupPath + @"/" + "images/logo200.bmp");
            imageLogoSmall = (PdfImage)(document.NewImage(tmpLogoSmall));
            page.Add(imageLogoSmall, 10.0, 15.0, 120.0);

            // dMagicDimensionY is the running top of the next row in mm, starting at 80 and
            // advanced after each block. dDimensionY is the fixed height of every text area.
            double dDimensionY = 20;
            double dMagicDimensionY = 80;
            area = new PdfArea(document, 20, dMagicDimensionY, 30, dDimensionY, true);
            textColor = Color.Black;
            page.Add(new PdfTextArea(fontDefaultBold, textColor, area, ContentAlignment.TopLeft, "Certificate Date"));
            area = new PdfArea(document, 48, dMagicDimensionY, 100, dDimensionY, true);
            textColor = Color.Black;
            page.Add(new PdfTextArea(fontDefault, textColor, area, ContentAlignment.TopLeft, datetimeStamp.ToShortDateString() + " " + datetimeStamp.ToLongTimeString()));

            dMagicDimensionY += 5.0;
            area = new PdfArea(document, 20, dMagicDimensionY, 30, dDimensionY, true);
            textColor = Color.Black;
            page.Add(new PdfTextArea(fontDefaultBold, textColor, area, ContentAlignment.TopLeft, "Test Date"));
            area = new PdfArea(document, 48, dMagicDimensionY, 100, dDimensionY, true);
            textColor = Color.Black;
            page.Add(new PdfTextArea(fontDefault, textColor, area, ContentAlignment.TopLeft, m_szTestDate));


            // The user picks the overall result; DEFAULT means derive it from the measured
            // results.
            CGenericEntry ce = new CGenericEntry("Select from following", "DEFAULT", "PASS", "FAIL", "WARNING", this);

            string szResult = ce.m_Combo.Text;

            // DEFAULT becomes PASS unless any element has a false flag. Entries 0 to count-1 are
            // read by position, so fewer decoded entries throw. A null array skips the check and
            // leaves PASS.
            if (szResult == "DEFAULT")
            {
                szResult = "PASS";
                for (int nElement = 0; nElement < m_nNumberElementsReload; nElement++)
                {
                    if (sElementResultsAsmeasured != null)
                    {
                        SElementResponse sResponse = sElementResultsAsmeasured[nElement];
                        if (sResponse != null)
                        {
                            if (sResponse.bCapPass == false ||
                                sResponse.bFreqResponse == false ||
                                sResponse.bLossPass == false)
                            {
                                szResult = "FAIL";
                            }
                        }
                    }
                }
            }

            // The Result label shares the Test Date row, and its value area is built with that
            // row's y before y advances.
            area = new PdfArea(document, 110, dMagicDimensionY, 30, dDimensionY, true);
            textColor = Color.Black;
            page.Add(new PdfTextArea(fontDefaultBold, textColor, area, ContentAlignment.TopLeft, "Result"));
            area = new PdfArea(document, 137, dMagicDimensionY, 40, dDimensionY, true);

            dMagicDimensionY += 5.0;

            // PASS is green and WARNING orange, both with the tick image. FAIL is red with the
            // cross image. Any other text adds neither a value nor an image.
            if ((szResult == "PASS") || (szResult == "WARNING"))
            {
                if (szResult == "PASS")
                {
                    textColor = Color.Green;
                    page.Add(new PdfTextArea(fontDefault, textColor, area, ContentAlignment.TopLeft, szResult));
                }
                else
                {
                    textColor = Color.Orange;
                    page.Add(new PdfTextArea(fontDefault, textColor, area, ContentAlignment.TopLeft, szResult));
                }

                Bitmap tmpLogoLarge = new Bitmap(Application.StartupPath + @"/" + "images/tick.bmp");
                PdfImage imageLogoLarge = (PdfImage)(document.NewImage(tmpLogoLarge));
                page.Add(imageLogoLarge, 10.0, 30, 800.0);
            }
            else
            if (szResult == "FAIL")
            {
                textColor = Color.Red;
                page.Add(new PdfTextArea(fontDefault, textColor, area, ContentAlignment.TopLeft, szResult));
                Bitmap tmpLogoLarge = new Bitmap(Application.StartupPath + @"/" + "images/cross.bmp");
                PdfImage imageLogoLarge = (PdfImage)(document.NewImage(tmpLogoLarge));
                page.Add(imageLogoLarge, 10.0, 30, 200.0);
            }

            // Owner and tester text are read from each entry's text box and padded with trailing
            // spaces.
            CGenericEntry ceCustomer = new CGenericEntry("Enter the Customer", this);
            area = new PdfArea(document, 20, dMagicDimensionY, 30, dDimensionY, true);
            textColor = Color.Black;
            page.Add(new PdfTextArea(fontDefaultBold, textColor, area, ContentAlignment.TopLeft, "Owner"));
            area = new PdfArea(document, 48, dMagicDimensionY, 100, dDimensionY, true);
            textColor = Color.Black;
            page.Add(new PdfTextArea(fontDefault, textColor, area, ContentAlignment.TopLeft, ceCustomer.m_TextEntry.Text + "    "));

            CGenericEntry ceTester = new CGenericEntry("Enter Tested by", this);
            area = new PdfArea(document, 110, dMagicDimensionY, 30, dDimensionY, true);
            textColor = Color.Black;
            page.Add(new PdfTextArea(fontDefaultBold, textColor, area, ContentAlignment.TopLeft, "Tested By"));
            area = new PdfArea(document, 137, dMagicDimensionY, 20, dDimensionY, true);
            textColor = Color.Black;
            page.Add(new PdfTextArea(fontDefault, textColor, area, ContentAlignment.TopLeft, ceTester.m_TextEntry.Text + "    "));

            dMagicDimensionY += 5.0;

            area = new PdfArea(document, 20, dMagicDimensionY, 30, dDimensionY, true);
            textColor = Color.Black;
            page.Add(new PdfTextArea(fontDefaultBold, textColor, area, ContentAlignment.TopLeft, "Description"));
            area = new PdfArea(document, 48, dMagicDimensionY, 200, dDimensionY, true);
            if (szResult == "PASS")
            {
                textColor = Color.Black;
                page.Add(new PdfTextArea(fontDefault, textColor, area, ContentAlignment.TopLeft, "This array has passed all functionality tests"));
            }
            else
            if (szResult == "WARNING")
            {
                textColor = Color.Black;
                page.Add(new PdfTextArea(fontDefault, textColor, area, ContentAlignment.TopLeft, "This array has passed all functionality tests, however, it is not at optimal performance"));
            }
            else
            if (szResult == "FAIL")
            {
                textColor = Color.Black;
                page.Add(new PdfTextArea(fontDefault, textColor, area, ContentAlignment.TopLeft, "This array has failed some functionality tests"));
            }

            dMagicDimensionY += 8.0;

            // A row span of 2 and four equal column widths are shared by the two detail tables.
            double dRowSpan = 2.0F;
            int[] pColumnWidths = new int[4] { 25, 25, 25, 25 };
            PdfTable table = document.NewTable(fontDefault, 2, 4, dRowSpan);

            Color colorGrey = Color.Gainsboro;
            Color colorBlack = Color.Black;
            table.HeadersRow.SetColors(colorBlack, colorGrey);
            Color colorWhite = Color.White;
            colorBlack = Color.Black;
            table.SetColors(colorBlack, colorWhite);

            Color colorMalibu = Color.Black;
            table.SetBorders(colorMalibu, 1, BorderType.CompleteGrid);
            table.SetColumnsWidth(pColumnWidths);


            table.HeadersRow[0].ColSpan = 4;
            table.HeadersRow[0].SetFont(fontDefaultBold);
            table.HeadersRow[0].SetContent("Array Details");

            double dPageBottom = 267;
            table.Columns[0].SetContentAlignment(ContentAlignment.MiddleLeft);
            table.Columns[1].SetContentAlignment(ContentAlignment.MiddleLeft);
            table.Columns[2].SetContentAlignment(ContentAlignment.MiddleLeft);
            table.Columns[3].SetContentAlignment(ContentAlignment.MiddleLeft);

            table.Cell(0, 0).SetContent("Serial Number");
            table.Cell(0, 1).SetContent(this.m_SerialNumber.Text + "    ");
            table.Cell(0, 2).SetContent("Build Date");
            table.Cell(0, 3).SetContent(this.m_BuildDate.Text + "   ");
            table.Cell(1, 0).SetContent("Array Type Number");
            table.Cell(1, 1).SetContent(this.m_TypeString.Text + "    ");
            table.Cell(1, 2).SetContent("Number of Elements    ");
            table.Cell(1, 3).SetContent(this.m_nNumberElementsReload.ToString() + "    ");

            PdfTablePage tablePage = null;
            // Each table gets an area running from the current y down to dPageBottom at 267 mm.
            tablePage = table.CreateTablePage(new PdfArea(document, 20, dMagicDimensionY, 160, dPageBottom - dMagicDimensionY, true));

            page.Add(tablePage);

            // Each two- or three-row table is followed by a fixed 28 mm step.
            dMagicDimensionY += 28.0;

            table = document.NewTable(fontDefault, 3, 4, dRowSpan);

            colorGrey = Color.Gainsboro;
            colorBlack = Color.Black;
            table.HeadersRow.SetColors(colorBlack, colorGrey);
            colorWhite = Color.White;
            colorBlack = Color.Black;
            table.SetColors(colorBlack, colorWhite);

            colorMalibu = Color.Black;
            table.SetBorders(colorMalibu, 1, BorderType.CompleteGrid);
            table.SetColumnsWidth(pColumnWidths);


            table.HeadersRow[0].ColSpan = 4;
            table.HeadersRow[0].SetFont(fontDefaultBold);
            table.HeadersRow[0].SetContent("Calibration Data");

            table.Columns[0].SetContentAlignment(ContentAlignment.MiddleLeft);
            table.Columns[1].SetContentAlignment(ContentAlignment.MiddleLeft);
            table.Columns[2].SetContentAlignment(ContentAlignment.MiddleLeft);
            table.Columns[3].SetContentAlignment(ContentAlignment.MiddleLeft);

            table.Cell(0, 0).SetContent("Gain Factor");
            table.Cell(0, 1).SetContent(this.m_CalGainFactor.Text + "    ");
            table.Cell(0, 2).SetContent("Gain Variation");
            table.Cell(0, 3).SetContent(this.m_CalGainFactorError.Text + "   ");
            table.Cell(1, 0).SetContent("Loss Factor Error");
            table.Cell(1, 1).SetContent(this.m_CalLossFactorError.Text + "   ");
            table.Cell(1, 2).SetContent("Freq. Gain Factor");
            table.Cell(1, 3).SetContent(this.m_CalFreqGainFactor.Text + "   ");
            table.Cell(2, 0).SetContent("Timing Factor");
            table.Cell(2, 1).SetContent(this.m_CalTimingFactor.Text + "   ");
            table.Cell(2, 2).SetContent("Temperature");
            table.Cell(2, 3).SetContent(this.m_CalTemperature.Text + "  ");

            tablePage = null;
            tablePage = table.CreateTablePage(new PdfArea(document, 20, dMagicDimensionY, 160, dPageBottom - dMagicDimensionY, true));

            page.Add(tablePage);

            dMagicDimensionY += 28.0;

            int[] pColumnWidthsAll = new int[6] { 20, 20, 20, 20, 20, 20 };
            // One header row plus one row per element, counted by m_nNumberElementsReload.
            table = document.NewTable(fontDefault, m_nNumberElementsReload + 1, 6, dRowSpan);

            colorGrey = Color.Gainsboro;
            colorBlack = Color.Black;
            table.HeadersRow.SetColors(colorBlack, colorGrey);
            colorWhite = Color.White;
            colorBlack = Color.Black;
            table.SetColors(colorBlack, colorWhite);

            colorMalibu = Color.Black;
            table.SetBorders(colorMalibu, 1, BorderType.CompleteGrid);
            table.SetColumnsWidth(pColumnWidthsAll);

            table.HeadersRow[0].ColSpan = 6;
            table.HeadersRow[0].SetFont(fontDefaultBold);
            table.HeadersRow[0].SetContent("Results");

            table.Columns[0].SetContentAlignment(ContentAlignment.MiddleLeft);
            table.Columns[1].SetContentAlignment(ContentAlignment.MiddleLeft);
            table.Columns[2].SetContentAlignment(ContentAlignment.MiddleLeft);
            table.Columns[3].SetContentAlignment(ContentAlignment.MiddleLeft);
            table.Columns[4].SetContentAlignment(ContentAlignment.MiddleLeft);
            table.Columns[5].SetContentAlignment(ContentAlignment.MiddleLeft);

            table.Cell(0, 0).SetContent("Rx Element");
            table.Cell(0, 1).SetContent("pF ");
            table.Cell(0, 2).SetContent("Cap Pass / Fail");
            table.Cell(0, 3).SetContent("Tan delta  ");
            table.Cell(0, 4).SetContent("Loss Pass /Fail");
            table.Cell(0, 5).SetContent("Frequency Response");

            // Rows start blank, so an element without a decoded result still shows an empty row.
            for (int i = 0; i < m_nNumberElementsReload; i++)
            {
                int j = i + 1;
                table.Cell(j, 0).SetContent("     ");
                table.Cell(j, 1).SetContent("     ");
                table.Cell(j, 2).SetContent("     ");
                table.Cell(j, 3).SetContent("     ");
                table.Cell(j, 4).SetContent("     ");
                table.Cell(j, 5).SetContent("     ");

                if ((sElementResultsAsmeasured != null) && (sElementResultsAsmeasured[i] != null))
                {
                    string szElement = null;
                    // j is 1-based, so entry 0 is labelled "A". Labels follow position in the
                    // array, not the element number in the reply.
                    ReturnElementString(j, ref szElement);
                    table.Cell(j, 0).SetContent(szElement + "   ");
                    string szCapacitance = sElementResultsAsmeasured[i].nCap.ToString("f2");
                    table.Cell(j, 1).SetContent(szCapacitance + "pF ");
                    // A cell reads FAIL only when that flag is false and the overall result is
                    // FAIL. A user-picked PASS or WARNING prints PASS in every cell.
                    if (sElementResultsAsmeasured[i].bCapPass == false &&
                        szResult == "FAIL")
                    {
                        table.Cell(j, 2).SetContent("FAIL");
                    }
                    else
                    {
                        table.Cell(j, 2).SetContent("PASS");
                    }
                    string szLossFactor = sElementResultsAsmeasured[i].nLossFactor.ToString("f4");
                    table.Cell(j, 3).SetContent(szLossFactor + " ");

                    if (sElementResultsAsmeasured[i].bLossPass == false &&
                        szResult == "FAIL")
                    {
                        table.Cell(j, 4).SetContent("FAIL");
                    }
                    else
                    {
                        table.Cell(j, 4).SetContent("PASS");
                    }

                    if (sElementResultsAsmeasured[i].bFreqResponse == false &&
                        szResult == "FAIL")
                    {
                        table.Cell(j, 5).SetContent("FAIL");
                    }
                    else
                    {
                        table.Cell(j, 5).SetContent("PASS");
                    }
                }
            }

            tablePage = null;
            tablePage = table.CreateTablePage(new PdfArea(document, 20, dMagicDimensionY, 160, dPageBottom - dMagicDimensionY, true));

            page.Add(tablePage);

            // The results table is taller for 7 elements, so the notes start 54 mm lower instead
            // of 46 mm.
            if (m_nNumberElements == 7)
            {
                dMagicDimensionY += 54.0;
            }
            else
            {
                dMagicDimensionY += 46.0;
            }

            //Generic notes
            int[] pColumnWidths3 = new int[1] { 100 };
            table = document.NewTable(fontDefault, 1, 1, dRowSpan);

            colorGrey = Color.Gainsboro;
            colorBlack = Color.Black;
            table.HeadersRow.SetColors(colorBlack, colorGrey);
            colorWhite = Color.White;
            colorBlack = Color.Black;
            table.SetColors(colorBlack, colorWhite);

            colorMalibu = Color.Black;
            table.SetBorders(colorMalibu, 1, BorderType.CompleteGrid);
            table.SetColumnsWidth(pColumnWidths3);


            table.HeadersRow[0].ColSpan = 1;
            table.HeadersRow[0].SetFont(fontDefaultBold);
            table.HeadersRow[0].SetContent("Notes");

            table.Rows[0].SetContentAlignment(ContentAlignment.MiddleLeft);

            CGenericEntry ceNotes = new CGenericEntry("Enter any Notes", this);

            table.Cell(0, 0).SetContent(ceNotes.m_TextEntry.Text + "\r\n\r\n");

            tablePage = null;
            tablePage = table.CreateTablePage(new PdfArea(document, 20, dMagicDimensionY, 160, dPageBottom - dMagicDimensionY, true));

            page.Add(tablePage);

            int nPageCount = 1;

            // Adds the fixed two-column footer to every page in the list and writes each page to
            // the document; this certificate has one page.
            foreach (PdfPage pageF in arrayListOfPages)
            {
                area = new PdfArea(document, 20, 260, 70, 30, true);
                textColor = Color.Black;
                pageF.Add(new PdfTextArea(fontDefault, textColor, area, ContentAlignment.MiddleLeft, "Example Marine Ltd\r\nUnit 1 Example Business Park\r\nExampletown,Exampleshire\r\nEX1 1AA United Kingdom"));

                area = new PdfArea(document, 120, 260, 70, 30, true);
                textColor = Color.Black;
                pageF.Add(new PdfTextArea(fontDefault, textColor, area, ContentAlignment.MiddleRight, "+44 (0) 1632 960000\r\nsupport@vendor.example\r\nwww.vendor.example"));

                pageF.SaveToDocument();
                nPageCount++;
            }

            document.SaveToFile(szFilename);
            // Starting a file path opens it in the program associated with PDF files.
            System.Diagnostics.Process.Start(szFilename);
        }
        }
        catch (System.Exception)
        {
        	System.Windows.Forms.MessageBox.Show("Failed to write PDF file");
        }
    }

    /// <summary>
    /// HPT hardware takes one state-machine step on the caller's thread. Other hardware hands the
    /// whole run to a thread-pool worker. While data is being imported, neither happens.
    /// </summary>
    private void RunState()
    {
        if (m_bImportingData == true)
        {
            return;
        }

        if (m_bHPTHardware)
        {
            RunStateHPTHardware();
        }
        else
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(RunStateAdmittanceTestBoxHardware));
        }
    }

    // take requested data and place in telegram and send
    private void SendString(String szString)
    {
        CCommsTelegram cct = new CCommsTelegram(szString);
        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, cct);
    }

    /// <summary>
    /// Parses one reply line into a new result record and a coloured list row. ADMM lines go to the
    /// measured or as-built set as bAsBuilt says, and ADMR lines always go to the as-built set. A
    /// line matching neither pattern changes nothing. It touches list views directly, so it must
    /// run on the UI thread.
    /// </summary>
    private void DecodeMeasurementResult(string szLine, bool bAsBuilt)
    {
        Regex regex = new Regex(@"ADMM:E(?<Element>\d*.\d*),L(?<LossFactor>\d*.\d*);(?<LResult>P|F|W|N),C(?<Capacatance>.*);(?<CResult>P|F|W|N),F(?<Frequency>.*);(?<FResult>P|F|W|N),G(?<G>.*),Q(?<Q>.*),N(?<N>.*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        Regex regex1 = new Regex(@"ADMR:E(?<Element>\d*.\d*),L(?<LossFactor>\d*.\d*);(?<LResult>P|F|W|N),C(?<Capacatance>.*);(?<CResult>P|F|W|N),F(?<Frequency>.*);(?<FResult>P|F|W|N),G(?<G>.*),Q(?<Q>.*),N(?<N>.*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        MatchCollection matchs;
        if (regex.IsMatch(szLine) == true)
        {
            matchs = regex.Matches(szLine);
        }
        else
        if (regex1.IsMatch(szLine) == true)
        {
            matchs = regex1.Matches(szLine);
            // An ADMR reply always counts as as-built, whatever the caller passed.
            bAsBuilt = true;
        }
        else
        {
            return;
        }

        if (bAsBuilt == true)
        {
            if (sElementResultsAsbuilt == null)
            {
                sElementResultsAsbuilt = new SElementResponse[0];
            }
            // Every decoded line appends a record, so repeated replies for one element give
            // duplicate entries.
            Array.Resize<SElementResponse>(ref sElementResultsAsbuilt, sElementResultsAsbuilt.Length + 1);
            sElementResultsAsbuilt[sElementResultsAsbuilt.Length - 1] = new SElementResponse();
        }
        else
        {
            if (sElementResultsAsmeasured == null)
            {
                sElementResultsAsmeasured = new SElementResponse[0];
            }
            Array.Resize<SElementResponse>(ref sElementResultsAsmeasured, sElementResultsAsmeasured.Length + 1);
            sElementResultsAsmeasured[sElementResultsAsmeasured.Length - 1] = new SElementResponse();
        }

        string szElement = null;
        int nElement;
        // A parse failure gives 0, which is labelled "Unknown"; E3 gives "C".
        int.TryParse(matchs[0].Groups["Element"].Value, out nElement);
        ReturnElementString(nElement, ref szElement);

        if (bAsBuilt == true)
        {
            sElementResultsAsbuilt[sElementResultsAsbuilt.Length - 1].nElement = nElement;
        }
        else
        {
            sElementResultsAsmeasured[sElementResultsAsmeasured.Length - 1].nElement = nElement;
        }

        ListViewItem item = new ListViewItem(szElement, 0);

        item.UseItemStyleForSubItems = false;

        double nLoss = 0.0;
        double.TryParse(matchs[0].Groups["LossFactor"].Value, out nLoss);
        ListViewItem.ListViewSubItem l;
        l = item.SubItems.Add(nLoss.ToString("E3"));

        // Loss status Pass is shown green. FailTool is shown orange and counts as a fail. Any
        // other status is shown orange but still counts as a pass.
        EAdmTestStatus eStatus = mc_AdmClient.eTestLossFactor(nLoss);

        bool bFactorPass = true;
        if (eStatus == EAdmTestStatus.EAdmTestStatusPass)
        {
            l.BackColor = Color.LightGreen;
        }
        else
        if (eStatus == EAdmTestStatus.EAdmTestStatusFailTool)
        {
            l.BackColor = Color.Orange;
            bFactorPass = false;
        }
        else
        {
            l.BackColor = Color.Orange;
        }

        if (bAsBuilt == true)
        {
            sElementResultsAsbuilt[sElementResultsAsbuilt.Length - 1].bLossPass = bFactorPass;
        }
        else
        {
            sElementResultsAsmeasured[sElementResultsAsmeasured.Length - 1].bLossPass = bFactorPass;
        }

        if (bAsBuilt == true)
        {
            sElementResultsAsbuilt[sElementResultsAsbuilt.Length - 1].nLossFactor = nLoss;
        }
        else
        {
            sElementResultsAsmeasured[sElementResultsAsmeasured.Length - 1].nLossFactor = nLoss;
        }

        double nCap = 0.0;
        double.TryParse(matchs[0].Groups["Capacatance"].Value, out nCap);
        ListViewItem.ListViewSubItem tt;
        tt = item.SubItems.Add(nCap.ToString("F2") + " pF");
        // The value is received in pF and checked in farads. For example, 1500 pF is passed as
        // 1.5E-9.
        // As for the loss factor, only a FailTool status clears bCapPass.
        EAdmTestStatus eCapStatus = mc_AdmClient.eTestCapacitance(nCap / 1E12);
        bool bCapPass = (eCapStatus != EAdmTestStatus.EAdmTestStatusFailTool);
        if (eCapStatus == EAdmTestStatus.EAdmTestStatusPass)
        {
            tt.BackColor = Color.LightGreen;
        }
        else
        {
            tt.BackColor = Color.Orange;
        }

        if (bAsBuilt == true)
        {
            sElementResultsAsbuilt[sElementResultsAsbuilt.Length - 1].bCapPass = bCapPass;
        }
        else
        {
            sElementResultsAsmeasured[sElementResultsAsmeasured.Length - 1].bCapPass = bCapPass;
        }

        if (bAsBuilt == true)
        {
            sElementResultsAsbuilt[sElementResultsAsbuilt.Length - 1].nCap = nCap;
        }
        else
        {
            sElementResultsAsmeasured[sElementResultsAsmeasured.Length - 1].nCap = nCap;
        }
        ListViewItem.ListViewSubItem tz;
        // The frequency cell shows the text as received. The check uses the value divided by 1000,
        // so 35000 is checked as 35.
        tz = item.SubItems.Add(matchs[0].Groups["Frequency"].Value + " Hz");
        double nFreq = 0.0;
        double.TryParse(matchs[0].Groups["Frequency"].Value, out nFreq);
        EAdmTestStatus nStatus = mc_AdmClient.eTestResonance(nFreq / 1000);
        bool bFreqResponse = true;

        // A preamp jig trusts the device's own FResult letter, and only "P" passes. Elsewhere the
        // client's status colours the cell but bFreqResponse stays true.
        if (m_bPreampTestJig == true)
        {
            if (matchs[0].Groups["FResult"].Value == "P")
            {
                tz.BackColor = Color.LightGreen;
            }
            else
            {
                tz.BackColor = Color.Orange;
                bFreqResponse = false;
            }
        }
        else
        {
            if (nStatus == EAdmTestStatus.EAdmTestStatusPass)
            {
                tz.BackColor = Color.LightGreen;
            }
            else
            {
                tz.BackColor = Color.Orange;
            }
        }

        if (bAsBuilt == true)
        {
            sElementResultsAsbuilt[sElementResultsAsbuilt.Length - 1].bFreqResponse = bFreqResponse;
        }
        else
        {
            sElementResultsAsmeasured[sElementResultsAsmeasured.Length - 1].bFreqResponse = bFreqResponse;
        }

        if (bAsBuilt == true)
        {
            // The row goes to the As Built table or to the Current Measurements table.
            m_BuildResultsTable.Items.Add(item);
        }
        else
        {
            m_ResultsTable.Items.Add(item);
        }
    }

    /// <summary>
    /// Each call performs one step: it sends at most one command, moves m_State and updates the
    /// progress bar. The build-data pass is state 0, optional state 1 for the sweep set-up, then
    /// states 2, 9 and 10 for each element. The measurement pass starts at 6 and runs 5, 3 and 4
    /// for each element, and state 5 ends the run once the count drops below zero. It touches the
    /// progress bar, so it runs on the UI thread.
    /// </summary>
    private void RunStateHPTHardware()
    {
        StringBuilder szTempStr = new StringBuilder();

        int nPercent;
        // Cancel returns before the switch, so m_State and the progress count stay where they
        // were.
        if (m_bForceCancel == true)
        {
            m_bForceCancel = false;
            SetDisplayEnabled(true);
            return;
        }

        switch (m_State)
        {
            case 0:
                m_Progress.Value = 0;
                m_nProgressCount = 0;

                SendString("ADMB");
                // With the sweep box unticked, state 1 is skipped and no sweep command is sent.
                if (m_bSetSweepParams.Checked)
                {
                    m_State++;
                }
                else
                {
                    m_State = m_State + 2;
                }
                break;

            case 1:
                decimal nFreq = m_ADMStartFreq.Value;
                // Only the start frequency comes from the control; spacing 60 and 512 steps are
                // fixed in the command. A start of 30000 sends "ADMI:F30000,S60,N512".
                szTempStr.AppendFormat("ADMI:F{0},S60,N512", Convert.ToInt32(nFreq));
                SendString(szTempStr.ToString());
                m_State++;
                break;

            case 2:
                // Requests the as-built data of element index+1, then jumps to state 9.
                szTempStr.AppendFormat("ADMR:E{0}", m_nCurrentElementNumber + 1);
                SendString(szTempStr.ToString());
                m_State = m_State + 7;
                break;

            case 3:
                SendString("ADMD:G");
                m_State++;
                break;

            case 4:
                // After the two data requests the element index advances, and state 5 decides
                // whether another element remains.
                SendString("ADMD:B");
                m_nCurrentElementNumber = m_nCurrentElementNumber + 1;
                m_State++;
                break;

            case 5:
                // With 5 elements the count goes 4, 3, 2, 1, 0 while sending E1 to E5. The next
                // visit makes it -1 and finishes the run. Finishing returns early, so the progress
                // code below is skipped.
                m_nNumberElements = m_nNumberElements - 1;
                if (m_nNumberElements < 0)
                {
                    SetDisplayEnabled(true);
                    // Controls are re-enabled before the save prompt appears.
                    SaveParamatersToFile();
                    return;
                }
                else
                {
                    szTempStr.AppendFormat("ADMM:E{0}", m_nCurrentElementNumber + 1);
                    SendString(szTempStr.ToString());
                    m_State = m_State - 2;
                }
                break;

            case 6:
                // Clears the CSV header strings, sends ADMC and moves to state 5. State 5
                // decrements first, which is why state 10 reloads the counters.
                ResetStoredData();
                SendString("ADMC");
                m_State = m_State - 1;
                break;

            case 7:
                // State 7 builds a command but sends nothing and leaves m_State unchanged. State 8
                // is where a build-data-only run rests.
                szTempStr.Append("ADMR:E1");
                break;

            case 8:
                break;

            case 9:
                SendString("ADMD:G");
                m_State++;
                break;

            case 10:
                // With 5 elements this sends E1 to E5. After E5 the count reaches 0, and the
                // reload restores the count and start index for the next pass.
                m_nCurrentElementNumber = m_nCurrentElementNumber + 1;
                m_nNumberElements = m_nNumberElements - 1;
                if (m_nNumberElements <= 0)
                {
                    if (m_bHPTBuildDataOnly == true)
                    {
                        m_State = 8;
                    }
                    else
                    {
                        m_State = 6;
                    }
                    m_nNumberElements = m_nNumberElementsReload;
                    m_nCurrentElementNumber = m_nCurrentElementNumberReload;
                }
                else
                {
                    m_State = 2;
                }
                // ADMD:B is sent on every visit, including the last one of the pass.
                SendString("ADMD:B");
                break;

            default:
                break;
        }

        // The percentage uses the steps taken before this one; step 8 of 17 gives 47. A value of
        // 100 or more is not written, so a run with more steps than the total leaves the bar at
        // its last value until SetDisplayEnabled(true) sets 100.
        nPercent = (int)(((double)m_nProgressCount / m_nProgressTotal) * 100);
        if (nPercent < 100)
        {
            m_Progress.Value = nPercent;
        }
        m_nProgressCount++;
    }

    /// <summary>
    /// Switches the form between running and idle, re-posting itself to the UI thread first. True
    /// means idle: button text "Calibrate", bar at 100 and m_bInProgress false. False means
    /// running: button text "Cancel", bar at 0, and the measurement and sweep groups locked.
    /// </summary>
    private void SetDisplayEnabled(bool bTrue)
    {
        if (InvokeRequired)
        {
            object[] args = new object[1];
            args[0] = bTrue;
            BeginInvoke(new SetDisplayEnabledUI(SetDisplayEnabled), args);
            return;
        }

        if (bTrue == true)
        {
            m_Run.Text = "Calibrate";
            m_GetBuildData.Enabled = true;

            groupBox1.Enabled = true;
            groupBox2.Enabled = true;
            m_Progress.Value = 100;
            m_bInProgress = false;
        }
        else
        {
            m_Run.Text = "Cancel";
            m_GetBuildData.Enabled = false;

            groupBox1.Enabled = false;
            groupBox2.Enabled = false;
            m_Progress.Value = 0;
            m_bInProgress = true;
        }
    }

    /// <summary>
    /// Shows build data read from the unit, re-posting itself with six boxed arguments when off the
    /// UI thread. The serial number is "sn-batch", so 1234 and 7 give "1234-7". The date is
    /// day/month/year without zero padding.
    /// </summary>
    private void UpdateBuildData(int day, int month, int year, int sn, int batch, string szType)
    {

        if (InvokeRequired)
        {
            object[] args = new object[6];
            args[0] = day;
            args[1] = month;
            args[2] = year;
            args[3] = sn;
            args[4] = batch;
            args[5] = szType;
            BeginInvoke(new UpdateBuildDataUI(UpdateBuildData), args);
            return;
        }

        // Cleared before the serial number text is written, because that write raises TextChanged.
        m_bAllowSerialNumberUpdate = false;

        int n, m, d;
        n = batch;
        m_SerialNumber.Text = sn.ToString() + "-" + n.ToString();
        d = year;
        n = month;
        int o;
        o = day;
        string str;
        str = o.ToString() + "/" + n.ToString() + "/" + d.ToString();
        m_BuildDate.Text = str;
        m_TypeString.Text = szType;
        // This already runs on the UI thread, so UpdateTypeInfo runs directly, before the client
        // receives the build data.
        UpdateTypeInfo(szType);

        mc_AdmClient.bSetBuildData(day, month, year, sn, batch, szType);
    }

    /// <summary>
    /// Starts a build-data-only run, or requests a cancel if a run is in progress. Unlike
    /// m_RunClick it does not call SetDisplayEnabled(false), so the controls stay enabled and
    /// m_bInProgress is unchanged.
    /// </summary>
    private void GetCalibrationData()
    {
        if (m_bInProgress == true)
        {
            m_bForceCancel = true;
            return;
        }

        AdmitanceInitSequence(true);

        if (m_bHPTHardware)
        {
            RunState();
        }
        else
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(GetCalibrationDataAdmitanceBoxHardware));
            // Blocks the calling thread for 100 ms after queueing the worker.
            Thread.Sleep(100);
        }
    }

    /// <summary>
    /// Prepares any run. It picks the hardware path from the exact hardware text, resets the result
    /// arrays, tables, graphs and calibration boxes, copies the sweep settings and sets the element
    /// counters. It must be called before the first RunState of a run.
    /// </summary>
    private void AdmitanceInitSequence(bool bCalOnly)
    {
        const int nStandardBaudRate = 38400;

        if (this.m_Hardware.Text == "HPT Test (Type 8142)")
        {
            m_bHPTHardware = true;
        }
        else
        {
            m_bHPTHardware = false;
            // For other hardware the same command is sent once before and once after the local
            // port is switched to 38400 baud, with 100 ms pauses. The thread is blocked for about
            // 300 ms.
            SendString("S,28,000A,03");
            Thread.Sleep(100);
            CCommsBaudRateTelegram cbTelegram = new CCommsBaudRateTelegram(null, nStandardBaudRate);
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_CHANGE_BAUD_RATE, cbTelegram);
            Thread.Sleep(100);
            SendString("S,28,000A,03");
            Thread.Sleep(100);
        }

        m_szHardwareType = m_Hardware.Text;

        // Nulling makes the decoder start fresh arrays at index 0.
        sElementResultsAsbuilt = null;
        sElementResultsAsmeasured = null;

        decimal nValue;
        nValue = m_ADMStartFreq.Value;
        m_StartFrequency = Convert.ToInt32(nValue);
        nValue = m_ADMFreqSpacing.Value;
        m_StepFrequency = Convert.ToInt32(nValue);
        nValue = m_ADMSteps.Value;
        m_Steps = Convert.ToInt32(nValue);

        // A build-data run keeps the current measurements table; a full run clears both tables.
        if (bCalOnly)
        {
            m_BuildResultsTable.Items.Clear();
        }
        else
        {
            m_BuildResultsTable.Items.Clear();
            m_ResultsTable.Items.Clear();
        }

        m_State = 0;
        m_ExpectingReply = false;

        // Sets the counters and reload copies from m_Type after m_State has been reset.
        ChangeNumberElements();
        m_CondGraph.SetClearMode(true);
        m_SusGraph.SetClearMode(true);
        m_AdmitGraph.SetClearMode(true);
        m_SusGraph.SetAutoMode(true);
        m_CondGraph.SetAutoMode(true);
        m_AdmitGraph.SetAutoMode(true);

        m_CalGainFactor.Text = "";
        m_CalFreqGainFactor.Text = "";
        m_CalGainFactorError.Text = "";
        m_CalTimingFactor.Text = "";
        m_CalLossFactorError.Text = "";
        m_CalTemperature.Text = "";

        // Saved so that state 10 knows whether to stop after the as-built pass.
        m_bHPTBuildDataOnly = bCalOnly;
    }

    /// <summary>
    /// Parses an ADMC calibration reply on the UI thread. It shows the values, colours each one by
    /// the client's limit check, and can log them to the database and push them to the client. Each
    /// value is a signed decimal with an optional exponent followed by P, F or W. A line that does
    /// not match changes nothing.
    /// </summary>
    private void DecodeCalibrationResult(string szLine, bool bUpdate)
    {
        if (InvokeRequired)
        {
            object[] args = new object[2];
            args[0] = szLine;
            args[1] = bUpdate;
            BeginInvoke(new DecodeCalibrationResultUI(DecodeCalibrationResult), args);
            return;
        }

        Regex regex = new Regex(@"ADMC:G(?<GainFactor>-?[\d.]+(?:E[+-]?\d+)?);(?<GFResult>P|F|W),H(?<FreqGainFactor>-?[\d.]+(?:E[+-]?\d+)?);(?<FGFResult>P|F|W),V(?<GainFactorError>-?[\d.]+(?:E[+-]?\d+)?);(?<GFEResult>P|F|W),T(?<TimingFactor>-?[\d.]+(?:E[+-]?\d+)?);(?<TFResult>P|F|W),P(?<PhaseFactor>-?[\d.]+(?:E[+-]?\d+)?);(?<PFResult>P|F|W),L(?<LossFactorError>-?[\d.]+(?:E[+-]?\d+)?);(?<LFEResult>P|F|W),C(?<Temperature>-?[\d.]+(?:E[+-]?\d+)?);(?<TResult>P|F|W)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        // Upper-casing lets a lower-case exponent or tag match; "1.2e-3" becomes "1.2E-3".
        szLine = szLine.ToUpper();
        if (regex.IsMatch(szLine) == true)
        {
            MatchCollection matchs = regex.Matches(szLine);
            m_CalGainFactor.Text = matchs[0].Groups["GainFactor"].Value;
            m_CalFreqGainFactor.Text = matchs[0].Groups["FreqGainFactor"].Value;
            m_CalGainFactorError.Text = matchs[0].Groups["GainFactorError"].Value;
            m_CalTimingFactor.Text = matchs[0].Groups["TimingFactor"].Value;
            m_CalLossFactorError.Text = matchs[0].Groups["LossFactorError"].Value;
            m_CalTemperature.Text = matchs[0].Groups["Temperature"].Value;

            double nGainFactor = 0.0;
            double.TryParse(matchs[0].Groups["GainFactor"].Value, out nGainFactor);
            double nFrequencyGainFactor = 0.0;
            double.TryParse(matchs[0].Groups["FreqGainFactor"].Value, out nFrequencyGainFactor);
            double nGainFactorError = 0.0;
            double.TryParse(matchs[0].Groups["GainFactorError"].Value, out nGainFactorError);
            double nTimingFactor = 0.0;
            double.TryParse(matchs[0].Groups["TimingFactor"].Value, out nTimingFactor);
            double nLossFactorError = 0.0;
            double.TryParse(matchs[0].Groups["LossFactorError"].Value, out nLossFactorError);
            double nTemperature = 0.0;
            double.TryParse(matchs[0].Groups["Temperature"].Value, out nTemperature);

            if (mc_AdmClient.eTestGainFactor(nGainFactor) == EAdmTestStatus.EAdmTestStatusPass)
            {
                m_CalGainFactor.BackColor = Color.LightGreen;
            }
            else
            {
                m_CalGainFactor.BackColor = Color.Orange;
            }

            if (mc_AdmClient.eTestFreqGainFactor(nFrequencyGainFactor) == EAdmTestStatus.EAdmTestStatusPass)
            {
                m_CalFreqGainFactor.BackColor = Color.LightGreen;
            }
            else
            {
                m_CalFreqGainFactor.BackColor = Color.Orange;
            }

            // Gain factor error and timing factor are divided by 1e6 before the check, so 250 is
            // checked as 0.00025. The other values are checked as received.
            if (mc_AdmClient.eTestGainFactorError(nGainFactorError / 1000000) == EAdmTestStatus.EAdmTestStatusPass)
            {
                m_CalGainFactorError.BackColor = Color.LightGreen;
            }
            else
            {
                m_CalGainFactorError.BackColor = Color.Orange;
            }

            if (mc_AdmClient.eTestTimeFactor(nTimingFactor / 1000000) == EAdmTestStatus.EAdmTestStatusPass)
            {
                m_CalTimingFactor.BackColor = Color.LightGreen;
            }
            else
            {
                m_CalTimingFactor.BackColor = Color.Orange;
            }

            if (mc_AdmClient.eTestLossFactorError(nLossFactorError) == EAdmTestStatus.EAdmTestStatusPass)
            {
                m_CalLossFactorError.BackColor = Color.LightGreen;
            }
            else
            {
                m_CalLossFactorError.BackColor = Color.Orange;
            }

            if (mc_AdmClient.eTestTemperature(nTemperature) == EAdmTestStatus.EAdmTestStatusPass)
            {
                m_CalTemperature.BackColor = Color.LightGreen;
            }
            else
            {
                m_CalTemperature.BackColor = Color.Orange;
            }

            // log the data we recieve
            if (m_MPDB?.IsConnectedToDataBase() == true)
            {
                if ((m_szTestProcedureName == "USBL-RX-ELEMENTS-B1")
                || (m_szTestProcedureName == "USBL-RX-ARRAY-B1"))
                {
                    StoreTestResult("DSN", "Unit", 1, 0, m_szTestBoxSN);
                    StoreTestResult("6.1.1", "Start Freq", 1, m_StartFrequency, "");
                    StoreTestResult("6.1.2", "Steop Freq", 1, m_StepFrequency, "");
                    StoreTestResult("6.1.3", "Freq steps", 1, m_Steps, "");
                    double nDouble = 0.0;
                    double.TryParse(matchs[0].Groups["GainFactor"].Value, out nDouble);
                    // The stored pass flag is 1 only for "P"; W and F are both stored as fails.
                    int nResult = nResult = (matchs[0].Groups["GFResult"].Value == "P") ? 1 : 0;
                    // Gain factor, gain factor error and timing factor are stored multiplied by
                    // 1e6, so 0.00025 is stored as 250. The phase factor is only logged and is
                    // neither displayed nor checked.
                    StoreTestResult("6.1.4", "Gain factor", nResult, nDouble * 1000000, "");
                    nDouble = 0.0;
                    double.TryParse(matchs[0].Groups["FreqGainFactor"].Value, out nDouble);
                    nResult = nResult = (matchs[0].Groups["FGFResult"].Value == "P") ? 1 : 0;
                    StoreTestResult("6.1.5", "freq gain factor", nResult, nDouble, "");
                    nDouble = 0.0;
                    double.TryParse(matchs[0].Groups["GainFactorError"].Value, out nDouble);
                    nResult = nResult = (matchs[0].Groups["GFEResult"].Value == "P") ? 1 : 0;
                    StoreTestResult("6.1.6", "gain factor error", nResult, nDouble * 1000000, "");
                    nDouble = 0.0;
                    double.TryParse(matchs[0].Groups["TimingFactor"].Value, out nDouble);
                    nResult = nResult = (matchs[0].Groups["TFResult"].Value == "P") ? 1 : 0;
                    StoreTestResult("6.1.7", "timing factor", nResult, nDouble * 1000000, "");
                    nDouble = 0.0;
                    double.TryParse(matchs[0].Groups["PhaseFactor"].Value, out nDouble);
                    nResult = nResult = (matchs[0].Groups["PFResult"].Value == "P") ? 1 : 0;
                    StoreTestResult("6.1.8", "phase factor", nResult, nDouble, "");
                    nDouble = 0.0;
                    double.TryParse(matchs[0].Groups["LossFactorError"].Value, out nDouble);
                    nResult = nResult = (matchs[0].Groups["LFEResult"].Value == "P") ? 1 : 0;
                    StoreTestResult("6.1.9", "loss factor error", nResult, nDouble, "");
                    nDouble = 0.0;
                    double.TryParse(matchs[0].Groups["Temperature"].Value, out nDouble);
                    nResult = nResult = (matchs[0].Groups["TResult"].Value == "P") ? 1 : 0;
                    StoreTestResult("6.1.10", "temperature", nResult, nDouble, "");
                }
            }

            // Pushes the parsed values into the client, with -1 in the phase factor slot. A failed
            // TryParse writes 0 over the -1 start value.
            if (bUpdate == true)
            {
                double st = -1;
                double sp = -1;
                double sq = -1;
                double sr = -1;
                double ss = -1;
                double ur = -1;
                double.TryParse(matchs[0].Groups["GainFactor"].Value, out st);
                double.TryParse(matchs[0].Groups["FreqGainFactor"].Value, out sp);
                double.TryParse(matchs[0].Groups["GainFactorError"].Value, out sq);
                double.TryParse(matchs[0].Groups["TimingFactor"].Value, out sr);
                double.TryParse(matchs[0].Groups["LossFactorError"].Value, out ss);
                double.TryParse(matchs[0].Groups["Temperature"].Value, out ur);
                mc_AdmClient.bSetCalibration(st, sp, sq, sr, -1, ss, ur);
            }
        }
    }

    /// <summary>
    /// Converts a 1-based element number to its letter: 1 gives "A" and 16 gives "P". Anything
    /// else, including 0 and negative numbers, gives "Unknown".
    /// </summary>
    private void ReturnElementString(int nElement, ref string szElement)
    {
        switch(nElement-1)
        {
            case 0:
                szElement = "A";
                break;

            case 1:
                szElement = "B";
                break;

            case 2:
                szElement = "C";
                break;

            case 3:
                szElement = "D";
                break;

            case 4:
                szElement = "E";
                break;

            case 5:
                szElement = "F";
                break;

            case 6:
                szElement = "G";
                break;

            case 7:
                szElement = "H";
                break;

            case 8:
                szElement = "I";
                break;

            case 9:
                szElement = "J";
                break;

            case 10:
                szElement = "K";
                break;

            case 11:
                szElement = "L";
                break;

            case 12:
                szElement = "M";
                break;

            case 13:
                szElement = "N";
                break;

            case 14:
                szElement = "O";
                break;

            case 15:
                szElement = "P";
                break;

            default:
                szElement = "Unknown";
                break;
        }
    }

    // Description: InitializeComponent
    private void InitializeComponent()
    {
        this.m_ADMSubTab = new System.Windows.Forms.TabControl();
        this.m_ADMSubTabResults = new System.Windows.Forms.TabPage();
        this.groupBox5 = new System.Windows.Forms.GroupBox();
        this.label20 = new System.Windows.Forms.Label();
        this.m_CalGainFactor = new System.Windows.Forms.TextBox();
        this.m_CalTemperature = new System.Windows.Forms.TextBox();
        this.label15 = new System.Windows.Forms.Label();
        this.label18 = new System.Windows.Forms.Label();
        this.m_CalGainFactorError = new System.Windows.Forms.TextBox();
        this.m_CalTimingFactor = new System.Windows.Forms.TextBox();
        this.label19 = new System.Windows.Forms.Label();
        this.label16 = new System.Windows.Forms.Label();
        this.label17 = new System.Windows.Forms.Label();
        this.m_CalFreqGainFactor = new System.Windows.Forms.TextBox();
        this.m_CalLossFactorError = new System.Windows.Forms.TextBox();
        this.groupBox4 = new System.Windows.Forms.GroupBox();
        this.label14 = new System.Windows.Forms.Label();
        this.m_ResultsTable = new System.Windows.Forms.ListView();
        this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
        this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
        this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
        this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
        this.m_GroupBoxAsBuilt = new System.Windows.Forms.GroupBox();
        this.m_BuildResultsTable = new System.Windows.Forms.ListView();
        this.m_ColElement = new System.Windows.Forms.ColumnHeader();
        this.m_ColL = new System.Windows.Forms.ColumnHeader();
        this.m_ColC = new System.Windows.Forms.ColumnHeader();
        this.m_ColF = new System.Windows.Forms.ColumnHeader();
        this.label12 = new System.Windows.Forms.Label();
        this.groupBox3 = new System.Windows.Forms.GroupBox();
        this.m_TypeString = new System.Windows.Forms.TextBox();
        this.m_BuildDate = new System.Windows.Forms.TextBox();
        this.m_SerialNumber = new System.Windows.Forms.TextBox();
        this.label9 = new System.Windows.Forms.Label();
        this.m_BuildDateLabel = new System.Windows.Forms.Label();
        this.label11 = new System.Windows.Forms.Label();
        this.m_SubTabCond = new System.Windows.Forms.TabPage();
        this.m_SubTabSus = new System.Windows.Forms.TabPage();
        this.m_Element = new System.Windows.Forms.ComboBox();
        this.m_Run = new System.Windows.Forms.Button();
        this.label1 = new System.Windows.Forms.Label();
        this.m_Type = new System.Windows.Forms.ComboBox();
        this.Type = new System.Windows.Forms.Label();
        this.m_Progress = new System.Windows.Forms.ProgressBar();
        this.m_bSetSweepParams = new System.Windows.Forms.CheckBox();
        this.m_ADMStartFreq = new System.Windows.Forms.NumericUpDown();
        this.label2 = new System.Windows.Forms.Label();
        this.label3 = new System.Windows.Forms.Label();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.label6 = new System.Windows.Forms.Label();
        this.label5 = new System.Windows.Forms.Label();
        this.m_ADMFreqSpacing = new System.Windows.Forms.NumericUpDown();
        this.m_ADMSteps = new System.Windows.Forms.NumericUpDown();
        this.label4 = new System.Windows.Forms.Label();
        this.groupBox2 = new System.Windows.Forms.GroupBox();
        this.label7 = new System.Windows.Forms.Label();
        this.m_Hardware = new System.Windows.Forms.ComboBox();
        this.m_GetBuildData = new System.Windows.Forms.Button();
        this.m_AdmitanceSubType = new System.Windows.Forms.ComboBox();
        this.m_MPDBDetails = new System.Windows.Forms.GroupBox();
        this.label23 = new System.Windows.Forms.Label();
        this.m_User = new System.Windows.Forms.TextBox();
        this.label22 = new System.Windows.Forms.Label();
        this.label10 = new System.Windows.Forms.Label();
        this.m_TestBoxSerialNumber = new System.Windows.Forms.TextBox();
        this.m_Import = new System.Windows.Forms.Button();
        this.m_SubTabAdmit = new System.Windows.Forms.TabPage();
        this.m_GenerateTestCert = new System.Windows.Forms.Button();
        this.m_ADMSubTab.SuspendLayout();
        this.m_ADMSubTabResults.SuspendLayout();
        this.groupBox5.SuspendLayout();
        this.groupBox4.SuspendLayout();
        this.m_GroupBoxAsBuilt.SuspendLayout();
        this.groupBox3.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_ADMStartFreq)).BeginInit();
        this.groupBox1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_ADMFreqSpacing)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_ADMSteps)).BeginInit();
        this.groupBox2.SuspendLayout();
        this.m_MPDBDetails.SuspendLayout();
        this.SuspendLayout();
        //
        // m_ADMSubTab
        //
        this.m_ADMSubTab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top |
                        System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
        this.m_ADMSubTab.Controls.Add(this.m_ADMSubTabResults);
        this.m_ADMSubTab.Location = new System.Drawing.Point(12, 76);
        this.m_ADMSubTab.Name = "m_ADMSubTab";
        this.m_ADMSubTab.SelectedIndex = 0;
        this.m_ADMSubTab.Size = new System.Drawing.Size(760, 465);
        this.m_ADMSubTab.TabIndex = 33;
        //
        // m_ADMSubTabResults
        //
        this.m_ADMSubTabResults.Controls.Add(this.groupBox5);
        this.m_ADMSubTabResults.Controls.Add(this.groupBox4);
        this.m_ADMSubTabResults.Controls.Add(this.m_GroupBoxAsBuilt);
        this.m_ADMSubTabResults.Controls.Add(this.groupBox3);
        this.m_ADMSubTabResults.Location = new System.Drawing.Point(4, 22);
        this.m_ADMSubTabResults.Name = "m_ADMSubTabResults";
        this.m_ADMSubTabResults.Padding = new System.Windows.Forms.Padding(3);
        this.m_ADMSubTabResults.Size = new System.Drawing.Size(752, 439);
        this.m_ADMSubTabResults.TabIndex = 0;
        this.m_ADMSubTabResults.Text = "Results";
        this.m_ADMSubTabResults.UseVisualStyleBackColor = true;
        // 
        // groupBox5
        // 
        this.groupBox5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                        | System.Windows.Forms.AnchorStyles.Right)));
        this.groupBox5.Controls.Add(this.label20);
        this.groupBox5.Controls.Add(this.m_CalGainFactor);
        this.groupBox5.Controls.Add(this.m_CalTemperature);
        this.groupBox5.Controls.Add(this.label15);
        this.groupBox5.Controls.Add(this.label18);
        this.groupBox5.Controls.Add(this.m_CalGainFactorError);
        this.groupBox5.Controls.Add(this.m_CalTimingFactor);
        this.groupBox5.Controls.Add(this.label19);
        this.groupBox5.Controls.Add(this.label16);
        this.groupBox5.Controls.Add(this.label17);
        this.groupBox5.Controls.Add(this.m_CalFreqGainFactor);
        this.groupBox5.Controls.Add(this.m_CalLossFactorError);
        this.groupBox5.Location = new System.Drawing.Point(307, 6);
        this.groupBox5.Name = "groupBox5";
        this.groupBox5.Size = new System.Drawing.Size(438, 133);
        this.groupBox5.TabIndex = 63;
        this.groupBox5.TabStop = false;
        // 
        // label20
        // 
        this.label20.AutoSize = true;
        this.label20.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label20.Location = new System.Drawing.Point(287, 74);
        this.label20.Name = "label20";
        this.label20.Size = new System.Drawing.Size(86, 16);
        this.label20.TabIndex = 62;
        this.label20.Text = "Temperature";
        // 
        // m_CalGainFactor
        // 
        this.m_CalGainFactor.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_CalGainFactor.Location = new System.Drawing.Point(32, 33);
        this.m_CalGainFactor.Name = "m_CalGainFactor";
        this.m_CalGainFactor.Size = new System.Drawing.Size(105, 26);
        this.m_CalGainFactor.TabIndex = 51;
        // 
        // m_CalTemperature
        // 
        this.m_CalTemperature.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_CalTemperature.Location = new System.Drawing.Point(288, 93);
        this.m_CalTemperature.Name = "m_CalTemperature";
        this.m_CalTemperature.Size = new System.Drawing.Size(105, 26);
        this.m_CalTemperature.TabIndex = 61;
        // 
        // label15
        // 
        this.label15.AutoSize = true;
        this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label15.Location = new System.Drawing.Point(29, 14);
        this.label15.Name = "label15";
        this.label15.Size = new System.Drawing.Size(77, 16);
        this.label15.TabIndex = 52;
        this.label15.Text = "Gain Factor";
        // 
        // label18
        // 
        this.label18.AutoSize = true;
        this.label18.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label18.Location = new System.Drawing.Point(152, 74);
        this.label18.Name = "label18";
        this.label18.Size = new System.Drawing.Size(90, 16);
        this.label18.TabIndex = 58;
        this.label18.Text = "Timing Factor";
        // 
        // m_CalGainFactorError
        // 
        this.m_CalGainFactorError.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_CalGainFactorError.Location = new System.Drawing.Point(155, 33);
        this.m_CalGainFactorError.Name = "m_CalGainFactorError";
        this.m_CalGainFactorError.Size = new System.Drawing.Size(105, 26);
        this.m_CalGainFactorError.TabIndex = 55;
        // 
        // m_CalTimingFactor
        // 
        this.m_CalTimingFactor.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_CalTimingFactor.Location = new System.Drawing.Point(155, 93);
        this.m_CalTimingFactor.Name = "m_CalTimingFactor";
        this.m_CalTimingFactor.Size = new System.Drawing.Size(105, 26);
        this.m_CalTimingFactor.TabIndex = 57;
        // 
        // label19
        // 
        this.label19.AutoSize = true;
        this.label19.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label19.Location = new System.Drawing.Point(285, 14);
        this.label19.Name = "label19";
        this.label19.Size = new System.Drawing.Size(110, 16);
        this.label19.TabIndex = 60;
        this.label19.Text = "Loss Factor Error";
        // 
        // label16
        // 
        this.label16.AutoSize = true;
        this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label16.Location = new System.Drawing.Point(29, 74);
        this.label16.Name = "label16";
        this.label16.Size = new System.Drawing.Size(108, 16);
        this.label16.TabIndex = 54;
        this.label16.Text = "Freq Gain Factor";
        // 
        // label17
        // 
        this.label17.AutoSize = true;
        this.label17.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label17.Location = new System.Drawing.Point(152, 14);
        this.label17.Name = "label17";
        this.label17.Size = new System.Drawing.Size(92, 16);
        this.label17.TabIndex = 56;
        this.label17.Text = "Gain Variation";
        // 
        // m_CalFreqGainFactor
        // 
        this.m_CalFreqGainFactor.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_CalFreqGainFactor.Location = new System.Drawing.Point(32, 93);
        this.m_CalFreqGainFactor.Name = "m_CalFreqGainFactor";
        this.m_CalFreqGainFactor.Size = new System.Drawing.Size(105, 26);
        this.m_CalFreqGainFactor.TabIndex = 53;
        // 
        // m_CalLossFactorError
        // 
        this.m_CalLossFactorError.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_CalLossFactorError.Location = new System.Drawing.Point(288, 33);
        this.m_CalLossFactorError.Name = "m_CalLossFactorError";
        this.m_CalLossFactorError.Size = new System.Drawing.Size(105, 26);
        this.m_CalLossFactorError.TabIndex = 59;
        // 
        // groupBox4
        // 
        this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
        this.groupBox4.Controls.Add(this.label14);
        this.groupBox4.Controls.Add(this.m_ResultsTable);
        this.groupBox4.Location = new System.Drawing.Point(381, 145);
        this.groupBox4.Name = "groupBox4";
        this.groupBox4.Size = new System.Drawing.Size(364, 288);
        this.groupBox4.TabIndex = 50;
        this.groupBox4.TabStop = false;
        // 
        // label14
        // 
        this.label14.AutoSize = true;
        this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label14.Location = new System.Drawing.Point(6, 13);
        this.label14.Name = "label14";
        this.label14.Size = new System.Drawing.Size(134, 16);
        this.label14.TabIndex = 51;
        this.label14.Text = "Current Measurments";
        // 
        // m_ResultsTable
        // 
        this.m_ResultsTable.Alignment = System.Windows.Forms.ListViewAlignment.Default;
        this.m_ResultsTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
        this.m_ResultsTable.AutoArrange = false;
        this.m_ResultsTable.BackColor = System.Drawing.SystemColors.Info;
        this.m_ResultsTable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
        this.m_ResultsTable.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_ResultsTable.FullRowSelect = true;
        this.m_ResultsTable.GridLines = true;
        this.m_ResultsTable.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
        this.m_ResultsTable.Location = new System.Drawing.Point(6, 32);
        this.m_ResultsTable.Name = "m_ResultsTable";
        this.m_ResultsTable.ShowGroups = false;
        this.m_ResultsTable.Size = new System.Drawing.Size(350, 250);
        this.m_ResultsTable.TabIndex = 47;
        this.m_ResultsTable.TileSize = new System.Drawing.Size(10, 35);
        this.m_ResultsTable.UseCompatibleStateImageBehavior = false;
        this.m_ResultsTable.View = System.Windows.Forms.View.Details;
        // 
        // columnHeader1
        // 
        this.columnHeader1.Text = "Element";
        this.columnHeader1.Width = 64;
        // 
        // columnHeader2
        // 
        this.columnHeader2.Text = "Loss Factor";
        this.columnHeader2.Width = 92;
        // 
        // columnHeader3
        // 
        this.columnHeader3.Text = "Capacitance";
        this.columnHeader3.Width = 103;
        // 
        // columnHeader4
        // 
        this.columnHeader4.Text = "Frequency";
        this.columnHeader4.Width = 93;
        // 
        // m_GroupBoxAsBuilt
        // 
        this.m_GroupBoxAsBuilt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
        this.m_GroupBoxAsBuilt.Controls.Add(this.m_BuildResultsTable);
        this.m_GroupBoxAsBuilt.Controls.Add(this.label12);
        this.m_GroupBoxAsBuilt.Location = new System.Drawing.Point(6, 144);
        this.m_GroupBoxAsBuilt.Name = "m_GroupBoxAsBuilt";
        this.m_GroupBoxAsBuilt.Size = new System.Drawing.Size(369, 289);
        this.m_GroupBoxAsBuilt.TabIndex = 49;
        this.m_GroupBoxAsBuilt.TabStop = false;
        // 
        // m_BuildResultsTable 
        // 
        this.m_BuildResultsTable.Alignment = System.Windows.Forms.ListViewAlignment.Default;
        this.m_BuildResultsTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
        this.m_BuildResultsTable.AutoArrange = false;
        this.m_BuildResultsTable.BackColor = System.Drawing.SystemColors.Info;
        this.m_BuildResultsTable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_ColElement,
            this.m_ColL,
            this.m_ColC,
            this.m_ColF});
        this.m_BuildResultsTable.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_BuildResultsTable.FullRowSelect = true;
        this.m_BuildResultsTable.GridLines = true;
        this.m_BuildResultsTable.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
        this.m_BuildResultsTable.Location = new System.Drawing.Point(10, 33);
        this.m_BuildResultsTable.Name = "m_BuildResultsTable";
        this.m_BuildResultsTable.ShowGroups = false;
        this.m_BuildResultsTable.Size = new System.Drawing.Size(353, 250);
        this.m_BuildResultsTable.TabIndex = 11;
        this.m_BuildResultsTable.TileSize = new System.Drawing.Size(10, 35);
        this.m_BuildResultsTable.UseCompatibleStateImageBehavior = false;
        this.m_BuildResultsTable.View = System.Windows.Forms.View.Details;
        // 
        // m_ColElement
        // 
        this.m_ColElement.Text = "Element";
        this.m_ColElement.Width = 64;
        // 
        // m_ColL
        // 
        this.m_ColL.Text = "Loss Factor";
        this.m_ColL.Width = 92;
        // 
        // m_ColC
        // 
        this.m_ColC.Text = "Capacitance";
        this.m_ColC.Width = 116;
        // 
        // m_ColF
        // 
        this.m_ColF.Text = "Frequency";
        this.m_ColF.Width = 84;
        // 
        // label12
        // 
        this.label12.AutoSize = true;
        this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label12.Location = new System.Drawing.Point(7, 14);
        this.label12.Name = "label12";
        this.label12.Size = new System.Drawing.Size(84, 16);
        this.label12.TabIndex = 48;
        this.label12.Text = "As Built Data";
        // 
        // groupBox3
        // 
        this.groupBox3.Controls.Add(this.m_TypeString);
        this.groupBox3.Controls.Add(this.m_BuildDate);
        this.groupBox3.Controls.Add(this.m_SerialNumber);
        this.groupBox3.Controls.Add(this.label9);
        this.groupBox3.Controls.Add(this.m_BuildDateLabel);
        this.groupBox3.Controls.Add(this.label11);
        this.groupBox3.Location = new System.Drawing.Point(6, 6);
        this.groupBox3.Name = "groupBox3";
        this.groupBox3.Size = new System.Drawing.Size(279, 132);
        this.groupBox3.TabIndex = 46;
        this.groupBox3.TabStop = false;
        // 
        // m_TypeString
        // 
        this.m_TypeString.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_TypeString.Location = new System.Drawing.Point(90, 84);
        this.m_TypeString.Name = "m_TypeString";
        this.m_TypeString.ReadOnly = true;
        this.m_TypeString.Size = new System.Drawing.Size(168, 26);
        this.m_TypeString.TabIndex = 49;
        // 
        // m_BuildDate
        // 
        this.m_BuildDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_BuildDate.Location = new System.Drawing.Point(90, 46);
        this.m_BuildDate.Name = "m_BuildDate";
        this.m_BuildDate.ReadOnly = true;
        this.m_BuildDate.Size = new System.Drawing.Size(168, 26);
        this.m_BuildDate.TabIndex = 48;
        // 
        // m_SerialNumber
        // 
        this.m_SerialNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_SerialNumber.Location = new System.Drawing.Point(90, 12);
        this.m_SerialNumber.Name = "m_SerialNumber";
        this.m_SerialNumber.ReadOnly = true;
        this.m_SerialNumber.Size = new System.Drawing.Size(168, 26);
        this.m_SerialNumber.TabIndex = 47;
        this.m_SerialNumber.TextChanged += new System.EventHandler(this.m_SerialNumberTextChanged);
        // 
        // label9
        // 
        this.label9.AutoSize = true;
        this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label9.Location = new System.Drawing.Point(17, 15);
        this.label9.Name = "label9";
        this.label9.Size = new System.Drawing.Size(67, 16);
        this.label9.TabIndex = 46;
        this.label9.Text = "Serial No.";
        // 
        // m_BuildDateLabel
        // 
        this.m_BuildDateLabel.AutoSize = true;
        this.m_BuildDateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_BuildDateLabel.Location = new System.Drawing.Point(18, 52);
        this.m_BuildDateLabel.Name = "m_BuildDateLabel";
        this.m_BuildDateLabel.Size = new System.Drawing.Size(70, 16);
        this.m_BuildDateLabel.TabIndex = 38;
        this.m_BuildDateLabel.Text = "Build Date";
        // 
        // label11
        // 
        this.label11.AutoSize = true;
        this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label11.Location = new System.Drawing.Point(17, 92);
        this.label11.Name = "label11";
        this.label11.Size = new System.Drawing.Size(40, 16);
        this.label11.TabIndex = 36;
        this.label11.Text = "Type";
        // 
        // m_SubTabCond
        //
        this.m_SubTabCond.Location = new System.Drawing.Point(4, 22);
        this.m_SubTabCond.Name = "m_SubTabCond";
        this.m_SubTabCond.Padding = new System.Windows.Forms.Padding(3);
        this.m_SubTabCond.Size = new System.Drawing.Size(752, 439);
        this.m_SubTabCond.TabIndex = 1;
        this.m_SubTabCond.Text = "Conductance";
        this.m_SubTabCond.UseVisualStyleBackColor = true;
        // 
        // m_SubTabSus
        //
        this.m_SubTabSus.Location = new System.Drawing.Point(4, 22);
        this.m_SubTabSus.Name = "m_SubTabSus";
        this.m_SubTabSus.Padding = new System.Windows.Forms.Padding(3);
        this.m_SubTabSus.Size = new System.Drawing.Size(752, 439);
        this.m_SubTabSus.TabIndex = 2;
        this.m_SubTabSus.Text = "Susceptance";
        this.m_SubTabSus.UseVisualStyleBackColor = true;
        this.m_SubTabSus.Click += new System.EventHandler(this.m_SubTabSus_Click);
        // 
        // m_Element
        // 
        this.m_Element.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                        | System.Windows.Forms.AnchorStyles.Right)));
        this.m_Element.FormattingEnabled = true;
        this.m_Element.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15",
            "16"});
        this.m_Element.Location = new System.Drawing.Point(147, 59);
        this.m_Element.Name = "m_Element";
        this.m_Element.Size = new System.Drawing.Size(47, 21);
        this.m_Element.TabIndex = 35;
        this.m_Element.Text = "1";
        // 
        // m_Run
        // 
        this.m_Run.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_Run.Location = new System.Drawing.Point(10, 7);
        this.m_Run.Margin = new System.Windows.Forms.Padding(1);
        this.m_Run.Name = "m_Run";
        this.m_Run.Size = new System.Drawing.Size(82, 29);
        this.m_Run.TabIndex = 34;
        this.m_Run.Text = "Calibrate";
        this.m_Run.UseVisualStyleBackColor = true;
        this.m_Run.Click += new System.EventHandler(this.m_RunClick);
        // 
        // label1
        // 
        this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(6, 62);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(85, 13);
        this.label1.TabIndex = 36;
        this.label1.Text = "Element Number";
        // 
        // m_Type
        // 
        this.m_Type.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.m_Type.FormattingEnabled = true;
        this.m_Type.Items.AddRange(new object[] {
            "Single Element",
            "5 Elements",
            "7 Elements",
            "8 Elements",
            "10 Elements",
            "13 Elements"});
        this.m_Type.Location = new System.Drawing.Point(83, 30);
        this.m_Type.Name = "m_Type";
        this.m_Type.Size = new System.Drawing.Size(111, 21);
        this.m_Type.TabIndex = 37;
        this.m_Type.Text = "5 Elements";
        // 
        // Type
        // 
        this.Type.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.Type.AutoSize = true;
        this.Type.Location = new System.Drawing.Point(6, 33);
        this.Type.Name = "Type";
        this.Type.Size = new System.Drawing.Size(50, 13);
        this.Type.TabIndex = 38;
        this.Type.Text = "Elements";
        // 
        // m_Progress
        // 
        this.m_Progress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
        this.m_Progress.Location = new System.Drawing.Point(12, 547);
        this.m_Progress.Name = "m_Progress";
        this.m_Progress.Size = new System.Drawing.Size(742, 10);
        this.m_Progress.TabIndex = 39;
        // 
        // m_bSetSweepParams
        // 
        this.m_bSetSweepParams.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.m_bSetSweepParams.AutoSize = true;
        this.m_bSetSweepParams.Location = new System.Drawing.Point(6, 8);
        this.m_bSetSweepParams.Name = "m_bSetSweepParams";
        this.m_bSetSweepParams.Size = new System.Drawing.Size(131, 17);
        this.m_bSetSweepParams.TabIndex = 40;
        this.m_bSetSweepParams.Text = "Set sweep paramaters";
        this.m_bSetSweepParams.UseVisualStyleBackColor = true;
        this.m_bSetSweepParams.CheckedChanged += new System.EventHandler(this.m_bSetSweepParamsChangedClick);
        // 
        // m_ADMStartFreq
        // 
        this.m_ADMStartFreq.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.m_ADMStartFreq.Enabled = false;
        this.m_ADMStartFreq.Location = new System.Drawing.Point(92, 26);
        this.m_ADMStartFreq.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
        this.m_ADMStartFreq.Name = "m_ADMStartFreq";
        this.m_ADMStartFreq.Size = new System.Drawing.Size(53, 20);
        this.m_ADMStartFreq.TabIndex = 41;
        this.m_ADMStartFreq.Value = new decimal(new int[] {
            30000,
            0,
            0,
            0});
        // 
        // label2
        // 
        this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(161, 28);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(20, 13);
        this.label2.TabIndex = 42;
        this.label2.Text = "Hz";
        // 
        // label3
        // 
        this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(6, 28);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(82, 13);
        this.label3.TabIndex = 43;
        this.label3.Text = "Start Frequency";
        // 
        // groupBox1
        // 
        this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.groupBox1.Controls.Add(this.label6);
        this.groupBox1.Controls.Add(this.m_bSetSweepParams);
        this.groupBox1.Controls.Add(this.label5);
        this.groupBox1.Controls.Add(this.m_ADMFreqSpacing);
        this.groupBox1.Controls.Add(this.m_ADMSteps);
        this.groupBox1.Controls.Add(this.label4);
        this.groupBox1.Controls.Add(this.label3);
        this.groupBox1.Controls.Add(this.m_ADMStartFreq);
        this.groupBox1.Controls.Add(this.label2);
        this.groupBox1.Location = new System.Drawing.Point(553, -2);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(200, 94);
        this.groupBox1.TabIndex = 44;
        this.groupBox1.TabStop = false;
        // 
        // label6
        // 
        this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.label6.AutoSize = true;
        this.label6.Location = new System.Drawing.Point(6, 70);
        this.label6.Name = "label6";
        this.label6.Size = new System.Drawing.Size(70, 13);
        this.label6.TabIndex = 48;
        this.label6.Text = "Freq Spacing";
        // 
        // label5
        // 
        this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.label5.AutoSize = true;
        this.label5.Location = new System.Drawing.Point(161, 70);
        this.label5.Name = "label5";
        this.label5.Size = new System.Drawing.Size(20, 13);
        this.label5.TabIndex = 47;
        this.label5.Text = "Hz";
        // 
        // m_ADMFreqSpacing
        // 
        this.m_ADMFreqSpacing.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.m_ADMFreqSpacing.Enabled = false;
        this.m_ADMFreqSpacing.Increment = new decimal(new int[] {
            60,
            0,
            0,
            0});
        this.m_ADMFreqSpacing.Location = new System.Drawing.Point(92, 68);
        this.m_ADMFreqSpacing.Maximum = new decimal(new int[] {
            960,
            0,
            0,
            0});
        this.m_ADMFreqSpacing.Minimum = new decimal(new int[] {
            60,
            0,
            0,
            0});
        this.m_ADMFreqSpacing.Name = "m_ADMFreqSpacing";
        this.m_ADMFreqSpacing.Size = new System.Drawing.Size(53, 20);
        this.m_ADMFreqSpacing.TabIndex = 46;
        this.m_ADMFreqSpacing.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
        // 
        // m_ADMSteps
        // 
        this.m_ADMSteps.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.m_ADMSteps.Enabled = false;
        this.m_ADMSteps.Increment = new decimal(new int[] {
            64,
            0,
            0,
            0});
        this.m_ADMSteps.Location = new System.Drawing.Point(92, 47);
        this.m_ADMSteps.Maximum = new decimal(new int[] {
            512,
            0,
            0,
            0});
        this.m_ADMSteps.Minimum = new decimal(new int[] {
            16,
            0,
            0,
            0});
        this.m_ADMSteps.Name = "m_ADMSteps";
        this.m_ADMSteps.Size = new System.Drawing.Size(53, 20);
        this.m_ADMSteps.TabIndex = 45;
        this.m_ADMSteps.Value = new decimal(new int[] {
            512,
            0,
            0,
            0});
        // 
        // label4
        // 
        this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(6, 47);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(34, 13);
        this.label4.TabIndex = 44;
        this.label4.Text = "Steps";
        // 
        // groupBox2
        // 
        this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.groupBox2.Controls.Add(this.label7);
        this.groupBox2.Controls.Add(this.m_Type);
        this.groupBox2.Controls.Add(this.Type);
        this.groupBox2.Controls.Add(this.m_Element);
        this.groupBox2.Controls.Add(this.label1);
        this.groupBox2.Location = new System.Drawing.Point(347, -2);
        this.groupBox2.Name = "groupBox2";
        this.groupBox2.Size = new System.Drawing.Size(200, 94);
        this.groupBox2.TabIndex = 45;
        this.groupBox2.TabStop = false;
        // 
        // label7
        // 
        this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.label7.AutoSize = true;
        this.label7.Location = new System.Drawing.Point(6, 12);
        this.label7.Name = "label7";
        this.label7.Size = new System.Drawing.Size(98, 13);
        this.label7.TabIndex = 46;
        this.label7.Text = "Measurment details";
        //
        // m_Hardware
        //
        this.m_Hardware.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.m_Hardware.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_Hardware.FormattingEnabled = true;
        this.m_Hardware.Location = new System.Drawing.Point(12, 42);
        this.m_Hardware.Name = "m_Hardware";
        this.m_Hardware.Size = new System.Drawing.Size(238, 23);
        this.m_Hardware.TabIndex = 46;
        this.m_Hardware.Text = "HPT Test (Type 8142)";
        this.m_Hardware.SelectedIndexChanged += new System.EventHandler(this.m_HardwareTextChanged);
        this.m_Hardware.TextUpdate += new System.EventHandler(this.m_HardwareTextChanged);
        //
        // m_GetBuildData
        //
        this.m_GetBuildData.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_GetBuildData.Location = new System.Drawing.Point(94, 7);
        this.m_GetBuildData.Margin = new System.Windows.Forms.Padding(1);
        this.m_GetBuildData.Name = "m_GetBuildData";
        this.m_GetBuildData.Size = new System.Drawing.Size(123, 29);
        this.m_GetBuildData.TabIndex = 47;
        this.m_GetBuildData.Text = "Get Build Data";
        this.m_GetBuildData.UseVisualStyleBackColor = true;
        this.m_GetBuildData.Click += new System.EventHandler(this.m_GetBuildDataClick);
        //
        // m_AdmitanceSubType
        //
        this.m_AdmitanceSubType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.m_AdmitanceSubType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_AdmitanceSubType.FormattingEnabled = true;
        this.m_AdmitanceSubType.Location = new System.Drawing.Point(256, 42);
        this.m_AdmitanceSubType.Name = "m_AdmitanceSubType";
        this.m_AdmitanceSubType.Size = new System.Drawing.Size(85, 23);
        this.m_AdmitanceSubType.TabIndex = 48;
        this.m_AdmitanceSubType.Text = "Test Only";
        this.m_AdmitanceSubType.Visible = false;
        this.m_AdmitanceSubType.SelectedIndexChanged += new System.EventHandler(this.m_AdmitanceSubTypeTextChanged);
        //
        // m_MPDBDetails
        //
        this.m_MPDBDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.m_MPDBDetails.Controls.Add(this.label23);
        this.m_MPDBDetails.Controls.Add(this.m_User);
        this.m_MPDBDetails.Controls.Add(this.label22);
        this.m_MPDBDetails.Controls.Add(this.label10);
        this.m_MPDBDetails.Controls.Add(this.m_TestBoxSerialNumber);
        this.m_MPDBDetails.Location = new System.Drawing.Point(553, 0);
        this.m_MPDBDetails.Name = "m_MPDBDetails";
        this.m_MPDBDetails.Size = new System.Drawing.Size(200, 94);
        this.m_MPDBDetails.TabIndex = 64;
        this.m_MPDBDetails.TabStop = false;
        this.m_MPDBDetails.Text = " ";
        this.m_MPDBDetails.Visible = false;
        //
        // label23
        //
        this.label23.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.label23.AutoSize = true;
        this.label23.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label23.Location = new System.Drawing.Point(15, 64);
        this.label23.Name = "label23";
        this.label23.Size = new System.Drawing.Size(37, 16);
        this.label23.TabIndex = 68;
        this.label23.Text = "User";
        //
        // m_User
        //
        this.m_User.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_User.Location = new System.Drawing.Point(92, 59);
        this.m_User.Name = "m_User";
        this.m_User.Size = new System.Drawing.Size(102, 26);
        this.m_User.TabIndex = 67;
        this.m_User.TextChanged += new System.EventHandler(this.m_UserTextChanged);
        //
        // label22
        //
        this.label22.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.label22.AutoSize = true;
        this.label22.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label22.Location = new System.Drawing.Point(15, 14);
        this.label22.Name = "label22";
        this.label22.Size = new System.Drawing.Size(61, 16);
        this.label22.TabIndex = 66;
        this.label22.Text = "Test Box";
        //
        // label10
        //
        this.label10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.label10.AutoSize = true;
        this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label10.Location = new System.Drawing.Point(15, 31);
        this.label10.Name = "label10";
        this.label10.Size = new System.Drawing.Size(64, 16);
        this.label10.TabIndex = 65;
        this.label10.Text = "Serial No";
        //
        // m_TestBoxSerialNumber
        //
        this.m_TestBoxSerialNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_TestBoxSerialNumber.Location = new System.Drawing.Point(92, 20);
        this.m_TestBoxSerialNumber.Name = "m_TestBoxSerialNumber";
        this.m_TestBoxSerialNumber.Size = new System.Drawing.Size(102, 26);
        this.m_TestBoxSerialNumber.TabIndex = 65;
        this.m_TestBoxSerialNumber.TextChanged += new System.EventHandler(this.m_TestBoxSerialNumberTextChanged);
        //
        // m_Import
        //
        this.m_Import.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_Import.Location = new System.Drawing.Point(219, 7);
        this.m_Import.Margin = new System.Windows.Forms.Padding(1);
        this.m_Import.Name = "m_Import";
        this.m_Import.Size = new System.Drawing.Size(68, 29);
        this.m_Import.TabIndex = 65;
        this.m_Import.Text = "Import";
        this.m_Import.UseVisualStyleBackColor = true;
        this.m_Import.Click += new System.EventHandler(this.m_ImportClick);
        //
        // m_SubTabAdmit
        //
        this.m_SubTabAdmit.Location = new System.Drawing.Point(4, 22);
        this.m_SubTabAdmit.Name = "m_SubTabAdmit";
        this.m_SubTabAdmit.Padding = new System.Windows.Forms.Padding(3);
        this.m_SubTabAdmit.Size = new System.Drawing.Size(752, 439);
        this.m_SubTabAdmit.TabIndex = 3;
        this.m_SubTabAdmit.Text = "Admittance";
        this.m_SubTabAdmit.UseVisualStyleBackColor = true;
        //
        // m_GenerateTestCert
        //
        this.m_GenerateTestCert.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.m_GenerateTestCert.Location = new System.Drawing.Point(289, 7);
        this.m_GenerateTestCert.Margin = new System.Windows.Forms.Padding(1);
        this.m_GenerateTestCert.Name = "m_GenerateTestCert";
        this.m_GenerateTestCert.Size = new System.Drawing.Size(52, 29);
        this.m_GenerateTestCert.TabIndex = 66;
        this.m_GenerateTestCert.Text = "PDF";
        this.m_GenerateTestCert.UseVisualStyleBackColor = true;
        this.m_GenerateTestCert.Click += new System.EventHandler(this.m_GenerateTestCertClick);
        // 
        // CAdmittanceTool
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(773, 566);
        this.Controls.Add(this.m_GenerateTestCert);
        this.Controls.Add(this.m_Import);
        this.Controls.Add(this.m_MPDBDetails);
        this.Controls.Add(this.m_AdmitanceSubType);
        this.Controls.Add(this.m_GetBuildData);
        this.Controls.Add(this.m_Hardware);
        this.Controls.Add(this.groupBox2);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.m_Progress);
        this.Controls.Add(this.m_Run);
        this.Controls.Add(this.m_ADMSubTab);
        this.Name = "CAdmittanceTool";
        this.Text = "Admittance Measurement Tool";
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ClosingDown);
        this.m_ADMSubTab.ResumeLayout(false);
        this.m_ADMSubTabResults.ResumeLayout(false);
        this.groupBox5.ResumeLayout(false);
        this.groupBox5.PerformLayout();
        this.groupBox4.ResumeLayout(false);
        this.groupBox4.PerformLayout();
        this.m_GroupBoxAsBuilt.ResumeLayout(false);
        this.m_GroupBoxAsBuilt.PerformLayout();
        this.groupBox3.ResumeLayout(false);
        this.groupBox3.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_ADMStartFreq)).EndInit();
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_ADMFreqSpacing)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_ADMSteps)).EndInit();
        this.groupBox2.ResumeLayout(false);
        this.groupBox2.PerformLayout();
        this.m_MPDBDetails.ResumeLayout(false);
        this.m_MPDBDetails.PerformLayout();
        this.ResumeLayout(false);

    }

    // Description: m_RunClick
    private void m_RunClick(object sender, System.EventArgs e)
    {
        // Toggles between starting and cancelling a full run. The constructor also calls it with
        // null arguments when starting automatically.
        if (m_bInProgress == true)
        {
            m_bForceCancel = true;
        }
        else
        {
            // Initialisation comes before the controls are locked and before the first step is
            // taken.
            AdmitanceInitSequence(false);

            m_bForceCancel = false;
            SetDisplayEnabled(false);
            RunState();
        }
    }

    // Description: m_SubTabSus_Click
    private void m_SubTabSus_Click(object sender, System.EventArgs e)
    {
    }

    // Description: m_bSetSweepParmasChangedClick
    private void m_bSetSweepParamsChangedClick(object sender, System.EventArgs e)
    {
        // The three sweep controls are enabled or disabled together. The hardware and sub-type
        // handlers also read Checked when they set the controls.
        if (m_bSetSweepParams.Checked == true)
        {
            m_ADMStartFreq.Enabled = true;
            m_ADMFreqSpacing.Enabled = true;
            m_ADMSteps.Enabled = true;
        }
        else
        {
            m_ADMStartFreq.Enabled = false;
            m_ADMFreqSpacing.Enabled = false;
            m_ADMSteps.Enabled = false;
        }
    }

    // Description: m_UserTextChanged
    private void m_UserTextChanged(object sender, System.EventArgs e)
    {
        // A user name needs at least two characters. This handler only ever enables Run and does
        // not disable it when a check falls back to false.
        m_bUserPassed = false;
        if (m_User.Text.Length >= 2)
        {
            m_bUserPassed = true;
        }

        if ((m_bSNPassed) && (m_bUserPassed) && (m_bTestBoxSerialNumberPassed))
        {
            m_Run.Enabled = true;
        }

        m_szUser = m_User.Text;
    }

    // Description: m_TestBoxSerialNumberTextChanged
    private void m_TestBoxSerialNumberTextChanged(object sender, System.EventArgs e)
    {
        // The test box serial needs at least four characters. Run is enabled only when all three
        // checks pass.
        m_bTestBoxSerialNumberPassed = false;
        if (m_TestBoxSerialNumber.Text.Length >= 4)
        {
            m_bTestBoxSerialNumberPassed = true;
        }

        if ((m_bSNPassed) && (m_bUserPassed) && (m_bTestBoxSerialNumberPassed))
        {
            m_Run.Enabled = true;
        }

        m_szTestBoxSN = m_TestBoxSerialNumber.Text;
    }

    // Description: m_GetBuildDataClick
    private void m_GetBuildDataClick(object sender, System.EventArgs e)
    {
        // The Get Build Data button starts the build-data-only path, or cancels a run in progress.
        GetCalibrationData();
    }

    // Description: ClosingDown
    private void ClosingDown(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
        // Stops telegram delivery when the form closes. Dispose removes the subscription again
        // through ReleaseResources.
        CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback,
        CMediatorEvent.EVENT_RECEIVED_TELEGRAM);

    }

	private void m_GenerateTestCertClick(object sender, System.EventArgs e)
	{
		m_GenerateTestCertificate();
	}

    /// <summary>
    /// On the disposing path the resources are released first, and base disposal runs in finally
    /// even if the release throws. The finalizer path only disposes the base.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                ReleaseResources();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        }
    }
}
