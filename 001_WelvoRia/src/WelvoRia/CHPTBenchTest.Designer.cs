using System.Drawing;
using System.Windows.Forms;

namespace WelvoRia
{
    public partial class CHPTBenchTest
    {
        /// <summary>
        /// Builds the header (serial, user, drawing, procedure), the bench tab with its test groups and
        /// the tank tab with the Tx, Rx, Noise, Nav, Repeatability and Telemetry pages, in the order of
        /// eTankTests. Handlers are attached last so that setting initial values fires none of them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();

            void Put(Control parent, Control c, int x, int y, int w, int h, string text)
            {
                c.Location = new Point(x, y);
                c.Size = new Size(w, h);
                if (text != null)
                    c.Text = text;
                parent.Controls.Add(c);
            }

            // Header
            Put(this, this.label1 = new Label(), 10, 12, 100, 20, "Serial Number");
            Put(this, this.m_SerialNumber = new TextBox(), 115, 10, 150, 22, null);
            Put(this, this.label3 = new Label(), 10, 42, 25, 20, "Or");
            Put(this, this.m_GetSerialNumber = new Button(), 40, 38, 225, 26, "Get Serial Number From HPT");
            Put(this, this.label16 = new Label(), 280, 12, 40, 20, "User");
            Put(this, this.m_User = new TextBox(), 325, 10, 50, 22, null);
            this.m_User.CharacterCasing = CharacterCasing.Upper;
            this.m_User.MaxLength = 3;
            Put(this, this.m_UpdateMPDB = new CheckBox(), 280, 40, 120, 24, "Update MPDB");
            Put(this, this.label2 = new Label(), 410, 12, 110, 20, "Drawing Number");
            Put(this, this.m_DrawingNo = new TextBox(), 525, 10, 150, 22, null);
            Put(this, this.label15 = new Label(), 410, 42, 110, 20, "Test Procedure");
            Put(this, this.m_TPText = new TextBox(), 525, 40, 150, 22, null);
            Put(this, this.label53 = new Label(), 690, 12, 60, 20, "Revision");
            Put(this, this.m_Revision = new ComboBox(), 755, 10, 60, 22, null);
            this.m_Revision.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_Revision.Items.AddRange(new object[] { "A", "B" });
            this.m_Revision.SelectedIndex = 1;
            Put(this, this.m_SavePDF = new Button(), 690, 38, 150, 26, "Save PDF Report");

            // Tabs above, status log below
            Put(this, this.splitContainer1 = new SplitContainer(), 5, 70, 890, 720, null);
            this.splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.SplitterDistance = 580;
            this.m_TabControl = new TabControl();
            this.m_TabControl.Dock = DockStyle.Fill;
            this.splitContainer1.Panel1.Controls.Add(this.m_TabControl);
            this.m_Status = new TextBox();
            this.m_Status.Multiline = true;
            this.m_Status.ScrollBars = ScrollBars.Vertical;
            this.m_Status.Dock = DockStyle.Fill;
            this.splitContainer1.Panel2.Controls.Add(this.m_Status);
            this.m_TabBench = new TabPage("Bench Test");
            this.m_TabTankTest = new TabPage("Tank Test");
            this.m_TabControl.TabPages.Add(this.m_TabBench);
            this.m_TabControl.TabPages.Add(this.m_TabTankTest);
            this.m_TabBench.AutoScroll = true;

