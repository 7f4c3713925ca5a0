/*
 * Loads a binary acoustic file, plots a thinned view of it and streams its raw bytes out through
 * the event mediator in chunks of up to 4096 bytes. Each chunk is sent when Send is clicked, or
 * when a received binary telegram begins with 0xBB 0x00, so the receiving side sets the pace. Once
 * every byte has gone, each further request sends a fixed six-byte pattern instead. m_RdIndex and
 * m_bDataLoaded are shared between the load, send and event paths, so nothing is sent before a
 * file loads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using System.IO;

namespace WelvoRia
{
	public class CAcousticDataReplay : Form
    {
        private Button m_Load;
        private NumericUpDown m_Elements;
        private Label label1;
        private TextBox mtxt_File;
        private ProgressBar m_Progress;
        private Label m_TotalTime;
        private Label label2;
        private ComboBox m_Type;
        private OpenFileDialog m_OpenFileDialog;
        private System.ComponentModel.Container components;
        byte[] m_AcousticDataChan0;
        byte[] m_AcousticDataChan1;
        byte[] m_AcousticDataChan2;
        byte[] m_AcousticDataChan3;
        byte[] m_AcousticDataChan4;
        /// <summary>
        /// Plot values, one per 20 file bytes, built when a file loads.
        /// </summary>
        double[] m_data;
        CGraph m_ChannelGraph;
        private NumericUpDown m_StartPos;
        private Label label3;
        private Button mbtn_SendOnce;
        private  MediatedEventHandler delegatedCallback;
  

        /// <summary>
        /// Byte offset in m_AcousticDataChan0 where the next chunk starts.
        /// </summary>
        private int m_RdIndex;
        private int m_LengthInSamples;
        private bool m_bDataLoaded;
        private bool m_bEnabled;
		public CAcousticDataReplay()
		{
            bool success = false;
			try
			{
				InitializeComponent();

                // Sized from the form only after InitializeComponent has set the form's size.
                m_ChannelGraph = new CGraph("", "", 5, 85, Width-20, Height-110);
                m_ChannelGraph.ShowUnits(false);
                Controls.Add(m_ChannelGraph);

                // The delegate is kept in a field so Dispose can unsubscribe the same instance.
                delegatedCallback = new MediatedEventHandler(EventHandler);
                CEventMediator.GetInstance().SubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_BINARY_DATA);
                m_bEnabled = true;
                m_Progress.Width = Width - 20;
                m_Progress.Left = 5;
                Show();
				success = true;
			}
			finally
			{
				// If any step threw, the partly built form is disposed, which also unsubscribes
				// it.
				if (!success)
					Dispose();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribing stops later binary data events from reaching a disposed form.
				CEventMediator.GetInstance().UnSubscribeToEvent(delegatedCallback, CMediatorEvent.EVENT_RECEIVED_BINARY_DATA);
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        void EventHandler(Enum eventId, object dataObj)
        {
            // Incoming telegrams are ignored until a file has been loaded.
            if(m_bDataLoaded == true && m_bEnabled == true)
            {
                if( (CMediatorEvent.EVENT_RECEIVED_BINARY_DATA.CompareTo(eventId) == 0) )
                {
                    byte[] tel = ((CCommsTelegram)dataObj).m_RawData;
                    // The telegram must hold at least two bytes for this test.
                    if((tel[0] == 0xBB) && (tel[1] == 0x00)) 
                        SendNextPacket();
                }
            }
        }

        void SendNextPacket()
        {
            CCommsTelegram tel = new CCommsTelegram("ted");

            if(m_RdIndex < m_AcousticDataChan0.Length)	//Within range for loading 
            {
                // A 10000-byte file goes out as 4096, 4096 and 1808 bytes, then the six-byte
                // pattern.
                int nBytes = Math.Min(4096, m_AcousticDataChan0.Length - m_RdIndex);
                Array.Resize<byte>(ref tel.m_RawData ,nBytes);
                Array.Copy(m_AcousticDataChan0,m_RdIndex,tel.m_RawData,0,nBytes);
                m_RdIndex+=nBytes;
                Array.Resize<byte>(ref tel.m_RawData ,nBytes);

                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_BINARYDATA, tel);
                // The progress value is the percent of bytes sent: after the first 4096 of 10000
                // it is 40.
                if((m_RdIndex <= m_AcousticDataChan0.Length))
                    m_Progress.Value= ((int)(((double)m_RdIndex / m_AcousticDataChan0.Length)* 100.0));

            }
            else
            {
                // Reached when m_RdIndex is at the end of the data, so every later request repeats
                // this pattern.
                Array.Resize<byte>(ref tel.m_RawData ,6);

                tel.m_RawData[0] = 0xAA;
                tel.m_RawData[1] = 0x55;
                tel.m_RawData[2] = 0xAA;
                tel.m_RawData[3] = 0x55;
                tel.m_RawData[4] = 0xAA;
                tel.m_RawData[5] = 0x55;
                CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_BINARYDATA, tel);
            }
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            this.m_Load = new System.Windows.Forms.Button();
            this.m_Elements = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.mtxt_File = new System.Windows.Forms.TextBox();
            this.m_Progress = new System.Windows.Forms.ProgressBar();
            this.m_TotalTime = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_Type = new System.Windows.Forms.ComboBox();
            this.m_OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.m_StartPos = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.mbtn_SendOnce = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_Elements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_StartPos)).BeginInit();
            this.SuspendLayout();
            // 
            // m_Load
            // 
            this.m_Load.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_Load.Location = new System.Drawing.Point(12, 11);
            this.m_Load.Name = "m_Load";
            this.m_Load.Size = new System.Drawing.Size(113, 32);
            this.m_Load.TabIndex = 0;
            this.m_Load.Text = "Load Acoustic File";
            this.m_Load.UseVisualStyleBackColor = true;
            this.m_Load.Click += new System.EventHandler(this.m_LoadClick);
            // 
            // m_Elements
            // 
            this.m_Elements.Enabled = false;
            this.m_Elements.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_Elements.Location = new System.Drawing.Point(300, 49);
            this.m_Elements.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.m_Elements.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_Elements.Name = "m_Elements";
            this.m_Elements.Size = new System.Drawing.Size(29, 29);
            this.m_Elements.TabIndex = 1;
            this.m_Elements.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(170, 52);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(124, 24);
            this.label1.TabIndex = 2;
            this.label1.Text = "No. Elements";
            // 
            // mtxt_File
            // 
            this.mtxt_File.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mtxt_File.Location = new System.Drawing.Point(274, 15);
            this.mtxt_File.Name = "mtxt_File";
            this.mtxt_File.Size = new System.Drawing.Size(459, 29);
            this.mtxt_File.TabIndex = 3;
            this.mtxt_File.Text = "No File Loaded";
            // 
            // m_Progress
            // 
            this.m_Progress.Location = new System.Drawing.Point(12, 272);
            this.m_Progress.Name = "m_Progress";
            this.m_Progress.Size = new System.Drawing.Size(632, 12);
            this.m_Progress.TabIndex = 4;
            // 
            // m_TotalTime
            // 
            this.m_TotalTime.AutoSize = true;
            this.m_TotalTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_TotalTime.Location = new System.Drawing.Point(591, 245);
            this.m_TotalTime.Name = "m_TotalTime";
            this.m_TotalTime.Size = new System.Drawing.Size(53, 24);
            this.m_TotalTime.TabIndex = 5;
            this.m_TotalTime.Text = "Time";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(8, 245);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(97, 24);
            this.label2.TabIndex = 6;
            this.label2.Text = "0 seconds";
            // 
            // m_Type
            // 
            this.m_Type.Enabled = false;
            this.m_Type.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_Type.FormattingEnabled = true;
            this.m_Type.Items.AddRange(new object[] {
            "ADC Data"});
            this.m_Type.Location = new System.Drawing.Point(342, 49);
            this.m_Type.Name = "m_Type";
            this.m_Type.Size = new System.Drawing.Size(110, 32);
            this.m_Type.TabIndex = 7;
            this.m_Type.Text = "ADC Data";
            // 
            // m_OpenFileDialog
            // 
            this.m_OpenFileDialog.FileName = "*.dat";
            this.m_OpenFileDialog.Filter = "\"All Files(*.dat)|*.dat\"";
            this.m_OpenFileDialog.InitialDirectory = "c:\\";
            // 
            // m_StartPos
            // 
            this.m_StartPos.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_StartPos.Location = new System.Drawing.Point(116, 49);
            this.m_StartPos.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.m_StartPos.Name = "m_StartPos";
            this.m_StartPos.Size = new System.Drawing.Size(38, 29);
            this.m_StartPos.TabIndex = 10;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(17, 51);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(93, 24);
            this.label3.TabIndex = 11;
            this.label3.Text = "start value";
            // 
            // mbtn_SendOnce
            // 
            this.mbtn_SendOnce.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mbtn_SendOnce.Location = new System.Drawing.Point(458, 49);
            this.mbtn_SendOnce.Name = "mbtn_SendOnce";
            this.mbtn_SendOnce.Size = new System.Drawing.Size(275, 32);
            this.mbtn_SendOnce.TabIndex = 12;
            this.mbtn_SendOnce.Text = "Send";
            this.mbtn_SendOnce.UseVisualStyleBackColor = true;
            this.mbtn_SendOnce.Click += new System.EventHandler(this.mbtn_SendOnceClick);
            // 
            // CAcousticDataReplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(745, 296);
            this.Controls.Add(this.mbtn_SendOnce);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.m_StartPos);
            this.Controls.Add(this.m_Type);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_TotalTime);
            this.Controls.Add(this.m_Progress);
            this.Controls.Add(this.mtxt_File);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_Elements);
            this.Controls.Add(this.m_Load);
            this.Name = "CAcousticDataReplay";
            this.Text = "Acoustic Data Replay Utility";
            ((System.ComponentModel.ISupportInitialize)(this.m_Elements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_StartPos)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void m_LoadClick(object sender, EventArgs e)
        {
            if (m_OpenFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                int i;
                int j;

                string str = m_OpenFileDialog.FileName;
                
                if (File.Exists(str) == true)
                {
                    m_AcousticDataChan0 = File.ReadAllBytes(str);
                    mtxt_File.Text = str;

                    // Two bytes make one sample, so 250000 bytes give 125000 samples and a time of
                    // 1.
                    m_LengthInSamples = m_AcousticDataChan0.Length / 2;
                    double time = m_LengthInSamples / 125000.0;
                    m_TotalTime.Text = time.ToString() + "Seconds";

                
                    Array.Resize<double>(ref m_data, m_AcousticDataChan0.Length / 20);

                    j = 0;
                    // Each 16-bit value is read big-endian from bytes i and i+1, so only every
                    // tenth sample is plotted. For 100 bytes, m_data has 5 slots but i stops
                    // before 60, so slots 3 and 4 stay zero. Files under 41 bytes fill no slots.
                    for(i=0;i<(m_AcousticDataChan0.Length - 40); i+=20)
                    {
                        m_data[j] = (short)((m_AcousticDataChan0[i+1]) | (m_AcousticDataChan0[i]<<8));
                        j++;
                    }
                    m_ChannelGraph.SetData(m_data);
                    // A new file always restarts streaming from its first byte.
                    m_RdIndex = 0;
                    m_bDataLoaded = true;
                }
            }
        }

        private void m_RewindClick(object sender, EventArgs e)
        {
            // Resets streaming to the first byte without reloading the file.
            m_RdIndex = 0;
            m_Progress.Value = 0;
        }

        private void mbtn_SendOnceClick(object sender, EventArgs e)
        {
            if (m_bDataLoaded)
                SendNextPacket();
        }

        private void m_Repeatclick(object sender, EventArgs e)
        {
            
        }
    }
}
