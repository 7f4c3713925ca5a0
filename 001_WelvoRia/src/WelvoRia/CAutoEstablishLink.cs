/*
 * A WinForms panel that finds acoustic link units by address and then runs a short command
 * sequence to configure the local unit and query a chosen remote one. Outgoing telegrams go out
 * through the CEventMediator singleton. Replies come back to EventHandler, which is subscribed
 * only after the Discovery or Start button is clicked. Discovery replies fill the address combo
 * box. After Start, each successful "MR:" reply advances the m_State machine in KickNextState on a
 * thread-pool thread. CS and FS replies are stored in the local or remote settings depending on
 * m_bExpectingLocal.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace WelvoRia
{
    public class CAutoEstablishLink : System.Windows.Forms.UserControl
    {
		private ImageList imageList1;
		private ImageList imageList2;
		private ImageList imageList3;
		private ImageList imageList4;
		/// <summary>
		/// Each bitmap is loaded from the images folder under the startup path and wrapped in its
		/// own one-image ImageList sized to that bitmap, under key "0". If any step throws, such as
		/// a missing file, the finally block disposes the half-built control. m_nRXWms starts at
		/// 2400 but is replaced at once by the value derived from the combo's initial "100m",
		/// giving 773.
		/// </summary>
		public CAutoEstablishLink()
		{
			bool bConstructed = false;
			try
			{
				this.InitializeComponent();
                Image image = Image.FromFile(Application.StartupPath + "/" + "images/HPT.bmp");
                this.imageList1 = new ImageList();
				this.imageList1.ImageSize = image.Size;
				this.imageList1.Images.Add("0", image);
				this.m_PictureHPT.BackgroundImage = this.imageList1.Images["0"];
				Image image2 = Image.FromFile(Application.StartupPath + "/" + "images/Compatt6.bmp");
				this.imageList2 = new ImageList();
				this.imageList2.ImageSize = image2.Size;
				this.imageList2.Images.Add("0", image2);
				this.m_PictureC6.BackgroundImage = this.imageList2.Images["0"];
				Image image3 = Image.FromFile(Application.StartupPath + "/" + "images/arrow1.bmp");
				this.imageList3 = new ImageList();
				this.imageList3.ImageSize = image3.Size;
				this.imageList3.Images.Add("0", image3);
				this.m_PictureDownArrow.BackgroundImage = this.imageList3.Images["0"];
				Image image4 = Image.FromFile(Application.StartupPath + "/" + "images/arrow2.bmp");
				this.imageList4 = new ImageList();
				this.imageList4.ImageSize = image4.Size;
				this.imageList4.Images.Add("0", image4);
				this.m_PictureUpArrow.BackgroundImage = this.imageList4.Images["0"];
				this.delegatedCallback = new MediatedEventHandler(this.EventHandler);
				this.m_bExpectingLocal = false;
				this.m_nRXWms = 2400;
				this.UpdateRXWValue(this.m_EstimatedRange.Text);
				this.m_State = 0;
				this.sLocalSettings = new ELKUnitSettings();
				this.sRemoteSettings = new ELKUnitSettings();
				bConstructed = true;
			}
			finally
			{
				if (!bConstructed)
				{
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// dataObj is cast to CCommsTelegram before the event id is checked. A "DISC:" reply is
		/// split on commas, and each field that matches ParseDISCAddr adds its address to the combo
		/// box and selects it. A field exactly equal to "WBV2" triggers a follow-up "WBV2+"
		/// discovery; otherwise the handler unsubscribes. The else branch belongs to the "MR:"
		/// test, so DISC replies are also parsed there for CS/FS content.
		/// </summary>
		private void EventHandler(Enum eventId, object dataObj)
		{
			CCommsTelegram cCommsTelegram = (CCommsTelegram)dataObj;
			if (eventId.CompareTo(CMediatorEvent.EVENT_RECEIVED_TELEGRAM) == 0)
			{
				CParsedDetails cParsedDetails = new CParsedDetails();
				if (cCommsTelegram.m_Text.Contains("DISC:"))
				{
					bool bMoreToDiscover = false;
					string[] szFields = cCommsTelegram.m_Text.Split(new char[]
					{
						','
					});
					int nField = 0;
					// A do-while is safe here because Split always returns at least one element.
					do
					{
						string szField = szFields[nField];
						if (CAutoEstablishLink.ParseDISCAddr.IsMatch(szField))
						{
							Match match = CAutoEstablishLink.ParseDISCAddr.Match(szField);
							int nAddress = 0;
							if (int.TryParse(match.Groups["Address"].Value, out nAddress))
							{
								this.m_DiscoveredAddresses.Items.Add(nAddress.ToString());
								this.m_DiscoveredAddresses.Text = nAddress.ToString();
							}
						}
						bMoreToDiscover |= szField.Equals("WBV2");
						nField++;
					}
					while (nField < szFields.Length);
					if (bMoreToDiscover)
					{
						this.SendDiscoveryCommand(true);
					}
					else
					{
						CEventMediator.GetInstance().UnSubscribeToEvent(this.delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
					}
				}
				if (cCommsTelegram.m_Text.Contains("MR:"))
				{
					if (cParsedDetails.Parse(cCommsTelegram.m_Text, 1490.0, this.m_BeaconFrequency, 0.32, false))
					{
						this.m_ActualRange.Text = cParsedDetails.RangeInMeters.ToString("f1") + " m";
						this.m_RangeInMeters = cParsedDetails.RangeInMeters;
						double propogationLoss = this.cEnvironment.GetPropogationLoss(this.m_BeaconFrequency, 1490.0, 1490.0, 10.0, cParsedDetails.RangeInMeters);
	                    m_PropogationLoss = propogationLoss;
						m_ToolTip.SetToolTip(m_ActualRange, "Attenuation = " + propogationLoss.ToString("f2") + "dB's");
						m_HPTxc.Value = (int)cParsedDetails.nXC();
						m_ToolTip.SetToolTip(m_HPTxc, "Cross Correlation = " + cParsedDetails.nXC().ToString("f0") + "%");
						// SNR is shown at two bar units per dB, clamped to 0..100. For example, 30
						// dB gives 60 and 55 dB gives 110, capped to 100.
						int nSNRBar = (int)(cParsedDetails.nSNR() * 2.0);
						int nCappedSNRBar;
						if (nSNRBar <= 100)
						{
							nCappedSNRBar = nSNRBar;
						}
						else
						{
							nCappedSNRBar = 100;
						}
						nSNRBar = nCappedSNRBar;
						m_HPTsnr.Value = Math.Max(nSNRBar, 0);
						m_ToolTip.SetToolTip(m_HPTsnr, "Signal to noise ratio = " + cParsedDetails.nSNR().ToString("f0") + "dB");
						// The level bar maps 0 to -60 dBV onto a full-to-empty bar. For example,
						// -15 dBV gives 25 and a bar of 75, while -70 dBV caps at 100 and gives 0.
						double dLevelBar = cParsedDetails.nDBV() / -60.0 * 100.0;
						if (dLevelBar > 100.0)
						{
							dLevelBar = 100.0;
						}
						m_HPTdbv.Value = 100 - (int)dLevelBar;
						m_ToolTip.SetToolTip(m_HPTdbv, "Signal level relative to full scale = " + cParsedDetails.nDBV().ToString("f0") + "dBV");
						// Each successful MR reply drives the next step of KickNextState, which
						// reads m_State to decide what to send.
						ThreadPool.QueueUserWorkItem(new WaitCallback(KickNextState));
					}
				}
				else
				{
	                cParsedDetails.Parse(cCommsTelegram.m_Text, 1490.0, this.m_BeaconFrequency, 0.32, false);
					CCSCommand cSCommand = cParsedDetails.CSCommand;
					if (cSCommand != null)
					{
						// m_bExpectingLocal routes the parsed CS/FS details to whichever unit the
						// last configuration command addressed.
						if (this.m_bExpectingLocal)
						{
	                        sLocalSettings.cCSDetails = cSCommand;
						}
						else
						{
	                        sRemoteSettings.cCSDetails = cSCommand;
						}
					}
					CFSCommand fSCommand = cParsedDetails.FSCommand;
					if (fSCommand != null)
					{
						if (this.m_bExpectingLocal)
						{
	                        sLocalSettings.cFSDetails = fSCommand;
						}
						else
						{
	                        sRemoteSettings.cFSDetails = fSCommand;
						}
					}
				}
			}
		}
		/// <summary>
		/// With false, the local unit first gets the default CS settings, the list is cleared and
		/// "DISC:WBV2,RXW773" is sent (for 100m). With true, "DISC:WBV2+,RXW773" is sent and
		/// already found addresses are kept.
		/// </summary>
		private void SendDiscoveryCommand([MarshalAs(UnmanagedType.U1)] bool bWBV2Plus)
		{
			if (!bWBV2Plus)
			{
				this.SetConfigurableStatusLocal(true);
			}
			string szCommand = "DISC:";
			if (bWBV2Plus)
			{
				szCommand += "WBV2+";
			}
			else
			{
				this.m_DiscoveredAddresses.Items.Clear();
				szCommand += "WBV2";
			}
			CCommsTelegram cCommsTelegram;
			checked
			{
				szCommand = szCommand + ",RXW" + this.m_nRXWms.ToString();
				cCommsTelegram = new CCommsTelegram(szCommand);
			}
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, cCommsTelegram);
		}
		/// <summary>
		/// The "m" and "&lt;" characters are stripped, and integer division computes the receive
		/// window. For example, "100m" gives 100*2000/1500 = 133 + 640 = 773, and "&lt;20m" gives
		/// 26 + 640 = 666. Unparseable text leaves m_nRXWms unchanged.
		/// </summary>
		private void UpdateRXWValue(string szRangeString)
		{
			szRangeString = szRangeString.Replace("m", "");
			szRangeString = szRangeString.Replace("<", "");
			int nRXWms;
			int nRange = 0;
			if (int.TryParse(szRangeString, out nRange))
			{
				nRXWms = nRange * 2000 / 1500 + 640;
                m_nRXWms = nRXWms;
				m_ToolTip.SetToolTip(m_EstimatedRange, "RXW Used is " + nRXWms);
			}
		}
		/// <summary>
		/// Runs on the UI thread, so the combo text is read here before the state machine moves to
		/// a pool thread. The 300 ms sleep after "FS" blocks the UI.
		/// </summary>
		private void StartELK()
		{
            m_State = 0;
			CCommsTelegram l = new CCommsTelegram("FS");
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, l);
            Thread.Sleep(300);
			m_BeaconAddress = m_DiscoveredAddresses.Text;
			ThreadPool.QueueUserWorkItem(new WaitCallback(KickNextState));
		}

		/// <summary>
		/// Setting m_bExpectingLocal before sending makes any CS reply land in sLocalSettings. With
		/// bDefault true it sends "CS:NPL199,TPL190,SPL190,LG50,RXW&lt;n&gt;". Otherwise the levels
		/// come from the last measured range.
		/// </summary>
		private void SetConfigurableStatusLocal([MarshalAs(UnmanagedType.U1)] bool bDefault)
		{
            m_bExpectingLocal = true;
            string szCommand;

			if (bDefault == true)
            {
				string szDefaultLevel = "190";

				szCommand = "CS:" + "NPL" + "199" + ",TPL" + szDefaultLevel + ",SPL" + szDefaultLevel + ",LG" + "50";

				szCommand = szCommand + ",RXW" + m_nRXWms.ToString();
            }
            else
            {
                // Ranges below 50 m use 166/20, ranges below 750 m use 187/40, and anything
                // farther uses 200/50. For example, 300 m sends
                // "CS:NPL187,TPL187,SPL187,LG40,RXW773".
                double m_range = m_RangeInMeters;
                if (m_range < 50.0)
                {
                    sLocalSettings.cCSDetails.nNPL = 166;
                    sLocalSettings.cCSDetails.nTPL = 166;
                    sLocalSettings.cCSDetails.nSPL = 166;
                    sLocalSettings.cCSDetails.nLG = 20;
                }
                else if (m_range < 750)
                {
                    sLocalSettings.cCSDetails.nNPL = 187;
                    sLocalSettings.cCSDetails.nTPL = 187;
                    sLocalSettings.cCSDetails.nSPL = 187;
                    sLocalSettings.cCSDetails.nLG = 40;
                }
                else
                {
                    sLocalSettings.cCSDetails.nNPL = 200;
                    sLocalSettings.cCSDetails.nTPL = 200;
                    sLocalSettings.cCSDetails.nSPL = 200;
                    sLocalSettings.cCSDetails.nLG = 50;
                }


                // The chosen values are written into the local settings object, so they remain
                // there after the command is built.
                ELKUnitSettings cCSDetails = sLocalSettings;
                checked
                {
                    int nLG = cCSDetails.cCSDetails.nLG;
                    int nSPL = cCSDetails.cCSDetails.nSPL;
                    int nTPL = cCSDetails.cCSDetails.nTPL;
                    int nNPL = cCSDetails.cCSDetails.nNPL;
                    szCommand = "CS:" + "NPL" + nNPL.ToString() + ",TPL" + nTPL.ToString() + ",SPL" + nSPL.ToString() + ",LG" + nLG.ToString();
                    szCommand = szCommand + ",RXW" + m_nRXWms.ToString();
                }
            }




            CCommsTelegram cCommsTelegram = new CCommsTelegram(szCommand);
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, cCommsTelegram);
            Thread.Sleep(300);

		}
		/// <summary>
		/// State 0 applies the default settings and, if an address was chosen, sends the DIAG
		/// request and then an MR ranging request. With an empty address nothing more is sent and
		/// the state stays 0. State 1 applies range-based settings and falls straight into state 2,
		/// which queries the remote unit.
		/// </summary>
		private void KickNextState(object o)
		{
			int state = this.m_State;

			switch (state)
			{
				case 0:
					this.SetConfigurableStatusLocal(true);
					if (!string.IsNullOrEmpty(this.m_BeaconAddress))
					{
						CBeacon cBeacon = new CBeacon("MII" + this.m_BeaconAddress);
						this.m_BeaconFrequency = cBeacon.GetFrequency();
						CCommsTelegram cCommsTelegram = new CCommsTelegram("DIAG:XC,SNR,DBV,TEL");
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, cCommsTelegram);
                        Thread.Sleep(300);
						CCommsTelegram cCommsTelegram2 = new CCommsTelegram("MR:" + this.m_BeaconAddress + ";W1;W2");
						// The state is set before the MR telegram is posted, so the reply's
						// KickNextState call finds state 1.
						this.m_State = 1;
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, cCommsTelegram2);
                        Thread.Sleep(300);
					}
				break;
			case 1:
				this.SetConfigurableStatusLocal(false);
				this.m_State = 2;
				ThreadPool.QueueUserWorkItem(new WaitCallback(this.KickNextState));
				break;
			case 2:
				// Clearing the flag routes the remote unit's CS reply into sRemoteSettings. The
				// state remains 2 afterwards.
				this.m_bExpectingLocal = false;
				CCommsTelegram l = new CCommsTelegram("CS:" + this.m_BeaconAddress + ";W1;W2");
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, l);
				break;
			}
		}
        private IContainer components;
		private Button m_Discovery;
		private ComboBox m_DiscoveredAddresses;
		private Label label1;
		private ComboBox m_EstimatedRange;
		private Label label2;
		private Button m_Start;
		private PictureBox m_PictureHPT;
		private PictureBox m_PictureC6;
		private PictureBox m_PictureDownArrow;
		private PictureBox m_PictureUpArrow;
		private TextBox m_ActualRange;
		private ToolTip m_ToolTip;

		private ProgressBar m_HPTxc;

		private ProgressBar m_HPTsnr;

		private ProgressBar m_HPTdbv;

		private Label label3;

		private Label label4;

		private Label label5;

		private MediatedEventHandler delegatedCallback;

		/// <summary>
		/// The Address group needs at least two characters after "AD", the first not a letter and
		/// the rest digits. For example, "AD012" yields 12.
		/// </summary>
		private static readonly Regex ParseDISCAddr = new Regex("AD(?<Address>[^a-zA-Z][0-9]+)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

		private int m_nRXWms;

		private string m_BeaconAddress;

		private double m_BeaconFrequency;

		private Simulation.CEnvironment cEnvironment = new Simulation.CEnvironment();

		private ELKUnitSettings sLocalSettings;

		private ELKUnitSettings sRemoteSettings;

		private bool m_bExpectingLocal;

		private double m_PropogationLoss;

		private double m_RangeInMeters;

		/// <summary>
		/// Step of KickNextState: 0 initial, 1 after ranging, 2 remote query.
		/// </summary>
		private int m_State;

		/// <summary>
		/// Unsubscribes from received telegrams before disposing child components, and the finally
		/// block ensures the base class is disposed even if that fails.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
                    CEventMediator.GetInstance().UnSubscribeToEvent(this.delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
                    DisposeComponents();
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

        private void DisposeComponents()
        {
            IContainer iContainer = this.components;
            if (iContainer != null)
            {
                iContainer.Dispose();
            }
        }

		/// <summary>
		/// TextChanged on the range combo is attached after its initial "100m" text is set, so the
		/// constructor calls UpdateRXWValue itself.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
			this.m_Discovery = new System.Windows.Forms.Button();
			this.m_DiscoveredAddresses = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.m_EstimatedRange = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.m_Start = new System.Windows.Forms.Button();
			this.m_PictureHPT = new System.Windows.Forms.PictureBox();
			this.m_PictureC6 = new System.Windows.Forms.PictureBox();
			this.m_PictureDownArrow = new System.Windows.Forms.PictureBox();
			this.m_PictureUpArrow = new System.Windows.Forms.PictureBox();
			this.m_ActualRange = new System.Windows.Forms.TextBox();
			this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.m_HPTxc = new System.Windows.Forms.ProgressBar();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.m_HPTsnr = new System.Windows.Forms.ProgressBar();
			this.label5 = new System.Windows.Forms.Label();
			this.m_HPTdbv = new System.Windows.Forms.ProgressBar();
			((ISupportInitialize)this.m_PictureHPT).BeginInit();
			((ISupportInitialize)this.m_PictureC6).BeginInit();
			((ISupportInitialize)this.m_PictureDownArrow).BeginInit();
			((ISupportInitialize)this.m_PictureUpArrow).BeginInit();
			base.SuspendLayout();
			this.m_Discovery.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.m_Discovery.Location = new System.Drawing.Point(28, 74);
			this.m_Discovery.Name = "m_Discovery";
			this.m_Discovery.Size = new System.Drawing.Size(102, 26);
			this.m_Discovery.TabIndex = 0;
            this.m_Discovery.Text = "Discovery";
			this.m_Discovery.UseVisualStyleBackColor = true;
			this.m_Discovery.Click += new System.EventHandler(this.m_DiscoveryClick);
			this.m_DiscoveredAddresses.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.m_DiscoveredAddresses.FormattingEnabled = true;
			this.m_DiscoveredAddresses.Location = new System.Drawing.Point(30, 44);
			this.m_DiscoveredAddresses.Name = "m_DiscoveredAddresses";
			this.m_DiscoveredAddresses.Size = new System.Drawing.Size(100, 24);
			this.m_DiscoveredAddresses.TabIndex = 1;
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.label1.Location = new System.Drawing.Point(30, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(68, 20);
			this.label1.TabIndex = 2;
			this.label1.Text = "Address";
			this.m_EstimatedRange.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.m_EstimatedRange.FormattingEnabled = true;
			this.m_EstimatedRange.Items.AddRange(new object[]
			{
				"<20m",
				"100m",
				"500m",
				"1000m",
				"3000m",
				"5000m"
			});
			this.m_EstimatedRange.Location = new System.Drawing.Point(151, 44);
			this.m_EstimatedRange.Name = "m_EstimatedRange";
			this.m_EstimatedRange.Size = new System.Drawing.Size(85, 24);
			this.m_EstimatedRange.TabIndex = 3;
			this.m_EstimatedRange.Text = "100m";
			this.m_EstimatedRange.TextChanged += new System.EventHandler(this.m_EstimatedRangeChanged);
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.label2.Location = new System.Drawing.Point(147, 13);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(89, 20);
			this.label2.TabIndex = 4;
			this.label2.Text = "Est. Range";
			this.m_Start.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.m_Start.Location = new System.Drawing.Point(151, 74);
			this.m_Start.Name = "m_Start";
			this.m_Start.Size = new System.Drawing.Size(85, 26);
			this.m_Start.TabIndex = 5;
			this.m_Start.Text = "Start";
			this.m_Start.UseVisualStyleBackColor = true;
			this.m_Start.Click += new System.EventHandler(this.m_StartClick);
			this.m_PictureHPT.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.m_PictureHPT.Location = new System.Drawing.Point(151, 106);
			this.m_PictureHPT.Name = "m_PictureHPT";
			this.m_PictureHPT.Size = new System.Drawing.Size(75, 97);
			this.m_PictureHPT.TabIndex = 6;
			this.m_PictureHPT.TabStop = false;
			this.m_PictureC6.BackColor = System.Drawing.Color.Transparent;
			this.m_PictureC6.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.m_PictureC6.Location = new System.Drawing.Point(14, 288);
			this.m_PictureC6.Name = "m_PictureC6";
			this.m_PictureC6.Size = new System.Drawing.Size(39, 104);
			this.m_PictureC6.TabIndex = 7;
			this.m_PictureC6.TabStop = false;
			this.m_PictureDownArrow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.m_PictureDownArrow.Location = new System.Drawing.Point(59, 240);
			this.m_PictureDownArrow.Name = "m_PictureDownArrow";
			this.m_PictureDownArrow.Size = new System.Drawing.Size(25, 58);
			this.m_PictureDownArrow.TabIndex = 8;
			this.m_PictureDownArrow.TabStop = false;
			this.m_PictureUpArrow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.m_PictureUpArrow.Location = new System.Drawing.Point(105, 179);
			this.m_PictureUpArrow.Name = "m_PictureUpArrow";
			this.m_PictureUpArrow.Size = new System.Drawing.Size(25, 58);
			this.m_PictureUpArrow.TabIndex = 9;
			this.m_PictureUpArrow.TabStop = false;
			this.m_ActualRange.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_ActualRange.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.m_ActualRange.Location = new System.Drawing.Point(91, 243);
			this.m_ActualRange.Name = "m_ActualRange";
			this.m_ActualRange.Size = new System.Drawing.Size(69, 19);
			this.m_ActualRange.TabIndex = 10;
			this.m_ActualRange.Text = "xxxx m ";
			this.m_HPTxc.Location = new System.Drawing.Point(164, 288);
			this.m_HPTxc.Name = "m_HPTxc";
			this.m_HPTxc.Size = new System.Drawing.Size(72, 10);
			this.m_HPTxc.Step = 1;
			this.m_HPTxc.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.m_HPTxc.TabIndex = 11;
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(128, 285);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(21, 13);
			this.label3.TabIndex = 12;
			this.label3.Text = "XC";
            this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(128, 301);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(30, 13);
			this.label4.TabIndex = 14;
			this.label4.Text = "SNR";
			this.m_HPTsnr.Location = new System.Drawing.Point(164, 304);
			this.m_HPTsnr.Name = "m_HPTsnr";
			this.m_HPTsnr.Size = new System.Drawing.Size(72, 10);
			this.m_HPTsnr.Step = 1;
			this.m_HPTsnr.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.m_HPTsnr.TabIndex = 13;
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(128, 317);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(29, 13);
			this.label5.TabIndex = 16;
			this.label5.Text = "DBV";
			this.m_HPTdbv.Location = new System.Drawing.Point(164, 320);
			this.m_HPTdbv.Name = "m_HPTdbv";
			this.m_HPTdbv.Size = new System.Drawing.Size(72, 10);
			this.m_HPTdbv.Step = 1;
			this.m_HPTdbv.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.m_HPTdbv.TabIndex = 15;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			base.Controls.Add(this.label5);
			base.Controls.Add(this.m_HPTdbv);
			base.Controls.Add(this.label4);
			base.Controls.Add(this.m_HPTsnr);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.m_HPTxc);
			base.Controls.Add(this.m_ActualRange);
			base.Controls.Add(this.m_PictureUpArrow);
			base.Controls.Add(this.m_PictureDownArrow);
			base.Controls.Add(this.m_PictureC6);
			base.Controls.Add(this.m_PictureHPT);
			base.Controls.Add(this.m_Start);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.m_EstimatedRange);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.m_DiscoveredAddresses);
			base.Controls.Add(this.m_Discovery);
			base.Name = "CAutoEstablishLink";
			base.Size = new System.Drawing.Size(262, 400);
			((ISupportInitialize)this.m_PictureHPT).EndInit();
			((ISupportInitialize)this.m_PictureC6).EndInit();
			((ISupportInitialize)this.m_PictureDownArrow).EndInit();
			((ISupportInitialize)this.m_PictureUpArrow).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
		/// <summary>
		/// The handler is subscribed before the command is posted so the DISC reply is not missed.
		/// </summary>
		private void m_DiscoveryClick(object sender, EventArgs e)
		{
            CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
			this.SendDiscoveryCommand(false);
		}

		private void m_EstimatedRangeChanged(object sender, EventArgs e)
		{
			this.UpdateRXWValue(this.m_EstimatedRange.Text);
		}

		/// <summary>
		/// The subscription is made before StartELK posts anything, because the later MR replies
		/// drive the state machine.
		/// </summary>
		private void m_StartClick(object sender, EventArgs e)
		{
			CEventMediator.GetInstance().SubscribeToEvent(this.delegatedCallback, CMediatorEvent.EVENT_RECEIVED_TELEGRAM);
			this.StartELK();
		}
    }
}