            // Bench tab: Test 1 self test (STST)
            Put(this.m_TabBench, this.m_GroupBoxTest1 = new GroupBox(), 5, 5, 430, 200, "Test 1 - Self Test");
            Put(this.m_GroupBoxTest1, this.label6 = new Label(), 8, 22, 90, 20, "UID");
            Put(this.m_GroupBoxTest1, this.m_UID = new TextBox(), 100, 20, 110, 22, null);
            Put(this.m_GroupBoxTest1, this.label4 = new Label(), 8, 50, 90, 20, "Firmware");
            Put(this.m_GroupBoxTest1, this.m_FirmwareVersion = new TextBox(), 100, 48, 110, 22, null);
            Put(this.m_GroupBoxTest1, this.label5 = new Label(), 8, 78, 90, 20, "FPGA");
            Put(this.m_GroupBoxTest1, this.m_FPGAVersion = new TextBox(), 100, 76, 110, 22, null);
            Put(this.m_GroupBoxTest1, this.label10 = new Label(), 8, 106, 90, 20, "Acoustic Addr");
            Put(this.m_GroupBoxTest1, this.m_AcousticAddress = new TextBox(), 100, 104, 110, 22, null);
            Put(this.m_GroupBoxTest1, this.label7 = new Label(), 8, 134, 90, 20, "Admittance");
            Put(this.m_GroupBoxTest1, this.m_AdmitanceResult = new TextBox(), 100, 132, 110, 22, null);
            Put(this.m_GroupBoxTest1, this.label17 = new Label(), 8, 162, 90, 20, "FL");
            Put(this.m_GroupBoxTest1, this.m_FL = new TextBox(), 100, 160, 110, 22, null);
            Put(this.m_GroupBoxTest1, this.label8 = new Label(), 220, 22, 90, 20, "RX A");
            Put(this.m_GroupBoxTest1, this.m_RXA = new TextBox(), 312, 20, 110, 22, null);
            Put(this.m_GroupBoxTest1, this.label9 = new Label(), 220, 50, 90, 20, "RX B");
            Put(this.m_GroupBoxTest1, this.m_RXB = new TextBox(), 312, 48, 110, 22, null);
            Put(this.m_GroupBoxTest1, this.label11 = new Label(), 220, 78, 90, 20, "Array Diameter");
            Put(this.m_GroupBoxTest1, this.m_ArrayDiameter = new TextBox(), 312, 76, 110, 22, null);
            Put(this.m_GroupBoxTest1, this.label12 = new Label(), 220, 106, 90, 20, "Elements");
            Put(this.m_GroupBoxTest1, this.m_Elements = new TextBox(), 312, 104, 110, 22, null);
            Put(this.m_GroupBoxTest1, this.label13 = new Label(), 220, 134, 90, 20, "I2C");
            Put(this.m_GroupBoxTest1, this.m_I2C = new TextBox(), 312, 132, 110, 22, null);
            Put(this.m_GroupBoxTest1, this.label14 = new Label(), 220, 162, 90, 20, "LAN");
            Put(this.m_GroupBoxTest1, this.m_LAN = new TextBox(), 312, 160, 110, 22, null);

            // Bench tab: supply current limits (PSU)
            Put(this.m_TabBench, this.groupBox5 = new GroupBox(), 5, 210, 430, 130, "Supply Current");
            Put(this.groupBox5, this.label23 = new Label(), 8, 20, 60, 20, "20V");
            Put(this.groupBox5, this.label20 = new Label(), 90, 20, 100, 20, "x 10mA");
            Put(this.groupBox5, this.label22 = new Label(), 200, 20, 80, 20, "Amps");
            Put(this.groupBox5, this.label21 = new Label(), 8, 45, 80, 20, "Min");
            Put(this.groupBox5, this.m_CurrentMin = new NumericUpDown(), 90, 43, 100, 22, null);
            Put(this.groupBox5, this.m_CurrentMinAmps = new TextBox(), 200, 43, 80, 22, null);
            Put(this.groupBox5, this.label40 = new Label(), 285, 45, 30, 20, "A");
            Put(this.groupBox5, this.label24 = new Label(), 8, 72, 80, 20, "Nominal");
            Put(this.groupBox5, this.m_CurrentNom = new NumericUpDown(), 90, 70, 100, 22, null);
            Put(this.groupBox5, this.m_CurrentNomAmps = new TextBox(), 200, 70, 80, 22, null);
            Put(this.groupBox5, this.label41 = new Label(), 285, 72, 30, 20, "A");
            Put(this.groupBox5, this.label25 = new Label(), 8, 99, 80, 20, "Max");
            Put(this.groupBox5, this.m_CurrentMax = new NumericUpDown(), 90, 97, 100, 22, null);
            Put(this.groupBox5, this.m_CurrentMaxAmps = new TextBox(), 200, 97, 80, 22, null);
            Put(this.groupBox5, this.label42 = new Label(), 285, 99, 30, 20, "A");
            this.m_CurrentMin.Maximum = 1000;
            this.m_CurrentNom.Maximum = 1000;
            this.m_CurrentMax.Maximum = 1000;

            // Bench tab: PSU voltages
            Put(this.m_TabBench, this.groupBox9 = new GroupBox(), 5, 345, 430, 75, "PSU Voltages");
            Put(this.groupBox9, this.label71 = new Label(), 8, 18, 400, 18, "Supply rails reported by PSU");
            Put(this.groupBox9, this.label66 = new Label(), 8, 42, 30, 20, "3V3");
            Put(this.groupBox9, this.m_3V3 = new TextBox(), 40, 40, 42, 22, null);
            Put(this.groupBox9, this.label67 = new Label(), 88, 42, 25, 20, "5V");
            Put(this.groupBox9, this.m_5V = new TextBox(), 115, 40, 42, 22, null);
            Put(this.groupBox9, this.label68 = new Label(), 163, 42, 28, 20, "-5V");
            Put(this.groupBox9, this.m_Minus5V = new TextBox(), 193, 40, 42, 22, null);
            Put(this.groupBox9, this.label69 = new Label(), 241, 42, 30, 20, "VB1");
            Put(this.groupBox9, this.m_VB1 = new TextBox(), 273, 40, 50, 22, null);
            Put(this.groupBox9, this.label70 = new Label(), 329, 42, 30, 20, "VB2");
            Put(this.groupBox9, this.m_VB2 = new TextBox(), 361, 40, 55, 22, null);

