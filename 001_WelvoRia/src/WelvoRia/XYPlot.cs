using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace WelvoRia
{
    //Structure to hold point of an item within an X-Y plot
    class CPoint
    {
        //Constructor
        public CPoint(double x, double y)
        {
            nX = x;
            nY = y;
            m_color = Color.Red;
        }
        //Data
        public double nX;
        public double nY;
        public Color m_color;
    }

	/// <summary>
	/// Scatter plot drawn on a black canvas, with both axes through the centre and one shared scale
	/// for X and Y.
	/// </summary>
	public class CXYPlot : System.Windows.Forms.UserControl
	{
        //Points array
        private CPoint[] m_points;
        private System.Windows.Forms.PictureBox m_XYCanvas;
        private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CXYPlot(int x, int y, int width, int height)
		{
			// Same pattern as the radar form: the control disposes itself if construction fails
			// partway.
			bool bDispose=false;
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

                //Set backcolor of pb
                m_XYCanvas.BackColor = Color.Black;

                //Set the position and size of this user control
                Top = y;
                Left = x;
                Width = width;
                Height = height;
				bDispose=true;
			}
			finally
			{
				if (!bDispose)
				{
					base.Dispose();
				}
			}
		}

        //Manually add points to X-Y plot
        public void PlotPoint(double nX, double nY)
        {
            if (m_points == null)
            {
                // Array.Resize on a null array creates a new one-element array.
                Array.Resize(ref m_points, 1);
                m_points[0] = new CPoint(nX, nY);
            }
            else
            {
                Array.Resize(ref m_points, m_points.Length + 1);
                m_points[m_points.Length - 1] = new CPoint(nX, nY);
            }

            // Repaints synchronously after each point is added, so adding many points repaints
            // many times.
            Invalidate();
            Refresh();
        }

        //Clear the all points
        public void ClearPoints()
        {
            if (m_points != null)
            {
                // Leaves an empty array rather than null and does not repaint. The old points stay
                // visible until the next paint.
                Array.Resize(ref m_points, 0);
            }
        }

        //Internal method to draw a quadrants
        private void DrawGrid(PaintEventArgs e)
        {
            int nLeft = Width;
            int nBottom = Height;
            Pen gridPen = new Pen(Color.LightGray);
            // Axes cross at the centre, which is where DrawPoints places the origin.
            int nX = Width / 2;
            int nY = Height / 2;
            e.Graphics.DrawLine(gridPen, nX, 0, nX, Height);
            e.Graphics.DrawLine(gridPen, 0, nY, Width, nY);

            return;
        }

        //Internal method to draw a points
        private void DrawPoints(PaintEventArgs e)
        {
            //Find the furthest points away from 0,0 either actual, or scaled
            double nB = 100000.0;
            double nA = -100000.0;
            if (m_points != null)
            {
                for (int i = 0; i < m_points.Length; i++)
                {
                    CPoint point = m_points[i];
                    double nX = point.nX;
                    if (nX > nA) nA = nX;
                    double nY = point.nY;
                    if (nY > nA) nA = nY;
                    if (nX < nB) nB = nX;
                    if (nY < nB) nB = nY;
                }

                //Must not divide by zero
                if (nA - nB == 0)
                {
                    double nHalf = (nA == 0) ? 1.0 : Math.Abs(nA) * 0.5;
                    nA = nA + nHalf;
                    nB = nB - nHalf;
                }

                //Rationalise A and B to be the same distance away from 0
                if (nA > Math.Abs(nB))
                {
                    nB = -nA;
                }
                else
                {
                    nA = -nB;
                }

                //Calc scale factor so that 
                //1. It will fit on the visible images
                //2. All points are placed symmetrically about 0,0 - i.e. scalefactor same for x & y
                double nScaleFactor = (this.Width / 2) / (nA - nB);

                //Output graphic points based on filled array
                for (int i = 0; i < m_points.Length; i++)
                {
                    Pen mPen = new Pen(m_points[i].m_color);
                    int nX = (int)(Width / 2 + m_points[i].nX * nScaleFactor);
                    int nY = (int)(Height / 2 + m_points[i].nY * nScaleFactor);
                    // Screen Y grows downward, so Y is flipped to make positive values plot
                    // upward.
                    nY = Height - nY;
                    // Each point is drawn as a small X cross spanning 2 pixels either side of its
                    // centre.
                    e.Graphics.DrawLine(mPen, nX - 2, nY - 2, nX + 2, nY + 2);
                    e.Graphics.DrawLine(mPen, nX + 2, nY - 2, nX - 2, nY + 2);
                }
            }

            return;
        }
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
        void ReleaseResources()
        {
            System.ComponentModel.Container components1 = this.components;
            if (components1 != null)
            {
                ((IDisposable)components1).Dispose();
            }
        }
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.PictureBox pb = new System.Windows.Forms.PictureBox();
            m_XYCanvas = pb;
            ((System.ComponentModel.ISupportInitialize)(pb)).BeginInit();
            this.SuspendLayout();
            // 
            // canvas
            // 
            this.m_XYCanvas.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_XYCanvas.Location = new System.Drawing.Point(0, 0);
            this.m_XYCanvas.Name = "m_XYCanvas";
            this.m_XYCanvas.Size = new System.Drawing.Size(150, 150);
            this.m_XYCanvas.TabIndex = 0;
            this.m_XYCanvas.TabStop = false;
            this.m_XYCanvas.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
            // 
            // CXYPlot
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_XYCanvas);
            this.Name = "CXYPlot";
            ((System.ComponentModel.ISupportInitialize)(pb)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        private void OnPaint(object sender, PaintEventArgs e)
        {
            // The grid is drawn first so the points paint on top of it.
            DrawGrid(e);
            DrawPoints(e);
        }

        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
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
