/*
 * Hosts a CRadarControl that shows an "HPT" marker, tracked beacons and attitude readouts, all fed
 * by three mediator events routed through one EventHandler method. GPS telegrams go into a
 * 100-slot ring buffer, attitude telegrams fill three corner readouts, and beacon telegrams add a
 * beacon on first sight and then move it. m_TrackingIDs records which beacons are already on the
 * radar, and the Remove Beacons button resets both it and the radar. Dispose runs
 * ReleaseResources, which unsubscribes and drops the control, before base disposal.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WelvoRia
{	
	public class Radar : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Button m_RemoveBeacons;
        /// <summary>
        /// Becomes true on the first attitude telegram, so the setup of the three corner readouts
        /// runs only once.
        /// </summary>
        public bool m_bHadGPS;
        private System.Windows.Forms.CheckBox m_PitchRollCompensate;
        public CRadarControl m_CRadarControl;
        public MediatedEventHandler delegatedCallback;
        /// <summary>
        /// Unique ids of beacons already on the radar; null when there are none, grows by one per
        /// new beacon, and is set back to null by the Remove Beacons button.
        /// </summary>
        public int[] m_TrackingIDs;
        /// <summary>
        /// Holds the last 100 GPS telegrams; m_IndexGPS is the next slot to write and wraps back to
        /// 0.
        /// </summary>
        public CInstrumentTelegramGPS[] m_GPSTelegrams;
        public int m_IndexGPS;
		private System.ComponentModel.Container components = null;

		public Radar()
		{
            // Becomes true only once every step has finished, so if any step throws, the finally
            // block disposes the half-built form before the exception propagates.
            bool bDispose = false;
            try
            {
                this.InitializeComponent();

                //Instantiate a new CRadarControl instance
                m_CRadarControl = new CRadarControl(3, 3, this.Width - 16, this.Height - 30);

                // Anchoring to all four edges makes the radar stretch with the form.
                m_CRadarControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
                //Add control to the form's controls collection
                this.Controls.Add(m_CRadarControl);

                //Add the HPT position to the CRadarControl
                m_CRadarControl.AddObject(0, 0, 2, "HPT", 0.0, 0.0);
                m_CRadarControl.InfoTextBottomLeftVisible = true;

                //Subscribe to mediator events
                MediatedEventHandler positionHandler = new MediatedEventHandler(this.EventHandler);
                // Each assignment overwrites delegatedCallback, so after the constructor it holds
                // GPSHandler, the delegate ReleaseResources passes for all three unsubscriptions.
                delegatedCallback = positionHandler;
                CEventMediator.GetInstance().SubscribeToEvent(positionHandler, CMediatorEvent.EVENT_BEACON_POSITION);

                MediatedEventHandler attitudeHandler = new MediatedEventHandler(this.EventHandler);
                delegatedCallback = attitudeHandler;
                CEventMediator.GetInstance().SubscribeToEvent(attitudeHandler, CMediatorEvent.EVENT_ATTITUDE);

                MediatedEventHandler GPSHandler = new MediatedEventHandler(this.EventHandler);
                delegatedCallback = GPSHandler;
                CEventMediator.GetInstance().SubscribeToEvent(GPSHandler, CMediatorEvent.EVENT_GPS_POSITION);

                this.m_bHadGPS = false;

                m_GPSTelegrams = new CInstrumentTelegramGPS[100];
                m_IndexGPS = 0;
                bDispose = true;
            }
            finally
            {
                if (!bDispose)
                {
                    base.Dispose();
                }
            }
		}

		/// <summary>
		/// Picks a branch by event id and casts dataObj to that event's telegram type, so a
		/// mismatched payload throws InvalidCastException; an unmatched id still reaches Redraw.
		/// </summary>
		public void EventHandler(Enum eventId, object dataObj) 
		{
            if (eventId.CompareTo(CMediatorEvent.EVENT_GPS_POSITION) == 0)
            {
                CInstrumentTelegramGPS positionTelegram = (CInstrumentTelegramGPS)dataObj;
                m_GPSTelegrams[m_IndexGPS] = positionTelegram;
                // Example: writing slot 99 makes the index 100, which resets it to 0, so the next
                // telegram overwrites the oldest.
                if (++m_IndexGPS >= 100)
                {
                    m_IndexGPS = 0;
                }
            }
            else if (eventId.CompareTo(CMediatorEvent.EVENT_ATTITUDE) == 0)
            {
                CInstrumentTelegramAttitude positionTelegram = (CInstrumentTelegramAttitude)dataObj;
                if (!m_bHadGPS)
                {
                    m_CRadarControl.InfoTextTopLeftVisible = true;
                    m_CRadarControl.InfoTextTopRightVisible = true;
                    m_CRadarControl.InfoTextBottomRightVisible = true;

                    this.m_CRadarControl.InfoTextTopLeftLabel = "Pitch";
                    this.m_CRadarControl.InfoTextTopRightLabel = "Roll";
                    this.m_CRadarControl.InfoTextBottomRightLabel = "Heading";

                    m_bHadGPS = true;
                }

                // Format "f2" gives two decimals, so a pitch of 1.236 shows as "1.24".
                m_CRadarControl.InfoTextTopLeftValue = (positionTelegram.m_Pitch).ToString("f2");
                m_CRadarControl.InfoTextTopRightValue = (positionTelegram.m_Roll).ToString("f2");
                m_CRadarControl.InfoTextBottomRightValue = (positionTelegram.m_Heading).ToString("f2");
            }
            else if (eventId.CompareTo(CMediatorEvent.EVENT_BEACON_POSITION) == 0)
            {
                CInstrumentTelegramUSBL positionTelegram = (CInstrumentTelegramUSBL)dataObj;

                //Check if USBL transponder has already been added to the radar
                //If not, then add it.
                bool bFound = false;
                // Scans the whole list without stopping at a match; a null list means no beacon
                // has been added yet.
                if (m_TrackingIDs != null)
                {
                    for (int i = 0; i < m_TrackingIDs.Length; i++)
                    {
                        int id = m_TrackingIDs[i];
                        if (id == positionTelegram.m_UniqueID) bFound = true; ;
                    }
                }
                if (!bFound)
                {
                    // Adds the beacon keyed by its unique id, labelled with m_ID, and keeps up to
                    // 100 past positions for it.
                    m_CRadarControl.AddObject(positionTelegram.m_UniqueID, 0, 1, positionTelegram.m_ID, 1.2, 3.1);
                    m_CRadarControl.SetObjectPositionHistoryLength(positionTelegram.m_UniqueID, 100);
                    if (m_TrackingIDs == null)
                    {
                        m_TrackingIDs = new int[1];
                    }
                    else
                    {
                        // Array.Resize allocates an array one longer and copies the old ids; the
                        // new id then fills the last slot.
                        Array.Resize(ref m_TrackingIDs, m_TrackingIDs.Length + 1);
                    }
                    m_TrackingIDs[m_TrackingIDs.Length - 1] = positionTelegram.m_UniqueID;
                }

                //Update the position of the transponder on the radar
                if (m_PitchRollCompensate.Checked == true)
                {
                    // The checkbox is read on every telegram, so toggling it switches between
                    // corrected and raw coordinates from the next update; depth is shown
                    // bottom-left with an "m" suffix.
                    m_CRadarControl.SetObjectPosition(positionTelegram.m_UniqueID, positionTelegram.m_PitchRollCorrectedX, positionTelegram.m_PitchRollCorrectedY);
                    m_CRadarControl.InfoTextBottomLeftValue = (positionTelegram.m_PitchRollCorrectedZ).ToString("f2") + "m";
                }
                else
                {
                    m_CRadarControl.SetObjectPosition(positionTelegram.m_UniqueID, positionTelegram.m_X, positionTelegram.m_Y);
                    m_CRadarControl.InfoTextBottomLeftValue = (positionTelegram.m_Z).ToString("f2") + "m";
                }
            }

            // Runs after every event, including GPS telegrams that change nothing on screen.
            m_CRadarControl.Redraw();
    	}

        void ReleaseResources()
        {
            //UnSubscribe to mediator events
            CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_BEACON_POSITION);
            CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_ATTITUDE);
            CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_GPS_POSITION);

            // After this, any further event would dereference a null control.
            m_CRadarControl = null;
            System.ComponentModel.Container components1 = this.components;
            if (components1 != null)
            {
                ((IDisposable)components1).Dispose();
            }
        }

	#region Code within this region is modified for embedded form
	private void InitializeComponent()
	{
            this.m_RemoveBeacons = new System.Windows.Forms.Button();
            this.m_PitchRollCompensate = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_RemoveBeacons
            // 
            this.m_RemoveBeacons.BackColor = System.Drawing.Color.Black;
            this.m_RemoveBeacons.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_RemoveBeacons.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_RemoveBeacons.ForeColor = System.Drawing.Color.White;
            this.m_RemoveBeacons.Location = new System.Drawing.Point(264, 3);
            this.m_RemoveBeacons.Name = "m_RemoveBeacons";
            this.m_RemoveBeacons.Size = new System.Drawing.Size(134, 27);
            this.m_RemoveBeacons.TabIndex = 0;
            this.m_RemoveBeacons.Text = "Remove Beacons";
            this.m_RemoveBeacons.UseVisualStyleBackColor = false;
            this.m_RemoveBeacons.Click += new System.EventHandler(this.m_RemoveBeaconsClick);
            // 
            // m_PitchRollCompensate
            // 
            this.m_PitchRollCompensate.AutoSize = true;
            this.m_PitchRollCompensate.BackColor = System.Drawing.Color.Black;
            this.m_PitchRollCompensate.ForeColor = System.Drawing.Color.White;
            this.m_PitchRollCompensate.Location = new System.Drawing.Point(404, 9);
            this.m_PitchRollCompensate.Name = "m_PitchRollCompensate";
            this.m_PitchRollCompensate.Size = new System.Drawing.Size(150, 17);
            this.m_PitchRollCompensate.TabIndex = 1;
            this.m_PitchRollCompensate.Text = "Compensate for Pitch/Roll";
            this.m_PitchRollCompensate.UseVisualStyleBackColor = false;
            // 
            // Radar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(664, 668);
            this.Controls.Add(this.m_PitchRollCompensate);
            this.Controls.Add(this.m_RemoveBeacons);
            this.Name = "Radar";
            this.Text = "Navigation Display";
            this.ResumeLayout(false);
            this.PerformLayout();

	}
		#endregion

        /// <summary>
        /// RemoveAllObjects also removes the HPT marker, so it is re-added at the origin; clearing
        /// m_TrackingIDs makes each beacon's next telegram add it again.
        /// </summary>
        private void m_RemoveBeaconsClick(object sender, System.EventArgs e)
        {
            m_CRadarControl.RemoveAllObjects();
            m_CRadarControl.AddObject(0, 0, 2, "HPT", 0.0, 0.0);
            m_TrackingIDs = null;
        }

        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // ReleaseResources runs only on explicit disposal; the finally block makes sure
            // base.Dispose(true) still runs if it throws.
            if (disposing)
            {
                try
                {
                    this.ReleaseResources();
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
}