            Put(this.m_TabBench, this.m_TestOne = new Button(), 5, 430, 200, 34, "Start Test");
            Put(this.m_TabBench, this.label26 = new Label(), 215, 432, 220, 34, "Runs the bench test chain in order");

            // Bench tab: Test 2 transmit (TXTST)
            Put(this.m_TabBench, this.m_GroupBoxTest2 = new GroupBox(), 440, 5, 430, 78, "Test 2 - Transmit");
            Put(this.m_GroupBoxTest2, this.label43 = new Label(), 8, 22, 80, 20, "Tx Result");
            Put(this.m_GroupBoxTest2, this.m_BTTxResult = new TextBox(), 90, 20, 110, 22, null);
            Put(this.m_GroupBoxTest2, this.m_BTTestConnection = new Button(), 210, 18, 120, 26, "Test Connection");
            Put(this.m_GroupBoxTest2, this.textBox1 = new TextBox(), 8, 48, 412, 22, null);

            // Bench tab: Test 2a noise per element (FFT)
            Put(this.m_TabBench, this.m_GroupBoxTest2a = new GroupBox(), 440, 88, 430, 82, "Test 2a - Element Noise");
            Put(this.m_GroupBoxTest2a, this.label74 = new Label(), 8, 22, 20, 20, "A");
            Put(this.m_GroupBoxTest2a, this.m_BTNoiseA = new TextBox(), 30, 20, 70, 22, null);
            Put(this.m_GroupBoxTest2a, this.label75 = new Label(), 112, 22, 20, 20, "B");
            Put(this.m_GroupBoxTest2a, this.m_BTNoiseB = new TextBox(), 134, 20, 70, 22, null);
            Put(this.m_GroupBoxTest2a, this.label76 = new Label(), 216, 22, 20, 20, "C");
            Put(this.m_GroupBoxTest2a, this.m_BTNoiseC = new TextBox(), 238, 20, 70, 22, null);
            Put(this.m_GroupBoxTest2a, this.label77 = new Label(), 320, 22, 20, 20, "D");
            Put(this.m_GroupBoxTest2a, this.m_BTNoiseD = new TextBox(), 342, 20, 70, 22, null);
            Put(this.m_GroupBoxTest2a, this.label78 = new Label(), 8, 52, 20, 20, "E");
            Put(this.m_GroupBoxTest2a, this.m_BTNoiseE = new TextBox(), 30, 50, 70, 22, null);
            Put(this.m_GroupBoxTest2a, this.m_BTNoiseFDesc = new Label(), 112, 52, 20, 20, "F");
            Put(this.m_GroupBoxTest2a, this.m_BTNoiseF = new TextBox(), 134, 50, 70, 22, null);
            Put(this.m_GroupBoxTest2a, this.m_BTNoiseGDesc = new Label(), 216, 52, 20, 20, "G");
            Put(this.m_GroupBoxTest2a, this.m_BTNoiseG = new TextBox(), 238, 50, 70, 22, null);

