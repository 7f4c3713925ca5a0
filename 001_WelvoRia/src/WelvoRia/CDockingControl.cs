/*
 * Shows a docking panel: labels and picture boxes for device type, firmware version, USB and nano
 * connection, nano enabled and charging state and charge current, plus buttons that each post one
 * distinct mediator event with a null payload through the CEventMediator singleton. The control
 * only sends requests; nothing in it fills the value labels or indicator images, which start as
 * blank text or empty pictures and are exposed as public fields. InitializeComponent must run in
 * the constructor before any handler can fire, since it creates the controls and attaches the
 * Click handlers. The Reset Nano button starts hidden, so its event can only be posted once
 * something makes it visible.
 */
using System; using System.Collections.Generic; using System.Collections.Concurrent; using System.ComponentModel; using System.Data; using System.Drawing; using System.Globalization; using  System.Linq ; using System.Text; using System.Windows.Forms ; using System.Threading; using System.Reflection; using System.IO.Ports; using System.IO; using System.Net ; using System.Diagnostics; using System.Media;
namespace WelvoRia
{
	/// <summary>
	///Control for docking
	/// </summary>
	public class CDockingControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// device type
		/// </summary>
		public System.Windows.Forms.Label lblDeviceType;
		/// <summary>
		/// label 6
		/// </summary>
		public System.Windows.Forms.Label label6;
		/// <summary>
		/// disable charger button
		/// </summary>
		public System.Windows.Forms.Button btnDisableCharger;
		/// <summary>
		/// enable charger button
		/// </summary>
		public System.Windows.Forms.Button btnEnableCharger;
		/// <summary>
		/// disable nano button
		/// </summary>
		public System.Windows.Forms.Button btnDisableNano;
		/// <summary>
		/// enable nano button
		/// </summary>
		public System.Windows.Forms.Button btnEnableNano;
		/// <summary>
		/// charge current label
		/// </summary>
		public System.Windows.Forms.Label lblChargeCurrent;
		/// <summary>
		/// nano charging indicate
		/// </summary>
		public System.Windows.Forms.PictureBox picNanoCharging;
		/// <summary>
		/// nano enabled indicate
		/// </summary>
		public System.Windows.Forms.PictureBox picNanoEnabled;
		/// <summary>
		/// label 4
		/// </summary>
		public System.Windows.Forms.Label label4;
		/// <summary>
		/// label 3
		/// </summary>
		public System.Windows.Forms.Label label3;
		/// <summary>
		/// label 2
		/// </summary>
		public System.Windows.Forms.Label label2;
		/// <summary>
		/// nano connected indicate
		/// </summary>
		public System.Windows.Forms.PictureBox picNanoConnected;
		/// <summary>
		/// label 1
		/// </summary>
		public System.Windows.Forms.Label label1;
		/// <summary>
		/// USB connected indicate
		/// </summary>
		public System.Windows.Forms.PictureBox picUsbConnected;
		/// <summary>
		/// MCU revision
		/// </summary>
		public System.Windows.Forms.Label lblMCRev;
		/// <summary>
		/// MCU revision label
		/// </summary>
		public System.Windows.Forms.Label lblMCURevTitle;
		/// <summary>
		/// Refresh button
		/// </summary>
		public System.Windows.Forms.Button btnRefresh;
		/// <summary>
		/// Reset nano button
		/// </summary>
		public System.Windows.Forms.Button btnResetNano;

		/// <summary>
		/// Holds designer-managed components; it may stay null, so disposal checks it before use.
		/// </summary>
		private System.ComponentModel.Container components;
	
