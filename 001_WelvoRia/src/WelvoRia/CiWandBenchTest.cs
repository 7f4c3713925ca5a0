/*
 * Runs a modal bench-test form for an iWand unit: buttons post text telegrams through the shared
 * event mediator, and replies come back through one subscribed handler that turns them into pass
 * or fail results and records them. For follow-up commands the handler mostly does not send
 * directly; it sets a send flag plus a hold-off count, and a one-second timer posts the pending
 * command on a later tick, at most one per tick in a fixed priority. The same timer counts down
 * the Bluetooth, iWand-init and USB tests and marks each failed if no reply clears its counter
 * first. Results reach the production database through StoreTestResult only while the Update MPDB
 * box is checked and a serial number has loaded the test procedure's results table. The serial
 * number, typed in or read from the unit, decides which control groups are enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using System.Text.RegularExpressions;



using BthWrapper;
using Mpdb;
using Mpdb.Client;



namespace WelvoRia
{
	/// <summary>
	/// Summary description for CiWandBenchTest.
	/// </summary>
	public partial class CiWandBenchTest : System.Windows.Forms.Form
	{
        /// <summary>
        /// Number of timer ticks to skip before the timer does anything else; handlers set it to 1
        /// so a queued command goes out one to two seconds later, after the unit has finished its
        /// previous reply.
        /// </summary>
        int m_nHoldOffTick;
        /// <summary>
        /// Ticks left before the iWand init test is declared failed; 0 means no init test is
        /// pending, and a telegram containing "WAND:" sets it back to 0.
        /// </summary>
        int m_iWandInitCount;
        /// <summary>
        /// Ticks left before the USB test is declared failed; zeroed by a "SID:120;USB" reply.
        /// </summary>
        int m_USBCommsCount;
        /// <summary>
        /// Pending-send flags read by m_TimerTick; each is cleared as its telegram is posted, and
        /// only one of them is served per tick.
        /// </summary>
        bool m_bSendFS;
        bool m_bSendALS;
        bool m_bSendDIAGOn;
        bool m_bSendLBKOff;
        /// <summary>
        /// Bluetooth discovery singleton, fetched on the first Bluetooth test and subscribed once;
        /// stays null if that test never runs.
        /// </summary>
        BthWrapper.DiscoveryComponent m_Seek;
        private System.Windows.Forms.GroupBox m_CurrentTestsGroupBox;
        private System.Windows.Forms.Label m_CurrentScreenOnPassFail;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.NumericUpDown m_CurrentPoweredDown;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.NumericUpDown m_CurrentScreenOn;
        private System.Windows.Forms.Label m_CurrentPoweredDownPassFail;
        private System.Windows.Forms.Button m_CurrentTestsUpdate;
        private System.Windows.Forms.Label m_InitiWandPassFail;
        private System.Windows.Forms.Button m_InitiWand;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label m_PostAssemblyPassFail;
        private System.Windows.Forms.Button m_PostAssembly;
        /// <summary>
        /// Ticks left before the Bluetooth test is declared failed; while it is above 0 the timer
        /// handles nothing else, so no other countdown or queued send runs during the search.
        /// </summary>
        int m_Bluetoothcount;
        private System.Windows.Forms.Label m_BlueToothCommsPassFail;
        private System.Windows.Forms.Button m_BlueTooth;
        private System.Windows.Forms.Label m_USBCommsPassFail;
        private System.Windows.Forms.Button m_USBComms;
        /// <summary>
        /// Queues the loopback read command "MR:&lt;address&gt;" for the timer after the loopback
        /// setup telegrams.
        /// </summary>
        bool m_bSendMR;


        /// <summary>
        /// Ports handed in by the caller; index 1 is the second port, used only by the USB test,
        /// and a null there disables the USB button when the controls are enabled.
        /// </summary>
        CPortConnection[] m_PortConnections;
        MpdbClient m_MPDB;
        /// <summary>
        /// Local copy of the results table for the latest test procedure, used to map test numbers
        /// such as "4.02" to database test ids; null means no result is saved.
        /// </summary>
        DataTable m_LocalResultsHolder;
        /// <summary>
        /// Serial number results are saved under; the "x" placeholder never equals real text, so
        /// the from-iWand branch in m_SerialNumberTextChanged only runs after EventHandler has set
        /// this first.
        /// </summary>
        string m_szSerialNo;
        string m_szDrawingNo;
        string m_szTestProcedureNo;
		private System.Windows.Forms.Label m_LoopbackTestPassFail;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox m_LoopbackTestAddress;
		private System.Windows.Forms.Button m_LoopbackTest;
		private System.Windows.Forms.Label m_SeflTestPassFail;
		private System.Windows.Forms.Button m_SeflTest;
		private string m_szUser;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox m_UID;
		private System.Windows.Forms.Timer m_Timer;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox m_FL;
		private System.Windows.Forms.GroupBox m_TestGroupBox;
		private System.Windows.Forms.Label m_AcousticTestPassFail;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox m_AcousticTestAddress;
		private System.Windows.Forms.Button m_AcousticTest;
		private System.Windows.Forms.Button m_GPSTest;
		private System.Windows.Forms.GroupBox m_ConfirmationsGroupBox;
		private System.Windows.Forms.Label m_BatteryTestPassFail;
		private System.Windows.Forms.Button m_BatteryTest;
		private System.Windows.Forms.Label m_GPSTestPassFail;
		private MediatedEventHandler delegatedCallback; // This is needed to unsubscribe.
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox m_SetupGroupBox;
		private System.Windows.Forms.Button m_PicLockHighSet;
		private System.Windows.Forms.CheckBox m_UpdateMPDB;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.TextBox m_User;
		private System.Windows.Forms.TextBox m_TPText;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button m_GetSerialNumber;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox m_DrawingNo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox m_SerialNumber;
		private System.Windows.Forms.TextBox m_PicLockLow;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox m_PicLockHigh;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button m_PicLockLowSet;
		private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ListView m_Status;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Picks the serial number out of a reply such as "SN1234-7": SerialNo is "1234", subserial
		/// is "7"; the pattern is not anchored and either digit run may be empty.
		/// </summary>
		private static Regex regexSN = new Regex(@"SN(?<SerialNo>[0-9]*)-(?<subserial>[0-9]*)",RegexOptions.CultureInvariant|RegexOptions.Compiled);




		/// <summary>
		/// Builds the form, subscribes to received telegrams and then shows itself modally, so the
		/// constructor does not return until the operator closes the dialog.
		/// </summary>
		public CiWandBenchTest( CPortConnection[] portConnections, MpdbClient mpdb )
		{
            // Set only after every step succeeds; the finally block uses it to dispose a
            // half-built form when InitializeComponent, the subscription or ShowDialog throws.
            var bSuccessfulCtor = false;
            m_PortConnections = portConnections;
            m_MPDB = mpdb;
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();



                // Placeholders: the drawing number is non-empty so it does not read as "Unknown",
                // and the procedure number matches no real procedure until a serial number sets
                // it.
                m_szSerialNo = "x";
                m_szDrawingNo = "xx";
                m_szTestProcedureNo = "xxx";


                m_bSendFS = false;
                m_nHoldOffTick = 0;
                m_bSendALS = false;
                m_bSendDIAGOn = false;

                // The same delegate instance is kept in delegatedCallback, because
                // ReleaseResources must pass that instance to unsubscribe it.
                MediatedEventHandler  mediatedEventHandler  = new MediatedEventHandler( EventHandler );
                delegatedCallback = mediatedEventHandler;
                CEventMediator.GetInstance().SubscribeToEvent( mediatedEventHandler,
                    CMediatorEvent.EVENT_RECEIVED_TELEGRAM );


                m_Bluetoothcount = 0;
                m_iWandInitCount = 0;
                m_USBCommsCount = 0;

                // Blocks here while the operator runs tests; all work from now on happens in the
                // event handlers below.
                ShowDialog();

                // A closed dialog is not shown again, so the discovery singleton stops calling it.
                if (m_Seek != null)
                    m_Seek.UnsubscribeToDeviceList(new System.Action(RefreshDeviceList));

                // Reached only when nothing above threw, which keeps the form alive for the
                // caller.
                bSuccessfulCtor = true;
            }
            finally
            {
                // ctor must fail - free partially constructed object.
                if (!bSuccessfulCtor)
                    base.Dispose( true );
            }
        }


		/// <summary>
		/// On disposal releases the mediator subscription and the designer components, including
		/// the timer, before the base form is disposed; the finally block runs base disposal even
		/// if releasing throws.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected override void Dispose( bool disposing )
		{
       	try
   		{
				if( disposing )
				{
						ReleaseResources();
				}
		}
		finally
		{
			base.Dispose( disposing );
		}
		}
        /// <summary>
        /// Unsubscribes the telegram handler so the mediator singleton no longer holds this form,
        /// then disposes designer components such as m_Timer so ticks stop.
        /// </summary>
        private void ReleaseResources()
        {
            // Unwire to prevent memory leakage on
            // events subscribed.
            CEventMediator.GetInstance().UnSubscribeToEvent( delegatedCallback,
                CMediatorEvent.EVENT_RECEIVED_TELEGRAM);

            if (components != null)
                components.Dispose();
        }
		



        /// <summary>
        /// Callback from the discovery component with its current device list; it may arrive off
        /// the UI thread, so it re-invokes itself on the form's thread before touching controls.
        /// </summary>
        private void RefreshDeviceList()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(RefreshDeviceList));
                return;
            }

            // Every device found is listed in the status box, but only one whose name contains the
            // UID shown on the form passes the test.
            for (int i = 0; i < m_Seek.CollectedDevices.Length; i++)
            {
                // An empty UID would match every name, so the test cannot pass before an FS reply
                // has filled m_UID.
                if (m_UID.Text.Length > 0 &&
                    m_Seek.CollectedDevices[i].DeviceName.Contains(m_UID.Text))
                {
                    m_BlueToothCommsPassFail.Text = "PASS";
			        m_BlueToothCommsPassFail.ForeColor=System.Drawing.Color.Green;
                    m_BlueToothCommsPassFail.Left=306;
                    StoreTestResult("4.02", true, 0.0, "Blue Tooth Passed");

                    // Stops the timer countdown so it cannot later overwrite PASS with FAIL.
                    m_Bluetoothcount = 0;
                }


                SetStatusText( "BlueTooth device found : " +
                m_Seek.CollectedDevices[i].DeviceName );

            }
        }
        /// <summary>
        /// Reads numbered results from a self-test reply: for i = 0, 1, 2 … it looks for
        /// "TEST&lt;i&gt;;&lt;letters&gt;;PASS|NOTRUN|FAIL" and stops at the first missing index.
        /// </summary>
        private void ParseTestResult( string szTest )
        {
            bool bTestPass;
            int i = 0;
            Match m;
            // Database test number of the first sub-result; each later index adds 0.01, so TEST0
            // is saved as "3.01", TEST1 as "3.02", and so on.
            double result = 3.01;

            string szResult;
            bool result2;
            Regex r;

            bool exitwhile = true;

            bTestPass = false;

            do
            {
                int j = i;
                // The ';' after the index keeps "TEST1;" from matching inside "TEST10;".
                r = new Regex("TEST" + j + @";(?<TestDescription>[a-zA-Z]*);(?<TestResult>PASS|NOTRUN|FAIL)", RegexOptions.CultureInvariant| RegexOptions.Compiled);

                if (r.IsMatch(szTest))
                {
                    m = r.Match(szTest);

                    result2 = false;

                    // The overall result can only be PASS if TEST0 is present; without it the
                    // label shows FAIL even when later entries passed.
                    if (i == 0)
                        bTestPass = true;

                    // Only FAIL clears the overall result: for "TEST0;A;PASS TEST1;B;NOTRUN" entry
                    // 3.02 is saved as not passed, yet the label still shows PASS.
                    szResult = (m.Groups["TestResult"].Value);
                    if (szResult.Contains("PASS"))
                        result2 = true;
                    else
                    if (szResult.Contains("FAIL"))
                        bTestPass = false;

                    StoreTestResult(result.ToString("f2"), result2,
                        0, m.Groups["TestDescription"].Value + " " +
                        m.Groups["TestResult"].Value);

                }
                else
                    exitwhile = false;

                // Loop exits the first time an index is absent; an empty reply therefore saves
                // nothing and shows FAIL.
                i++;

                result += 0.01;


            } while (exitwhile == true);

            if (bTestPass == true)
            {
                // Moves the label back to column 306 after m_SeflTestClick shifted it left for its
                // longer prompt.
                m_SeflTestPassFail.Text = "PASS";
                m_SeflTestPassFail.ForeColor = System.Drawing.Color.Green;
                m_SeflTestPassFail.Left = 306;
            }
            else
            {
                m_SeflTestPassFail.Text = "FAIL";
                m_SeflTestPassFail.ForeColor = System.Drawing.Color.Red;
                m_SeflTestPassFail.Left = 306;


            }


        }


        /// <summary>
        /// Saves one result under m_szSerialNo and the current user, but only while the Update MPDB
        /// box is checked and a results table is loaded; otherwise it does nothing. It returns true
        /// in both cases.
        /// </summary>
        bool StoreTestResult(string szTest,
                        bool bPass, double result, string szResultText)
        {

            if ((m_UpdateMPDB.Checked == true) && (m_LocalResultsHolder != null))
            {

                int test_uid = 0;
                // Looks up the database id for the test number string, for example "2.01"; the
                // lookup result is not checked before saving.
                MpdbHelpers.GetTestUidByTestNumber(m_LocalResultsHolder, szTest,
                                        out test_uid);

                byte bPass2;
                if (bPass == true)
                    bPass2 = 1;
                else
                    bPass2 = 0;


                m_MPDB.SaveSingleResultToMpdb( m_szSerialNo,
                                        test_uid,
                                        (bPass2 == 1),
                                        result, szResultText,
                                        m_szUser );

            }


            return true;
        }


		/// <summary>
		/// Switches the test, setup and current-test groups together and resets six pass/fail
		/// labels to "Not Tested"; the self-test, init, post-assembly and current labels keep their
		/// text.
		/// </summary>
		private void EnableControls( bool bEnabled )
		{
            if (bEnabled == true)
            {
                // Enabling with no second port leaves the USB button disabled and tells the
                // operator why.
                if (m_PortConnections[1] == null)
                {
                    m_USBComms.Enabled = false;
                    MessageBox.Show("Only one port opened - in order to test USB connect second port");
                }
            }

			m_TestGroupBox.Enabled = bEnabled;
			m_SetupGroupBox.Enabled = bEnabled;
			m_CurrentTestsGroupBox.Enabled = bEnabled;

            // The confirmations group is only ever enabled here, never disabled, so manual
            // confirmations stay available after the group is unlocked.
            if (bEnabled == true)
			    m_ConfirmationsGroupBox.Enabled = true;

			m_AcousticTestPassFail.Text = "Not Tested";
			m_AcousticTestPassFail.ForeColor=System.Drawing.Color.Black;
			
			
			m_USBCommsPassFail.Text = "Not Tested";
			m_USBCommsPassFail.ForeColor=System.Drawing.Color.Black;


			m_LoopbackTestPassFail.Text = "Not Tested";
			m_LoopbackTestPassFail.ForeColor=System.Drawing.Color.Black;

			m_GPSTestPassFail.Text = "Not Tested";
			m_GPSTestPassFail.ForeColor=System.Drawing.Color.Black;

			m_BatteryTestPassFail.Text = "Not Tested";
			m_BatteryTestPassFail.ForeColor=System.Drawing.Color.Black;

			m_BlueToothCommsPassFail.Text = "Not Tested";
			m_BlueToothCommsPassFail.ForeColor=System.Drawing.Color.Black;





           
		}
		/// <summary>
		/// Appends a line to the status list in blue, repaints it and scrolls so the newest line is
		/// visible.
		/// </summary>
		private void SetStatusText( string szMsg )
		{
			//Set status list
			this.m_Status.Items.Add(szMsg);			

			m_Status.Items[m_Status.Items.Count-1].ForeColor = 
				System.Drawing.Color.Blue;
			m_Status.RedrawItems( 0, m_Status.Items.Count -1, false );
			m_Status.Items[m_Status.Items.Count-1].EnsureVisible();

		}


		/// <summary>
		/// Handles every received telegram. The branches are tested in a fixed order: serial number
		/// reply, FS, PFL, then every telegram that does not echo "MR:&lt;iWand address&gt;" or
		/// "MR:FAIL", and last the loopback read reply. Follow-up commands are queued for the timer
		/// instead of being sent here.
		/// </summary>
		private void EventHandler( System.Enum eventId, object dataObj )
		{
			// The cast happens before the event id is checked, so every event delivered here must
			// carry a CCommsTelegram.
			CCommsTelegram telegram = (CCommsTelegram)dataObj;
            Match m;


            if( eventId.CompareTo( CMediatorEvent.EVENT_RECEIVED_TELEGRAM ) == 0 )
			{

                // Echo text of the loopback read command, for example "MR:12" when the address box
                // holds "12"; telegrams containing it skip the general branch and are judged as
                // loopback results.
                string szAddr = "MR:" + m_LoopbackTestAddress.Text;

                CParsedDetails parsedDetails = new CParsedDetails();
                parsedDetails.Parse(telegram.m_Text);


                if (regexSN.IsMatch(telegram.m_Text))
                {
                    // Disables the groups while the serial number is processed;
                    // m_SerialNumberTextChanged enables them again if the drawing number is
                    // recognised.
                    EnableControls(false);
                    SetStatusText("Decoded serial number from iWand");
                    m = regexSN.Match(telegram.m_Text);

                    int ssn;
                    // The sub-serial is normalised to three digits, so "SN1234-7" becomes
                    // "1234-007"; if it is not a number, nothing is set and the groups stay
                    // disabled.
                    if (int.TryParse(m.Groups["subserial"].Value, out ssn))
                    {
                        // Set before the text box so that the TextChanged handler, which runs
                        // during the next assignment, sees matching values and takes the
                        // from-iWand path.
                        this.m_szSerialNo = m.Groups["SerialNo"].Value + "-" + ssn.ToString("D3");

                        m_SerialNumber.Text = m.Groups["SerialNo"].Value + "-" + ssn.ToString("D3");

                        // Next step in the chain: request the FS details after the hold-off.
                        m_nHoldOffTick = 1;
                        m_bSendFS = true;
                    }

                }
                else if (parsedDetails.FSCommand != null)
                {

                    // FS reply: shows UID and FL, saves them as tests 1.01 and 1.02, and takes the
                    // address used by the loopback test from it.
                    this.m_UID.Text = (parsedDetails.FSCommand.szUID);
                    this.m_FL.Text = (parsedDetails.FSCommand.szFL);

                    StoreTestResult("1.01", true, 0, parsedDetails.FSCommand.szUID);
                    StoreTestResult("1.02", true, 0, telegram.m_Text);
                    this.m_LoopbackTestAddress.Text = parsedDetails.FSCommand.nAddress.ToString();

                    m_nHoldOffTick = 1;
                    // Queues the DIAG command that follows FS.
                    m_bSendDIAGOn = true;


                }
                else if ( parsedDetails.PFLCommand != null)
                {

                    // PFL reply, from the PicLock Set buttons: only refreshes UID and FL and saves
                    // no result.
                    this.m_UID.Text = (parsedDetails.PFLCommand.szUID);
                    this.m_FL.Text = (parsedDetails.PFLCommand.szFL);

                }

                else if (!telegram.m_Text.Contains(szAddr) &&
                        !telegram.m_Text.Contains("MR:FAIL"))
                {
                    // General branch: telegrams that do not echo the loopback read are matched
                    // against the test replies in the order below; anything else is ignored.
                    if (parsedDetails.DISCCommand != null)
                    {
                        // Discovery reply: a found unit's address becomes the target of the ALS
                        // command queued next; test 2.01 passes here and 2.02 is decided by the
                        // ALS reply.
                        if (parsedDetails.DISCCommand.bUnitDiscovered)
                        {
                            this.m_AcousticTestAddress.Text = (parsedDetails.DISCCommand.szDiscoveredAddress);
                            StoreTestResult("2.01", true, 0, telegram.m_Text);

                            m_nHoldOffTick = 1;
                            m_bSendALS = true;
                        }
                        else
                        {
                            if (MessageBox.Show("Acoustic test failed (discovery), try again?", "Confirm", MessageBoxButtons.YesNoCancel)
                                            == DialogResult.Yes)
                            {
                                // Retry resends the discovery telegram at once; No and Cancel both
                                // record the failure.
                                m_AcousticTestClick(null, null);
                            }
                            else
                            {
                                m_AcousticTestPassFail.Text = "FAIL";
                                m_AcousticTestPassFail.ForeColor = System.Drawing.Color.Red;

                                StoreTestResult("2.01", false, 0, telegram.m_Text);

                            }



                        }

                    }
                    else
                    if (parsedDetails.ALSCommand != null)
                    {

                        // ALS reply: a telemetry error offers a retry that requeues ALS with the
                        // same address; otherwise the acoustic test passes as 2.02.
                        if (parsedDetails.ALSCommand.bTelemError == true)
                        {
                            if (MessageBox.Show("Acoustic test failed (ALS), try again?", "Confirm", MessageBoxButtons.YesNoCancel)
                                                        == DialogResult.Yes)
                            {
                                m_nHoldOffTick = 1;
                                m_bSendALS = true;

                            }
                            else
                            {

                                m_AcousticTestPassFail.Text = "FAIL";
                                m_AcousticTestPassFail.ForeColor = System.Drawing.Color.Red;
                                StoreTestResult("2.02", false, 0, telegram.m_Text);


                            }



                        }
                        else
                        {
                            m_AcousticTestPassFail.Text = "PASS";
                            m_AcousticTestPassFail.ForeColor = System.Drawing.Color.Green;
                            StoreTestResult("2.02", true, 0, telegram.m_Text);

                        }
                    }

                    else
                    if (telegram.m_Text.Contains("PFL") )
                    {
                        // Text containing "PFL" that the parser did not decode only produces a
                        // status line.
                        SetStatusText("Decoded PFL ");
                    }
                    else
                    if (telegram.m_Text.Contains("TEST:50"))
                    {
                        // Self-test report: the detailed "TEST<n>;…" entries are parsed in
                        // ParseTestResult.
                        ParseTestResult(telegram.m_Text);
                    }
                    else
                    if (telegram.m_Text.Contains("SID:120;USB"))
                    {
                        // USB reply came back: the test passes and its countdown is zeroed so the
                        // timer does not fail it later.
                        StoreTestResult("4.01", true, 0, "USB Passed");
                        m_USBCommsPassFail.Text = "PASS";
                        m_USBCommsPassFail.ForeColor = System.Drawing.Color.Green;

                        m_USBCommsCount = 0;

                    }
                    else
                    if (telegram.m_Text.Contains("WAND:"))
                    {
                        // Any telegram containing "WAND:" here counts as the init reply and zeroes
                        // its countdown.
                        m_InitiWandPassFail.Text = "PASS";
                        m_InitiWandPassFail.ForeColor = System.Drawing.Color.Green;
                        StoreTestResult("6.01", true, 0, telegram.m_Text);
                        m_iWandInitCount = 0;
                    }


                }
                else
                if (!telegram.m_Text.Contains("R0") &&
                    !telegram.m_Text.Contains("FAIL") )
                {
                    // Loopback read echo: it passes only if the reply contains neither "R0" nor
                    // "FAIL"; in both outcomes LBK:0 is queued so the unit leaves loopback mode.
                    m_LoopbackTestPassFail.Text = "PASS";
                    m_LoopbackTestPassFail.ForeColor = System.Drawing.Color.Green;
                    StoreTestResult("2.03", true, 0, telegram.m_Text);

                    m_nHoldOffTick = 1;
                    m_bSendLBKOff = true;

                }
                else
                {
                    // Yes reruns the whole loopback sequence; No or Cancel records 2.03 as failed.
                    if (MessageBox.Show("Acoustic Loopback test failed, try again?", "Confirm", MessageBoxButtons.YesNoCancel)
                                == DialogResult.Yes)
                    {
                        m_LoopbackTestClick(null, null);

                    }
                    else
                    {
                        m_LoopbackTestPassFail.Text = "FAIL";
                        m_LoopbackTestPassFail.ForeColor = System.Drawing.Color.Red;
                        StoreTestResult("2.03", false, 0, telegram.m_Text);

                        m_nHoldOffTick = 1;
                        m_bSendLBKOff = true;

                    }
                }
            }
				
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.m_UpdateMPDB = new System.Windows.Forms.CheckBox();
            this.label16 = new System.Windows.Forms.Label();
            this.m_User = new System.Windows.Forms.TextBox();
            this.m_TPText = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.m_GetSerialNumber = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.m_DrawingNo = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_SerialNumber = new System.Windows.Forms.TextBox();
            this.m_PicLockLow = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.m_PicLockHigh = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.m_PicLockLowSet = new System.Windows.Forms.Button();
            this.m_PicLockHighSet = new System.Windows.Forms.Button();
            this.m_Status = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_SetupGroupBox = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.m_FL = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.m_UID = new System.Windows.Forms.TextBox();
            this.m_Timer = new System.Windows.Forms.Timer(this.components);
            this.m_TestGroupBox = new System.Windows.Forms.GroupBox();
            this.m_InitiWandPassFail = new System.Windows.Forms.Label();
            this.m_InitiWand = new System.Windows.Forms.Button();
            this.m_BlueToothCommsPassFail = new System.Windows.Forms.Label();
            this.m_BlueTooth = new System.Windows.Forms.Button();
            this.m_USBCommsPassFail = new System.Windows.Forms.Label();
            this.m_USBComms = new System.Windows.Forms.Button();
            this.m_SeflTestPassFail = new System.Windows.Forms.Label();
            this.m_SeflTest = new System.Windows.Forms.Button();
            this.m_LoopbackTestPassFail = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.m_LoopbackTestAddress = new System.Windows.Forms.TextBox();
            this.m_LoopbackTest = new System.Windows.Forms.Button();
            this.m_AcousticTestPassFail = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.m_AcousticTestAddress = new System.Windows.Forms.TextBox();
            this.m_AcousticTest = new System.Windows.Forms.Button();
            this.m_GPSTest = new System.Windows.Forms.Button();
            this.m_ConfirmationsGroupBox = new System.Windows.Forms.GroupBox();
            this.m_PostAssemblyPassFail = new System.Windows.Forms.Label();
            this.m_PostAssembly = new System.Windows.Forms.Button();
            this.m_BatteryTestPassFail = new System.Windows.Forms.Label();
            this.m_BatteryTest = new System.Windows.Forms.Button();
            this.m_GPSTestPassFail = new System.Windows.Forms.Label();
            this.m_CurrentTestsGroupBox = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.m_CurrentTestsUpdate = new System.Windows.Forms.Button();
            this.m_CurrentPoweredDownPassFail = new System.Windows.Forms.Label();
            this.m_CurrentScreenOnPassFail = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.m_CurrentPoweredDown = new System.Windows.Forms.NumericUpDown();
            this.label40 = new System.Windows.Forms.Label();
            this.m_CurrentScreenOn = new System.Windows.Forms.NumericUpDown();
            this.groupBox1.SuspendLayout();
            this.m_SetupGroupBox.SuspendLayout();
            this.m_TestGroupBox.SuspendLayout();
            this.m_ConfirmationsGroupBox.SuspendLayout();
            this.m_CurrentTestsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_CurrentPoweredDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_CurrentScreenOn)).BeginInit();
            this.SuspendLayout();
            // 
            // m_UpdateMPDB
            // 
            this.m_UpdateMPDB.AutoSize = true;
            this.m_UpdateMPDB.Checked = true;
            this.m_UpdateMPDB.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_UpdateMPDB.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_UpdateMPDB.Location = new System.Drawing.Point(331, 57);
            this.m_UpdateMPDB.Name = "m_UpdateMPDB";
            this.m_UpdateMPDB.Size = new System.Drawing.Size(131, 24);
            this.m_UpdateMPDB.TabIndex = 26;
            this.m_UpdateMPDB.Text = "Update MPDB";
            this.m_UpdateMPDB.UseVisualStyleBackColor = true;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label16.Location = new System.Drawing.Point(326, 25);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(43, 20);
            this.label16.TabIndex = 25;
            this.label16.Text = "User";
            // 
            // m_User
            // 
            this.m_User.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.m_User.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_User.Location = new System.Drawing.Point(408, 22);
            this.m_User.MaxLength = 3;
            this.m_User.Name = "m_User";
            this.m_User.Size = new System.Drawing.Size(48, 26);
            this.m_User.TabIndex = 1;
            this.m_User.TextChanged += new System.EventHandler(this.m_UserTextChanged);
            // 
            // m_TPText
            // 
            this.m_TPText.Enabled = false;
            this.m_TPText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_TPText.Location = new System.Drawing.Point(603, 51);
            this.m_TPText.Name = "m_TPText";
            this.m_TPText.ReadOnly = true;
            this.m_TPText.Size = new System.Drawing.Size(156, 26);
            this.m_TPText.TabIndex = 23;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label15.Location = new System.Drawing.Point(470, 54);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(117, 20);
            this.label15.TabIndex = 22;
            this.label15.Text = "Test Procedure";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(14, 65);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(22, 16);
            this.label3.TabIndex = 21;
            this.label3.Text = "Or";
            // 
            // m_GetSerialNumber
            // 
            this.m_GetSerialNumber.Enabled = false;
            this.m_GetSerialNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_GetSerialNumber.Location = new System.Drawing.Point(40, 57);
            this.m_GetSerialNumber.Name = "m_GetSerialNumber";
            this.m_GetSerialNumber.Size = new System.Drawing.Size(257, 28);
            this.m_GetSerialNumber.TabIndex = 20;
            this.m_GetSerialNumber.Text = "Get Serial Number From iWand";
            this.m_GetSerialNumber.UseVisualStyleBackColor = true;
            this.m_GetSerialNumber.Click += new System.EventHandler(this.m_GetSerialNumberClick);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(470, 25);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(127, 20);
            this.label2.TabIndex = 19;
            this.label2.Text = "Drawing Number";
            // 
            // m_DrawingNo
            // 
            this.m_DrawingNo.Enabled = false;
            this.m_DrawingNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_DrawingNo.Location = new System.Drawing.Point(603, 22);
            this.m_DrawingNo.Name = "m_DrawingNo";
            this.m_DrawingNo.ReadOnly = true;
            this.m_DrawingNo.Size = new System.Drawing.Size(156, 26);
            this.m_DrawingNo.TabIndex = 18;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(13, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(109, 20);
            this.label1.TabIndex = 17;
            this.label1.Text = "Serial Number";
            // 
            // m_SerialNumber
            // 
            this.m_SerialNumber.Enabled = false;
            this.m_SerialNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_SerialNumber.Location = new System.Drawing.Point(128, 25);
            this.m_SerialNumber.Name = "m_SerialNumber";
            this.m_SerialNumber.Size = new System.Drawing.Size(169, 26);
            this.m_SerialNumber.TabIndex = 2;
            this.m_SerialNumber.TextChanged += new System.EventHandler(this.m_SerialNumberTextChanged);
            // 
            // m_PicLockLow
            // 
            this.m_PicLockLow.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_PicLockLow.Location = new System.Drawing.Point(162, 55);
            this.m_PicLockLow.Name = "m_PicLockLow";
            this.m_PicLockLow.Size = new System.Drawing.Size(182, 26);
            this.m_PicLockLow.TabIndex = 27;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(15, 58);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(133, 20);
            this.label4.TabIndex = 28;
            this.label4.Text = "PicLock Low Byte";
            // 
            // m_PicLockHigh
            // 
            this.m_PicLockHigh.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_PicLockHigh.Location = new System.Drawing.Point(162, 87);
            this.m_PicLockHigh.Name = "m_PicLockHigh";
            this.m_PicLockHigh.Size = new System.Drawing.Size(182, 26);
            this.m_PicLockHigh.TabIndex = 29;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(15, 90);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(137, 20);
            this.label5.TabIndex = 30;
            this.label5.Text = "PicLock High Byte";
            // 
            // m_PicLockLowSet
            // 
            this.m_PicLockLowSet.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_PicLockLowSet.Location = new System.Drawing.Point(350, 55);
            this.m_PicLockLowSet.Name = "m_PicLockLowSet";
            this.m_PicLockLowSet.Size = new System.Drawing.Size(60, 28);
            this.m_PicLockLowSet.TabIndex = 3;
            this.m_PicLockLowSet.Text = "Set";
            this.m_PicLockLowSet.UseVisualStyleBackColor = true;
            this.m_PicLockLowSet.Click += new System.EventHandler(this.m_PicLockLowSetClick);
            // 
            // m_PicLockHighSet
            // 
            this.m_PicLockHighSet.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_PicLockHighSet.Location = new System.Drawing.Point(350, 85);
            this.m_PicLockHighSet.Name = "m_PicLockHighSet";
            this.m_PicLockHighSet.Size = new System.Drawing.Size(60, 28);
            this.m_PicLockHighSet.TabIndex = 4;
            this.m_PicLockHighSet.Text = "Set";
            this.m_PicLockHighSet.UseVisualStyleBackColor = true;
            this.m_PicLockHighSet.Click += new System.EventHandler(this.m_PicLockHighSetClick);
            // 
            // m_Status
            // 
            this.m_Status.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.m_Status.AutoArrange = false;
            this.m_Status.BackColor = System.Drawing.SystemColors.Info;
            this.m_Status.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.m_Status.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_Status.GridLines = true;
            this.m_Status.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_Status.Location = new System.Drawing.Point(12, 508);
            this.m_Status.Name = "m_Status";
            this.m_Status.ShowGroups = false;
            this.m_Status.Size = new System.Drawing.Size(765, 92);
            this.m_Status.TabIndex = 33;
            this.m_Status.TileSize = new System.Drawing.Size(10, 35);
            this.m_Status.UseCompatibleStateImageBehavior = false;
            this.m_Status.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Program Status";
            this.columnHeader1.Width = 700;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_SerialNumber);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.m_GetSerialNumber);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.m_User);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.m_UpdateMPDB);
            this.groupBox1.Controls.Add(this.m_DrawingNo);
            this.groupBox1.Controls.Add(this.m_TPText);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(765, 100);
            this.groupBox1.TabIndex = 34;
            this.groupBox1.TabStop = false;
            // 
            // m_SetupGroupBox
            // 
            this.m_SetupGroupBox.Controls.Add(this.label7);
            this.m_SetupGroupBox.Controls.Add(this.m_FL);
            this.m_SetupGroupBox.Controls.Add(this.label6);
            this.m_SetupGroupBox.Controls.Add(this.m_UID);
            this.m_SetupGroupBox.Controls.Add(this.m_PicLockLow);
            this.m_SetupGroupBox.Controls.Add(this.label4);
            this.m_SetupGroupBox.Controls.Add(this.m_PicLockHigh);
            this.m_SetupGroupBox.Controls.Add(this.m_PicLockHighSet);
            this.m_SetupGroupBox.Controls.Add(this.label5);
            this.m_SetupGroupBox.Controls.Add(this.m_PicLockLowSet);
            this.m_SetupGroupBox.Enabled = false;
            this.m_SetupGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_SetupGroupBox.Location = new System.Drawing.Point(12, 114);
            this.m_SetupGroupBox.Name = "m_SetupGroupBox";
            this.m_SetupGroupBox.Size = new System.Drawing.Size(420, 124);
            this.m_SetupGroupBox.TabIndex = 35;
            this.m_SetupGroupBox.TabStop = false;
            this.m_SetupGroupBox.Text = "Setup";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(239, 26);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(28, 20);
            this.label7.TabIndex = 36;
            this.label7.Text = "FL";
            // 
            // m_FL
            // 
            this.m_FL.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_FL.Location = new System.Drawing.Point(273, 23);
            this.m_FL.Name = "m_FL";
            this.m_FL.ReadOnly = true;
            this.m_FL.Size = new System.Drawing.Size(71, 26);
            this.m_FL.TabIndex = 35;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(19, 26);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(38, 20);
            this.label6.TabIndex = 34;
            this.label6.Text = "UID";
            // 
            // m_UID
            // 
            this.m_UID.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_UID.Location = new System.Drawing.Point(162, 23);
            this.m_UID.Name = "m_UID";
            this.m_UID.ReadOnly = true;
            this.m_UID.Size = new System.Drawing.Size(62, 26);
            this.m_UID.TabIndex = 33;
            // 
            // m_Timer
            // 
            this.m_Timer.Enabled = true;
            this.m_Timer.Interval = 1000;
            this.m_Timer.Tick += new System.EventHandler(this.m_TimerTick);
            // 
            // m_TestGroupBox
            // 
            this.m_TestGroupBox.Controls.Add(this.m_InitiWandPassFail);
            this.m_TestGroupBox.Controls.Add(this.m_InitiWand);
            this.m_TestGroupBox.Controls.Add(this.m_BlueToothCommsPassFail);
            this.m_TestGroupBox.Controls.Add(this.m_BlueTooth);
            this.m_TestGroupBox.Controls.Add(this.m_USBCommsPassFail);
            this.m_TestGroupBox.Controls.Add(this.m_USBComms);
            this.m_TestGroupBox.Controls.Add(this.m_SeflTestPassFail);
            this.m_TestGroupBox.Controls.Add(this.m_SeflTest);
            this.m_TestGroupBox.Controls.Add(this.m_LoopbackTestPassFail);
            this.m_TestGroupBox.Controls.Add(this.label10);
            this.m_TestGroupBox.Controls.Add(this.m_LoopbackTestAddress);
            this.m_TestGroupBox.Controls.Add(this.m_LoopbackTest);
            this.m_TestGroupBox.Controls.Add(this.m_AcousticTestPassFail);
            this.m_TestGroupBox.Controls.Add(this.label8);
            this.m_TestGroupBox.Controls.Add(this.m_AcousticTestAddress);
            this.m_TestGroupBox.Controls.Add(this.m_AcousticTest);
            this.m_TestGroupBox.Enabled = false;
            this.m_TestGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_TestGroupBox.Location = new System.Drawing.Point(12, 244);
            this.m_TestGroupBox.Name = "m_TestGroupBox";
            this.m_TestGroupBox.Size = new System.Drawing.Size(420, 232);
            this.m_TestGroupBox.TabIndex = 36;
            this.m_TestGroupBox.TabStop = false;
            this.m_TestGroupBox.Text = "Test";
            // 
            // m_InitiWandPassFail
            // 
            this.m_InitiWandPassFail.AutoSize = true;
            this.m_InitiWandPassFail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_InitiWandPassFail.Location = new System.Drawing.Point(306, 164);
            this.m_InitiWandPassFail.Name = "m_InitiWandPassFail";
            this.m_InitiWandPassFail.Size = new System.Drawing.Size(87, 20);
            this.m_InitiWandPassFail.TabIndex = 50;
            this.m_InitiWandPassFail.Text = "Not Tested";
            // 
            // m_InitiWand
            // 
            this.m_InitiWand.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_InitiWand.Location = new System.Drawing.Point(6, 164);
            this.m_InitiWand.Name = "m_InitiWand";
            this.m_InitiWand.Size = new System.Drawing.Size(123, 28);
            this.m_InitiWand.TabIndex = 49;
            this.m_InitiWand.Text = "Init iWand";
            this.m_InitiWand.UseVisualStyleBackColor = true;
            this.m_InitiWand.Click += new System.EventHandler(this.m_InitiWandClick);
            // 
            // m_BlueToothCommsPassFail
            // 
            this.m_BlueToothCommsPassFail.AutoSize = true;
            this.m_BlueToothCommsPassFail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_BlueToothCommsPassFail.Location = new System.Drawing.Point(306, 198);
            this.m_BlueToothCommsPassFail.Name = "m_BlueToothCommsPassFail";
            this.m_BlueToothCommsPassFail.Size = new System.Drawing.Size(87, 20);
            this.m_BlueToothCommsPassFail.TabIndex = 48;
            this.m_BlueToothCommsPassFail.Text = "Not Tested";
            // 
            // m_BlueTooth
            // 
            this.m_BlueTooth.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_BlueTooth.Location = new System.Drawing.Point(6, 198);
            this.m_BlueTooth.Name = "m_BlueTooth";
            this.m_BlueTooth.Size = new System.Drawing.Size(123, 28);
            this.m_BlueTooth.TabIndex = 9;
            this.m_BlueTooth.Text = "Test Bluetooth";
            this.m_BlueTooth.UseVisualStyleBackColor = true;
            this.m_BlueTooth.Click += new System.EventHandler(this.m_BlueToothClick);
            // 
            // m_USBCommsPassFail
            // 
            this.m_USBCommsPassFail.AutoSize = true;
            this.m_USBCommsPassFail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_USBCommsPassFail.Location = new System.Drawing.Point(306, 131);
            this.m_USBCommsPassFail.Name = "m_USBCommsPassFail";
            this.m_USBCommsPassFail.Size = new System.Drawing.Size(87, 20);
            this.m_USBCommsPassFail.TabIndex = 46;
            this.m_USBCommsPassFail.Text = "Not Tested";
            // 
            // m_USBComms
            // 
            this.m_USBComms.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_USBComms.Location = new System.Drawing.Point(6, 131);
            this.m_USBComms.Name = "m_USBComms";
            this.m_USBComms.Size = new System.Drawing.Size(123, 28);
            this.m_USBComms.TabIndex = 8;
            this.m_USBComms.Text = "Test USB";
            this.m_USBComms.UseVisualStyleBackColor = true;
            this.m_USBComms.Click += new System.EventHandler(this.m_USBCommsClick);
            // 
            // m_SeflTestPassFail
            // 
            this.m_SeflTestPassFail.AutoSize = true;
            this.m_SeflTestPassFail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_SeflTestPassFail.Location = new System.Drawing.Point(306, 101);
            this.m_SeflTestPassFail.Name = "m_SeflTestPassFail";
            this.m_SeflTestPassFail.Size = new System.Drawing.Size(87, 20);
            this.m_SeflTestPassFail.TabIndex = 44;
            this.m_SeflTestPassFail.Text = "Not Tested";
            // 
            // m_SeflTest
            // 
            this.m_SeflTest.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_SeflTest.Location = new System.Drawing.Point(6, 97);
            this.m_SeflTest.Name = "m_SeflTest";
            this.m_SeflTest.Size = new System.Drawing.Size(123, 28);
            this.m_SeflTest.TabIndex = 7;
            this.m_SeflTest.Text = "Self Test";
            this.m_SeflTest.UseVisualStyleBackColor = true;
            this.m_SeflTest.Click += new System.EventHandler(this.m_SeflTestClick);
            // 
            // m_LoopbackTestPassFail
            // 
            this.m_LoopbackTestPassFail.AutoSize = true;
            this.m_LoopbackTestPassFail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_LoopbackTestPassFail.Location = new System.Drawing.Point(306, 67);
            this.m_LoopbackTestPassFail.Name = "m_LoopbackTestPassFail";
            this.m_LoopbackTestPassFail.Size = new System.Drawing.Size(87, 20);
            this.m_LoopbackTestPassFail.TabIndex = 40;
            this.m_LoopbackTestPassFail.Text = "Not Tested";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(135, 66);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(121, 20);
            this.label10.TabIndex = 39;
            this.label10.Text = "iWand Address ";
            // 
            // m_LoopbackTestAddress
            // 
            this.m_LoopbackTestAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_LoopbackTestAddress.Location = new System.Drawing.Point(259, 63);
            this.m_LoopbackTestAddress.Name = "m_LoopbackTestAddress";
            this.m_LoopbackTestAddress.ReadOnly = true;
            this.m_LoopbackTestAddress.Size = new System.Drawing.Size(41, 26);
            this.m_LoopbackTestAddress.TabIndex = 38;
            this.m_LoopbackTestAddress.Text = "xxxx";
            // 
            // m_LoopbackTest
            // 
            this.m_LoopbackTest.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_LoopbackTest.Location = new System.Drawing.Point(6, 63);
            this.m_LoopbackTest.Name = "m_LoopbackTest";
            this.m_LoopbackTest.Size = new System.Drawing.Size(123, 28);
            this.m_LoopbackTest.TabIndex = 6;
            this.m_LoopbackTest.Text = "Loopback Test";
            this.m_LoopbackTest.UseVisualStyleBackColor = true;
            this.m_LoopbackTest.Click += new System.EventHandler(this.m_LoopbackTestClick);
            // 
            // m_AcousticTestPassFail
            // 
            this.m_AcousticTestPassFail.AutoSize = true;
            this.m_AcousticTestPassFail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_AcousticTestPassFail.Location = new System.Drawing.Point(306, 33);
            this.m_AcousticTestPassFail.Name = "m_AcousticTestPassFail";
            this.m_AcousticTestPassFail.Size = new System.Drawing.Size(87, 20);
            this.m_AcousticTestPassFail.TabIndex = 36;
            this.m_AcousticTestPassFail.Text = "Not Tested";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(135, 32);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(118, 20);
            this.label8.TabIndex = 35;
            this.label8.Text = "WBv2 Address ";
            // 
            // m_AcousticTestAddress
            // 
            this.m_AcousticTestAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_AcousticTestAddress.Location = new System.Drawing.Point(259, 29);
            this.m_AcousticTestAddress.Name = "m_AcousticTestAddress";
            this.m_AcousticTestAddress.ReadOnly = true;
            this.m_AcousticTestAddress.Size = new System.Drawing.Size(41, 26);
            this.m_AcousticTestAddress.TabIndex = 33;
            this.m_AcousticTestAddress.Text = "xxxx";
            // 
            // m_AcousticTest
            // 
            this.m_AcousticTest.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_AcousticTest.Location = new System.Drawing.Point(6, 29);
            this.m_AcousticTest.Name = "m_AcousticTest";
            this.m_AcousticTest.Size = new System.Drawing.Size(123, 28);
            this.m_AcousticTest.TabIndex = 5;
            this.m_AcousticTest.Text = "Acoustic Test";
            this.m_AcousticTest.UseVisualStyleBackColor = true;
            this.m_AcousticTest.Click += new System.EventHandler(this.m_AcousticTestClick);
            // 
            // m_GPSTest
            // 
            this.m_GPSTest.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_GPSTest.Location = new System.Drawing.Point(6, 25);
            this.m_GPSTest.Name = "m_GPSTest";
            this.m_GPSTest.Size = new System.Drawing.Size(154, 28);
            this.m_GPSTest.TabIndex = 10;
            this.m_GPSTest.Text = "GPS Test";
            this.m_GPSTest.UseVisualStyleBackColor = true;
            this.m_GPSTest.Click += new System.EventHandler(this.m_GPSTestClick);
            // 
            // m_ConfirmationsGroupBox
            // 
            this.m_ConfirmationsGroupBox.Controls.Add(this.m_PostAssemblyPassFail);
            this.m_ConfirmationsGroupBox.Controls.Add(this.m_PostAssembly);
            this.m_ConfirmationsGroupBox.Controls.Add(this.m_BatteryTestPassFail);
            this.m_ConfirmationsGroupBox.Controls.Add(this.m_BatteryTest);
            this.m_ConfirmationsGroupBox.Controls.Add(this.m_GPSTestPassFail);
            this.m_ConfirmationsGroupBox.Controls.Add(this.m_GPSTest);
            this.m_ConfirmationsGroupBox.Enabled = false;
            this.m_ConfirmationsGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_ConfirmationsGroupBox.Location = new System.Drawing.Point(449, 259);
            this.m_ConfirmationsGroupBox.Name = "m_ConfirmationsGroupBox";
            this.m_ConfirmationsGroupBox.Size = new System.Drawing.Size(328, 144);
            this.m_ConfirmationsGroupBox.TabIndex = 38;
            this.m_ConfirmationsGroupBox.TabStop = false;
            this.m_ConfirmationsGroupBox.Text = "Test Confirmations";
            // 
            // m_PostAssemblyPassFail
            // 
            this.m_PostAssemblyPassFail.AutoSize = true;
            this.m_PostAssemblyPassFail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_PostAssemblyPassFail.Location = new System.Drawing.Point(208, 112);
            this.m_PostAssemblyPassFail.Name = "m_PostAssemblyPassFail";
            this.m_PostAssemblyPassFail.Size = new System.Drawing.Size(87, 20);
            this.m_PostAssemblyPassFail.TabIndex = 43;
            this.m_PostAssemblyPassFail.Text = "Not Tested";
            // 
            // m_PostAssembly
            // 
            this.m_PostAssembly.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_PostAssembly.Location = new System.Drawing.Point(6, 108);
            this.m_PostAssembly.Name = "m_PostAssembly";
            this.m_PostAssembly.Size = new System.Drawing.Size(154, 28);
            this.m_PostAssembly.TabIndex = 42;
            this.m_PostAssembly.Text = "Post assembly";
            this.m_PostAssembly.UseVisualStyleBackColor = true;
            this.m_PostAssembly.Click += new System.EventHandler(this.m_PostAssemblyClick);
            // 
            // m_BatteryTestPassFail
            // 
            this.m_BatteryTestPassFail.AutoSize = true;
            this.m_BatteryTestPassFail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_BatteryTestPassFail.Location = new System.Drawing.Point(208, 63);
            this.m_BatteryTestPassFail.Name = "m_BatteryTestPassFail";
            this.m_BatteryTestPassFail.Size = new System.Drawing.Size(87, 20);
            this.m_BatteryTestPassFail.TabIndex = 41;
            this.m_BatteryTestPassFail.Text = "Not Tested";
            // 
            // m_BatteryTest
            // 
            this.m_BatteryTest.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_BatteryTest.Location = new System.Drawing.Point(6, 59);
            this.m_BatteryTest.Name = "m_BatteryTest";
            this.m_BatteryTest.Size = new System.Drawing.Size(154, 28);
            this.m_BatteryTest.TabIndex = 11;
            this.m_BatteryTest.Text = "Battery Test";
            this.m_BatteryTest.UseVisualStyleBackColor = true;
            this.m_BatteryTest.Click += new System.EventHandler(this.m_BatteryTestClick);
            // 
            // m_GPSTestPassFail
            // 
            this.m_GPSTestPassFail.AutoSize = true;
            this.m_GPSTestPassFail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_GPSTestPassFail.Location = new System.Drawing.Point(208, 29);
            this.m_GPSTestPassFail.Name = "m_GPSTestPassFail";
            this.m_GPSTestPassFail.Size = new System.Drawing.Size(87, 20);
            this.m_GPSTestPassFail.TabIndex = 39;
            this.m_GPSTestPassFail.Text = "Not Tested";
            // 
            // m_CurrentTestsGroupBox
            // 
            this.m_CurrentTestsGroupBox.Controls.Add(this.label9);
            this.m_CurrentTestsGroupBox.Controls.Add(this.m_CurrentTestsUpdate);
            this.m_CurrentTestsGroupBox.Controls.Add(this.m_CurrentPoweredDownPassFail);
            this.m_CurrentTestsGroupBox.Controls.Add(this.m_CurrentScreenOnPassFail);
            this.m_CurrentTestsGroupBox.Controls.Add(this.label12);
            this.m_CurrentTestsGroupBox.Controls.Add(this.label11);
            this.m_CurrentTestsGroupBox.Controls.Add(this.m_CurrentPoweredDown);
            this.m_CurrentTestsGroupBox.Controls.Add(this.label40);
            this.m_CurrentTestsGroupBox.Controls.Add(this.m_CurrentScreenOn);
            this.m_CurrentTestsGroupBox.Enabled = false;
            this.m_CurrentTestsGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_CurrentTestsGroupBox.Location = new System.Drawing.Point(455, 118);
            this.m_CurrentTestsGroupBox.Name = "m_CurrentTestsGroupBox";
            this.m_CurrentTestsGroupBox.Size = new System.Drawing.Size(328, 124);
            this.m_CurrentTestsGroupBox.TabIndex = 39;
            this.m_CurrentTestsGroupBox.TabStop = false;
            this.m_CurrentTestsGroupBox.Text = "Current Tests";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(198, 69);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(20, 13);
            this.label9.TabIndex = 50;
            this.label9.Text = "uA";
            // 
            // m_CurrentTestsUpdate
            // 
            this.m_CurrentTestsUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_CurrentTestsUpdate.Location = new System.Drawing.Point(6, 92);
            this.m_CurrentTestsUpdate.Name = "m_CurrentTestsUpdate";
            this.m_CurrentTestsUpdate.Size = new System.Drawing.Size(318, 28);
            this.m_CurrentTestsUpdate.TabIndex = 40;
            this.m_CurrentTestsUpdate.Text = "Update";
            this.m_CurrentTestsUpdate.UseVisualStyleBackColor = true;
            this.m_CurrentTestsUpdate.Click += new System.EventHandler(this.m_CurrentTestsUpdateClick);
            // 
            // m_CurrentPoweredDownPassFail
            // 
            this.m_CurrentPoweredDownPassFail.AutoSize = true;
            this.m_CurrentPoweredDownPassFail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_CurrentPoweredDownPassFail.Location = new System.Drawing.Point(229, 65);
            this.m_CurrentPoweredDownPassFail.Name = "m_CurrentPoweredDownPassFail";
            this.m_CurrentPoweredDownPassFail.Size = new System.Drawing.Size(87, 20);
            this.m_CurrentPoweredDownPassFail.TabIndex = 49;
            this.m_CurrentPoweredDownPassFail.Text = "Not Tested";
            // 
            // m_CurrentScreenOnPassFail
            // 
            this.m_CurrentScreenOnPassFail.AutoSize = true;
            this.m_CurrentScreenOnPassFail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_CurrentScreenOnPassFail.Location = new System.Drawing.Point(229, 37);
            this.m_CurrentScreenOnPassFail.Name = "m_CurrentScreenOnPassFail";
            this.m_CurrentScreenOnPassFail.Size = new System.Drawing.Size(87, 20);
            this.m_CurrentScreenOnPassFail.TabIndex = 40;
            this.m_CurrentScreenOnPassFail.Text = "Not Tested";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(6, 64);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(116, 20);
            this.label12.TabIndex = 48;
            this.label12.Text = "Powered Down";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(6, 37);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(85, 20);
            this.label11.TabIndex = 47;
            this.label11.Text = "Screen On";
            // 
            // m_CurrentPoweredDown
            // 
            this.m_CurrentPoweredDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.m_CurrentPoweredDown.Location = new System.Drawing.Point(128, 62);
            this.m_CurrentPoweredDown.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.m_CurrentPoweredDown.Name = "m_CurrentPoweredDown";
            this.m_CurrentPoweredDown.Size = new System.Drawing.Size(64, 26);
            this.m_CurrentPoweredDown.TabIndex = 45;
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label40.Location = new System.Drawing.Point(198, 42);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(22, 13);
            this.label40.TabIndex = 44;
            this.label40.Text = "mA";
            // 
            // m_CurrentScreenOn
            // 
            this.m_CurrentScreenOn.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.m_CurrentScreenOn.Location = new System.Drawing.Point(128, 35);
            this.m_CurrentScreenOn.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.m_CurrentScreenOn.Name = "m_CurrentScreenOn";
            this.m_CurrentScreenOn.Size = new System.Drawing.Size(64, 26);
            this.m_CurrentScreenOn.TabIndex = 43;
            // 
            // CiWandBenchTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 612);
            this.Controls.Add(this.m_CurrentTestsGroupBox);
            this.Controls.Add(this.m_ConfirmationsGroupBox);
            this.Controls.Add(this.m_TestGroupBox);
            this.Controls.Add(this.m_SetupGroupBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_Status);
            this.Name = "CiWandBenchTest";
            this.Text = "iWand Bench Test";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.m_SetupGroupBox.ResumeLayout(false);
            this.m_SetupGroupBox.PerformLayout();
            this.m_TestGroupBox.ResumeLayout(false);
            this.m_TestGroupBox.PerformLayout();
            this.m_ConfirmationsGroupBox.ResumeLayout(false);
            this.m_ConfirmationsGroupBox.PerformLayout();
            this.m_CurrentTestsGroupBox.ResumeLayout(false);
            this.m_CurrentTestsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_CurrentPoweredDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_CurrentScreenOn)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
  
        /// <summary>
        /// Runs on every change of the serial number box, including the assignments from
        /// EventHandler and m_GetSerialNumberClick. It looks up the drawing number, chooses the
        /// from-iWand or typed-in path, and loads the results table used by StoreTestResult.
        /// </summary>
        private void m_SerialNumberTextChanged(object sender, System.EventArgs e)
        {

            // Greedy groups split at the last '-' followed by a digit: "1234-007" gives "1234" and
            // "007", and "12-34-56" gives "12-34" and "56".
            Regex r = new Regex(@"(?<SerialNo>\d.*)-(?<subserial>\d.*)", RegexOptions.CultureInvariant | RegexOptions.Compiled);
            if (r.IsMatch(m_SerialNumber.Text))
            {
                Match m = r.Match(m_SerialNumber.Text);

                if (m_MPDB != null)
                {
                    // Without a database connection m_szDrawingNo keeps its earlier value, the
                    // "xx" placeholder at first, so the typed-in path runs and no group is
                    // unlocked.
                    if (m_MPDB.IsConnectedToDataBase())
                        m_MPDB.FindAssembly(m_SerialNumber.Text,
                                                out m_szDrawingNo);
                }
                
                // An empty drawing number means the assembly was not found; the test procedure is
                // then not loaded either.
                if (m_szDrawingNo == "")
                    m_DrawingNo.Text = "Unknown";
                else
                {
                    // From-iWand path: EventHandler has already set m_szSerialNo to this text, so
                    // the full set of control groups is enabled for this drawing family.
                    if (m_szDrawingNo.Contains("8315-000") && m_szSerialNo == m_SerialNumber.Text)
                    { // We got the serial number from the iwand
                        m_DrawingNo.Text = m_szDrawingNo;

                        m_TPText.Text = "BT-8315-000-01";


                        this.EnableControls(true);

                        m_szTestProcedureNo = m_TPText.Text;
                        m_szSerialNo = m_SerialNumber.Text;
                    }
                    else
                    {
                        // Typed-in path: a recognised drawing unlocks only the manual
                        // confirmations, because the unit's identity has not come from the unit
                        // itself.
                        if (m_szDrawingNo.Contains("8315-000"))
                        {
                            // We just entered the serial number, enable the 
                            // confirmation group items only.

                            m_ConfirmationsGroupBox.Enabled = true;

                            m_DrawingNo.Text = m_szDrawingNo;
                            m_TPText.Text = "BT-8315-000-01";

                            m_szTestProcedureNo = m_TPText.Text;
                            m_szSerialNo = m_SerialNumber.Text;
                        }


                        // With user initials present, the typed serial number is sent to the unit,
                        // for example "1234-007" as "US:SN1234,-007".
                        if (m_User.Text.Length >= 2)
                        {
                            m_szUser = m_User.Text;
                            CCommsTelegram telegram =
                                new CCommsTelegram("US:SN" + m.Groups["SerialNo"].Value +
                                    ",-" + m.Groups["subserial"].Value);
                            CEventMediator.GetInstance().PostEvent(
                                CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);



                        }
                        else
                        {
                            m_DrawingNo.Text = "Unknown";
                            MessageBox.Show("Please enter 2 or 3 character user initials");
                        }
                    }

                    // Both paths end here: load the latest revision of the procedure in
                    // m_szTestProcedureNo and its local results table. If the lookup fails, the
                    // previous table stays.
                    int test_uid;

                    if (m_MPDB != null)
                        if (m_MPDB.GetTestProcUidOfLatestTestProcedure(m_szTestProcedureNo,
                                                        out test_uid) == true)
                        {

                            DataTable dt = new DataTable();

                            // A failed table load clears the holder, which switches off result
                            // saving in StoreTestResult.
                            if (m_MPDB.GetLocalResultsDataTable(test_uid, out dt) == false)
                                m_LocalResultsHolder = null;
                            else
                                m_LocalResultsHolder = dt;
                        }

                }

            }
            else
                m_DrawingNo.Text = "Unknown";


        }

        /// <summary>
        /// Serial number entry unlocks only at exactly three initials; the box is limited to three
        /// upper-case characters and shortening it later does not lock entry again.
        /// </summary>
        private void m_UserTextChanged(object sender, System.EventArgs e)
        {
            if (m_User.Text.Length == 3 )
            {
                m_szUser = m_User.Text;

                m_SerialNumber.Enabled = true;
                this.m_GetSerialNumber.Enabled = true;
            }
        }

        /// <summary>
        /// Clearing the box first runs m_SerialNumberTextChanged with empty text, which shows
        /// "Unknown"; the "US" request's reply is handled by the regexSN branch of EventHandler.
        /// </summary>
        private void m_GetSerialNumberClick(object sender, System.EventArgs e)
        {
            
            m_SerialNumber.Text = "";

            CCommsTelegram telegram =
                new CCommsTelegram("US");
            CEventMediator.GetInstance().PostEvent(
                CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);




        }

        /// <summary>
        /// Sends the box text verbatim after "PFL:PSTR"; an empty box sends nothing, and the reply
        /// is handled by the PFL branch of EventHandler.
        /// </summary>
        private void m_PicLockLowSetClick(object sender, System.EventArgs e)
        {
            if (m_PicLockLow.Text != "")
            {
                CCommsTelegram telegram =
                    new CCommsTelegram("PFL:PSTR" + m_PicLockLow.Text);
                CEventMediator.GetInstance().PostEvent(
                    CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);



            }
        }

        /// <summary>
        /// Builds the same "PFL:PSTR" telegram as the low-byte button, from the high-byte box.
        /// </summary>
        private void m_PicLockHighSetClick(object sender, System.EventArgs e)
        {
            if (m_PicLockHigh.Text != "")
            {
                CCommsTelegram telegram =
                    new CCommsTelegram("PFL:PSTR" + m_PicLockHigh.Text);
                CEventMediator.GetInstance().PostEvent(
                    CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);



            }
        }

        /// <summary>
        /// Runs once a second. After any hold-off, at most one countdown is advanced, with
        /// Bluetooth first and then iWand init; the USB countdown and the queued sends share the
        /// last branch, and at most one queued telegram is posted per tick.
        /// </summary>
        private void m_TimerTick(object sender, System.EventArgs e)
        {
            // A hold-off of 1 skips this tick only, so the queued command goes out on the
            // following tick.
            if (m_nHoldOffTick > 0)
                m_nHoldOffTick--;
            else
            {


            
                if (m_Bluetoothcount > 0)
                {
                   // Reaching zero here means no matching device was reported within about 15
                   // ticks.
                   if (--m_Bluetoothcount == 0)
                   {
                        m_BlueToothCommsPassFail.Text = "FAIL";
		                m_BlueToothCommsPassFail.ForeColor = System.Drawing.Color.Red;
                        m_BlueToothCommsPassFail.Left = 306;
                    
                        StoreTestResult("4.02", false, 0.0, "Blue Tooth Failed");


                    }
                }
                else
                if (m_iWandInitCount > 0)
                {
                   // About five ticks pass without a "WAND:" reply before the init test fails.
                   if (--m_iWandInitCount == 0)
                   {
                        m_InitiWandPassFail.Text = "FAIL";
		                m_InitiWandPassFail.ForeColor = System.Drawing.Color.Red;
                        StoreTestResult("6.01", false, 0.0, "iWand Init Failed");


                    }
                }
                else
                {
                    // The USB countdown runs alongside the queued sends; this only happens when
                    // neither the Bluetooth nor the init countdown is active.
                    if (m_USBCommsCount > 0)
                    {
                        if (--m_USBCommsCount == 0)
                        {

                            StoreTestResult("4.01", false, 0, "USB Failed");
                            m_USBCommsPassFail.Text = "FAIL";
                            m_USBCommsPassFail.ForeColor = System.Drawing.Color.Red;


                        }
                    }
                    // Send priority is FS, DIAG, ALS, MR, LBK:0; a lower flag waits for later
                    // ticks while a higher one is set.
                    if (m_bSendFS)
                    {
                        m_bSendFS = false;
                        CCommsTelegram telegram =
                            new CCommsTelegram("FS");
                        CEventMediator.GetInstance().PostEvent(
                            CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
                        


                    }
                    else
                    if (m_bSendDIAGOn)
                    {
                        m_bSendDIAGOn = false;
                        CCommsTelegram telegram =
                            new CCommsTelegram("DIAG:XC,SNR,DBV,TEL");
                        CEventMediator.GetInstance().PostEvent(
                            CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);



                    }

                    else
                    if (m_bSendALS)
                    {
                        m_bSendALS = false;
                        CCommsTelegram telegram =
                            new CCommsTelegram("ALS:" + m_AcousticTestAddress.Text + ";W1;W2");
                        CEventMediator.GetInstance().PostEvent(
                            CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);



                    }
                    else
                    if (m_bSendMR)
                    {
                        m_bSendMR = false;
                        CCommsTelegram telegram =
                                new CCommsTelegram("MR:" + m_LoopbackTestAddress.Text);
                        CEventMediator.GetInstance().PostEvent(
                            CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);

                    }
                    else
                    if (m_bSendLBKOff)
                    {
                        m_bSendLBKOff = false;
                        CCommsTelegram telegram =
                                new CCommsTelegram("LBK:0");
                        CEventMediator.GetInstance().PostEvent(
                            CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);

                    }
                }
            }
        }

        /// <summary>
        /// Starts the acoustic chain: DISC, then ALS from EventHandler after the hold-off; the
        /// retry prompts in EventHandler call this method again.
        /// </summary>
        private void m_AcousticTestClick(object sender, System.EventArgs e)
        {

            this.m_AcousticTestPassFail.Text = "In Progress";
            this.m_AcousticTestPassFail.ForeColor = System.Drawing.Color.Orange;

            CCommsTelegram telegram =
                new CCommsTelegram("DISC:WBV2");
            CEventMediator.GetInstance().PostEvent(
                CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);



        }

        /// <summary>
        /// Manual confirmation: Yes and No save 5.02 and update the label; Cancel changes nothing.
        /// </summary>
        private void m_GPSTestClick(object sender, System.EventArgs e)
        {
		   DialogResult result =
			   MessageBox.Show("Did the GPS test pass?", "Confirm", MessageBoxButtons.YesNoCancel);
   
			   if (result == DialogResult.Yes)
			   {
				   StoreTestResult("5.02", true, 0.0, "GPS Passed");
				   m_GPSTestPassFail.Text="PASS";
				   m_GPSTestPassFail.ForeColor=System.Drawing.Color.Green;
			   }	
			   else 
			   if (result == DialogResult.No)
			   {	
				   StoreTestResult("5.02", false, 0.0, "GPS Failed");
				   m_GPSTestPassFail.Text="FAIL";
				   m_GPSTestPassFail.ForeColor=System.Drawing.Color.Red;
			   }
			}

		/// <summary>
		/// Same Yes/No/Cancel handling as the GPS test, saved as 5.01.
		/// </summary>
		private void m_BatteryTestClick(object sender, System.EventArgs e)
		{
		   DialogResult result =
			   MessageBox.Show("Did the Battery fully charge?", "Confirm", MessageBoxButtons.YesNoCancel);
   
			   if (result == DialogResult.Yes)
			   {
				   StoreTestResult("5.01", true, 0.0, "Battery Passed");

                   m_BatteryTestPassFail.Text = "PASS";
				   m_BatteryTestPassFail.ForeColor=System.Drawing.Color.Green;
			   }	
			   else 
			   if (result == DialogResult.No)
			   {	
				   StoreTestResult("5.01", false, 0.0, "Battery Failed");
				   m_BatteryTestPassFail.Text="FAIL";
				   m_BatteryTestPassFail.ForeColor=System.Drawing.Color.Red;
			   }
		}

		/// <summary>
		/// Sends two setup telegrams with half-second pauses on the UI thread, so the form stops
		/// responding for about a second, then queues the "MR:&lt;address&gt;" read for the timer.
		/// </summary>
		private void m_LoopbackTestClick(object sender, System.EventArgs e)
		{

            m_LoopbackTestPassFail.Text = "In Progress";
			m_LoopbackTestPassFail.ForeColor = System.Drawing.Color.Orange;


			CCommsTelegram telegram1 =
				new CCommsTelegram("TEST:104,1");
			CEventMediator.GetInstance().PostEvent(
				CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram1);
			
			System.Threading.Thread.Sleep(500);
	    	CCommsTelegram telegram =
				new CCommsTelegram("LBK:1");
			CEventMediator.GetInstance().PostEvent(
				CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);

            System.Threading.Thread.Sleep(500);

            // The read goes out on a later tick; its echo is judged in the loopback branch of
            // EventHandler.
            m_nHoldOffTick = 1;
            m_bSendMR = true;


        }

		/// <summary>
		/// Starts the self test on the unit; the label moves left to fit its longer prompt, and
		/// ParseTestResult moves it back when the report arrives.
		/// </summary>
		private void m_SeflTestClick(object sender, System.EventArgs e)
		{
			m_SeflTestPassFail.Text = "Follow instructions on screen";
			m_SeflTestPassFail.ForeColor = System.Drawing.Color.Orange;
			m_SeflTestPassFail.Left = 137;

			CCommsTelegram telegram =
				new CCommsTelegram("TEST:50");
			CEventMediator.GetInstance().PostEvent(
				CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);


		}

		/// <summary>
		/// Sends "SID" on the second port directly, not on the current port, and gives the reply
		/// five ticks; with no second port nothing is sent and the label stays unchanged.
		/// </summary>
		private void m_USBCommsClick(object sender, System.EventArgs e)
		{
            CPortConnection pc = m_PortConnections[1];
            if (pc != null)
            {
			    CCommsTelegram telegram =
				    new CCommsTelegram(pc, "SID");
			    CEventMediator.GetInstance().PostEvent(
				    CMediatorEvent.EVENT_SEND_TELEGRAM, telegram);

               m_USBCommsCount = 5;

            }
        }

        /// <summary>
        /// After the operator switches Bluetooth on, starts an asynchronous device search that
        /// RefreshDeviceList reports back to, with 15 ticks before the timer fails the test.
        /// </summary>
        private void m_BlueToothClick(object sender, System.EventArgs e)
        {
 
            MessageBox.Show("Turn on BlueTooth on the iWand, via menu - iWand Setup -> Communications -> BlueTooth");


            
            m_BlueToothCommsPassFail.Text = "Searching for Bluetooth devices";
            m_BlueToothCommsPassFail.ForeColor = System.Drawing.Color.Orange;
            m_BlueToothCommsPassFail.Left = 137;
            m_Bluetoothcount = 15;

            // The discovery instance is subscribed only once per form, so repeated clicks do not
            // add duplicate callbacks.
            if( m_Seek == null )
            {
                m_Seek = DiscoveryComponent.getInstance();
                m_Seek.SubscribeToDeviceList(new System.Action(RefreshDeviceList));
            }

            m_Seek.DiscoverDevicesAsync();

        }

        /// <summary>
        /// Sends the init command and starts a five-tick countdown that a "WAND:" reply in
        /// EventHandler cancels.
        /// </summary>
        private void m_InitiWandClick(object sender, System.EventArgs e)
        {

            m_InitiWandPassFail.Text = "In Progress";
            m_InitiWandPassFail.ForeColor = System.Drawing.Color.Orange;

            CCommsTelegram telegram =
            new CCommsTelegram("WAND:INIT");
            CEventMediator.GetInstance().PostEvent(
            CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);

            m_iWandInitCount = 5;


        }

        /// <summary>
        /// Same Yes/No/Cancel handling as the other confirmations, saved as 7.01.
        /// </summary>
        private void m_PostAssemblyClick(object sender, System.EventArgs e)
        {
            DialogResult result =
                MessageBox.Show("Did the post assembly checks pass?", "Confirm", MessageBoxButtons.YesNoCancel);

            if (result == DialogResult.Yes)
            {
                StoreTestResult("7.01", true, 0.0, "Post Assembly Passed");
                m_PostAssemblyPassFail.Text = "PASS";
                m_PostAssemblyPassFail.ForeColor = System.Drawing.Color.Green;
            }
            else
            if (result == DialogResult.No)
            {
                StoreTestResult("7.01", false, 0.0, "Post Assembly Failed");
                m_PostAssemblyPassFail.Text = "FAIL";
                m_PostAssemblyPassFail.ForeColor = System.Drawing.Color.Red;
            }
        }
	}
}
