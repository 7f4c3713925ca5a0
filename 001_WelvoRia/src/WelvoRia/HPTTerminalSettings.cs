/*
 * Holds the terminal's user settings as fields and shows some of them in a fixed-size dialog,
 * copying edits back into those fields through control event handlers. The constructor builds the
 * controls, applies the built-in defaults, then calls Load so that anything it assigns replaces
 * them. After that it hides most option controls and locks the window height. Other code reads the
 * public fields directly or through the Get methods, several of which return fixed values rather
 * than a field. Each handler writes only its own field, and the tone and AT handlers accept only
 * values inside their checked ranges.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Ixmebex_6G_Terminal_System;

namespace WelvoRia
{
	public partial class HPTTerminalSettings : Form
	{
		public int m_MainPanTop;

		public int m_MainPanLeft;

		private bool bDisplayAutoBaudRateChange;

		private bool bDisplayAutoPortConnection;

		public bool bDisplayManualCmds;

		public bool bDisplayGPS;

		public bool bDisplayHPTCmds;

		public bool bDisplayMonitor;

		public bool bDisplayITIR;

		public bool bDisplayUnitSettings;

		public bool bDisplayFFT;

		public bool bDisplayCalibration;

		public bool bDisplayDataAcq;

		public bool bDisplayReleaseTab;

		public bool bDisplayScripting;

		public bool b_AutoPosition;

		public string szNSHAddress;

		public string szESHAddress;

		public string szDefaultIPAddress;

		public string szDefaultIPPort;

		public string szDefaultUser;

		public string szDefaultPassword;

		public string szDefaultSSHLocalPort;

		public string szDefaultSSHRemotePort;

		public string szDefaultSSHRemoteIP;

		private bool b_DisplayCR;

		private bool b_DisplayLF;

		public bool b_DisplayNSHTime;

		private int nSerialBreakTime;

		public bool mb_AutoConnectNSH;

		public int m_BootLoaderBaudRate;

		public int nSpeedOfSound;

		private int nDisplayWakeup;

		public bool b_FlowCharactorChecked;

		private int m_nATValue;

		public CPortConnectionDetails[] ma_PortDetails;

		private string m_szNoisePlotMode;

		public string m_szScriptingVariableNameA;

		public string m_szScriptingVariableValueA;

		public string m_szScriptingVariableNameB;

		public string m_szScriptingVariableValueB;

		public string m_szScriptingVariableNameC;

		public string m_szScriptingVariableValueC;

		public string m_szScriptingVariableNameD;

		public string m_szScriptingVariableValueD;

		private System.Windows.Forms.CheckBox m_bHPTCmds;

		private System.Windows.Forms.CheckBox m_bScripting;

		private System.Windows.Forms.CheckBox m_bITIRBR;

		public System.Windows.Forms.TextBox m_UserButtonFile;

		private System.Windows.Forms.Label label1;

		public System.Windows.Forms.TextBox m_StorageDirectory;

		private System.Windows.Forms.Label label2;

		private System.Windows.Forms.GroupBox groupBox1;

		private System.Windows.Forms.CheckBox m_bManualCmds;

		private System.Windows.Forms.CheckBox m_bGPS;

		private System.Windows.Forms.CheckBox m_bUnitSettings;

		private System.Windows.Forms.CheckBox m_bDataAcq;

		private System.Windows.Forms.CheckBox m_bFFT;

		private System.Windows.Forms.CheckBox m_bCalibration;

		private System.Windows.Forms.CheckBox m_bMonitor;

		private System.Windows.Forms.CheckBox m_bRelease;

		private System.Windows.Forms.TextBox m_NSHAddressDisplay;

		private System.Windows.Forms.Label label3;

		private System.Windows.Forms.CheckBox m_bNSHTime;

		private System.Windows.Forms.Label label4;

		private System.Windows.Forms.NumericUpDown m_BreakTime;

		private System.Windows.Forms.Label label5;

		private System.Windows.Forms.CheckBox m_bAutoBaudRateChange;

		private System.Windows.Forms.CheckBox m_bAutoPortConnection;

		private System.Windows.Forms.GroupBox groupBox2;

		private System.Windows.Forms.Label label6;

		private System.Windows.Forms.NumericUpDown m_SpeedOfSound;

		private System.Windows.Forms.CheckBox m_bCROption;

		private System.Windows.Forms.CheckBox m_bLFOption;

		private System.Windows.Forms.GroupBox groupBox3;

		private System.Windows.Forms.Label label7;

		private System.Windows.Forms.Label label8;

		private System.Windows.Forms.NumericUpDown m_6GSetupAT;

		private System.Windows.Forms.Label m_6GSetupATInTime;

		private System.Windows.Forms.ComboBox m_6GSetupWakeupTone;

		private System.Windows.Forms.Label label9;

		private System.Windows.Forms.TextBox m_DefaultIP;

		private System.Windows.Forms.TextBox m_DefaultPort;

		private System.Windows.Forms.Label label10;

		private System.Windows.Forms.CheckBox m_bAutoPositionOption;

		private System.Windows.Forms.Label label11;

		private System.Windows.Forms.TextBox m_ESHAddressDisplay;

		private System.ComponentModel.Container components = null;

		public HPTTerminalSettings()
		{
			// Set only after every step has succeeded, so the finally block can tell a completed
			// construction from one that threw partway through.
			bool bConstructed = false;
			try
			{
				InitializeComponent();
				// SetDefaults writes into m_UserButtonFile, m_BreakTime and other controls, so it
				// must run after InitializeComponent has created them.
				SetDefaults();
				Load();
				m_bManualCmds.Visible = false;
				m_bGPS.Visible = false;
				m_bHPTCmds.Visible = false;
				m_bMonitor.Visible = false;
				m_bITIRBR.Visible = false;
				m_bUnitSettings.Visible = false;
				m_bFFT.Visible = false;
				m_bCalibration.Visible = false;
				m_bDataAcq.Visible = false;
				m_bRelease.Visible = false;
				m_bScripting.Visible = false;
				m_bDataAcq.Visible = false;
				m_bAutoPositionOption.Visible = false;
				m_bCROption.Visible = false;
				m_bLFOption.Visible = false;
				m_bNSHTime.Visible = false;
				label4.Visible = false;
				m_BreakTime.Visible = false;
				label5.Visible = false;
				groupBox1.Visible = false;
				groupBox2.Visible = false;
				// Setting MaximumSize and MinimumSize to the current Size pins the window at this
				// height. The controls placed lower in the 650-pixel client area stay outside the
				// visible region.
				Height = 300;
				MaximumSize = Size;
				MinimumSize = Size;
				bConstructed = true;
			}
			finally
			{
				// bConstructed is set only when every step above succeeded, so a throw during construction
				// disposes the partly built form.
				if (!bConstructed)
				{
					base.Dispose(true);
				}
			}
		}

		public string GetStorageDirectory()
		{
			return m_StorageDirectory.Text;
		}

		/// <summary>
		/// The settings file sits in the directory returned by GetUserSettingsDirectory, under a
		/// fixed file name.
		/// </summary>
		public string GetSettingsFileName()
		{
			return Path.Combine(GetUserSettingsDirectory(), "6GTerminalSettingsLite.xml");
		}

		public bool GetAutoBaudRateChangeState()
		{
			return bDisplayAutoBaudRateChange;
		}

		public bool GetAutoPortConectionState()
		{
			return bDisplayAutoPortConnection;
		}

		public void SetBootLoaderDefaultBaudRate(int val)
		{
			m_BootLoaderBaudRate = val;
		}

		public int GetBootLoaderDefaultBaudRate()
		{
			return m_BootLoaderBaudRate;
		}

		/// <summary>
		/// Resets every setting field and pushes several of them into the controls. Assigning a
		/// Text or Value raises that control's TextChanged or ValueChanged handler, which writes
		/// the same value straight back into its field. A default outside a NumericUpDown's
		/// Minimum/Maximum would make the Value assignment throw: break time allows 0–2000 and
		/// speed of sound allows 100–5000.
		/// </summary>
		public void SetDefaults()
		{
			bDisplayAutoPortConnection = true;
			bDisplayAutoBaudRateChange = true;
			bDisplayManualCmds = true;
			bDisplayGPS = false;
			bDisplayHPTCmds = true;
			bDisplayMonitor = true;
			bDisplayITIR = true;
			bDisplayUnitSettings = true;
			bDisplayFFT = true;
			bDisplayCalibration = true;
			bDisplayReleaseTab = true;
			bDisplayScripting = true;
			bDisplayDataAcq = true;
			// Matches the designer's initial m_6GSetupAT value of 8 and its "16 hours" label. This
			// method does not write it to the control.
			m_nATValue = 8;
			mb_AutoConnectNSH = true;
			b_AutoPosition = true;
			b_DisplayNSHTime = true;
			b_FlowCharactorChecked = true;
			b_DisplayCR = true;
			b_DisplayLF = true;
			nSerialBreakTime = 300;
			nSpeedOfSound = 1500;
			nDisplayWakeup = 1;
			szNSHAddress = "192.168.179.1";
			szESHAddress = "192.168.179.80";
			szDefaultIPAddress = "192.168.179.150";
			szDefaultIPPort = "4000";
			szDefaultUser = "";
			szDefaultPassword = "";
			szDefaultSSHLocalPort = "";
			szDefaultSSHRemotePort = "";
			szDefaultSSHRemoteIP = "";
			string userSettingsDirectory = GetUserSettingsDirectory();
			// The user-button file defaults to a fixed name inside the same user settings
			// directory as the XML settings file.
			userSettingsDirectory = Path.Combine(userSettingsDirectory, "6GTerminalUserButtonsLite.txt");
			m_UserButtonFile.Text = userSettingsDirectory;
			m_NSHAddressDisplay.Text = szNSHAddress;
			m_ESHAddressDisplay.Text = szESHAddress;
			decimal value = nSerialBreakTime;
			m_BreakTime.Value = value;
			value = nSpeedOfSound;
			m_SpeedOfSound.Value = value;
			m_DefaultIP.Text = szDefaultIPAddress;
			m_DefaultPort.Text = szDefaultIPPort;
			m_szNoisePlotMode = "Use Auto Gain";
			m_szScriptingVariableNameA = "%ADR";
			m_szScriptingVariableValueA = "2010";
			m_szScriptingVariableNameB = "%PWR";
			m_szScriptingVariableValueB = "199";
			m_szScriptingVariableNameC = "%ADR";
			m_szScriptingVariableValueC = "2010";
			m_szScriptingVariableNameD = "%ADR";
			m_szScriptingVariableValueD = "2010";
			// This is the only place besides SetBootLoaderDefaultBaudRate that assigns the boot
			// loader rate.
			m_BootLoaderBaudRate = 57600;
		}

		/// <summary>
		/// Returns true whatever b_DisplayCR or the CR checkbox holds.
		/// </summary>
		public bool GetCRSendingState()
		{
			return true;
		}

		public bool GetLFSendingState()
		{
			return true;
		}

		/// <summary>
		/// Returns 300 whatever nSerialBreakTime holds, so the break-length control does not affect
		/// this value.
		/// </summary>
		public int GetSerialBreakLength()
		{
			return 300;
		}

		public int Get6GSetupWakeupTone()
		{
			return nDisplayWakeup;
		}

		public int Get6GSetupATValue()
		{
			return m_nATValue;
		}

		public string GetPublicFolderPath()
		{
			OperatingSystem oSVersion = Environment.OSVersion;
			string szDriveRoot = Environment.SystemDirectory;
			// Keeps the text before the first backslash of the system directory, the drive part.
			// For example, "C:\Windows\system32" gives "C:".
			szDriveRoot = szDriveRoot.Substring(0, szDriveRoot.IndexOf('\\'));
			// Picks a path by OS version. Versions 6.0, 6.1 and 6.2 map to
			// \Users\Public\Documents, and 5.x with a minor of 1 or more maps to \Documents and
			// Settings\All Users\Documents. Any other version, such as 6.3 or 10.0, yields an
			// empty string.
			string result = ((oSVersion.Version.Major != 6 || oSVersion.Version.Minor != 2) ? ((oSVersion.Version.Major != 6 || oSVersion.Version.Minor != 1) ? ((oSVersion.Version.Major != 6 || oSVersion.Version.Minor != 0) ? ((oSVersion.Version.Major != 5 || oSVersion.Version.Minor < 1) ? "" : (szDriveRoot + "\\Documents and Settings\\All Users\\Documents")) : (szDriveRoot + "\\Users\\Public\\Documents")) : (szDriveRoot + "\\Users\\Public\\Documents")) : (szDriveRoot + "\\Users\\Public\\Documents"));
			return result;
		}

		public string GetNoisePlotMode()
		{
			return m_szNoisePlotMode;
		}

		public void SetNoisePlotMode(string A_0)
		{
			m_szNoisePlotMode = A_0;
		}

		/// <summary>
		/// Disposes the designer component container, if there is one, before the base form
		/// releases its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			m_bHPTCmds = new System.Windows.Forms.CheckBox();
			m_bScripting = new System.Windows.Forms.CheckBox();
			m_bITIRBR = new System.Windows.Forms.CheckBox();
			m_bAutoPositionOption = new System.Windows.Forms.CheckBox();
			m_UserButtonFile = new System.Windows.Forms.TextBox();
			label1 = new System.Windows.Forms.Label();
			m_StorageDirectory = new System.Windows.Forms.TextBox();
			label2 = new System.Windows.Forms.Label();
			groupBox1 = new System.Windows.Forms.GroupBox();
			m_bRelease = new System.Windows.Forms.CheckBox();
			m_bGPS = new System.Windows.Forms.CheckBox();
			m_bUnitSettings = new System.Windows.Forms.CheckBox();
			m_bDataAcq = new System.Windows.Forms.CheckBox();
			m_bFFT = new System.Windows.Forms.CheckBox();
			m_bCalibration = new System.Windows.Forms.CheckBox();
			m_bMonitor = new System.Windows.Forms.CheckBox();
			m_bManualCmds = new System.Windows.Forms.CheckBox();
			m_NSHAddressDisplay = new System.Windows.Forms.TextBox();
			label3 = new System.Windows.Forms.Label();
			m_bNSHTime = new System.Windows.Forms.CheckBox();
			label4 = new System.Windows.Forms.Label();
			m_BreakTime = new System.Windows.Forms.NumericUpDown();
			label5 = new System.Windows.Forms.Label();
			m_bAutoBaudRateChange = new System.Windows.Forms.CheckBox();
			m_bAutoPortConnection = new System.Windows.Forms.CheckBox();
			groupBox2 = new System.Windows.Forms.GroupBox();
			label6 = new System.Windows.Forms.Label();
			m_SpeedOfSound = new System.Windows.Forms.NumericUpDown();
			m_bCROption = new System.Windows.Forms.CheckBox();
			m_bLFOption = new System.Windows.Forms.CheckBox();
			groupBox3 = new System.Windows.Forms.GroupBox();
			m_6GSetupATInTime = new System.Windows.Forms.Label();
			m_6GSetupAT = new System.Windows.Forms.NumericUpDown();
			label8 = new System.Windows.Forms.Label();
			m_6GSetupWakeupTone = new System.Windows.Forms.ComboBox();
			label7 = new System.Windows.Forms.Label();
			label9 = new System.Windows.Forms.Label();
			m_DefaultIP = new System.Windows.Forms.TextBox();
			m_DefaultPort = new System.Windows.Forms.TextBox();
			label10 = new System.Windows.Forms.Label();
			label11 = new System.Windows.Forms.Label();
			m_ESHAddressDisplay = new System.Windows.Forms.TextBox();
			groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)m_BreakTime).BeginInit();
			groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)m_SpeedOfSound).BeginInit();
			groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)m_6GSetupAT).BeginInit();
			SuspendLayout();
			m_bHPTCmds.Checked = true;
			m_bHPTCmds.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bHPTCmds.Location = new System.Drawing.Point(12, 55);
			m_bHPTCmds.Name = "m_bHPTCmds";
			m_bHPTCmds.Size = new System.Drawing.Size(225, 24);
			m_bHPTCmds.TabIndex = 0;
			m_bHPTCmds.Text = "HPT Commands";
			m_bHPTCmds.UseVisualStyleBackColor = true;
			m_bScripting.Checked = true;
			m_bScripting.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bScripting.Location = new System.Drawing.Point(12, 85);
			m_bScripting.Name = "m_bScripting";
			m_bScripting.Size = new System.Drawing.Size(225, 32);
			m_bScripting.TabIndex = 1;
			m_bScripting.Text = "Scripting";
			m_bScripting.UseVisualStyleBackColor = true;
			m_bITIRBR.Checked = true;
			m_bITIRBR.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bITIRBR.Location = new System.Drawing.Point(262, 55);
			m_bITIRBR.Name = "m_bITIRBR";
			m_bITIRBR.Size = new System.Drawing.Size(168, 24);
			m_bITIRBR.TabIndex = 2;
			m_bITIRBR.Text = "IT / IR / BR ";
			m_bITIRBR.UseVisualStyleBackColor = true;
			m_bAutoPositionOption.Checked = true;
			m_bAutoPositionOption.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bAutoPositionOption.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_bAutoPositionOption.Location = new System.Drawing.Point(20, 243);
			m_bAutoPositionOption.Name = "m_bAutoPositionOption";
			m_bAutoPositionOption.Size = new System.Drawing.Size(229, 24);
			m_bAutoPositionOption.TabIndex = 3;
			m_bAutoPositionOption.Text = "Save Display Locations";
			m_bAutoPositionOption.UseVisualStyleBackColor = true;
			m_UserButtonFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_UserButtonFile.Location = new System.Drawing.Point(185, 12);
			m_UserButtonFile.Name = "m_UserButtonFile";
			m_UserButtonFile.ReadOnly = true;
			m_UserButtonFile.Size = new System.Drawing.Size(413, 26);
			m_UserButtonFile.TabIndex = 4;
			label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label1.Location = new System.Drawing.Point(16, 15);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(163, 20);
			label1.TabIndex = 5;
			label1.Text = "User button csv file";
			m_StorageDirectory.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_StorageDirectory.Location = new System.Drawing.Point(185, 44);
			m_StorageDirectory.Name = "m_StorageDirectory";
			m_StorageDirectory.Size = new System.Drawing.Size(413, 26);
			m_StorageDirectory.TabIndex = 6;
			m_StorageDirectory.Text = "c:\\temp";
			label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label2.Location = new System.Drawing.Point(16, 50);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(173, 20);
			label2.TabIndex = 7;
			label2.Text = "Storage directory";
			groupBox1.Controls.Add(m_bRelease);
			groupBox1.Controls.Add(m_bGPS);
			groupBox1.Controls.Add(m_bUnitSettings);
			groupBox1.Controls.Add(m_bDataAcq);
			groupBox1.Controls.Add(m_bFFT);
			groupBox1.Controls.Add(m_bCalibration);
			groupBox1.Controls.Add(m_bMonitor);
			groupBox1.Controls.Add(m_bManualCmds);
			groupBox1.Controls.Add(m_bITIRBR);
			groupBox1.Controls.Add(m_bScripting);
			groupBox1.Controls.Add(m_bHPTCmds);
			groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			groupBox1.Location = new System.Drawing.Point(11, 341);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(436, 201);
			groupBox1.TabIndex = 8;
			groupBox1.TabStop = false;
			groupBox1.Text = "Tabs displayed";
			m_bRelease.Checked = true;
			m_bRelease.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bRelease.Location = new System.Drawing.Point(262, 145);
			m_bRelease.Name = "m_bRelease";
			m_bRelease.Size = new System.Drawing.Size(168, 24);
			m_bRelease.TabIndex = 10;
			m_bRelease.Text = "Release Tab";
			m_bRelease.UseVisualStyleBackColor = true;
			m_bGPS.Checked = true;
			m_bGPS.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bGPS.Location = new System.Drawing.Point(262, 115);
			m_bGPS.Name = "m_bGPS";
			m_bGPS.Size = new System.Drawing.Size(168, 24);
			m_bGPS.TabIndex = 9;
			m_bGPS.Text = "GPS";
			m_bGPS.UseVisualStyleBackColor = true;
			m_bUnitSettings.Checked = true;
			m_bUnitSettings.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bUnitSettings.Location = new System.Drawing.Point(262, 85);
			m_bUnitSettings.Name = "m_bUnitSettings";
			m_bUnitSettings.Size = new System.Drawing.Size(168, 24);
			m_bUnitSettings.TabIndex = 8;
			m_bUnitSettings.Text = "Unit Settings";
			m_bUnitSettings.UseVisualStyleBackColor = true;
			m_bDataAcq.Checked = true;
			m_bDataAcq.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bDataAcq.Location = new System.Drawing.Point(262, 25);
			m_bDataAcq.Name = "m_bDataAcq";
			m_bDataAcq.Size = new System.Drawing.Size(144, 24);
			m_bDataAcq.TabIndex = 7;
			m_bDataAcq.Text = "Data Acquisition";
			m_bDataAcq.UseVisualStyleBackColor = true;
			m_bFFT.Checked = true;
			m_bFFT.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bFFT.Location = new System.Drawing.Point(12, 175);
			m_bFFT.Name = "m_bFFT";
			m_bFFT.Size = new System.Drawing.Size(225, 24);
			m_bFFT.TabIndex = 6;
			m_bFFT.Text = "FFT";
			m_bFFT.UseVisualStyleBackColor = true;
			m_bCalibration.Checked = true;
			m_bCalibration.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bCalibration.Location = new System.Drawing.Point(12, 145);
			m_bCalibration.Name = "m_bCalibration";
			m_bCalibration.Size = new System.Drawing.Size(225, 24);
			m_bCalibration.TabIndex = 5;
			m_bCalibration.Text = "Calibration";
			m_bCalibration.UseVisualStyleBackColor = true;
			m_bMonitor.Checked = true;
			m_bMonitor.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bMonitor.Location = new System.Drawing.Point(12, 115);
			m_bMonitor.Name = "m_bMonitor";
			m_bMonitor.Size = new System.Drawing.Size(225, 24);
			m_bMonitor.TabIndex = 4;
			m_bMonitor.Text = "Monitor";
			m_bMonitor.UseVisualStyleBackColor = true;
			m_bManualCmds.Checked = true;
			m_bManualCmds.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bManualCmds.Location = new System.Drawing.Point(12, 25);
			m_bManualCmds.Name = "m_bManualCmds";
			m_bManualCmds.Size = new System.Drawing.Size(225, 24);
			m_bManualCmds.TabIndex = 3;
			m_bManualCmds.Text = "Manual Commands";
			m_bManualCmds.UseVisualStyleBackColor = true;
			m_NSHAddressDisplay.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_NSHAddressDisplay.Location = new System.Drawing.Point(185, 79);
			m_NSHAddressDisplay.Name = "m_NSHAddressDisplay";
			m_NSHAddressDisplay.Size = new System.Drawing.Size(125, 26);
			m_NSHAddressDisplay.TabIndex = 9;
			m_NSHAddressDisplay.Text = "192.168.179.1";
			m_NSHAddressDisplay.TextChanged += new System.EventHandler(NSHAddressChanged);
			label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label3.Location = new System.Drawing.Point(16, 79);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(149, 20);
			label3.TabIndex = 10;
			label3.Text = "NSH Address";
			m_bNSHTime.AutoSize = true;
			m_bNSHTime.Checked = true;
			m_bNSHTime.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bNSHTime.Location = new System.Drawing.Point(295, 148);
			m_bNSHTime.Name = "m_bNSHTime";
			m_bNSHTime.Size = new System.Drawing.Size(15, 14);
			m_bNSHTime.TabIndex = 11;
			m_bNSHTime.UseVisualStyleBackColor = true;
			label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label4.Location = new System.Drawing.Point(16, 143);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(234, 20);
			label4.TabIndex = 12;
			label4.Text = "When on NSH display PTP Time";
			m_BreakTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_BreakTime.Location = new System.Drawing.Point(185, 166);
			m_BreakTime.Maximum = new decimal(new int[4] { 2000, 0, 0, 0 });
			m_BreakTime.Name = "m_BreakTime";
			m_BreakTime.Size = new System.Drawing.Size(125, 26);
			m_BreakTime.TabIndex = 13;
			m_BreakTime.Value = new decimal(new int[4] { 300, 0, 0, 0 });
			m_BreakTime.ValueChanged += new System.EventHandler(m_BreakTimeChanged);
			label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label5.Location = new System.Drawing.Point(16, 171);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(149, 20);
			label5.TabIndex = 14;
			label5.Text = "Serial Break Length";
			m_bAutoBaudRateChange.Checked = true;
			m_bAutoBaudRateChange.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bAutoBaudRateChange.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_bAutoBaudRateChange.Location = new System.Drawing.Point(285, 213);
			m_bAutoBaudRateChange.Name = "m_bAutoBaudRateChange";
			m_bAutoBaudRateChange.Size = new System.Drawing.Size(164, 24);
			m_bAutoBaudRateChange.TabIndex = 15;
			m_bAutoBaudRateChange.Text = "Auto Baud Change";
			m_bAutoBaudRateChange.UseVisualStyleBackColor = true;
			m_bAutoPortConnection.Checked = true;
			m_bAutoPortConnection.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bAutoPortConnection.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_bAutoPortConnection.Location = new System.Drawing.Point(20, 213);
			m_bAutoPortConnection.Name = "m_bAutoPortConnection";
			m_bAutoPortConnection.Size = new System.Drawing.Size(259, 24);
			m_bAutoPortConnection.TabIndex = 16;
			m_bAutoPortConnection.Text = "Auto Port Connection on Startup";
			m_bAutoPortConnection.UseVisualStyleBackColor = true;
			groupBox2.Controls.Add(label6);
			groupBox2.Controls.Add(m_SpeedOfSound);
			groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			groupBox2.Location = new System.Drawing.Point(12, 548);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new System.Drawing.Size(298, 86);
			groupBox2.TabIndex = 17;
			groupBox2.TabStop = false;
			groupBox2.Text = "Environment";
			label6.AutoSize = true;
			label6.Location = new System.Drawing.Point(8, 26);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(125, 20);
			label6.TabIndex = 1;
			label6.Text = "Speed of Sound";
			m_SpeedOfSound.Location = new System.Drawing.Point(198, 25);
			m_SpeedOfSound.Maximum = new decimal(new int[4] { 5000, 0, 0, 0 });
			m_SpeedOfSound.Minimum = new decimal(new int[4] { 100, 0, 0, 0 });
			m_SpeedOfSound.Name = "m_SpeedOfSound";
			m_SpeedOfSound.Size = new System.Drawing.Size(85, 26);
			m_SpeedOfSound.TabIndex = 0;
			m_SpeedOfSound.Value = new decimal(new int[4] { 1500, 0, 0, 0 });
			m_SpeedOfSound.ValueChanged += new System.EventHandler(m_SpeedOfSoundChanged);
			m_bCROption.Checked = true;
			m_bCROption.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bCROption.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_bCROption.Location = new System.Drawing.Point(20, 273);
			m_bCROption.Name = "m_bCROption";
			m_bCROption.Size = new System.Drawing.Size(330, 24);
			m_bCROption.TabIndex = 18;
			m_bCROption.Text = "Send <CR> after commands";
			m_bCROption.UseVisualStyleBackColor = true;
			m_bLFOption.Checked = true;
			m_bLFOption.CheckState = System.Windows.Forms.CheckState.Checked;
			m_bLFOption.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_bLFOption.Location = new System.Drawing.Point(20, 303);
			m_bLFOption.Name = "m_bLFOption";
			m_bLFOption.Size = new System.Drawing.Size(494, 31);
			m_bLFOption.TabIndex = 19;
			m_bLFOption.Text = "Send <LF> after commands (after <CR> if present)";
			m_bLFOption.UseVisualStyleBackColor = true;
			groupBox3.Controls.Add(m_6GSetupATInTime);
			groupBox3.Controls.Add(m_6GSetupAT);
			groupBox3.Controls.Add(label8);
			groupBox3.Controls.Add(m_6GSetupWakeupTone);
			groupBox3.Controls.Add(label7);
			groupBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			groupBox3.Location = new System.Drawing.Point(316, 76);
			groupBox3.Name = "groupBox3";
			groupBox3.Size = new System.Drawing.Size(282, 87);
			groupBox3.TabIndex = 20;
			groupBox3.TabStop = false;
			groupBox3.Text = "6G Setup ";
			m_6GSetupATInTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_6GSetupATInTime.Location = new System.Drawing.Point(209, 31);
			m_6GSetupATInTime.Name = "m_6GSetupATInTime";
			m_6GSetupATInTime.Size = new System.Drawing.Size(67, 21);
			m_6GSetupATInTime.TabIndex = 22;
			m_6GSetupATInTime.Text = "16 hours";
			m_6GSetupAT.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_6GSetupAT.Location = new System.Drawing.Point(167, 23);
			m_6GSetupAT.Maximum = new decimal(new int[4] { 14, 0, 0, 0 });
			m_6GSetupAT.Name = "m_6GSetupAT";
			m_6GSetupAT.Size = new System.Drawing.Size(42, 26);
			m_6GSetupAT.TabIndex = 21;
			m_6GSetupAT.Value = new decimal(new int[4] { 8, 0, 0, 0 });
			m_6GSetupAT.ValueChanged += new System.EventHandler(m_6GSetupAT_ValueChanged);
			label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label8.Location = new System.Drawing.Point(6, 28);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(137, 30);
			label8.TabIndex = 21;
			label8.Text = "Default AT value";
			m_6GSetupWakeupTone.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_6GSetupWakeupTone.FormattingEnabled = true;
			m_6GSetupWakeupTone.Items.AddRange(new object[4] { "W1", "W2", "W3", "W4" });
			m_6GSetupWakeupTone.Location = new System.Drawing.Point(167, 55);
			m_6GSetupWakeupTone.Name = "m_6GSetupWakeupTone";
			m_6GSetupWakeupTone.Size = new System.Drawing.Size(55, 28);
			m_6GSetupWakeupTone.TabIndex = 21;
			m_6GSetupWakeupTone.Text = "W1";
			m_6GSetupWakeupTone.SelectedIndexChanged += new System.EventHandler(m_WakeupTone_SelectedIndexChanged);
			label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label7.Location = new System.Drawing.Point(6, 58);
			label7.Name = "label7";
			label7.Size = new System.Drawing.Size(155, 20);
			label7.TabIndex = 21;
			label7.Text = "Default Wakup Tone";
			label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label9.Location = new System.Drawing.Point(322, 564);
			label9.Name = "label9";
			label9.Size = new System.Drawing.Size(209, 20);
			label9.TabIndex = 22;
			label9.Text = "Default IP (port connection)";
			m_DefaultIP.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_DefaultIP.Location = new System.Drawing.Point(322, 587);
			m_DefaultIP.Name = "m_DefaultIP";
			m_DefaultIP.Size = new System.Drawing.Size(125, 26);
			m_DefaultIP.TabIndex = 21;
			m_DefaultIP.Text = "192.168.179.150";
			m_DefaultIP.TextChanged += new System.EventHandler(m_DefaultIPChanged);
			m_DefaultPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_DefaultPort.Location = new System.Drawing.Point(503, 587);
			m_DefaultPort.Name = "m_DefaultPort";
			m_DefaultPort.Size = new System.Drawing.Size(55, 26);
			m_DefaultPort.TabIndex = 23;
			m_DefaultPort.Text = "4000";
			m_DefaultPort.TextChanged += new System.EventHandler(m_DefaultPortChanged);
			label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label10.Location = new System.Drawing.Point(453, 590);
			label10.Name = "label10";
			label10.Size = new System.Drawing.Size(44, 20);
			label10.TabIndex = 24;
			label10.Text = "Port";
			label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			label11.Location = new System.Drawing.Point(16, 108);
			label11.Name = "label11";
			label11.Size = new System.Drawing.Size(149, 20);
			label11.TabIndex = 26;
			label11.Text = "ESH Address";
			m_ESHAddressDisplay.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			m_ESHAddressDisplay.Location = new System.Drawing.Point(185, 108);
			m_ESHAddressDisplay.Name = "m_ESHAddressDisplay";
			m_ESHAddressDisplay.Size = new System.Drawing.Size(125, 26);
			m_ESHAddressDisplay.TabIndex = 25;
			m_ESHAddressDisplay.Text = "192.168.179.80";
			m_ESHAddressDisplay.TextChanged += new System.EventHandler(ESHAddressChanged);
			base.ClientSize = new System.Drawing.Size(615, 650);
			Controls.Add(label11);
			Controls.Add(m_ESHAddressDisplay);
			Controls.Add(label10);
			Controls.Add(m_DefaultPort);
			Controls.Add(label9);
			Controls.Add(m_DefaultIP);
			Controls.Add(groupBox3);
			Controls.Add(m_bLFOption);
			Controls.Add(m_bCROption);
			Controls.Add(groupBox2);
			Controls.Add(m_bAutoPortConnection);
			Controls.Add(m_bAutoBaudRateChange);
			Controls.Add(label5);
			Controls.Add(m_BreakTime);
			Controls.Add(label4);
			Controls.Add(m_bNSHTime);
			Controls.Add(label3);
			Controls.Add(m_NSHAddressDisplay);
			Controls.Add(groupBox1);
			Controls.Add(label2);
			Controls.Add(m_StorageDirectory);
			Controls.Add(label1);
			Controls.Add(m_UserButtonFile);
			Controls.Add(m_bAutoPositionOption);
			base.Name = "HPTTerminalSettings";
			Text = "6G Terminal Settings";
			VisibleChanged += new System.EventHandler(VisibleChangedEvent);
			groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)m_BreakTime).EndInit();
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)m_SpeedOfSound).EndInit();
			groupBox3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)m_6GSetupAT).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// Copies every checkbox's current on-screen state into its matching field. The fields
		/// therefore reflect the dialog only after this has run.
		/// </summary>
		private void SettingsChangedClick(object sender, EventArgs e)
		{
			bDisplayAutoPortConnection = m_bAutoPortConnection.Checked;
			bDisplayAutoBaudRateChange = m_bAutoBaudRateChange.Checked;
			bDisplayManualCmds = m_bManualCmds.Checked;
			bDisplayGPS = m_bGPS.Checked;
			bDisplayHPTCmds = m_bHPTCmds.Checked;
			bDisplayMonitor = m_bMonitor.Checked;
			bDisplayITIR = m_bITIRBR.Checked;
			bDisplayUnitSettings = m_bUnitSettings.Checked;
			bDisplayFFT = m_bFFT.Checked;
			bDisplayCalibration = m_bCalibration.Checked;
			bDisplayDataAcq = m_bDataAcq.Checked;
			bDisplayReleaseTab = m_bRelease.Checked;
			bDisplayScripting = m_bScripting.Checked;
			bDisplayDataAcq = m_bDataAcq.Checked;
			b_DisplayNSHTime = m_bNSHTime.Checked;
			b_DisplayCR = m_bCROption.Checked;
			b_DisplayLF = m_bLFOption.Checked;
			b_AutoPosition = m_bAutoPositionOption.Checked;
		}

		private void NSHAddressChanged(object sender, EventArgs e)
		{
			szNSHAddress = m_NSHAddressDisplay.Text;
		}

		private void m_BreakTimeChanged(object sender, EventArgs e)
		{
			// decimal.ToInt32 truncates toward zero, and the control has no decimal places set, so
			// the value arrives as a whole number.
			int nBreakTime = decimal.ToInt32(m_BreakTime.Value);
			// The control's Minimum is its default of 0. Choosing 0 leaves nSerialBreakTime at its
			// previous value instead of storing zero.
			if (nBreakTime > 0)
			{
				nSerialBreakTime = nBreakTime;
			}
		}

		private void m_SpeedOfSoundChanged(object sender, EventArgs e)
		{
			int nSpeed = decimal.ToInt32(m_SpeedOfSound.Value);
			// The control allows 100–5000, but this check accepts only 1–4999. Choosing exactly
			// 5000 keeps the previous speed.
			if (nSpeed >= 1 && nSpeed < 5000)
			{
				nSpeedOfSound = nSpeed;
			}
		}

		private void m_WakeupTone_SelectedIndexChanged(object sender, EventArgs e)
		{
			string szTone = m_6GSetupWakeupTone.Text;
			// Removing the "W" leaves just the digit, so "W3" becomes 3. The list holds only
			// W1–W4, so a selection always parses.
			szTone = szTone.Replace("W", "");
			int nTone = int.Parse(szTone);
			if (nTone >= 1 && nTone <= 4)
			{
				nDisplayWakeup = nTone;
			}
			// Tones 3 and 4 are still stored by the check above. The message only warns and does
			// not undo the choice.
			if (nTone >= 3 && nTone <= 4)
			{
				MessageBox.Show(this, "Warning, WKT3 and WKT4 are reserved for special applications such as BOP and are not compatible with standard systems, so should only be used for these cases");
			}
		}

		private void m_6GSetupAT_ValueChanged(object sender, EventArgs e)
		{
			// The control's range of 0–14 keeps this conversion non-negative, and every value in
			// that range has a case below.
			int nATValue = (int)decimal.ToUInt32(m_6GSetupAT.Value);
			// The label text grows roughly geometrically with the index. For example, 4 shows "8
			// minutes", 8 shows "16 hours" and 14 shows "Always on".
			switch (nATValue)
			{
			case 0:
				m_6GSetupATInTime.Text = "2 seconds";
				break;
			case 1:
				m_6GSetupATInTime.Text = "30 seconds";
				break;
			case 2:
				m_6GSetupATInTime.Text = "1 minute";
				break;
			case 3:
				m_6GSetupATInTime.Text = "4 minutes";
				break;
			case 4:
				m_6GSetupATInTime.Text = "8 minutes";
				break;
			case 5:
				m_6GSetupATInTime.Text = "16 minutes";
				break;
			case 6:
				m_6GSetupATInTime.Text = "1 hour";
				break;
			case 7:
				m_6GSetupATInTime.Text = "4 hours";
				break;
			case 8:
				m_6GSetupATInTime.Text = "16 hours";
				break;
			case 9:
				m_6GSetupATInTime.Text = "2 days";
				break;
			case 10:
				m_6GSetupATInTime.Text = "4 days";
				break;
			case 11:
				m_6GSetupATInTime.Text = "8 days";
				break;
			case 12:
				m_6GSetupATInTime.Text = "16 days";
				break;
			case 13:
				m_6GSetupATInTime.Text = "32 days";
				break;
			case 14:
				m_6GSetupATInTime.Text = "Always on";
				break;
			}
			// Stored after the label update, and with no range check beyond the control's own
			// limits.
			m_nATValue = nATValue;
		}

		private void m_DefaultIPChanged(object sender, EventArgs e)
		{
			// Stores the raw text on every keystroke without validating it, so partial addresses
			// are held while the user types.
			szDefaultIPAddress = m_DefaultIP.Text;
		}

		private void m_DefaultPortChanged(object sender, EventArgs e)
		{
			// The port is kept as text. Nothing here checks that it is numeric.
			szDefaultIPPort = m_DefaultPort.Text;
		}

		private void ESHAddressChanged(object sender, EventArgs e)
		{
			// Like NSHAddressChanged, this mirrors each edit straight into the field with no
			// validation.
			szESHAddress = m_ESHAddressDisplay.Text;
		}
	}
}