		/// <summary>
		/// Constructor
		/// </summary>
		public CDockingControl()
		{
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		// Component overrides dispose to clean up the component list.
		void DisposeComponents()
		{
			// Skipping the call when null keeps Dispose from throwing a NullReferenceException on
			// a control whose container was never created.
			if (components != null)
			{
				// Disposing the container also disposes every component that was added to it.
				components.Dispose();
			}
		}
		#region Component Designer generated code
		//
		//  Required method for Designer support - do not modify
		//  the contents of this method with the code editor.
		//
		private void InitializeComponent()
		{
			this.lblDeviceType = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.btnDisableCharger = new System.Windows.Forms.Button();
			this.btnEnableCharger = new System.Windows.Forms.Button();
			this.btnDisableNano = new System.Windows.Forms.Button();
			this.btnEnableNano = new System.Windows.Forms.Button();
			this.lblChargeCurrent = new System.Windows.Forms.Label();
			this.picNanoCharging = new System.Windows.Forms.PictureBox();
			this.picNanoEnabled = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.picNanoConnected = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.picUsbConnected = new System.Windows.Forms.PictureBox();
			this.lblMCRev = new System.Windows.Forms.Label();
			this.lblMCURevTitle = new System.Windows.Forms.Label();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.btnResetNano = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.picNanoCharging)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picNanoEnabled)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picNanoConnected)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picUsbConnected)).BeginInit();
			this.SuspendLayout();
            // 
            // lblDeviceType
            // 
            this.lblDeviceType.AutoSize = true;
            this.lblDeviceType.ForeColor = System.Drawing.Color.Blue;
            this.lblDeviceType.Location = new System.Drawing.Point(142, 75);
            this.lblDeviceType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDeviceType.Name = "lblDeviceType";
            this.lblDeviceType.Size = new System.Drawing.Size(37, 20);
            this.lblDeviceType.TabIndex = 47;
            this.lblDeviceType.Text = "       ";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.label6.Location = new System.Drawing.Point(4, 75);
            this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(99, 20);
            this.label6.TabIndex = 46;
            this.label6.Text = "Device Type:";
            // 
            // btnDisableCharger
            // 
            this.btnDisableCharger.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnDisableCharger.Location = new System.Drawing.Point(216, 291);
            this.btnDisableCharger.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnDisableCharger.Name = "btnDisableCharger";
            this.btnDisableCharger.Size = new System.Drawing.Size(190, 37);
            this.btnDisableCharger.TabIndex = 45;
            this.btnDisableCharger.Text = "Disable Charger";
            this.btnDisableCharger.UseVisualStyleBackColor = true;
            this.btnDisableCharger.Click += new System.EventHandler(this.btnDisableChargerClick);
            // 
            // btnEnableCharger
            // 
            this.btnEnableCharger.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnEnableCharger.Location = new System.Drawing.Point(216, 245);
            this.btnEnableCharger.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnEnableCharger.Name = "btnEnableCharger";
            this.btnEnableCharger.Size = new System.Drawing.Size(190, 37);
            this.btnEnableCharger.TabIndex = 44;
            this.btnEnableCharger.Text = "Enable Charger";
            this.btnEnableCharger.UseVisualStyleBackColor = true;
            this.btnEnableCharger.Click += new System.EventHandler(this.btnEnableChargerClick);
            // 
            // btnDisableNano
            // 
            this.btnDisableNano.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnDisableNano.Location = new System.Drawing.Point(8, 291);
            this.btnDisableNano.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnDisableNano.Name = "btnDisableNano";
            this.btnDisableNano.Size = new System.Drawing.Size(190, 37);
            this.btnDisableNano.TabIndex = 43;
            this.btnDisableNano.Text = "Disable Nano";
            this.btnDisableNano.UseVisualStyleBackColor = true;
            this.btnDisableNano.Click += new System.EventHandler(this.btnDisableNanoClick);
            // 
            // btnEnableNano
            // 
            this.btnEnableNano.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnEnableNano.Location = new System.Drawing.Point(8, 245);
            this.btnEnableNano.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnEnableNano.Name = "btnEnableNano";
            this.btnEnableNano.Size = new System.Drawing.Size(190, 37);
            this.btnEnableNano.TabIndex = 42;
            this.btnEnableNano.Text = "Enable Nano";
            this.btnEnableNano.UseVisualStyleBackColor = true;
            this.btnEnableNano.Click += new System.EventHandler(this.btnEnableNanoClick);
            // 
            // lblChargeCurrent
            // 
            this.lblChargeCurrent.AutoSize = true;
            this.lblChargeCurrent.ForeColor = System.Drawing.Color.Blue;
            this.lblChargeCurrent.Location = new System.Drawing.Point(575, 197);
            this.lblChargeCurrent.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblChargeCurrent.Name = "lblChargeCurrent";
            this.lblChargeCurrent.Size = new System.Drawing.Size(37, 20);
            this.lblChargeCurrent.TabIndex = 41;
            this.lblChargeCurrent.Text = "       ";
            // 
            // picNanoCharging
            // 
            this.picNanoCharging.Location = new System.Drawing.Point(575, 112);
            this.picNanoCharging.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picNanoCharging.Name = "picNanoCharging";
            this.picNanoCharging.Size = new System.Drawing.Size(42, 40);
            this.picNanoCharging.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picNanoCharging.TabIndex = 40;
            this.picNanoCharging.TabStop = false;
            // 
            // picNanoEnabled
            // 
            this.picNanoEnabled.Location = new System.Drawing.Point(364, 177);
            this.picNanoEnabled.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picNanoEnabled.Name = "picNanoEnabled";
            this.picNanoEnabled.Size = new System.Drawing.Size(42, 40);
            this.picNanoEnabled.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picNanoEnabled.TabIndex = 39;
            this.picNanoEnabled.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.label4.Location = new System.Drawing.Point(445, 197);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(122, 20);
            this.label4.TabIndex = 38;
            this.label4.Text = "Charge Current:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.label3.Location = new System.Drawing.Point(445, 132);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(119, 20);
            this.label3.TabIndex = 37;
            this.label3.Text = "Nano Charging:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.label2.Location = new System.Drawing.Point(218, 197);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(114, 20);
            this.label2.TabIndex = 36;
            this.label2.Text = "Nano Enabled:";
            // 
            // picNanoConnected
            // 
            this.picNanoConnected.Location = new System.Drawing.Point(364, 112);
            this.picNanoConnected.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picNanoConnected.Name = "picNanoConnected";
            this.picNanoConnected.Size = new System.Drawing.Size(42, 40);
            this.picNanoConnected.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picNanoConnected.TabIndex = 34;
            this.picNanoConnected.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.label1.Location = new System.Drawing.Point(218, 132);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(133, 20);
            this.label1.TabIndex = 33;
            this.label1.Text = "Nano Connected:";
            // 
            // picUsbConnected
            // 
            this.picUsbConnected.Location = new System.Drawing.Point(146, 177);
            this.picUsbConnected.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picUsbConnected.Name = "picUsbConnected";
            this.picUsbConnected.Size = new System.Drawing.Size(42, 40);
            this.picUsbConnected.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picUsbConnected.TabIndex = 32;
            this.picUsbConnected.TabStop = false;
            // 
            // lblMCRev
            // 
            this.lblMCRev.AutoSize = true;
            this.lblMCRev.ForeColor = System.Drawing.Color.Blue;
            this.lblMCRev.Location = new System.Drawing.Point(148, 132);
            this.lblMCRev.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMCRev.Name = "lblMCRev";
            this.lblMCRev.Size = new System.Drawing.Size(37, 20);
            this.lblMCRev.TabIndex = 30;
            this.lblMCRev.Text = "       ";
            // 
            // lblMCURevTitle
            // 
            this.lblMCURevTitle.AutoSize = true;
            this.lblMCURevTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.lblMCURevTitle.Location = new System.Drawing.Point(4, 132);
            this.lblMCURevTitle.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMCURevTitle.Name = "lblMCURevTitle";
            this.lblMCURevTitle.Size = new System.Drawing.Size(136, 20);
            this.lblMCURevTitle.TabIndex = 29;
            this.lblMCURevTitle.Text = "Firmware Version:";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnRefresh.Location = new System.Drawing.Point(422, 58);
            this.btnRefresh.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(190, 37);
            this.btnRefresh.TabIndex = 48;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefreshClick);
            // 
            // btnResetNano
            // 
            this.btnResetNano.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnResetNano.Location = new System.Drawing.Point(422, 245);
            this.btnResetNano.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnResetNano.Name = "btnResetNano";
            this.btnResetNano.Size = new System.Drawing.Size(190, 37);
            this.btnResetNano.TabIndex = 49;
            this.btnResetNano.Text = "Reset Nano";
            this.btnResetNano.UseVisualStyleBackColor = true;
            this.btnResetNano.Visible = false;
            this.btnResetNano.Click += new System.EventHandler(this.btnResetNanoClick);
            // 
            // CDockingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnResetNano);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.lblDeviceType);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.btnDisableCharger);
            this.Controls.Add(this.btnEnableCharger);
            this.Controls.Add(this.btnDisableNano);
            this.Controls.Add(this.btnEnableNano);
            this.Controls.Add(this.lblChargeCurrent);
            this.Controls.Add(this.picNanoCharging);
            this.Controls.Add(this.picNanoEnabled);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.picNanoConnected);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.picUsbConnected);
            this.Controls.Add(this.lblMCRev);
            this.Controls.Add(this.lblMCURevTitle);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "CDockingControl";
            this.Size = new System.Drawing.Size(645, 368);
            ((System.ComponentModel.ISupportInitialize)(this.picNanoCharging)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNanoEnabled)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNanoConnected)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picUsbConnected)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		
		/// <summary>
		/// enable button click event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void btnEnableNanoClick(object sender, System.EventArgs e)
		{
			// enable nano dock nano battery charging
			CEventMediator.GetInstance().PostEvent( CMediatorEvent.EVENT_NANO_DOCK_ENABLE_NANO, null );	
		}
		
		/// <summary>
		/// disable button click event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void btnDisableNanoClick(object sender, System.EventArgs e)
		{
			// disable nano battery charging
			CEventMediator.GetInstance().PostEvent( CMediatorEvent.EVENT_NANO_DOCK_DISABLE_NANO, null );				
		}
		
		/// <summary>
		/// enable charger button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void btnEnableChargerClick(object sender, System.EventArgs e)
		{
			// enable battery charger current loop
			CEventMediator.GetInstance().PostEvent( CMediatorEvent.EVENT_NANO_DOCK_ENABLE_CHARGER, null );			
		}
		
		/// <summary>
		/// disable charger button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void btnDisableChargerClick(object sender, System.EventArgs e)
		{
			// disable battery charger current loop
			CEventMediator.GetInstance().PostEvent( CMediatorEvent.EVENT_NANO_DOCK_DISABLE_CHARGER, null );			
		}
		
		/// <summary>
		/// refreash button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void btnRefreshClick(object sender, System.EventArgs e)
		{
			// refresh
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_NANO_DOCK_REFRESH, null);				
		}
		
		/// <summary>
		/// Reset nano button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void btnResetNanoClick(object sender, System.EventArgs e)
		{
			// reset nano
			CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_NANO_DOCK_RESET_NANO, null);	
		}

		/// <summary>
		/// windows dispose
		/// </summary>
		/// <param name="disposing"></param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// True means the call came from Dispose() rather than the finalizer, the only case in
			// which other managed objects such as the container may be touched.
			if (disposing)
			{
				// The try/finally keeps the base disposal running even if disposing the container
				// throws, so the control's own resources are still released.
				try
				{
					// Runs before the base disposal so the designer components are released while
					// this control is still intact.
					DisposeComponents();
				}
				finally
				{
					// Base disposal of a control releases its child controls and its window
					// handle.
					base.Dispose(true);
				}
			}
			else
			{
				// On the finalizer path only the base class cleanup runs, skipping the container
				// because other managed objects may already have been finalized.
				base.Dispose(false);
			}
		}
	}
}