            // Bench tab: Test 3 calibration (CALL), hardware check (CKHW), Test 4 inclinometer, reset,
            // port 2 and Test 5 admittance
            Put(this.m_TabBench, this.m_GroupBoxTest3 = new GroupBox(), 440, 175, 430, 50, "Test 3 - Calibration");
            Put(this.m_GroupBoxTest3, this.m_CALLResult = new TextBox(), 8, 20, 412, 22, null);
            Put(this.m_TabBench, this.groupBox1 = new GroupBox(), 440, 230, 430, 50, "Hardware Check");
            Put(this.groupBox1, this.label80 = new Label(), 8, 22, 80, 20, "CKHW");
            Put(this.groupBox1, this.m_CKHWResult = new TextBox(), 90, 20, 330, 22, null);
            Put(this.m_TabBench, this.m_GroupBoxTest4 = new GroupBox(), 440, 285, 430, 50, "Test 4 - Inclinometer");
            Put(this.m_GroupBoxTest4, this.label19 = new Label(), 8, 22, 80, 20, "Inclination");
            Put(this.m_GroupBoxTest4, this.m_Inliconmeter = new TextBox(), 90, 20, 330, 22, null);
            Put(this.m_TabBench, this.m_GroupBoxTest4a = new GroupBox(), 440, 340, 430, 50, "Test 4a - Reset");
            Put(this.m_GroupBoxTest4a, this.label72 = new Label(), 8, 22, 80, 20, "Reset");
            Put(this.m_GroupBoxTest4a, this.m_ResetResult = new TextBox(), 90, 20, 330, 22, null);
            Put(this.m_TabBench, this.groupBox12 = new GroupBox(), 440, 395, 430, 50, "Port 2");
            Put(this.groupBox12, this.m_BTTestPort2 = new Button(), 8, 17, 110, 26, "Test Port 2");
            Put(this.groupBox12, this.m_BTPort2Result = new TextBox(), 125, 20, 180, 22, null);
            Put(this.groupBox12, this.button3 = new Button(), 312, 17, 110, 26, "button3");
            Put(this.m_TabBench, this.m_GroupBoxTest5 = new GroupBox(), 440, 450, 430, 50, "Test 5 - Admittance");
            Put(this.m_GroupBoxTest5, this.label18 = new Label(), 8, 22, 80, 20, "Admittance");
            Put(this.m_GroupBoxTest5, this.m_Admittance = new TextBox(), 90, 20, 330, 22, null);

            // Tank tab: sub-tests in eTankTests order (Tx, Rx, Noise, Nav, Repeatability), then
            // Telemetry
            this.tabControl1 = new TabControl();
            this.tabControl1.Dock = DockStyle.Fill;
            this.m_TabTankTest.Controls.Add(this.tabControl1);
            this.m_TabTankTestTx = new TabPage("Tx");
            this.m_TabTankTestRx = new TabPage("Rx");
            this.m_TabTankTestNoise = new TabPage("Noise");
            this.m_TabTankTestNav = new TabPage("Navigation");
            this.m_TabTankTestRepeatability = new TabPage("Repeatability");
            this.m_TabTankTestTelemetry = new TabPage("Telemetry");
            this.tabPage1 = new TabPage("Other");
            this.tabControl1.TabPages.AddRange(new TabPage[] { this.m_TabTankTestTx, this.m_TabTankTestRx,
                this.m_TabTankTestNoise, this.m_TabTankTestNav, this.m_TabTankTestRepeatability,
                this.m_TabTankTestTelemetry, this.tabPage1 });

