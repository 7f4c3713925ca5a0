using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Ixmebex;
using System.Runtime.ExceptionServices;
using Ixmebex.UIControls;

namespace WelvoRia {
    public partial class CRadarControl : UserControl {
        private Container components;

        /// <summary>
        /// Constructor
        /// </summary>
        public CRadarControl(int left, int top, int width, int height) {
            try {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();

                this.Left = left;
                this.Top = top;
                this.Width = width;
                this.Height = height;
            }
            catch {
                Dispose();
                throw;
            }
        }
        public void NorthImageDisplayed(bool bTrue) {
            bool bVis = !bTrue;
            this.m_HideNorthImage.Visible = bVis;
        }
        public void BowImageDisplayed(bool bTrue) {
            bool bVis = !bTrue;
            this.m_HideBowImage.Visible = bVis;
        }
        private void DisposeComponents() {
            this.m_NAVChart = null;

            IContainer container = components;
            if (container != null) {
                container.Dispose();
            }
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            m_NAVChart = new NavChartControl();
            m_HideNorthImage = new System.Windows.Forms.PictureBox();
            m_HideBowImage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_HideNorthImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_HideBowImage)).BeginInit();
            SuspendLayout();
            // 
            // m_NAVChart
            //            
            m_NAVChart.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            m_NAVChart.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
            m_NAVChart.DiagnosticMode = false;
            m_NAVChart.DisplayUnits = 2;
            m_NAVChart.ErrorEllipseScaleFactor = 1D;
            m_NAVChart.ErrorEllipsesVisible = false;
            m_NAVChart.FixPointsVisible = false;
            m_NAVChart.GridType = 1;
            m_NAVChart.InfoTextBottomLeftColour = System.Drawing.Color.FromArgb(0, 165, 0);
            m_NAVChart.InfoTextBottomLeftLabel = "";
            m_NAVChart.InfoTextBottomLeftValue = "";
            m_NAVChart.InfoTextBottomLeftVisible = false;
            m_NAVChart.InfoTextBottomRightColour = System.Drawing.Color.FromArgb(0, 165, 0);
            m_NAVChart.InfoTextBottomRightLabel = "";
            m_NAVChart.InfoTextBottomRightValue = "";
            m_NAVChart.InfoTextBottomRightVisible = false;
            m_NAVChart.InfoTextTopLeftColour = System.Drawing.Color.FromArgb(0, 165, 0);
            m_NAVChart.InfoTextTopLeftLabel = "";
            m_NAVChart.InfoTextTopLeftValue = "";
            m_NAVChart.InfoTextTopLeftVisible = false;
            m_NAVChart.InfoTextTopRightColour = System.Drawing.Color.FromArgb(0, 165, 0);
            m_NAVChart.InfoTextTopRightLabel = "";
            m_NAVChart.InfoTextTopRightValue = "";
            m_NAVChart.InfoTextTopRightVisible = false;
            m_NAVChart.InfoTextTransparency = 1D;
            m_NAVChart.Location = new System.Drawing.Point(0, 0);
            m_NAVChart.Margin = new Padding(0);
            m_NAVChart.Name = "m_NAVChart";
            m_NAVChart.OffsetsVisible = false;
            m_NAVChart.RadarRange = 2D;
            m_NAVChart.RadarShapesColour = System.Drawing.Color.FromArgb(255, 255, 0);
            m_NAVChart.RangeLinesVisible = true;
            m_NAVChart.Size = new System.Drawing.Size(240, 200);
            m_NAVChart.TabIndex = 0;
            m_NAVChart.UseSingleShapeColour = false;
            m_NAVChart.WatchCirclesVisible = false;
            m_NAVChart.WayLinesVisible = false;
            m_NAVChart.WayPointsVisible = false;
            // 
            // m_HideNorthImage
            // 
            this.m_HideNorthImage.BackColor = System.Drawing.Color.Black;
            this.m_HideNorthImage.Location = new System.Drawing.Point(190, 0);
            this.m_HideNorthImage.Name = "m_HideNorthImage";
            this.m_HideNorthImage.Size = new System.Drawing.Size(50, 40);
            this.m_HideNorthImage.TabIndex = 1;
            this.m_HideNorthImage.TabStop = false;
            this.m_HideNorthImage.Visible = false;
            // 
            // m_HideBowImage
            // 
            this.m_HideBowImage.BackColor = System.Drawing.Color.Black;
            this.m_HideBowImage.Location = new System.Drawing.Point(190, 40);
            this.m_HideBowImage.Name = "m_HideBowImage";
            this.m_HideBowImage.Size = new System.Drawing.Size(50, 40);
            this.m_HideBowImage.TabIndex = 2;
            this.m_HideBowImage.TabStop = false;
            this.m_HideBowImage.Visible = false;
            // 
            // CRadarControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_HideBowImage);
            this.Controls.Add(this.m_HideNorthImage);
            this.Controls.Add(m_NAVChart);
            this.Name = "CRadarControl";
            this.Size = new System.Drawing.Size(240, 200);
            this.Resize += new System.EventHandler(this.ResizeRadar);
            ((System.ComponentModel.ISupportInitialize)(this.m_HideNorthImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_HideBowImage)).EndInit();
            ResumeLayout(false);

        }

        void ResizeRadar(object sender, EventArgs e) {
            this.m_HideNorthImage.Left = this.Width - this.m_HideNorthImage.Width;
            this.m_HideBowImage.Left = this.Width - this.m_HideBowImage.Width;
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [HandleProcessCorruptedStateExceptions] 
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                try {
                    DisposeComponents();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(false);
            }
        }

        public NavChartControl m_NAVChart;
        private PictureBox m_HideNorthImage;
        private PictureBox m_HideBowImage;
    }
}
