using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using System.Runtime.ExceptionServices;
using Ixmebex;
using Ixmebex.UIControls;

namespace WelvoRia
{
    public class CConnection : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private MediatedEventHandler delegatedCallback;

        bool m_bWB2;

        int m_nMonitorCycleState;
        // state changes for commands
        private const int cmMonitorStarted = 0;
        private const int cmMonitorSentStopOne = 1;
        private const int cmMonitorSentStopTwo = 2;
        private const int cmMonitorFinished = 3;

        private ImageList imageList1;
        private int m_nDiscoverCount;

        int m_nEstablishCycleState;
        // state changes for commands
        private const int cmEstablishStart = 0;
        private const int cmEstablishWaitingForPosition = 1;
        private const int cmEstablishFoundPosition = 2;

        private CEstablishLink m_link;

        int m_indexoflink;
        bool btrackingitemadded = false;


        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            m_StartDiscovery = new System.Windows.Forms.Button();
            m_MonitorUpdateRate = new System.Windows.Forms.Timer(components);
            m_EstablishTimer = new System.Windows.Forms.Timer(components);
            m_BeaconList = new System.Windows.Forms.Panel();
            m_DisProgress = new System.Windows.Forms.ProgressBar();
            m_StartLink = new System.Windows.Forms.Button();
            m_ElkProgress = new System.Windows.Forms.ProgressBar();
            m_TrackingList = new System.Windows.Forms.Panel();
            m_bWideband2 = new System.Windows.Forms.CheckBox();
            m_Radar = new Ixmebex.UIControls.NavChartControl();
            SuspendLayout();
            // 
            // m_StartDiscovery
            // 
            m_StartDiscovery.BackColor = System.Drawing.Color.Black;
            m_StartDiscovery.FlatAppearance.BorderColor = System.Drawing.Color.SteelBlue;
            m_StartDiscovery.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            m_StartDiscovery.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            m_StartDiscovery.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            m_StartDiscovery.ForeColor = System.Drawing.Color.SteelBlue;
            m_StartDiscovery.Location = new System.Drawing.Point(35, 17);
            m_StartDiscovery.Name = "m_StartDiscovery";
            m_StartDiscovery.Size = new System.Drawing.Size(167, 34);
            m_StartDiscovery.TabIndex = 1;
            m_StartDiscovery.Text = "Discover";
            m_StartDiscovery.UseVisualStyleBackColor = false;
            m_StartDiscovery.Click += new System.EventHandler(this.m_StartDiscoveryClick);
            // 
            // m_MonitorUpdateRate
            // 
            m_MonitorUpdateRate.Interval = 1000;
            m_MonitorUpdateRate.Tick += new System.EventHandler(this.m_MonitorUpdateRateClick);
            // 
            // m_EstablishTimer
            // 
            m_EstablishTimer.Interval = 1000;
            m_EstablishTimer.Tick += new System.EventHandler(this.m_EstablishTimerClick);
            // 
            // m_BeaconList
            // 
            m_BeaconList.AutoScroll = true;
            m_BeaconList.BorderStyle = BorderStyle.Fixed3D;
            m_BeaconList.Location = new System.Drawing.Point(35, 73);
            m_BeaconList.Name = "m_BeaconList";
            m_BeaconList.Size = new System.Drawing.Size(167, 187);
            m_BeaconList.TabIndex = 2;
            //
            // m_DisProgress
            //
            m_DisProgress.BackColor = System.Drawing.Color.Black;
            m_DisProgress.ForeColor = System.Drawing.Color.SteelBlue;
            m_DisProgress.Location = new System.Drawing.Point(35, 57);
            m_DisProgress.Name = "m_DisProgress";
            m_DisProgress.Size = new System.Drawing.Size(167, 10);
            m_DisProgress.TabIndex = 3;
            // 
            // m_StartLink
            // 
            m_StartLink.BackColor = System.Drawing.Color.Black;
            m_StartLink.Enabled = false;
            m_StartLink.FlatAppearance.BorderColor = System.Drawing.Color.SteelBlue;
            m_StartLink.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            m_StartLink.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            m_StartLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
            m_StartLink.ForeColor = System.Drawing.Color.SteelBlue;
            m_StartLink.Location = new System.Drawing.Point(226, 17);
            m_StartLink.Name = "m_StartLink";
            m_StartLink.Size = new System.Drawing.Size(167, 34);
            m_StartLink.TabIndex = 4;
            m_StartLink.Text = "Establish Links";
            m_StartLink.UseVisualStyleBackColor = false;
            m_StartLink.Click += new System.EventHandler(this.m_StartLinkClick);
            // 
            // m_ElkProgress
            //
            m_ElkProgress.BackColor = System.Drawing.Color.Black;
            m_ElkProgress.ForeColor = System.Drawing.Color.SteelBlue;
            m_ElkProgress.Location = new System.Drawing.Point(226, 57);
            m_ElkProgress.Name = "m_ElkProgress";
            m_ElkProgress.Size = new System.Drawing.Size(167, 10);
            m_ElkProgress.TabIndex = 5;
            // 
            // m_TrackingList
            //
            m_TrackingList.AutoScroll = true;
            m_TrackingList.BorderStyle = BorderStyle.Fixed3D;
            m_TrackingList.Location = new System.Drawing.Point(226, 73);
            m_TrackingList.Name = "m_TrackingList";
            m_TrackingList.Size = new System.Drawing.Size(167, 187);
            m_TrackingList.TabIndex = 6;
            // 
            // m_bWideband2
            // 
            m_bWideband2.AutoSize = true;
            m_bWideband2.ForeColor = System.Drawing.Color.SteelBlue;
            m_bWideband2.Location = new System.Drawing.Point(35, 266);
            m_bWideband2.Name = "m_bWideband2";
            m_bWideband2.Size = new System.Drawing.Size(81, 17);
            m_bWideband2.TabIndex = 7;
            m_bWideband2.Text = "Wideband2";
            m_bWideband2.UseVisualStyleBackColor = true;
            // 
            // m_Radar
            //    
            m_Radar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_Radar.BackColor = Color.FromArgb(0, 0, 0);
            m_Radar.DiagnosticMode = false;
            m_Radar.DisplayUnits = 2;
            m_Radar.ErrorEllipseScaleFactor = 1D;
            m_Radar.ErrorEllipsesVisible = false;
            m_Radar.FixPointsVisible = false;
            m_Radar.GridType = 1;
            m_Radar.InfoTextBottomLeftColour = Color.FromArgb(0, 165, 0);
            m_Radar.InfoTextBottomLeftLabel = "Range";
            m_Radar.InfoTextBottomLeftValue = "100m";
            m_Radar.InfoTextBottomLeftVisible = true;
            m_Radar.InfoTextBottomRightColour = Color.FromArgb(0, 165, 0);
            m_Radar.InfoTextBottomRightLabel = "";
            m_Radar.InfoTextBottomRightValue = "";
            m_Radar.InfoTextBottomRightVisible = false;
            m_Radar.InfoTextTopLeftColour = Color.FromArgb(0, 165, 0);
            m_Radar.InfoTextTopLeftLabel = "";
            m_Radar.InfoTextTopLeftValue = "";
            m_Radar.InfoTextTopLeftVisible = false;
            m_Radar.InfoTextTopRightColour = Color.FromArgb(0, 165, 0);
            m_Radar.InfoTextTopRightLabel = "";
            m_Radar.InfoTextTopRightValue = "";
            m_Radar.InfoTextTopRightVisible = false;
            m_Radar.InfoTextTransparency = 1D;
            m_Radar.Location = new System.Drawing.Point(412, 17);
            m_Radar.Margin = new Padding(0);
            m_Radar.Name = "m_Radar";
            m_Radar.OffsetsVisible = false;
            m_Radar.RadarRange = 100;
            m_Radar.RadarShapesColour = Color.FromArgb(255, 255, 0);
            m_Radar.RangeLinesVisible = false;
            m_Radar.Size = new System.Drawing.Size(371, 334);
            m_Radar.TabIndex = 0;
            m_Radar.UseSingleShapeColour = false;
            m_Radar.WatchCirclesVisible = false;
            m_Radar.WayLinesVisible = false;
            m_Radar.WayPointsVisible = false;
            // 
            // CConnection
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.Black;
            ClientSize = new System.Drawing.Size(792, 574);
            Controls.Add(m_Radar);
            Controls.Add(m_bWideband2);
            Controls.Add(m_TrackingList);
            Controls.Add(m_ElkProgress);
            Controls.Add(m_StartLink);
            Controls.Add(m_DisProgress);
            Controls.Add(m_BeaconList);
            Controls.Add(m_StartDiscovery);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "CConnection";
            Text = "Connection";
            ResumeLayout(false);
            PerformLayout();
        }
		#endregion
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_BEACON_DETECTED);
                    CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_BEACON_POSITION);
                    DisposeComponents();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public CConnection()
        {
            try
            {
                //
                // Required for Windows Form Designer support
                //

                InitializeComponent();

                m_bWB2 = false;
                m_nMonitorCycleState = CConnection.cmMonitorStarted;
                delegatedCallback = new MediatedEventHandler(this.EventHandler);
                CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_BEACON_DETECTED);
                btrackingitemadded = false;

                //	show the form
                Show();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        // handlers for events
        private void EventHandler(Enum eventId, object dataObj)
        {
            if (eventId.CompareTo(CMediatorEvent.EVENT_BEACON_DETECTED) == 0)
            {
                CCommsTelegram telegram = (CCommsTelegram)dataObj;
                char[] delimiterChars = { ',' };
                string[] strdata = telegram.m_Text.Split(delimiterChars);
              
                int address, iReplyRange;
                if (int.TryParse(strdata[0], out address))
                {
                    int.TryParse(strdata[1], out iReplyRange);
                    CBeaconConnection[] beacons = m_Beacons;
                    if (beacons == null)
                    {
                        m_Beacons = new CBeaconConnection[1];
                        m_Beacons[0] = new CBeaconConnection(address, iReplyRange, 0);
                    }
                    else
                    {
                        int count = beacons.Length;
                        int index;
                        for (index = 0; index < count; ++index)
                        {
                            if (beacons[index].Address == address)
                                return;
                        }
                        Array.Resize(ref m_Beacons, count+1);
                        beacons = m_Beacons;
                        beacons[(beacons.Length-1)] = new CBeaconConnection(address, iReplyRange, m_Beacons.Length - 1);
                    }
                    CBeaconConnection[] allbeacons = m_Beacons;
                    DisplayBeacons(allbeacons[(allbeacons.Length-1)]);
                }
            }
            else if (eventId.CompareTo(CMediatorEvent.EVENT_BEACON_POSITION) == 0)
            {
                CInstrumentTelegramUSBL usbl = (CInstrumentTelegramUSBL)dataObj;
                if (!btrackingitemadded)
                {
                    m_Radar.AddObject(0, 0, 2, "HPT", 0, 0);
                    btrackingitemadded = true;
                    m_Radar.AddObject(170, 0, 1, usbl.m_ID, 1.2, 3.1);
                    m_Radar.SetObjectPositionHistoryLength(170, 100);
                }
                m_Radar.SetObjectPosition(170, usbl.m_X, usbl.m_Y);
                m_Radar.InfoTextBottomLeftValue = usbl.m_Z.ToString("f2") + "m";
            }
        }

        void DisplayBeacons(CBeaconConnection beacon)
        {
            m_BeaconList.Controls.Add(beacon.m_BeaconBox);
        }

        private void DisposeComponents() {
            System.ComponentModel.IContainer container = components;
            if (container != null) {
                container.Dispose();
            }
        }

        protected void MonitorRepeatHandler()
        {
            switch (m_nMonitorCycleState)
            {
                case cmMonitorStarted:
                    m_DisProgress.Value = (int)(((double)(20 - m_nDiscoverCount) / 20.0) * 100);

                    if (m_nDiscoverCount == 0)
                    {
                        // send MON:STOP
                        CCommsTelegram telegram = new CCommsTelegram("MON:STOP");
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
                        m_nMonitorCycleState = cmMonitorSentStopOne;
                    }
                    else
                        --m_nDiscoverCount;
                    break;
                case cmMonitorSentStopOne:
                    {
                        CCommsTelegram telegram = new CCommsTelegram("MON:STOP");
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
                        m_nMonitorCycleState = cmMonitorSentStopTwo;
                    }
                        break;
                case cmMonitorSentStopTwo:
                    {
                        CCommsTelegram telegram = new CCommsTelegram("MON:STOP");
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
                        m_nMonitorCycleState = cmMonitorFinished;
                        m_MonitorUpdateRate.Enabled = false;
                        if (m_Beacons != null)
                        {
                            if (m_Beacons.Length > 0)
                            {
                                m_StartLink.Enabled = true;
                            }
                        }
                    }
                    break;
            }
        }

        protected void EstablishHandler()
        {
            switch (m_nEstablishCycleState)
            {
                case cmEstablishStart:
                    {
                        int beaconIndex;
                        for (beaconIndex = 0; beaconIndex < m_Beacons.Length; beaconIndex++)
                        {
                            CBeaconConnection beacon = m_Beacons[beaconIndex];
                            if ((beacon.m_BeaconBox.Checked == true) && (beacon.bLinkEstablished == false))
                                break;
                        }

                        CBeaconConnection[] allbeacons = m_Beacons;
                        if (allbeacons.Length == beaconIndex)
                            m_EstablishTimer.Enabled = false;
                        else
                        {
                            m_link = new CEstablishLink(0, 0, false, allbeacons[beaconIndex].Address.ToString());
                            m_indexoflink = beaconIndex;
                            CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_BEACON_POSITION);
                            m_link.Start();
                            m_nEstablishCycleState = cmEstablishWaitingForPosition;
                        }
                    }
                    break;
                case cmEstablishWaitingForPosition:
                    if (m_link.IsFinished())
                    {
                        m_Beacons[m_indexoflink].bLinkEstablished = true;
                        m_nEstablishCycleState = cmEstablishFoundPosition;
                        TextBox tbox = new TextBox();
                        tbox.Text = "Beacon " + m_Beacons[m_indexoflink].Address.ToString() + "Tracking";
                        tbox.ForeColor = Color.SteelBlue;
                        tbox.BackColor = Color.Black;
                        tbox.Width = m_TrackingList.Width - 5;
                        m_TrackingList.Controls.Add(tbox);
                    }
                    break;
                case cmEstablishFoundPosition:
                    {
                        int address = (int)m_Beacons[m_indexoflink].Address;
                        CCommsTelegram telegramMR = new CCommsTelegram("MR:" + address.ToString());
                        // Post the event
                        CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegramMR);
                    }
                    break;
            }
        }

        private void m_MonitorUpdateRateClick(object sender, EventArgs e)
        {
            MonitorRepeatHandler();
        }

        private void m_EstablishTimerClick(object sender, EventArgs e)
        {
            EstablishHandler();
        }

        private void m_StartDiscoveryClick(object sender, EventArgs e)
        {
            m_nMonitorCycleState = CConnection.cmMonitorStarted;
            m_MonitorUpdateRate.Enabled = true;
            m_MonitorUpdateRate.Interval = 1000;
            m_DisProgress.Value = 0;
            m_nDiscoverCount = 20;

            StringBuilder sb = new StringBuilder();
            sb.Append("MON:");
            sb.Append("TX");
            if (m_bWideband2.Checked)
                sb.Append(";CI4800;CI4801;CI4802");
            else
                sb.Append(";CI0");
            sb.Append(";REP5");
            sb.Append(";SPC50");
            
            sb.Append(",RX");
            sb.Append(";REP4");
            
            if (m_bWideband2.Checked)
            {
                for (int i = 5500; i <= 6100; i += 100)
                    sb.AppendFormat(";IR{0}", i);
            }
            else
            {
                for (int i = 100; i <= 1500; i += 100)
                    sb.AppendFormat(";IR{0}", i);
            }

            CCommsTelegram telegram = new CCommsTelegram(sb.ToString());
            // Post the event
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, telegram);
        }

        private void m_StartLinkClick(object sender, EventArgs e)
        {
            m_nEstablishCycleState = cmEstablishStart;
            m_EstablishTimer.Enabled = true;
        }

        private CBeaconConnection[] m_Beacons;
        private Button m_StartDiscovery;
        private Timer m_MonitorUpdateRate;
        private Timer m_EstablishTimer;
        private Panel m_BeaconList;
        private ProgressBar m_DisProgress;
        private Button m_StartLink;
        private ProgressBar m_ElkProgress;
        private Panel m_TrackingList;
        private CheckBox m_bWideband2;
        private NavChartControl m_Radar;
        private NavChartControl navChartControl1;
    }
}