            // Tx source level
            TabPage tx = this.m_TabTankTestTx;
            Put(tx, this.label37 = new Label(), 8, 12, 110, 20, "Tx Test");
            Put(tx, this.m_TankTestTxTest = new ComboBox(), 120, 10, 220, 22, null);
            this.m_TankTestTxTest.DropDownStyle = ComboBoxStyle.DropDownList;
            Put(tx, this.label35 = new Label(), 8, 42, 110, 20, "Hydrophone");
            Put(tx, this.m_TxSourceHydrophone = new ComboBox(), 120, 40, 140, 22, null);
            Put(tx, this.m_TxSourceCalValid = new TextBox(), 270, 40, 70, 22, null);
            Put(tx, this.label28 = new Label(), 8, 72, 110, 20, "Range");
            Put(tx, this.m_TxRange = new NumericUpDown(), 120, 70, 90, 22, null);
            Put(tx, this.label29 = new Label(), 215, 72, 40, 20, "m");
            this.m_TxRange.DecimalPlaces = 2;
            this.m_TxRange.Value = 1;
            Put(tx, this.label27 = new Label(), 8, 102, 110, 20, "Hydrophone Volts");
            Put(tx, this.m_Voltage = new NumericUpDown(), 120, 100, 90, 22, null);
            Put(tx, this.label30 = new Label(), 215, 102, 60, 20, "V pk-pk");
            this.m_Voltage.DecimalPlaces = 3;
            this.m_Voltage.Maximum = 1000;
            Put(tx, this.groupBox6 = new GroupBox(), 8, 135, 340, 110, "Source Level");
            Put(this.groupBox6, this.label31 = new Label(), 8, 22, 90, 20, "Level");
            Put(this.groupBox6, this.m_TxSourceResult = new TextBox(), 100, 20, 90, 22, null);
            Put(this.groupBox6, this.label32 = new Label(), 195, 22, 130, 20, "dB re 1uPa @ 1m");
            Put(this.groupBox6, this.label33 = new Label(), 8, 50, 90, 20, "Result");
            Put(this.groupBox6, this.m_TxSourceResultPassFail = new TextBox(), 100, 48, 90, 22, null);
            Put(this.groupBox6, this.m_TxSourceUpdate = new Button(), 100, 76, 120, 26, "Update MPDB");
            Put(tx, this.label34 = new Label(), 360, 12, 200, 20, "Results");
            Put(tx, this.m_TxSourceResults = new ListView(), 360, 35, 480, 210, null);
            this.m_TxSourceResults.View = View.Details;
            this.m_TxSourceResults.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader1 = new ColumnHeader { Text = "Test", Width = 200 },
                this.columnHeader2 = new ColumnHeader { Text = "Level (dB)", Width = 120 },
                this.columnHeader3 = new ColumnHeader { Text = "Result", Width = 120 } });

            // Rx sensitivity
            TabPage rx = this.m_TabTankTestRx;
            Put(rx, this.label38 = new Label(), 8, 12, 110, 20, "Rx Test");
            Put(rx, this.m_TankTestRxTest = new ComboBox(), 120, 10, 220, 22, null);
            this.m_TankTestRxTest.DropDownStyle = ComboBoxStyle.DropDownList;
            Put(rx, this.label39 = new Label(), 8, 42, 110, 20, "Replies");
            Put(rx, this.m_TankTestRxProgress = new ProgressBar(), 120, 40, 220, 22, null);
            Put(rx, this.groupBox8 = new GroupBox(), 8, 70, 340, 165, "Projector");
            Put(this.groupBox8, this.label36 = new Label(), 8, 22, 110, 20, "Projector");
            Put(this.groupBox8, this.m_RxSensProjector = new ComboBox(), 120, 20, 130, 22, null);
            this.m_RxSensProjector.DropDownStyle = ComboBoxStyle.DropDownList;
            Put(this.groupBox8, this.m_RxSensProjectorCal = new TextBox(), 258, 20, 70, 22, null);
            Put(this.groupBox8, this.label44 = new Label(), 8, 52, 110, 20, "Range (m)");
            Put(this.groupBox8, this.m_RxSensProjectorRange = new NumericUpDown(), 120, 50, 90, 22, null);
            this.m_RxSensProjectorRange.DecimalPlaces = 2;
            this.m_RxSensProjectorRange.Value = 1;
            Put(this.groupBox8, this.label45 = new Label(), 8, 82, 110, 20, "Projector Volts");
            Put(this.groupBox8, this.m_RxSensProjectorVoltage = new NumericUpDown(), 120, 80, 90, 22, null);
            this.m_RxSensProjectorVoltage.DecimalPlaces = 3;
            this.m_RxSensProjectorVoltage.Maximum = 1000;
            Put(this.groupBox8, this.label46 = new Label(), 8, 112, 110, 20, "numericUpDown1");
            Put(this.groupBox8, this.numericUpDown1 = new NumericUpDown(), 120, 110, 90, 22, null);
            Put(this.groupBox8, this.label47 = new Label(), 8, 138, 110, 20, "numericUpDown2");
            Put(this.groupBox8, this.numericUpDown2 = new NumericUpDown(), 120, 136, 90, 22, null);
            Put(this.groupBox8, this.label48 = new Label(), 215, 112, 120, 20, "");
            Put(rx, this.m_RxSensUpdateResult = new Button(), 8, 242, 120, 26, "Update MPDB");
            Put(rx, this.m_RxSensPassFail = new TextBox(), 135, 244, 100, 22, null);
            Put(rx, this.m_RxSensPassFailValue = new TextBox(), 240, 244, 100, 22, null);
            Put(rx, this.m_RxSourceResults = new ListView(), 360, 10, 480, 260, null);
            this.m_RxSourceResults.View = View.Details;
            this.m_RxSourceResults.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader4 = new ColumnHeader { Text = "Test", Width = 180 },
                this.columnHeader5 = new ColumnHeader { Text = "Sensitivity (dB)", Width = 110 },
                this.columnHeader6 = new ColumnHeader { Text = "Replies", Width = 80 },
                this.columnHeader7 = new ColumnHeader { Text = "Result", Width = 80 } });

            // Noise (the FFT graph is added by the constructor at x = 270)
            TabPage noise = this.m_TabTankTestNoise;
            Put(noise, this.label59 = new Label(), 8, 12, 100, 20, "Element A");
            Put(noise, this.m_NoiseResultA = new TextBox(), 110, 10, 140, 22, null);
            Put(noise, this.label60 = new Label(), 8, 40, 100, 20, "Element B");
            Put(noise, this.m_NoiseResultB = new TextBox(), 110, 38, 140, 22, null);
            Put(noise, this.label61 = new Label(), 8, 68, 100, 20, "Element C");
            Put(noise, this.m_NoiseResultC = new TextBox(), 110, 66, 140, 22, null);
            Put(noise, this.label62 = new Label(), 8, 96, 100, 20, "Element D");
            Put(noise, this.m_NoiseResultD = new TextBox(), 110, 94, 140, 22, null);
            Put(noise, this.label63 = new Label(), 8, 124, 100, 20, "Element E");
            Put(noise, this.m_NoiseResultE = new TextBox(), 110, 122, 140, 22, null);
            Put(noise, this.label64 = new Label(), 8, 152, 100, 20, "Element F");
            Put(noise, this.m_NoiseResultF = new TextBox(), 110, 150, 140, 22, null);
            Put(noise, this.label65 = new Label(), 8, 180, 100, 20, "Element G");
            Put(noise, this.m_NoiseResultG = new TextBox(), 110, 178, 140, 22, null);
            Put(noise, this.m_NoiseConfirm = new Button(), 8, 215, 120, 26, "Update MPDB");
            Put(noise, this.m_NoisePassFail = new TextBox(), 135, 217, 115, 22, null);
            Put(noise, this.button2 = new Button(), 8, 248, 120, 26, "button2");
            Put(noise, this.m_NoiseDescription = new TextBox(), 8, 318, 742, 60, null);
            this.m_NoiseDescription.Multiline = true;

            // Navigation (the radar is added by the constructor at x = 400)
            TabPage nav = this.m_TabTankTestNav;
            Put(nav, this.pictureBox1 = new PictureBox(), 5, 5, 60, 60, null);
            Put(nav, this.label12oclock = new Label(), 70, 5, 90, 20, "12 O'Clock");
            Put(nav, this.m_NavConfirmTest1 = new Button(), 70, 28, 80, 26, "Confirm");
            Put(nav, this.m_NavTest1PassFail = new TextBox(), 155, 30, 80, 22, null);
            Put(nav, this.pictureBox2 = new PictureBox(), 5, 75, 60, 60, null);
            Put(nav, this.label3oclock = new Label(), 70, 75, 90, 20, "3 O'Clock");
            Put(nav, this.m_NavConfirmTest2 = new Button(), 70, 98, 80, 26, "Confirm");
            Put(nav, this.m_NavTest2PassFail = new TextBox(), 155, 100, 80, 22, null);
            Put(nav, this.pictureBox3 = new PictureBox(), 5, 145, 60, 60, null);
            Put(nav, this.label6oclock = new Label(), 70, 145, 90, 20, "6 O'Clock");
            Put(nav, this.m_NavConfirmTest3 = new Button(), 70, 168, 80, 26, "Confirm");
            Put(nav, this.m_NavTest3PassFail = new TextBox(), 155, 170, 80, 22, null);
            Put(nav, this.pictureBox4 = new PictureBox(), 5, 215, 60, 60, null);
            Put(nav, this.label9oclock = new Label(), 70, 215, 90, 20, "9 O'Clock");
            Put(nav, this.m_NavConfirmTest4 = new Button(), 70, 238, 80, 26, "Confirm");
            Put(nav, this.m_NavTest4PassFail = new TextBox(), 155, 240, 80, 22, null);
            this.pictureBox1.BackgroundImageLayout = ImageLayout.Stretch;
            this.pictureBox2.BackgroundImageLayout = ImageLayout.Stretch;
            this.pictureBox3.BackgroundImageLayout = ImageLayout.Stretch;
            this.pictureBox4.BackgroundImageLayout = ImageLayout.Stretch;
            Put(nav, this.m_NavLodestar = new GroupBox(), 245, 5, 145, 275, "Heading");
            Put(this.m_NavLodestar, this.m_NavPosition1Heading = new TextBox(), 10, 25, 120, 22, null);
            Put(this.m_NavLodestar, this.m_NavPosition2Heading = new TextBox(), 10, 95, 120, 22, null);
            Put(this.m_NavLodestar, this.m_NavPosition3Heading = new TextBox(), 10, 165, 120, 22, null);
            Put(this.m_NavLodestar, this.m_NavPosition4Heading = new TextBox(), 10, 235, 120, 22, null);
            Put(nav, this.label50 = new Label(), 5, 297, 40, 20, "XC");
            Put(nav, this.m_NavXC = new TextBox(), 45, 295, 70, 22, null);
            Put(nav, this.label51 = new Label(), 125, 297, 40, 20, "DBV");
            Put(nav, this.m_NavDBV = new TextBox(), 165, 295, 70, 22, null);
            Put(nav, this.label52 = new Label(), 245, 297, 40, 20, "SNR");
            Put(nav, this.m_NavSNR = new TextBox(), 285, 295, 70, 22, null);
            Put(nav, this.labelPitch = new Label(), 5, 327, 40, 20, "Pitch");
            Put(nav, this.m_NavPitch = new TextBox(), 45, 325, 70, 22, null);
            Put(nav, this.labelRoll = new Label(), 125, 327, 40, 20, "Roll");
            Put(nav, this.m_NavRoll = new TextBox(), 165, 325, 70, 22, null);
            Put(nav, this.labelHeading = new Label(), 245, 327, 40, 20, "Head");
            Put(nav, this.m_NavHeading = new TextBox(), 285, 325, 70, 22, null);
            Put(nav, this.textBox2 = new TextBox(), 5, 355, 350, 22, null);
            Put(nav, this.button1 = new Button(), 5, 382, 100, 26, "button1");
            Put(nav, this.m_NavDescription = new TextBox(), 400, 295, 440, 110, null);
            this.m_NavDescription.Multiline = true;

            // Repeatability (the radar is added by the constructor at x = 400)
            TabPage rep = this.m_TabTankTestRepeatability;
            Put(rep, this.label57 = new Label(), 100, 8, 90, 20, "Position");
            Put(rep, this.label58 = new Label(), 200, 8, 90, 20, "Std Dev");
            Put(rep, this.label54 = new Label(), 8, 32, 80, 20, "X");
            Put(rep, this.m_TankTestRepeatabilityX = new TextBox(), 100, 30, 90, 22, null);
            Put(rep, this.m_TankTestRepeatabilitySDX = new TextBox(), 200, 30, 90, 22, null);
            Put(rep, this.label55 = new Label(), 8, 60, 80, 20, "Y");
            Put(rep, this.m_TankTestRepeatabilityY = new TextBox(), 100, 58, 90, 22, null);
            Put(rep, this.m_TankTestRepeatabilitySDY = new TextBox(), 200, 58, 90, 22, null);
            Put(rep, this.label56 = new Label(), 8, 88, 80, 20, "Z");
            Put(rep, this.m_TankTestRepeatabilityZ = new TextBox(), 100, 86, 90, 22, null);
            Put(rep, this.m_TankTestRepeatabilitySDZ = new TextBox(), 200, 86, 90, 22, null);
            Put(rep, this.label73 = new Label(), 8, 116, 90, 20, "Max dBV Span");
            Put(rep, this.m_TankTestRepeatabilityMaxDBVSpan = new TextBox(), 100, 114, 90, 22, null);
            Put(rep, this.label79 = new Label(), 200, 116, 40, 20, "dB");
            Put(rep, this.m_TankTestRepeatabilityProgress = new ProgressBar(), 8, 146, 282, 22, null);
            Put(rep, this.m_TankTestRepeatabilityWrite = new Button(), 8, 176, 120, 26, "Update MPDB");
            Put(rep, this.textBox3 = new TextBox(), 8, 300, 832, 60, null);
            this.textBox3.Multiline = true;

            // Telemetry
            TabPage tel = this.m_TabTankTestTelemetry;
            Put(tel, this.groupBox10 = new GroupBox(), 8, 8, 340, 60, "Telemetry Tests");
            Put(this.groupBox10, this.m_TelemConfirm = new Button(), 8, 22, 110, 26, "Confirm");
            Put(this.groupBox10, this.m_TelemTestPassFail = new TextBox(), 125, 24, 200, 22, null);
            Put(tel, this.groupBox11 = new GroupBox(), 8, 75, 340, 60, "Extended Telemetry Tests");
            Put(this.groupBox11, this.m_ExtendConfirm = new Button(), 8, 22, 110, 26, "Confirm");
            Put(this.groupBox11, this.m_ExtendPassFail = new TextBox(), 125, 24, 200, 22, null);
            Put(tel, this.m_TTRunScriptingTool = new Button(), 8, 145, 160, 26, "Run Scripting Tool");

            // Other
            Put(this.tabPage1, this.label49 = new Label(), 8, 8, 200, 20, "listView1");
            Put(this.tabPage1, this.listView1 = new ListView(), 8, 30, 600, 240, null);
            this.listView1.View = View.Details;
            this.listView1.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader8 = new ColumnHeader { Width = 150 },
                this.columnHeader9 = new ColumnHeader { Width = 150 },
                this.columnHeader10 = new ColumnHeader { Width = 150 } });

            // Timers
            this.m_BTTimerCommsCheck = new System.Windows.Forms.Timer(this.components) { Interval = 5000 };
            this.m_TTTimerTxSource = new System.Windows.Forms.Timer(this.components) { Interval = 2000 };
            this.m_TTTimerRxSens = new System.Windows.Forms.Timer(this.components) { Interval = 1000 };
            this.m_TTTimerNavTests = new System.Windows.Forms.Timer(this.components) { Interval = 2000 };
            this.m_TTTimerNoiseTests = new System.Windows.Forms.Timer(this.components) { Interval = 3000 };

            // Form
            this.ClientSize = new Size(900, 795);
            this.Text = "HPT Bench Test";

            // Handlers
            this.m_SerialNumber.TextChanged += new System.EventHandler(this.m_SerialNumberTextChanged);
            this.m_GetSerialNumber.Click += new System.EventHandler(this.m_GetSerialNumberClick);
            this.m_TestOne.Click += new System.EventHandler(this.m_TestOneClick);
            this.m_SavePDF.Click += new System.EventHandler(this.m_SavePDFClick);
            this.m_User.TextChanged += new System.EventHandler(this.m_UserTextChanged);
            this.FormClosing += new FormClosingEventHandler(this.ClosingDown);
            this.VisibleChanged += new System.EventHandler(this.BenchTestVisibilityChanged);
            this.m_TabControl.SelectedIndexChanged += new System.EventHandler(this.m_TabControlSelectedIndexChanged);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.m_TabTankTestSelectedIndexChanged);
            this.m_TabBench.Click += new System.EventHandler(this.m_TabBench_Click);
            this.m_TabTankTestTx.Click += new System.EventHandler(this.m_TabTankTestTx_Click);
            this.m_TabTankTestRx.Click += new System.EventHandler(this.m_TabTankTestRx_Click);
            this.m_CurrentMin.ValueChanged += new System.EventHandler(this.m_CurrentValChanged);
            this.m_CurrentNom.ValueChanged += new System.EventHandler(this.m_CurrentValChanged);
            this.m_CurrentMax.ValueChanged += new System.EventHandler(this.m_CurrentValChanged);
            this.m_BTTestConnection.Click += new System.EventHandler(this.m_BTTestConnectionClick);
            this.m_BTTestPort2.Click += new System.EventHandler(this.m_BTTestPort2Click);
            this.label74.Click += new System.EventHandler(this.label74_Click);
            this.m_TxSourceHydrophone.TextChanged += new System.EventHandler(this.m_TxSourceHydrophoneTextChange);
            this.m_Voltage.ValueChanged += new System.EventHandler(this.m_VoltageChanged);
            this.m_TxSourceUpdate.Click += new System.EventHandler(this.m_TxSourceUpdateClick);
            this.m_RxSensProjector.SelectedIndexChanged += new System.EventHandler(this.m_RxSensProjectorIndexChanged);
            this.m_RxSensProjectorVoltage.ValueChanged += new System.EventHandler(this.m_RxSensProjectorVoltageChanged);
            this.m_RxSensUpdateResult.Click += new System.EventHandler(this.m_RxSensUpdateResultClick);
            this.m_NoiseConfirm.Click += new System.EventHandler(this.m_NoiseConfirmClick);
            this.m_NavConfirmTest1.Click += new System.EventHandler(this.m_NavConfirmTest1Click);
            this.m_NavConfirmTest2.Click += new System.EventHandler(this.m_NavConfirmTest2Click);
            this.m_NavConfirmTest3.Click += new System.EventHandler(this.m_NavConfirmTest3Click);
            this.m_NavConfirmTest4.Click += new System.EventHandler(this.m_NavConfirmTest4Click);
            this.m_TankTestRepeatabilityWrite.Click += new System.EventHandler(this.m_TankTestRepeatabilityWriteClick);
            this.m_TelemConfirm.Click += new System.EventHandler(this.m_TelemConfirmClick);
            this.m_ExtendConfirm.Click += new System.EventHandler(this.m_ExtendConfirmClick);
            this.m_TTRunScriptingTool.Click += new System.EventHandler(this.m_TTRunScriptingToolClick);
            this.m_BTTimerCommsCheck.Tick += new System.EventHandler(this.m_BTTimerCommsCheckTick);
            this.m_TTTimerTxSource.Tick += new System.EventHandler(this.m_TTTimerTxSourceTick);
            this.m_TTTimerRxSens.Tick += new System.EventHandler(this.m_TTTimerRxSensTick);
            this.m_TTTimerNavTests.Tick += new System.EventHandler(this.m_TTTimerNavTestsTick);
            this.m_TTTimerNoiseTests.Tick += new System.EventHandler(this.m_TTTimerNoiseTestsTick);

            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
