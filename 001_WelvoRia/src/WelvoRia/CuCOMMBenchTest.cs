/*
 * Runs a bench test dialog for a unit on the current comms port: the operator enters three-letter
 * initials and a serial number, or asks the unit for it, and that unlocks the test groups. Button
 * handlers post command telegrams through the event mediator, and the unit's replies come back
 * through EventHandler, which updates the labels and saves each result by test number. Multi-step
 * exchanges are chained without blocking: a handler sets m_nHoldOffTick to 1 and raises one send
 * flag, and the one-second timer sends that telegram later. The constructor shows the form
 * modally, so it returns only after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Data;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Mpdb;
using Mpdb.Client;

namespace WelvoRia
{
	/// <summary>
	/// Summary description for CuCOMMBenchTest.
	/// </summary>
	public partial class CuCOMMBenchTest : System.Windows.Forms.Form
	{
		/// <summary>
		/// Number of timer ticks m_TimerTick skips before it acts on any send flag; handlers set it
		/// to 1, so a queued telegram leaves one to two seconds later.
		/// </summary>
		int m_nHoldOffTick;
		/// <summary>
		/// Send flags, each read and cleared by m_TimerTick, which handles at most one of them per
		/// tick.
		/// </summary>
		bool m_bSendFS;
		bool m_bSendALS;

		bool m_bSendDIAGOn;
		bool m_bSendLBKOff;
		bool m_bSendTxTST;

		BthWrapper.DiscoveryComponent m_Seek;

		private System.Windows.Forms.GroupBox m_CurrentTestsGroupBox;
		private System.Windows.Forms.Label m_CurrentScreenOnPassFail;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.NumericUpDown m_Current24V;
		private System.Windows.Forms.Label label40;
		private System.Windows.Forms.NumericUpDown m_Current16V;
		private System.Windows.Forms.Label m_CurrentPoweredDownPassFail;
		private System.Windows.Forms.Button m_CurrentTestsUpdate;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label m_PostAssemblyPassFail;
		private System.Windows.Forms.Button m_PostAssembly;
		private bool m_bSendMR;
		private CPortConnection[] m_PortConnections;
		private MpdbClient m_MPDB;
		private DataTable m_LocalResultsHolder;
		private string m_szSerialNo;
		private string m_szDrawingNo;
		private string m_szTestProcedureNo;
		private System.Windows.Forms.Label m_LoopbackTestPassFail;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox m_LoopbackTestAddress;
		private System.Windows.Forms.Button m_LoopbackTest;
		private System.Windows.Forms.Label m_SeflTestPassFail;
		private System.Windows.Forms.Button m_SeflTest;

		/// <summary>
		/// Both groups use '*', so "SN-" also matches with empty groups; EventHandler then fails
		/// int.TryParse on the empty subserial and ignores the telegram.
		/// </summary>
		private static Regex regexSN = new Regex(@"SN(?<SerialNo>[0-9]*)-(?<subserial>[0-9]*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
		private string m_szUser;

		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox m_UID;
		private System.Windows.Forms.Timer m_Timer;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox m_FL;
		private System.Windows.Forms.GroupBox m_TestGroupBox;
		private System.Windows.Forms.Label m_AcousticTestPassFail;
		private System.Windows.Forms.Button m_AcousticTest;
		private System.Windows.Forms.GroupBox m_ConfirmationsGroupBox;
		private System.Windows.Forms.Label m_BatteryTestPassFail;
		private System.Windows.Forms.Button m_BatteryTest;

		/// <summary>
		/// Kept in a field so Dispose unsubscribes the same delegate instance that the constructor
		/// subscribed.
		/// </summary>
		private MediatedEventHandler delegatedCallback = null;
		private GroupBox groupBox1;
		private GroupBox m_SetupGroupBox;
		private Button m_PicLockHighSet;
		private CheckBox m_UpdateMPDB;
		private Label label16;
		private TextBox m_User;
		private TextBox m_TPText;
		private Label label15;
		private Label label3;
		private Button m_GetSerialNumber;
		private Label label2;
		private TextBox m_DrawingNo;
		private Label label1;
		private TextBox m_SerialNumber;
		private TextBox m_PicLockLow;
		private Label label4;
		private TextBox m_PicLockHigh;
		private Label label5;
		private Button m_PicLockLowSet;
		private ColumnHeader columnHeader1;
		private ListView m_Status;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public CuCOMMBenchTest(CPortConnection[] portConnections, MpdbClient mpdb)
		{
			// connection to the MPDB
			m_PortConnections = portConnections;
			m_MPDB = mpdb;

			try
			{

				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

				// These values can never equal a serial that passes the digit-based regex in
				// m_SerialNumberTextChanged, so the first serial change takes the branch that
				// queries the unit.
				m_szSerialNo = "x";
				m_szDrawingNo = "xx";
				m_szTestProcedureNo = "xxx";
				m_bSendFS = m_bSendTxTST = false;
				m_nHoldOffTick = 0;
				m_bSendALS = false;
				m_bSendDIAGOn = false;

				// Monitor platform messages
				delegatedCallback = new MediatedEventHandler(EventHandler);
				// Subscribed before ShowDialog so that replies reach EventHandler while the modal
				// dialog is open.
				CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);

				// Blocks until the form closes; the caller gets the instance back only after the
				// test session has ended.
				this.ShowDialog();
			}
			catch
			{
				// Disposes the form before rethrowing, so a failed construction leaves no form
				// behind.
				base.Dispose(true);
				throw;
			}

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The unsubscribe sits in try/finally so base.Dispose still runs if the mediator
				// throws.
				try
				{
					// Unsubscribe from the received telegram event
					CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);

					if(components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( disposing );
				}

			}
			else
			{
				base.Dispose( disposing );
			}
		}

		/// <summary>
		/// Saves a result only when "Update MPDB" is checked and a results table was loaded for the
		/// current procedure; otherwise it does nothing. The test number (e.g. "3.02") is mapped to
		/// a test uid through that table, and the save uses the serial and user captured during
		/// serial-number handling. It returns true in every case.
		/// </summary>
		bool StoreTestResult(string szTest, bool bPass, double result, string szResultText)
		{
			if (m_UpdateMPDB.Checked)
			{
				DataTable table = m_LocalResultsHolder;
				if (table != null)
				{
					int nTestUid = 0;

					MpdbHelpers.GetTestUidByTestNumber(table, szTest, out nTestUid);
					// Save Data
					m_MPDB.SaveSingleResultToMpdb(m_szSerialNo, nTestUid, bPass, result, szResultText, m_szUser);
				}
			}

			return true;
		}

		/// <summary>
		/// Resets only the acoustic, loopback and battery labels; the self-test and post-assembly
		/// labels keep their values. The confirmations group is enabled here but never disabled.
		/// </summary>
		void EnableControls(bool bEnabled)
		{
			m_TestGroupBox.Enabled = bEnabled;
			m_CurrentTestsGroupBox.Enabled = bEnabled;
			if (bEnabled == true)
			{
				m_ConfirmationsGroupBox.Enabled = true;
			}
			m_AcousticTestPassFail.Text = "Not Tested";
			m_AcousticTestPassFail.ForeColor = System.Drawing.Color.Black;
			m_LoopbackTestPassFail.Text = "Not Tested";
			m_LoopbackTestPassFail.ForeColor = System.Drawing.Color.Black;
			m_BatteryTestPassFail.Text = "Not Tested";
			m_BatteryTestPassFail.ForeColor = System.Drawing.Color.Black;
		}

		void SetStatusText(string szMsg)
		{
			m_Status.Items.Add(szMsg);
			// Colours the newly added last item, repaints and scrolls to it so the latest message
			// stays visible.
			m_Status.Items[m_Status.Items.Count - 1].ForeColor = System.Drawing.Color.Blue;
			m_Status.RedrawItems(0, m_Status.Items.Count - 1, false);
			m_Status.Items[m_Status.Items.Count - 1].EnsureVisible();
		}

		private void EventHandler(System.Enum eventId, Object dataObj)
		{
			// The cast assumes every event delivered here carries a CCommsTelegram.
			CCommsTelegram telegram = (CCommsTelegram)dataObj;
			// Expected loopback reply prefix, built from the address that the FS reply wrote into
			// the address box.
			string szMR = "MR:" + m_LoopbackTestAddress.Text;

			// The branches are tested in order and only the first match runs: serial reply, parsed
			// FS, parsed PFL, loopback reply, raw PFL text, then hardware check.
			if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM))
			{
				CParsedDetails pd = new CParsedDetails();
				pd.Parse(telegram.m_Text);

				if (regexSN.IsMatch(telegram.m_Text))
				{
					// Disables the tests until the serial-number handler enables them again for a
					// recognised drawing.
					EnableControls(false);
					SetStatusText("Decoded serial number from uCOMM");
					var match = regexSN.Match(telegram.m_Text);
					int nsubserial;
					if (int.TryParse(match.Groups["subserial"].Value, out nsubserial))
					{
						int temp = nsubserial;
						// The subserial is zero-padded to three digits, so "SN1234-7" gives
						// "1234-007". m_szSerialNo is set before the text box, and the text box
						// assignment fires m_SerialNumberTextChanged synchronously. Because the
						// two values already match, that handler takes its enable-tests branch.
						m_szSerialNo = match.Groups["SerialNo"].Value + "-" + temp.ToString("D3");
						m_SerialNumber.Text = match.Groups["SerialNo"].Value + "-" + temp.ToString("D3");
						m_nHoldOffTick = 1;
						// Queues the "FS" request, which the timer sends once the hold-off has run
						// down.
						m_bSendFS = true;
					}
				}
				else if (pd.FSCommand != null)
				{
					m_UID.Text = pd.FSCommand.szUID;
					m_FL.Text = pd.FSCommand.szFL;

					// Save TELEGRAM.PDA FS result
					StoreTestResult("2.01", true, 0, pd.FSCommand.szUID);
					// Save raw response
					StoreTestResult("2.02", true, 0, telegram.m_Text);

					// update link
					int someInt = pd.FSCommand.nAddress;
					// The address from the FS reply becomes the target of the later "MR:" loopback
					// query, and DIAG setup is queued next.
					m_LoopbackTestAddress.Text = someInt.ToString();
					m_nHoldOffTick = 1;
					m_bSendDIAGOn = true;
				}
				else if (pd.PFLCommand != null)
				{
					m_UID.Text = pd.PFLCommand.szUID;
					m_FL.Text = pd.PFLCommand.szFL;
				}
				else if (telegram.m_Text.Contains(szMR) || telegram.m_Text.Contains("MR:FAIL"))
				{
					// Any reply containing "R0" or "FAIL" counts as a failure. Answering Yes
					// reruns the loopback test immediately. No or Cancel records FAIL and queues
					// "LBK:0" to turn loopback off, just as a pass does.
					if (telegram.m_Text.Contains("R0") || telegram.m_Text.Contains("FAIL"))
					{
						if (MessageBox.Show("Acoustic Loopback test failed, try again?", "Confirm", MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
							m_LoopbackTestClick(null, null);
						else
						{
							m_LoopbackTestPassFail.Text = "FAIL";
							m_LoopbackTestPassFail.ForeColor = System.Drawing.Color.Red;
							StoreTestResult("3.02", false, 0, telegram.m_Text);
							m_nHoldOffTick = 1;
							m_bSendLBKOff = true;
						}

					}
					else
					{
						m_LoopbackTestPassFail.Text = "PASS";
						m_LoopbackTestPassFail.ForeColor = System.Drawing.Color.Green;
						StoreTestResult("3.02", true, 0, telegram.m_Text);
						m_nHoldOffTick = 1;
						m_bSendLBKOff = true;
					}
				}
				else if (telegram.m_Text.Contains("PFL"))
				{
					// Reached only by text containing "PFL" that the parser did not turn into a
					// PFLCommand; it is only logged.
					SetStatusText("Decoded PFL ");
				}
				else if (telegram.m_Text.Contains("CKHW"))
				{
					if (telegram.m_Text.Contains("FAIL"))
					{
						m_SeflTestPassFail.Text = "FAIL";
						m_SeflTestPassFail.ForeColor = System.Drawing.Color.Red;
						// Moves the label back to x=306, undoing the shift to 137 that
						// m_SeflTestClick makes for its longer "Checking Hardware" text.
						m_SeflTestPassFail.Left = 306;
						StoreTestResult("3.03", false, 0, telegram.m_Text);
					}
					else
					{
						m_SeflTestPassFail.Text = "PASS";
						m_SeflTestPassFail.ForeColor = System.Drawing.Color.Green;
						m_SeflTestPassFail.Left = 306;
						StoreTestResult("3.03", true, 0, telegram.m_Text);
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
			this.m_SeflTestPassFail = new System.Windows.Forms.Label();
			this.m_SeflTest = new System.Windows.Forms.Button();
			this.m_LoopbackTestPassFail = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.m_LoopbackTestAddress = new System.Windows.Forms.TextBox();
			this.m_LoopbackTest = new System.Windows.Forms.Button();
			this.m_AcousticTestPassFail = new System.Windows.Forms.Label();
			this.m_AcousticTest = new System.Windows.Forms.Button();
			this.m_ConfirmationsGroupBox = new System.Windows.Forms.GroupBox();
			this.m_PostAssemblyPassFail = new System.Windows.Forms.Label();
			this.m_PostAssembly = new System.Windows.Forms.Button();
			this.m_BatteryTestPassFail = new System.Windows.Forms.Label();
			this.m_BatteryTest = new System.Windows.Forms.Button();
			this.m_CurrentTestsGroupBox = new System.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this.m_CurrentTestsUpdate = new System.Windows.Forms.Button();
			this.m_CurrentPoweredDownPassFail = new System.Windows.Forms.Label();
			this.m_CurrentScreenOnPassFail = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.m_Current24V = new System.Windows.Forms.NumericUpDown();
			this.label40 = new System.Windows.Forms.Label();
			this.m_Current16V = new System.Windows.Forms.NumericUpDown();
			this.groupBox1.SuspendLayout();
			this.m_SetupGroupBox.SuspendLayout();
			this.m_TestGroupBox.SuspendLayout();
			this.m_ConfirmationsGroupBox.SuspendLayout();
			this.m_CurrentTestsGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_Current24V)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_Current16V)).BeginInit();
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
			this.m_GetSerialNumber.Text = "Get Serial Number From uCOMM";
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
			this.m_TestGroupBox.Controls.Add(this.m_SeflTestPassFail);
			this.m_TestGroupBox.Controls.Add(this.m_SeflTest);
			this.m_TestGroupBox.Controls.Add(this.m_LoopbackTestPassFail);
			this.m_TestGroupBox.Controls.Add(this.label10);
			this.m_TestGroupBox.Controls.Add(this.m_LoopbackTestAddress);
			this.m_TestGroupBox.Controls.Add(this.m_LoopbackTest);
			this.m_TestGroupBox.Controls.Add(this.m_AcousticTestPassFail);
			this.m_TestGroupBox.Controls.Add(this.m_AcousticTest);
			this.m_TestGroupBox.Enabled = false;
			this.m_TestGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_TestGroupBox.Location = new System.Drawing.Point(12, 244);
			this.m_TestGroupBox.Name = "m_TestGroupBox";
			this.m_TestGroupBox.Size = new System.Drawing.Size(420, 159);
			this.m_TestGroupBox.TabIndex = 36;
			this.m_TestGroupBox.TabStop = false;
			this.m_TestGroupBox.Text = "Test";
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
			this.m_SeflTest.Text = "Hardware Test";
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
			this.label10.Location = new System.Drawing.Point(133, 66);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(76, 20);
			this.label10.TabIndex = 39;
			this.label10.Text = " Address ";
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
			// m_ConfirmationsGroupBox
			// 
			this.m_ConfirmationsGroupBox.Controls.Add(this.m_PostAssemblyPassFail);
			this.m_ConfirmationsGroupBox.Controls.Add(this.m_PostAssembly);
			this.m_ConfirmationsGroupBox.Controls.Add(this.m_BatteryTestPassFail);
			this.m_ConfirmationsGroupBox.Controls.Add(this.m_BatteryTest);
			this.m_ConfirmationsGroupBox.Enabled = false;
			this.m_ConfirmationsGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_ConfirmationsGroupBox.Location = new System.Drawing.Point(449, 259);
			this.m_ConfirmationsGroupBox.Name = "m_ConfirmationsGroupBox";
			this.m_ConfirmationsGroupBox.Size = new System.Drawing.Size(328, 144);
			this.m_ConfirmationsGroupBox.TabIndex = 38;
			this.m_ConfirmationsGroupBox.TabStop = false;
			this.m_ConfirmationsGroupBox.Text = "Test Confirmations";
			this.m_ConfirmationsGroupBox.Visible = false;
			// 
			// m_PostAssemblyPassFail
			// 
			this.m_PostAssemblyPassFail.AutoSize = true;
			this.m_PostAssemblyPassFail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_PostAssemblyPassFail.Location = new System.Drawing.Point(208, 72);
			this.m_PostAssemblyPassFail.Name = "m_PostAssemblyPassFail";
			this.m_PostAssemblyPassFail.Size = new System.Drawing.Size(87, 20);
			this.m_PostAssemblyPassFail.TabIndex = 43;
			this.m_PostAssemblyPassFail.Text = "Not Tested";
			// 
			// m_PostAssembly
			// 
			this.m_PostAssembly.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_PostAssembly.Location = new System.Drawing.Point(6, 68);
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
			this.m_BatteryTestPassFail.Location = new System.Drawing.Point(208, 29);
			this.m_BatteryTestPassFail.Name = "m_BatteryTestPassFail";
			this.m_BatteryTestPassFail.Size = new System.Drawing.Size(87, 20);
			this.m_BatteryTestPassFail.TabIndex = 41;
			this.m_BatteryTestPassFail.Text = "Not Tested";
			// 
			// m_BatteryTest
			// 
			this.m_BatteryTest.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_BatteryTest.Location = new System.Drawing.Point(6, 25);
			this.m_BatteryTest.Name = "m_BatteryTest";
			this.m_BatteryTest.Size = new System.Drawing.Size(154, 28);
			this.m_BatteryTest.TabIndex = 11;
			this.m_BatteryTest.Text = "Battery Test";
			this.m_BatteryTest.UseVisualStyleBackColor = true;
			this.m_BatteryTest.Click += new System.EventHandler(this.m_BatteryTestClick);
			// 
			// m_CurrentTestsGroupBox
			// 
			this.m_CurrentTestsGroupBox.Controls.Add(this.label9);
			this.m_CurrentTestsGroupBox.Controls.Add(this.m_CurrentTestsUpdate);
			this.m_CurrentTestsGroupBox.Controls.Add(this.m_CurrentPoweredDownPassFail);
			this.m_CurrentTestsGroupBox.Controls.Add(this.m_CurrentScreenOnPassFail);
			this.m_CurrentTestsGroupBox.Controls.Add(this.label12);
			this.m_CurrentTestsGroupBox.Controls.Add(this.label11);
			this.m_CurrentTestsGroupBox.Controls.Add(this.m_Current24V);
			this.m_CurrentTestsGroupBox.Controls.Add(this.label40);
			this.m_CurrentTestsGroupBox.Controls.Add(this.m_Current16V);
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
			this.label9.Size = new System.Drawing.Size(22, 13);
			this.label9.TabIndex = 50;
			this.label9.Text = "mA";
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
			this.label12.Size = new System.Drawing.Size(98, 20);
			this.label12.TabIndex = 48;
			this.label12.Text = "24 Volt input";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label11.Location = new System.Drawing.Point(6, 37);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(100, 20);
			this.label11.TabIndex = 47;
			this.label11.Text = "16 Volt Input";
			this.label11.Click += new System.EventHandler(this.label11_Click);
			// 
			// m_Current24V
			// 
			this.m_Current24V.DecimalPlaces = 2;
			this.m_Current24V.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.m_Current24V.Location = new System.Drawing.Point(128, 62);
			this.m_Current24V.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.m_Current24V.Name = "m_Current24V";
			this.m_Current24V.Size = new System.Drawing.Size(64, 26);
			this.m_Current24V.TabIndex = 45;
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
			// m_Current16V
			// 
			this.m_Current16V.DecimalPlaces = 2;
			this.m_Current16V.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.m_Current16V.Location = new System.Drawing.Point(128, 35);
			this.m_Current16V.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.m_Current16V.Name = "m_Current16V";
			this.m_Current16V.Size = new System.Drawing.Size(64, 26);
			this.m_Current16V.TabIndex = 43;
			// 
			// CuCOMMBenchTest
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
			this.Name = "CuCOMMBenchTest";
			this.Text = "uCOMM Bench Test";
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
			((System.ComponentModel.ISupportInitialize)(this.m_Current24V)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_Current16V)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void m_SerialNumberTextChanged(object sender, System.EventArgs e)
		{
			// Both groups start with a digit and '.*' is greedy, so "12-34-56" splits into
			// SerialNo "12-34" and subserial "56".
			Regex regexSerialNo = new Regex(@"(?<SerialNo>\d.*)-(?<subserial>\d.*)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
			DataTable results = null;

			if (regexSerialNo.IsMatch(m_SerialNumber.Text))
			{
				var match = regexSerialNo.Match(m_SerialNumber.Text);

				// When there is no database connection, m_szDrawingNo keeps its previous value
				// ("xx" at first) and is used below as is.
				if(m_MPDB != null && m_MPDB.IsConnectedToDataBase())
				{ 
					// Find equipment by serial number
					m_MPDB.FindAssembly(m_SerialNumber.Text, out m_szDrawingNo);
				}
				if (m_szDrawingNo == "")
				{
					m_DrawingNo.Text = "Unknown";
				}
				else
				{
					// This branch is reached when the serial came back from the unit (EventHandler
					// set m_szSerialNo first), and only it calls EnableControls(true).
					if (m_szDrawingNo.Contains("8260-000") && m_szSerialNo == m_SerialNumber.Text)
					{
						m_DrawingNo.Text = m_szDrawingNo;
						m_TPText.Text = "BT-8260-000-3131";
						EnableControls(true);
						m_szTestProcedureNo = m_TPText.Text;
						m_szSerialNo = m_SerialNumber.Text;
					}
					else
					{
						if (m_szDrawingNo.Contains("8260-000"))
						{
							m_ConfirmationsGroupBox.Enabled = true;
							m_DrawingNo.Text = m_szDrawingNo;
							m_TPText.Text = "BT-8260-000-3131";
							m_szTestProcedureNo = m_TPText.Text;
							m_szSerialNo = m_SerialNumber.Text;
						}
						// A hand-typed serial is confirmed by querying the unit, and its reply
						// re-enters through EventHandler's serial branch. For example, "1234-007"
						// sends "US:SN1234,-007".
						if (m_User.Text.Length >= 2)
						{
							// Query the unit
							m_szUser = m_User.Text;
							CCommsTelegram readypingtel = new CCommsTelegram("US:SN" + match.Groups["SerialNo"].Value + ",-" + match.Groups["subserial"].Value);
							CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, readypingtel);
						}
						else
						{
							m_DrawingNo.Text = "Unknown";
							MessageBox.Show("Please enter 2 or 3 character user initials");
						}
					}
					// Get test procedure
					if (m_MPDB != null && m_MPDB.GetTestProcUidOfLatestTestProcedure(m_szTestProcedureNo, out int nTestResultUid))
					{
						results = new DataTable();
						if (!m_MPDB.GetLocalResultsDataTable(nTestResultUid, out results))
						{
							m_LocalResultsHolder = null;
						}
						else
						{
							m_LocalResultsHolder = results;
						}
					}
				}
			}
			else
			{
				m_DrawingNo.Text = "Unknown";
			}
		}

		private void m_UserTextChanged(object sender, System.EventArgs e)
		{
			// Serial entry unlocks only at exactly three characters, and shortening the initials
			// afterwards does not lock it again.
			if (m_User.Text.Length == 3)
			{
				m_szUser = m_User.Text;
				m_SerialNumber.Enabled = true;
				m_GetSerialNumber.Enabled = true;
			}
		}

		private void m_GetSerialNumberClick(object sender, System.EventArgs e)
		{
			// Clearing the box fires m_SerialNumberTextChanged with empty text, which shows
			// "Unknown" before the "US" request is sent.
			m_SerialNumber.Text = "";
			CCommsTelegram readypingtel = new CCommsTelegram("US");
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, readypingtel);
		}

		private void m_PicLockLowSetClick(object sender, System.EventArgs e)
		{
			if (m_PicLockLow.Text != "")
			{
				// Uses the same "PFL:PSTR" prefix as the high-byte button; only the text box the
				// value comes from differs.
				CCommsTelegram teltosend = new CCommsTelegram("PFL:PSTR" + m_PicLockLow.Text);
				CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, teltosend);
			}
		}

		private void m_PicLockHighSetClick(object sender, System.EventArgs e)
		{
			if (m_PicLockHigh.Text != "")
			{
				CCommsTelegram teltosend = new CCommsTelegram("PFL:PSTR" + m_PicLockHigh.Text);
				CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, teltosend);
			}
		}

		private void m_TimerTick(object sender, System.EventArgs e)
		{
			// requeired to wait for previous command to be sent
			int n = m_nHoldOffTick;
			// With a hold-off of 1, the first tick only decrements it to 0, and the next tick acts
			// on a flag.
			if (n > 0)
			{
				m_nHoldOffTick = n - 1;
			}
			else
			{

				// The else-if chain sets the priority (FS, DIAG, ALS, MR, loopback off) and sends
				// at most one telegram per tick.
				if (m_bSendFS)
				{
					m_bSendFS = false;
					CCommsTelegram FSTelegram = new CCommsTelegram("FS");
					CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, FSTelegram);
				}
				else if (m_bSendDIAGOn)
				{
					m_bSendDIAGOn = false;
					// setup for testing, single telegram for multiple registers
					CCommsTelegram telToSend = new CCommsTelegram("DIAG:XC,SNR,DBV,TEL");
					CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telToSend);
				}
				else if (m_bSendALS)
				{
					// Clears the flag without sending anything.
					m_bSendALS = false;
				}
				else if (m_bSendMR)
				{
					m_bSendMR = false;
					// MR results come back asynchronously and message response is handled independently of COMMS path
					CCommsTelegram telToSend = new CCommsTelegram("MR:" + m_LoopbackTestAddress.Text);
					CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telToSend);
				}
				else if (m_bSendLBKOff)
				{
					m_bSendLBKOff = false;
					CCommsTelegram tellbkoff = new CCommsTelegram("LBK:0");
					CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, tellbkoff);
				}
			}
		}

		private void m_AcousticTestClick(object sender, System.EventArgs e)
		{
			m_AcousticTestPassFail.Text = "In Progress";
			m_AcousticTestPassFail.ForeColor = System.Drawing.Color.Orange;
			// The six posts and 200 ms sleeps run on the UI thread, so the form stops responding
			// for about 1.2 seconds before the operator is asked to confirm.
			CCommsTelegram telToSend = new CCommsTelegram("TXTST:MIR2010");
			// Sending 6 times to make sure the transducer received the message
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telToSend);
			Thread.Sleep(200);
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telToSend);
			Thread.Sleep(200);
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telToSend);
			Thread.Sleep(200);
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telToSend);
			Thread.Sleep(200);
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telToSend);
			Thread.Sleep(200);
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telToSend);
			Thread.Sleep(200);

			if (MessageBox.Show("Did you hear the Transmissions?", "Confirm", MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
			{
				m_AcousticTestPassFail.Text = "PASS";
				m_AcousticTestPassFail.ForeColor = System.Drawing.Color.Green;
				StoreTestResult("3.01", true, 0, telToSend.m_Text);
			}
			else
			{
				m_AcousticTestPassFail.Text = "FAIL";
				m_AcousticTestPassFail.ForeColor = System.Drawing.Color.Red;
				StoreTestResult("3.01", false, 0, telToSend.m_Text);
			}
		}

		private void m_BatteryTestClick(object sender, System.EventArgs e)
		{
		}


		private void m_LoopbackTestClick(object sender, System.EventArgs e)
		{
			m_LoopbackTestPassFail.Text = "In Progress";
			m_LoopbackTestPassFail.ForeColor = System.Drawing.Color.Orange;

			CCommsTelegram payloadLoopback = new CCommsTelegram("LBK:1");
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, payloadLoopback);
			// Pauses after "LBK:1" so loopback is on before the timer sends the "MR:" query.
			// EventHandler then judges the reply.
			Thread.Sleep(500);
			m_nHoldOffTick = 1;
			m_bSendMR = true;
		}

		private void m_SeflTestClick(object sender, System.EventArgs e)
		{
			m_SeflTestPassFail.Text = "Checking Hardware";
			m_SeflTestPassFail.ForeColor = System.Drawing.Color.Orange;
			// Moved left so the longer in-progress text fits; the CKHW reply moves it back.
			m_SeflTestPassFail.Left = 137;
			CCommsTelegram telSelfTest = new CCommsTelegram("CKHW");
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telSelfTest);
		}

		private void m_PostAssemblyClick(object sender, System.EventArgs e)
		{

			DialogResult dialogResult = MessageBox.Show("Did the post assembly checks pass?", "Confirm", MessageBoxButtons.YesNoCancel);
			if (dialogResult == DialogResult.Yes)
			{
				StoreTestResult("7.01", true, 0, "Post Assembly Passed");
				m_PostAssemblyPassFail.Text = "PASS";
				m_PostAssemblyPassFail.ForeColor = System.Drawing.Color.Green;
			}
			else if (dialogResult == DialogResult.No)
			{
				StoreTestResult("7.01", false, 0, "Post Assembly Failed");
				m_PostAssemblyPassFail.Text = "FAIL";
				m_PostAssemblyPassFail.ForeColor = System.Drawing.Color.Red;
			}
		}

		private void label11_Click(object sender, EventArgs e)
		{

		}
	}
}
