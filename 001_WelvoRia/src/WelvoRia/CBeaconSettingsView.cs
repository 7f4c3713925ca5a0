/*
 * A Windows Forms user control that asks a device for its settings and shows the replies.
 * GetSettings clears two done flags, subscribes this control to the mediator's received-telegram
 * event, and posts a "CS" telegram and then, after 200 ms, an "FS" telegram. Each received
 * telegram goes through EventHandler, which parses its text with CParsedDetails. A CS part fills
 * the timing, gain and level boxes and sets m_CSDone. An FS part fills the identity, power and
 * capability controls and sets m_FSDone. The last gain is kept for GetCurrentGain, and Dispose
 * removes the subscription before disposing the components.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace WelvoRia
{
    /// <summary>
    /// Holds one mediator delegate for its whole life, so the same object is passed to both
    /// subscribe and unsubscribe.
    /// </summary>
    public class CBeaconSettingsView : System.Windows.Forms.UserControl
    {
        public CBeaconSettingsView()
        {
            InitializeComponent();
            // GetSettings subscribes this instance and Dispose unsubscribes it.
            delegatedCallback = new MediatedEventHandler(EventHandler);
            // GetCurrentGain returns zero until a CS reply has been parsed.
            mNumericGain = 0;
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // On the managed path the handler is removed from the mediator before the components
            // are released. The finally still runs base.Dispose if unsubscribing or disposing the
            // components throws.
            if (disposing)
            {
                try
                {
                    CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
                    if(components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Gives the LG value of the most recent CS reply, as an int with no unit, or 0 before any
        /// reply.
        /// </summary>
        public int GetCurrentGain()
        {
            return mNumericGain;
        }

        /// <summary>
        /// Called by the mediator for subscribed events. Any event id other than the
        /// received-telegram one is ignored. One telegram may yield a CS part, an FS part or both,
        /// and each part is applied independently.
        /// </summary>
        private void EventHandler(Enum eventId, Object dataObj)
        {
            if (0 == eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM))
            {
                CParsedDetails pd = new CParsedDetails();

                // The payload is cast without a type check, so any object that is not a
                // CCommsTelegram throws InvalidCastException here.
                var telegram = ((CCommsTelegram)dataObj);

                pd.Parse(telegram.m_Text);

                // The CS numbers are shown with their unit appended as text, for example a TAT of
                // 500 becomes "500ms".
                if (null != pd.CSCommand)
                {
                    int idAddress = pd.CSCommand.nAddress;
                    m_Address.Text = idAddress.ToString();
                    int iTat = pd.CSCommand.nTAT;
                    m_TAT.Text = iTat.ToString() + "ms";
                    m_AT.Text = pd.CSCommand.nATText;
                    int iRXW = pd.CSCommand.nRXW;
                    m_RxWait.Text = iRXW.ToString() + "ms";
                    int iLg = pd.CSCommand.nLG;
                    m_Gain.Text = iLg.ToString() + "dB";
                    // The numeric gain is stored beside its display text so that callers can read
                    // it without parsing "dB".
                    mNumericGain = pd.CSCommand.nLG;
                    int iTxw = pd.CSCommand.nTXW;
                    m_TxWait.Text = iTxw.ToString() + "ms";
                    int iNPL = pd.CSCommand.nTPL;
                    m_TPL.Text = iNPL.ToString() + "dB";

                    int iNlp = pd.CSCommand.nNPL;
                    m_NPL.Text = iNlp.ToString() + "dB";
                    // An SPL of zero disables the box and shows it as linked to TPL. Any other
                    // value is shown in dB with the box enabled.
                    if (0 == pd.CSCommand.nSPL)
                    {
                        m_SPL.Enabled = false;
                        m_SPL.Text = "Linked to TPL";
                    }
                    else
                    {
                        m_SPL.Enabled = true;
                        int iSPL = pd.CSCommand.nSPL;
                        m_SPL.Text = iSPL.ToString() + "dB";
                    }
                    int iDET = pd.CSCommand.nDET;
                    // A positive DET is a percentage turned into decibels: p = DET/100, d = p²,
                    // then 10·log10(d/(1−d)) + 20.9. For example, DET 50 gives p 0.5 and d 0.25,
                    // so log10(0.333) = −0.477; that is −4.77 dB, plus 20.9 gives 16.13, shown as
                    // "50% ( 16.1dB )". Zero or below shows "Automatic".
                    if (iDET > 0)
                    {
                        double dProp = iDET / 100.0;
                        double dDET;
                        dDET = dProp * dProp;
                        double dDEC;
                        dDEC = (Math.Log10(dDET / (1.0 - dDET)) * 10.0) + 20.9;
                        m_DET.Text = iDET.ToString() + "% " + "( " + dDEC.ToString("f1") + "dB )";
                    }
                    else
                    {
                        m_DET.Text = "Automatic";
                    }
                    int iBlk = pd.CSCommand.nBLK;
                    m_Blocking.Text = iBlk.ToString() + "ms";

                    // Records that a CS reply has been applied since GetSettings last cleared the
                    // flag.
                    m_CSDone = true;
                }

                // The FS identity strings are copied into their boxes exactly as parsed.
                if (null != pd.FSCommand)
                {
                    m_UID.Text = pd.FSCommand.szUID;
                    m_FV.Text = pd.FSCommand.szFV;
                    m_PV.Text = pd.FSCommand.szPV;
                    m_TDR.Text = pd.FSCommand.szTDR;
                    m_Band.Text = pd.FSCommand.szBand;

                    CFSCommand FscWork;
                    FscWork = pd.FSCommand;
                    String[] pwArray = FscWork.szPower;

                    // When szPower is null, the power box keeps its previous text.
                    if (pwArray != null)
                    {
                        // For class D, only the first two entries are used, as a range:
                        // ["10","20"] gives "10 to 20dB's". Otherwise every entry is followed by a
                        // space: ["10","15","20"] gives "10 15 20 dB's".
                        if (FscWork.bClassD == true)
                        {
                            m_PowerLevels.Text = pwArray[0] + " to " + pwArray[1] + "dB's";
                        }
                        else
                        {
                            int i;
                            m_PowerLevels.Text = pwArray[0] + " ";
                            for (i = 1; i < pd.FSCommand.szPower.Length; i++)
                            {
                                m_PowerLevels.Text += pwArray[i] + " ";
                            }
                            m_PowerLevels.Text += "dB's";
                        }
                    }

                    int functions;
                    // szFL is read as hexadecimal, and each mapped bit checks or clears one
                    // checkbox. For example, "0C05" is 0x0C05, so bits 0, 2, 10 and 11 check TCVR,
                    // SMS, USBL and Authentication and clear the rest. If parsing fails, every
                    // checkbox keeps its previous state.
                    if (int.TryParse(pd.FSCommand.szFL, NumberStyles.HexNumber, null, out functions))
                    {
                        if ((functions & 0x0001) != 0) //Bit 0: TCVR Func active (0x01)
                        {
                            m_FuncTCVR.Checked = true;
                        }
                        else
                        {
                            m_FuncTCVR.Checked = false;
                        }
                        if ((functions & 0x0002) != 0) //Bit 1: HPR Func active (0x02)
                        {
                            m_FuncHPR.Checked = true;
                        }
                        else
                        {
                            m_FuncHPR.Checked = false;
                        }
                        if ((functions & 0x0004) != 0) //Bit 2: SMS Func active (0x04)
                        {
                            m_FuncSMS.Checked = true;
                        }
                        else
                        {
                            m_FuncSMS.Checked = false;
                        }
                        if ((functions & 0x0008) != 0) //Bit 3: MODEM Func active (0x08)
                        {
                            m_FuncModem.Checked = true;
                        }
                        else
                        {
                            m_FuncModem.Checked = false;
                        }
                        if ((functions & 0x0010) != 0) //Bit 4: NAV Func active (0x10)
                        {
                            m_FuncNav.Checked = true;

                        }
                        else
                        {
                            m_FuncNav.Checked = false;
                        }
                        if ((functions & 0x0020) != 0) //Bit 5: Class 0 CPC command active (0x20)
                        {
                            m_FuncType0.Checked = true;
                        }
                        else
                        {
                            m_FuncType0.Checked = false;
                        }
                        if ((functions & 0x0040) != 0) //Bit 6: Class 4 CPC command active (0x40)
                        {
                            m_FuncType4.Checked = true;
                        }
                        else
                        {
                            m_FuncType4.Checked = false;
                        }
                        // Bit 7 (0x80) has no checkbox, so the mapping skips from bit 6 to bit 8.
                        if ((functions & 0x0100) != 0) //Bit 8: ITIRBR Enabled (0x100)
                        {
                            m_FuncITIRBR.Checked = true;
                        }
                        else
                        {
                            m_FuncITIRBR.Checked = false;
                        }
                        if ((functions & 0x0200) != 0) //Bit 9: SNAV Enabled (0x200)
                        {
                            m_FuncSNAV.Checked = true;
                        }
                        else
                        {
                            m_FuncSNAV.Checked = false;
                        }
                        if ((functions & 0x0400) != 0) //Bit 10: USBL Enabled (0x400)
                        {
                            m_FuncUSBL.Checked = true;
                        }
                        else
                        {
                            m_FuncUSBL.Checked = false;
                        }
                        if ((functions & 0x0800) != 0) //Bit 11: Authentication (0x800)
                        {
                            m_FuncAuthentication.Checked = true;
                        }
                        else
                        {
                            m_FuncAuthentication.Checked = false;
                        }
                        if ((functions & 0x1000) != 0) //Bit 12: Autonomous Logging Enabled (0x1000)
                        {
                            m_FuncLogging.Checked = true;
                        }
                        else
                        {
                            m_FuncLogging.Checked = false;
                        }
                    }
                    // This flag is set even when szFL did not parse and the checkboxes were left
                    // unchanged.
                    m_FSDone = true;
                }
            }
        }

        /// <summary>
        /// Written only by EventHandler from the CS LG value, and read by GetCurrentGain.
        /// </summary>
        private int mNumericGain;

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_UID = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_Address = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label49 = new System.Windows.Forms.Label();
            this.label48 = new System.Windows.Forms.Label();
            this.label47 = new System.Windows.Forms.Label();
            this.label46 = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.label44 = new System.Windows.Forms.Label();
            this.label43 = new System.Windows.Forms.Label();
            this.label42 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.m_TAT = new System.Windows.Forms.TextBox();
            this.m_Blocking = new System.Windows.Forms.TextBox();
            this.m_RxWait = new System.Windows.Forms.TextBox();
            this.m_TxWait = new System.Windows.Forms.TextBox();
            this.m_Gain = new System.Windows.Forms.TextBox();
            this.m_DET = new System.Windows.Forms.TextBox();
            this.m_TPL = new System.Windows.Forms.TextBox();
            this.m_SPL = new System.Windows.Forms.TextBox();
            this.m_NPL = new System.Windows.Forms.TextBox();
            this.m_GetSettings = new System.Windows.Forms.Button();
            this.m_AT = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_FV = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.m_PV = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.m_Band = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.m_TDR = new System.Windows.Forms.TextBox();
            this.m_FuncUSBL = new System.Windows.Forms.CheckBox();
            this.m_FuncSNAV = new System.Windows.Forms.CheckBox();
            this.m_FuncITIRBR = new System.Windows.Forms.CheckBox();
            this.m_FuncType4 = new System.Windows.Forms.CheckBox();
            this.m_FuncType0 = new System.Windows.Forms.CheckBox();
            this.m_FuncNav = new System.Windows.Forms.CheckBox();
            this.m_FuncModem = new System.Windows.Forms.CheckBox();
            this.m_FuncSMS = new System.Windows.Forms.CheckBox();
            this.m_FuncHPR = new System.Windows.Forms.CheckBox();
            this.m_FuncTCVR = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_FuncLogging = new System.Windows.Forms.CheckBox();
            this.m_FuncAuthentication = new System.Windows.Forms.CheckBox();
            this.m_PowerLevels = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_UID
            // 
            this.m_UID.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_UID.Location = new System.Drawing.Point(128, 42);
            this.m_UID.Name = "m_UID";
            this.m_UID.Size = new System.Drawing.Size(100, 20);
            this.m_UID.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(21, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(26, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "UID";
            // 
            // m_Address
            // 
            this.m_Address.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_Address.Location = new System.Drawing.Point(128, 68);
            this.m_Address.Name = "m_Address";
            this.m_Address.Size = new System.Drawing.Size(100, 20);
            this.m_Address.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(21, 71);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(89, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Acoustic Address";
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(22, 267);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(82, 13);
            this.label49.TabIndex = 64;
            this.label49.Text = "Detection Level";
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(24, 321);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(27, 13);
            this.label48.TabIndex = 62;
            this.label48.Text = "SPL";
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(22, 294);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(27, 13);
            this.label47.TabIndex = 60;
            this.label47.Text = "TPL";
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Location = new System.Drawing.Point(24, 348);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(28, 13);
            this.label46.TabIndex = 58;
            this.label46.Text = "NPL";
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(22, 240);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(29, 13);
            this.label45.TabIndex = 56;
            this.label45.Text = "Gain";
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(22, 213);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(46, 13);
            this.label44.TabIndex = 54;
            this.label44.Text = "TX Wait";
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(22, 186);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(47, 13);
            this.label43.TabIndex = 52;
            this.label43.Text = "RX Wait";
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(21, 157);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(48, 13);
            this.label42.TabIndex = 50;
            this.label42.Text = "Blocking";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(21, 131);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(28, 13);
            this.label4.TabIndex = 69;
            this.label4.Text = "TAT";
            // 
            // m_TAT
            // 
            this.m_TAT.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_TAT.Location = new System.Drawing.Point(128, 128);
            this.m_TAT.Name = "m_TAT";
            this.m_TAT.Size = new System.Drawing.Size(100, 20);
            this.m_TAT.TabIndex = 70;
            // 
            // m_Blocking
            // 
            this.m_Blocking.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_Blocking.Location = new System.Drawing.Point(128, 155);
            this.m_Blocking.Name = "m_Blocking";
            this.m_Blocking.Size = new System.Drawing.Size(100, 20);
            this.m_Blocking.TabIndex = 71;
            // 
            // m_RxWait
            // 
            this.m_RxWait.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_RxWait.Location = new System.Drawing.Point(128, 182);
            this.m_RxWait.Name = "m_RxWait";
            this.m_RxWait.Size = new System.Drawing.Size(100, 20);
            this.m_RxWait.TabIndex = 72;
            // 
            // m_TxWait
            // 
            this.m_TxWait.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_TxWait.Location = new System.Drawing.Point(128, 209);
            this.m_TxWait.Name = "m_TxWait";
            this.m_TxWait.Size = new System.Drawing.Size(100, 20);
            this.m_TxWait.TabIndex = 73;
            // 
            // m_Gain
            // 
            this.m_Gain.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_Gain.Location = new System.Drawing.Point(128, 236);
            this.m_Gain.Name = "m_Gain";
            this.m_Gain.Size = new System.Drawing.Size(100, 20);
            this.m_Gain.TabIndex = 74;
            // 
            // m_DET
            // 
            this.m_DET.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_DET.Location = new System.Drawing.Point(128, 263);
            this.m_DET.Name = "m_DET";
            this.m_DET.Size = new System.Drawing.Size(100, 20);
            this.m_DET.TabIndex = 75;
            // 
            // m_TPL
            // 
            this.m_TPL.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_TPL.Location = new System.Drawing.Point(128, 290);
            this.m_TPL.Name = "m_TPL";
            this.m_TPL.Size = new System.Drawing.Size(100, 20);
            this.m_TPL.TabIndex = 76;
            // 
            // m_SPL
            // 
            this.m_SPL.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_SPL.Location = new System.Drawing.Point(128, 317);
            this.m_SPL.Name = "m_SPL";
            this.m_SPL.Size = new System.Drawing.Size(100, 20);
            this.m_SPL.TabIndex = 77;
            // 
            // m_NPL
            // 
            this.m_NPL.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_NPL.Location = new System.Drawing.Point(128, 344);
            this.m_NPL.Name = "m_NPL";
            this.m_NPL.Size = new System.Drawing.Size(100, 20);
            this.m_NPL.TabIndex = 78;
            // 
            // m_GetSettings
            // 
            this.m_GetSettings.Location = new System.Drawing.Point(41, 3);
            this.m_GetSettings.Name = "m_GetSettings";
            this.m_GetSettings.Size = new System.Drawing.Size(82, 23);
            this.m_GetSettings.TabIndex = 79;
            this.m_GetSettings.Text = "GetSettings";
            this.m_GetSettings.UseVisualStyleBackColor = true;
            this.m_GetSettings.Click += new System.EventHandler(this.m_GetSettingsClick);
            // 
            // m_AT
            // 
            this.m_AT.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_AT.Location = new System.Drawing.Point(128, 370);
            this.m_AT.Name = "m_AT";
            this.m_AT.Size = new System.Drawing.Size(100, 20);
            this.m_AT.TabIndex = 81;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(24, 374);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(67, 13);
            this.label3.TabIndex = 80;
            this.label3.Text = "Activity Time";
            // 
            // m_FV
            // 
            this.m_FV.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_FV.Location = new System.Drawing.Point(369, 45);
            this.m_FV.Name = "m_FV";
            this.m_FV.Size = new System.Drawing.Size(100, 20);
            this.m_FV.TabIndex = 82;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(276, 48);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(87, 13);
            this.label5.TabIndex = 83;
            this.label5.Text = "Firmware Version";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(276, 74);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(84, 13);
            this.label6.TabIndex = 85;
            this.label6.Text = "Protocol Version";
            // 
            // m_PV
            // 
            this.m_PV.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_PV.Location = new System.Drawing.Point(369, 71);
            this.m_PV.Name = "m_PV";
            this.m_PV.Size = new System.Drawing.Size(100, 20);
            this.m_PV.TabIndex = 84;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(276, 131);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(85, 13);
            this.label7.TabIndex = 87;
            this.label7.Text = "Frequency Band";
            // 
            // m_Band
            // 
            this.m_Band.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_Band.Location = new System.Drawing.Point(369, 128);
            this.m_Band.Name = "m_Band";
            this.m_Band.Size = new System.Drawing.Size(100, 20);
            this.m_Band.TabIndex = 86;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(276, 157);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(88, 13);
            this.label8.TabIndex = 89;
            this.label8.Text = "Transducer Type";
            // 
            // m_TDR
            // 
            this.m_TDR.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_TDR.Location = new System.Drawing.Point(369, 155);
            this.m_TDR.Name = "m_TDR";
            this.m_TDR.Size = new System.Drawing.Size(100, 20);
            this.m_TDR.TabIndex = 88;
            // 
            // m_FuncUSBL
            // 
            this.m_FuncUSBL.AutoSize = true;
            this.m_FuncUSBL.Enabled = false;
            this.m_FuncUSBL.Location = new System.Drawing.Point(128, 62);
            this.m_FuncUSBL.Name = "m_FuncUSBL";
            this.m_FuncUSBL.Size = new System.Drawing.Size(54, 17);
            this.m_FuncUSBL.TabIndex = 9;
            this.m_FuncUSBL.Text = "USBL";
            this.m_FuncUSBL.UseVisualStyleBackColor = true;
            // 
            // m_FuncSNAV
            // 
            this.m_FuncSNAV.AutoSize = true;
            this.m_FuncSNAV.Enabled = false;
            this.m_FuncSNAV.Location = new System.Drawing.Point(128, 42);
            this.m_FuncSNAV.Name = "m_FuncSNAV";
            this.m_FuncSNAV.Size = new System.Drawing.Size(55, 17);
            this.m_FuncSNAV.TabIndex = 8;
            this.m_FuncSNAV.Text = "SNAV";
            this.m_FuncSNAV.UseVisualStyleBackColor = true;
            // 
            // m_FuncITIRBR
            // 
            this.m_FuncITIRBR.AutoSize = true;
            this.m_FuncITIRBR.Enabled = false;
            this.m_FuncITIRBR.Location = new System.Drawing.Point(128, 22);
            this.m_FuncITIRBR.Name = "m_FuncITIRBR";
            this.m_FuncITIRBR.Size = new System.Drawing.Size(72, 17);
            this.m_FuncITIRBR.TabIndex = 7;
            this.m_FuncITIRBR.Text = "IT/IR/BR";
            this.m_FuncITIRBR.UseVisualStyleBackColor = true;
            // 
            // m_FuncType4
            // 
            this.m_FuncType4.AutoSize = true;
            this.m_FuncType4.Enabled = false;
            this.m_FuncType4.Location = new System.Drawing.Point(8, 149);
            this.m_FuncType4.Name = "m_FuncType4";
            this.m_FuncType4.Size = new System.Drawing.Size(95, 17);
            this.m_FuncType4.TabIndex = 6;
            this.m_FuncType4.Text = "6G Commands";
            this.m_FuncType4.UseVisualStyleBackColor = true;
            // 
            // m_FuncType0
            // 
            this.m_FuncType0.AutoSize = true;
            this.m_FuncType0.Enabled = false;
            this.m_FuncType0.Location = new System.Drawing.Point(8, 126);
            this.m_FuncType0.Name = "m_FuncType0";
            this.m_FuncType0.Size = new System.Drawing.Size(113, 17);
            this.m_FuncType0.TabIndex = 5;
            this.m_FuncType0.Text = "5G CPC command";
            this.m_FuncType0.UseVisualStyleBackColor = true;
            // 
            // m_FuncNav
            // 
            this.m_FuncNav.AutoSize = true;
            this.m_FuncNav.Enabled = false;
            this.m_FuncNav.Location = new System.Drawing.Point(8, 104);
            this.m_FuncNav.Name = "m_FuncNav";
            this.m_FuncNav.Size = new System.Drawing.Size(77, 17);
            this.m_FuncNav.TabIndex = 4;
            this.m_FuncNav.Text = "Navigation";
            this.m_FuncNav.UseVisualStyleBackColor = true;
            // 
            // m_FuncModem
            // 
            this.m_FuncModem.AutoSize = true;
            this.m_FuncModem.Enabled = false;
            this.m_FuncModem.Location = new System.Drawing.Point(8, 82);
            this.m_FuncModem.Name = "m_FuncModem";
            this.m_FuncModem.Size = new System.Drawing.Size(61, 17);
            this.m_FuncModem.TabIndex = 3;
            this.m_FuncModem.Text = "Modem";
            this.m_FuncModem.UseVisualStyleBackColor = true;
            // 
            // m_FuncSMS
            // 
            this.m_FuncSMS.AutoSize = true;
            this.m_FuncSMS.Enabled = false;
            this.m_FuncSMS.Location = new System.Drawing.Point(8, 62);
            this.m_FuncSMS.Name = "m_FuncSMS";
            this.m_FuncSMS.Size = new System.Drawing.Size(49, 17);
            this.m_FuncSMS.TabIndex = 2;
            this.m_FuncSMS.Text = "SMS";
            this.m_FuncSMS.UseVisualStyleBackColor = true;
            // 
            // m_FuncHPR
            // 
            this.m_FuncHPR.AutoSize = true;
            this.m_FuncHPR.Enabled = false;
            this.m_FuncHPR.Location = new System.Drawing.Point(8, 42);
            this.m_FuncHPR.Name = "m_FuncHPR";
            this.m_FuncHPR.Size = new System.Drawing.Size(49, 17);
            this.m_FuncHPR.TabIndex = 1;
            this.m_FuncHPR.Text = "HPR";
            this.m_FuncHPR.UseVisualStyleBackColor = true;
            // 
            // m_FuncTCVR
            // 
            this.m_FuncTCVR.AutoSize = true;
            this.m_FuncTCVR.Enabled = false;
            this.m_FuncTCVR.Location = new System.Drawing.Point(8, 22);
            this.m_FuncTCVR.Name = "m_FuncTCVR";
            this.m_FuncTCVR.Size = new System.Drawing.Size(55, 17);
            this.m_FuncTCVR.TabIndex = 0;
            this.m_FuncTCVR.Text = "TCVR";
            this.m_FuncTCVR.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_FuncLogging);
            this.groupBox1.Controls.Add(this.m_FuncAuthentication);
            this.groupBox1.Controls.Add(this.m_FuncType0);
            this.groupBox1.Controls.Add(this.m_FuncUSBL);
            this.groupBox1.Controls.Add(this.m_FuncTCVR);
            this.groupBox1.Controls.Add(this.m_FuncSNAV);
            this.groupBox1.Controls.Add(this.m_FuncHPR);
            this.groupBox1.Controls.Add(this.m_FuncSMS);
            this.groupBox1.Controls.Add(this.m_FuncITIRBR);
            this.groupBox1.Controls.Add(this.m_FuncModem);
            this.groupBox1.Controls.Add(this.m_FuncType4);
            this.groupBox1.Controls.Add(this.m_FuncNav);
            this.groupBox1.Location = new System.Drawing.Point(245, 209);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(270, 181);
            this.groupBox1.TabIndex = 91;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Functionality Level";
            // 
            // m_FuncLogging
            // 
            this.m_FuncLogging.AutoSize = true;
            this.m_FuncLogging.Enabled = false;
            this.m_FuncLogging.Location = new System.Drawing.Point(128, 104);
            this.m_FuncLogging.Name = "m_FuncLogging";
            this.m_FuncLogging.Size = new System.Drawing.Size(126, 17);
            this.m_FuncLogging.TabIndex = 11;
            this.m_FuncLogging.Text = "Autonomous Logging";
            this.m_FuncLogging.UseVisualStyleBackColor = true;
            // 
            // m_FuncAuthentication
            // 
            this.m_FuncAuthentication.AutoSize = true;
            this.m_FuncAuthentication.Enabled = false;
            this.m_FuncAuthentication.Location = new System.Drawing.Point(128, 82);
            this.m_FuncAuthentication.Name = "m_FuncAuthentication";
            this.m_FuncAuthentication.Size = new System.Drawing.Size(136, 17);
            this.m_FuncAuthentication.TabIndex = 10;
            this.m_FuncAuthentication.Text = "Authentication Possible";
            this.m_FuncAuthentication.UseVisualStyleBackColor = true;
            // 
            // m_PowerLevels
            // 
            this.m_PowerLevels.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_PowerLevels.Location = new System.Drawing.Point(369, 179);
            this.m_PowerLevels.Name = "m_PowerLevels";
            this.m_PowerLevels.Size = new System.Drawing.Size(146, 20);
            this.m_PowerLevels.TabIndex = 92;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(276, 182);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(67, 13);
            this.label9.TabIndex = 93;
            this.label9.Text = "Power levels";
            // 
            // CBeaconSettingsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label9);
            this.Controls.Add(this.m_PowerLevels);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.m_TDR);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.m_Band);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.m_PV);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.m_FV);
            this.Controls.Add(this.m_AT);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.m_GetSettings);
            this.Controls.Add(this.m_NPL);
            this.Controls.Add(this.m_SPL);
            this.Controls.Add(this.m_TPL);
            this.Controls.Add(this.m_DET);
            this.Controls.Add(this.m_Gain);
            this.Controls.Add(this.m_TxWait);
            this.Controls.Add(this.m_RxWait);
            this.Controls.Add(this.m_Blocking);
            this.Controls.Add(this.m_TAT);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label49);
            this.Controls.Add(this.label48);
            this.Controls.Add(this.label47);
            this.Controls.Add(this.label46);
            this.Controls.Add(this.label45);
            this.Controls.Add(this.label44);
            this.Controls.Add(this.label43);
            this.Controls.Add(this.label42);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_Address);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_UID);
            this.Name = "CBeaconSettingsView";
            this.Size = new System.Drawing.Size(529, 406);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Replies are not awaited here. They arrive later through EventHandler, which fills the
        /// controls and sets the flags cleared below. Every call subscribes to the mediator again
        /// before sending.
        /// </summary>
        public void GetSettings()
        {
            m_CSDone = false;
            m_FSDone = false;

            // The subscription is made before either request is posted, so a reply that comes back
            // quickly is not missed.
            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);

            var recvCommsTelegram = new CCommsTelegram("CS");
            // The request is posted as a send-on-current-port event; this control never talks to a
            // port directly.
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, recvCommsTelegram);
            // This pauses the calling thread for 200 ms between the CS and FS requests. When
            // called from the button, that thread is the UI thread, so the form does not respond
            // during the pause.
            Thread.Sleep(200);
            var sndCommsTelegram = new CCommsTelegram("FS");
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, sndCommsTelegram);
        }

        /// <summary>
        /// Runs the same request sequence as a programmatic call to GetSettings.
        /// </summary>
        private void m_GetSettingsClick(object sender, System.EventArgs e)
        {
            GetSettings();
        }

        private System.Windows.Forms.TextBox m_UID;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox m_Address;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox m_TAT;
        private System.Windows.Forms.TextBox m_Blocking;
        private System.Windows.Forms.TextBox m_RxWait;
        private System.Windows.Forms.TextBox m_TxWait;
        private System.Windows.Forms.TextBox m_Gain;
        private System.Windows.Forms.TextBox m_DET;
        private System.Windows.Forms.TextBox m_TPL;
        private System.Windows.Forms.TextBox m_SPL;
        private System.Windows.Forms.TextBox m_NPL;
        private System.Windows.Forms.Button m_GetSettings;
        private System.Windows.Forms.TextBox m_AT;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox m_FV;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox m_PV;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox m_Band;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox m_TDR;
        private System.Windows.Forms.CheckBox m_FuncUSBL;
        private System.Windows.Forms.CheckBox m_FuncSNAV;
        private System.Windows.Forms.CheckBox m_FuncITIRBR;
        private System.Windows.Forms.CheckBox m_FuncType4;
        private System.Windows.Forms.CheckBox m_FuncType0;
        private System.Windows.Forms.CheckBox m_FuncNav;
        private System.Windows.Forms.CheckBox m_FuncModem;
        private System.Windows.Forms.CheckBox m_FuncSMS;
        private System.Windows.Forms.CheckBox m_FuncHPR;
        private System.Windows.Forms.CheckBox m_FuncTCVR;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Created in the constructor and used as the subscription key with the mediator.
        /// </summary>
        private MediatedEventHandler delegatedCallback;
        private CheckBox m_FuncLogging;
        private CheckBox m_FuncAuthentication;
        private TextBox m_PowerLevels;
        private Label label9;
        /// <summary>
        /// Disposed in Dispose only when it is not null.
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// Cleared by GetSettings and set by EventHandler once the matching reply has been applied.
        /// </summary>
        private bool m_CSDone;
        private bool m_FSDone;
    }
}
