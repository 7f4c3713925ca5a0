namespace Ixmebex.UIControls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// This is a user control that provides display of chart information.
    /// This will consist of a ToolBar, sliderpad and a NavChart control
    /// </summary>
    public class NavChartControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip m_ToolStrip;
        private System.Windows.Forms.ToolTip m_ToolTipHelp;
        private System.Windows.Forms.ToolStripButton NorthUp;
        private System.Windows.Forms.ToolStripButton BowUp;
        private System.Windows.Forms.ToolStripButton AutoScale;
        private System.Windows.Forms.ToolStripButton Measure;
        private System.Windows.Forms.ToolStripButton CentreObject;
        private AxNAVCHARTAXLib.AxNavChartAX m_NavChartAX;
        private SliderPadControl m_SliderPad;

        /// <summary>
        /// Flag indicating whether the Auto Scale is active or not
        /// </summary>
        private bool m_bAutoScaleOn;

        /// <summary>
        /// Constructor
        /// </summary>
        public NavChartControl()
            : base()
        {
            // The designer creates every child control here, so this call must run before any line
            // below touches m_SliderPad, m_NavChartAX or m_ToolTipHelp.
            InitializeComponent();

            // Set the initial Auto Scale flag to off
            m_bAutoScaleOn = false;

            // Subscribe to the wheel moved events on the slider pad to update the ax control
            m_SliderPad.SubscribeToMouseSliderEvents(new SliderPadControl.SliderPositionEventHandler(this.SliderPositionMovedHandler));

            // Force the setting to North Up
            this.NorthUp_Click(null, null);

            // Set the background to black
            System.Drawing.Color backCol;
            // Alpha 0xFF with zero red, green and blue gives opaque black, which is then shared by
            // the slider pad and this control.
            backCol = System.Drawing.Color.FromArgb(0xff, 0, 0, 0);

            this.m_SliderPad.BackColor = backCol;
            this.BackColor = this.m_SliderPad.BackColor;

            // Force the units to nautical miles
            this.m_NavChartAX.DisplayUnits = 2;
            // The slider pad takes its units from the chart after the chart is set, so both always
            // show the same units.
            this.m_SliderPad.SliderRangeUnits = this.m_NavChartAX.DisplayUnits;

            // Set the initial range to 100
            this.m_NavChartAX.RadarRange = 100;
            // This replaces the designer's slider range of 20 with the chart's range, so the
            // slider and the chart agree from the first paint.
            this.m_SliderPad.SliderRange = this.m_NavChartAX.RadarRange;

            // Set the compass transparency to a solid colour
            this.m_NavChartAX.CompassRingTransparency = (double)1.0;
            // The ring is made visible after its transparency is set to 1.0.
            this.m_NavChartAX.CompassRingVisible = true;

            // Set the Drag Slider tooltip text
            m_ToolTipHelp.SetToolTip(m_SliderPad, "Drag Slider to Zoom");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the managed path disposes the container. That container owns m_ToolTipHelp,
            // because the tooltip was created with it.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout: the chart is 617 wide at x 0, and the 48 wide tool strip and slider pad
        /// sit at x 617, which adds up to the 665 control width. The slider pad starts at y 200,
        /// leaving room above it for the tool strip buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavChartControl));
            this.m_ToolStrip = new System.Windows.Forms.ToolStrip();
            this.NorthUp = new System.Windows.Forms.ToolStripButton();
            this.BowUp = new System.Windows.Forms.ToolStripButton();
            this.CentreObject = new System.Windows.Forms.ToolStripButton();
            this.Measure = new System.Windows.Forms.ToolStripButton();
            this.AutoScale = new System.Windows.Forms.ToolStripButton();
            this.m_ToolTipHelp = new System.Windows.Forms.ToolTip(this.components);
            this.m_NavChartAX = new AxNAVCHARTAXLib.AxNavChartAX();
            this.m_SliderPad = new SliderPadControl();
            this.m_ToolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_NavChartAX)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ToolStrip
            // 
            this.m_ToolStrip.BackColor = System.Drawing.Color.FromArgb(6, 64, 10);
            this.m_ToolStrip.Dock = System.Windows.Forms.DockStyle.Right;
            this.m_ToolStrip.GripMargin = new System.Windows.Forms.Padding(0);
            this.m_ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ToolStrip.ImageScalingSize = new System.Drawing.Size(44, 36);
            this.m_ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.NorthUp,
            this.BowUp,
            this.CentreObject,
            this.Measure,
            this.AutoScale});
            this.m_ToolStrip.Location = new System.Drawing.Point(617, 0);
            this.m_ToolStrip.Name = "m_ToolStrip";
            this.m_ToolStrip.Padding = new System.Windows.Forms.Padding(0);
            this.m_ToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_ToolStrip.Size = new System.Drawing.Size(48, 669);
            this.m_ToolStrip.TabIndex = 1;
            this.m_ToolStrip.Text = "Tool Strip";
            // 
            // NorthUp
            // 
            this.NorthUp.BackColor = System.Drawing.Color.Black;
            this.NorthUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.NorthUp.ForeColor = System.Drawing.Color.Transparent;
            this.NorthUp.Image = ((System.Drawing.Image)(resources.GetObject("NorthUp.Image")));
            this.NorthUp.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.NorthUp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.NorthUp.Margin = new System.Windows.Forms.Padding(0);
            this.NorthUp.Name = "NorthUp";
            this.NorthUp.Size = new System.Drawing.Size(47, 40);
            this.NorthUp.Text = "North Up";
            this.NorthUp.ToolTipText = "North Up";
            this.NorthUp.Click += new System.EventHandler(this.NorthUp_Click);
            // 
            // BowUp
            // 
            this.BowUp.BackColor = System.Drawing.Color.Black;
            this.BowUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.BowUp.ForeColor = System.Drawing.Color.Transparent;
            this.BowUp.Image = ((System.Drawing.Image)(resources.GetObject("BowUp.Image")));
            this.BowUp.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.BowUp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.BowUp.Margin = new System.Windows.Forms.Padding(0);
            this.BowUp.Name = "BowUp";
            this.BowUp.Size = new System.Drawing.Size(47, 40);
            this.BowUp.Text = "Bow Up";
            this.BowUp.Click += new System.EventHandler(this.BowUp_Click);
            // 
            // CentreObject
            // 
            this.CentreObject.BackColor = System.Drawing.Color.Black;
            this.CentreObject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.CentreObject.ForeColor = System.Drawing.Color.Transparent;
            this.CentreObject.Image = ((System.Drawing.Image)(resources.GetObject("CentreObject.Image")));
            this.CentreObject.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.CentreObject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.CentreObject.Margin = new System.Windows.Forms.Padding(0);
            this.CentreObject.Name = "CentreObject";
            this.CentreObject.Size = new System.Drawing.Size(47, 40);
            this.CentreObject.Text = "Centre on Object";
            this.CentreObject.ToolTipText = "Centre on Object";
            this.CentreObject.Click += new System.EventHandler(this.CentreObject_Click);
            // 
            // Measure
            // 
            this.Measure.BackColor = System.Drawing.Color.Black;
            this.Measure.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.Measure.ForeColor = System.Drawing.Color.Transparent;
            this.Measure.Image = ((System.Drawing.Image)(resources.GetObject("Measure.Image")));
            this.Measure.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.Measure.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.Measure.Margin = new System.Windows.Forms.Padding(0);
            this.Measure.Name = "Measure";
            this.Measure.Size = new System.Drawing.Size(47, 40);
            this.Measure.Text = "Measure";
            this.Measure.ToolTipText = "Measure between Objects";
            this.Measure.Click += new System.EventHandler(this.Measure_Click);
            // 
            // AutoScale
            // 
            this.AutoScale.BackColor = System.Drawing.Color.Black;
            this.AutoScale.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.AutoScale.ForeColor = System.Drawing.Color.Transparent;
            this.AutoScale.Image = ((System.Drawing.Image)(resources.GetObject("AutoScale.Image")));
            this.AutoScale.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.AutoScale.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AutoScale.Margin = new System.Windows.Forms.Padding(0);
            this.AutoScale.Name = "AutoScale";
            this.AutoScale.Size = new System.Drawing.Size(47, 40);
            this.AutoScale.Text = "Auto Scale";
            this.AutoScale.ToolTipText = "Toggle Auto Scale";
            this.AutoScale.Click += new System.EventHandler(this.AutoScale_Click);
            // 
            // m_ToolTipHelp
            // 
            this.m_ToolTipHelp.AutoPopDelay = 2000;
            this.m_ToolTipHelp.InitialDelay = 0;
            this.m_ToolTipHelp.IsBalloon = true;
            this.m_ToolTipHelp.ReshowDelay = 0;
            this.m_ToolTipHelp.ShowAlways = true;
            this.m_ToolTipHelp.UseAnimation = false;
            this.m_ToolTipHelp.UseFading = false;
            // 
            // m_NavChartAX
            // 
            this.m_NavChartAX.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_NavChartAX.Enabled = true;
            this.m_NavChartAX.Location = new System.Drawing.Point(0, 0);
            this.m_NavChartAX.Name = "m_NavChartAX";
            this.m_NavChartAX.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("m_NavChartAX.OcxState")));
            this.m_NavChartAX.Size = new System.Drawing.Size(617, 667);
            this.m_NavChartAX.TabIndex = 2;
            this.m_NavChartAX.LeftButtonDown += this.m_NavChartAX_LeftButtonDown;
            this.m_NavChartAX.LeftButtonUp += this.m_NavChartAX_LeftButtonUp;
            this.m_NavChartAX.LineAdded += this.m_NavChartAX_LineAdded;
            this.m_NavChartAX.RightClickOnCentreObject += this.m_NavChartAX_RightClickOnCentreObject;
            this.m_NavChartAX.RightClickOnInfoText += this.m_NavChartAX_RightClickOnInfoText;
            this.m_NavChartAX.RightClickOnNonCentreObject += this.m_NavChartAX_RightClickOnNonCentreObject;
            this.m_NavChartAX.RightClickOnRadar += this.m_NavChartAX_RightClickOnRadar;
            this.m_NavChartAX.ChartRecentred += this.m_NavChartAX_ChartRecentred;
            // 
            // m_SliderPad
            // 
            this.m_SliderPad.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_SliderPad.BackColor = System.Drawing.Color.Black;
            this.m_SliderPad.BarColour = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(90)))), ((int)(((byte)(40)))));
            this.m_SliderPad.BarWidth = 13;
            this.m_SliderPad.ButtonColourActive = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(220)))), ((int)(((byte)(60)))));
            this.m_SliderPad.ButtonColourInActive = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(160)))), ((int)(((byte)(50)))));
            this.m_SliderPad.ButtonSize = new System.Drawing.Size(40, 32);
            this.m_SliderPad.ForeColor = System.Drawing.Color.Black;
            this.m_SliderPad.Horizontal = false;
            this.m_SliderPad.Location = new System.Drawing.Point(617, 200);
            this.m_SliderPad.Name = "m_SliderPad";
            this.m_SliderPad.Size = new System.Drawing.Size(48, 469);
            this.m_SliderPad.SliderBorderColour = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.m_SliderPad.SliderBorderVisible = true;
            this.m_SliderPad.SliderEnabled = true;
            this.m_SliderPad.SliderLabel = null;
            this.m_SliderPad.SliderLabelColour = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.m_SliderPad.SliderLabelFont = null;
            this.m_SliderPad.SliderPosition = ((double)(0.7831616673893365));
            this.m_SliderPad.SliderRange = ((double)(20.000000000000004));
            this.m_SliderPad.SliderRangeColour = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(0)))));
            this.m_SliderPad.SliderRangeFont = null;
            this.m_SliderPad.SliderRangeUnits = 2;
            this.m_SliderPad.SliderRangeUnitsFont = null;
            this.m_SliderPad.SliderRangeVisible = false;
            this.m_SliderPad.TabIndex = 3;
            this.m_SliderPad.Resize += new System.EventHandler(this.m_SliderPad_Resize);
            // 
            // NavChartControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.m_NavChartAX);
            this.Controls.Add(this.m_SliderPad);
            this.Controls.Add(this.m_ToolStrip);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "NavChartControl";
            this.Size = new System.Drawing.Size(665, 669);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.NavChartControl_MouseWheel);
            this.m_ToolStrip.ResumeLayout(false);
            this.m_ToolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_NavChartAX)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Call back to indicate the mouse wheel moved in the nav chart
        /// </summary>
        private void m_NavChartAX_MouseWheelMoved(object sender, AxNAVCHARTAXLib._DNavChartAXEvents_MouseWheelMovedEvent e)
        {
        }
        
        /// <summary>
        /// On Zoom of the scrollwheel update the control
        /// </summary>
        private void NavChartControl_MouseWheel(object sender, MouseEventArgs e)
        {
            // Get the current slider pad slider position
            double sliderPos = m_SliderPad.SliderPosition;

            // Scale the wheel movement to a slider increment
            double increment = e.Delta * 0.02 / 120.0;

            // A vertical slider moves in the opposite direction
            if (!m_SliderPad.Horizontal)
            {
                // Wheel delta is 120 per notch, so one notch is 0.02 of slider travel. On a
                // vertical slider the sign is flipped: one notch away from the user (+120) gives
                // -0.02, and two notches toward the user (-240) give +0.04.
                increment = -increment;
            }

            // Update the zoom slider
            this.m_SliderPad.SliderPosition = sliderPos + increment;

            // Fire release of the position as though the user had stopped dragging
            SliderPositionEventArgs SliderPos = null;
            // The position is read back from the pad rather than using sliderPos + increment, so
            // any limiting the pad applies to the position is what gets reported.
            SliderPos = new SliderPositionEventArgs();

            // Get the slider position
            SliderPos.SliderPosition = this.m_SliderPad.SliderPosition;
            // Marking the wheel delta invalid makes SliderPositionMovedHandler treat this as a
            // finished move and push the range to the chart. If this were true, the chart would
            // not follow the wheel.
            SliderPos.WheelDeltaValid = false;

            // Process the new slider position
            this.SliderPositionMovedHandler(this, SliderPos);
        }

        /// <summary>
        /// Method is called when the value in the slider pad has been changed, either by the user dragging
        /// or by the code forcing a change.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event data being a slider position value</param>
        private void SliderPositionMovedHandler(object sender, SliderPositionEventArgs e)
        {
            // Only a finished move, one with no valid wheel delta, changes the chart. The range is
            // taken from the pad's SliderRange, not from e.SliderPosition, so the pad must already
            // have turned the position into a range. Any move that changes the range also cancels
            // a pending centre or measure pick and hides its help tooltip.
            if (!e.WheelDeltaValid)
            {
                // When the user stops dragging, we set the nav chart value to the slider value
                this.m_NavChartAX.RadarRange = m_SliderPad.SliderRange;

                // Drop back to normal don't be trying to pick objects anymore
                this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

                // Close any instructional tooltips
                this.m_ToolTipHelp.Hide(this.m_NavChartAX);
            }
        }

        /// <summary>
        /// Click event handling for the North Up button being pressed
        /// </summary>
        private void NorthUp_Click(object sender, EventArgs e)
        {
            // Toggle the display type
            if (this.m_NavChartAX.ChartOrientation != NAVCHARTAXLib.ENavChartAXOrientation.NAVCHARTAX_ORIENTATION_NORTH_UP)
            {
                // The orientation is written only when it differs, so pressing the active button
                // again does not reset the chart. The mode reset below still runs either way.
                this.m_NavChartAX.ChartOrientation = NAVCHARTAXLib.ENavChartAXOrientation.NAVCHARTAX_ORIENTATION_NORTH_UP;
            }

            // Drop back to normal don't be trying to pick objects anymore
            this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

            // Close any instructional tooltips
            this.m_ToolTipHelp.Hide(this.m_NavChartAX);
        }

        /// <summary>
        /// Call back for when Bow up button is pressed
        /// </summary>
        private void BowUp_Click(object sender, EventArgs e)
        {
            // Toggle the display type
            if (this.m_NavChartAX.ChartOrientation != NAVCHARTAXLib.ENavChartAXOrientation.NAVCHARTAX_ORIENTATION_BOW_UP)
            {
                // As with North Up, the orientation is only written on a change, and any pick mode
                // is always cancelled.
                this.m_NavChartAX.ChartOrientation = NAVCHARTAXLib.ENavChartAXOrientation.NAVCHARTAX_ORIENTATION_BOW_UP;
            }

            // Drop back to normal don't be trying to pick objects anymore
            this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

            // Close any instructional tooltips
            this.m_ToolTipHelp.Hide(this.m_NavChartAX);
        }

        /// <summary>
        /// Auto Scale button has been pressed so toggle the scale function
        /// </summary>
        private void AutoScale_Click(object sender, EventArgs e)
        {
            // The "on" image comes from the separate Extras resource set, while the "off" image is
            // the designer's original in this control's own resources. Both managers are needed
            // because the toggle can go either way.
            System.Resources.ResourceManager resources2 = new System.Resources.ResourceManager("Ixmebex.UIControls.Extras", System.Reflection.Assembly.GetExecutingAssembly());
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavChartControl));

            // m_bAutoScaleOn is the only record of the auto scale state. The chart is not asked
            // for it, so this flag and the button image must change together.
            if (m_bAutoScaleOn)
            {
                this.m_bAutoScaleOn = false;
                // Turning auto scale off leaves the current range in place. The image reverts, and
                // SetObjectPosition stops rescaling.
                this.AutoScale.Image = ((System.Drawing.Image)(resources.GetObject("AutoScale.Image")));

            }
            else
            {
                // The flag is set before rescaling. From then on, every SetObjectPosition call
                // rescales the chart as well.
                this.m_bAutoScaleOn = true;
                // Auto scale if required
                this.m_NavChartAX.AutoScaleNow();


                // AutoScaleNow changes the chart's range, so the pad is updated from the chart
                // here. Without this the slider would show the old range, and the next slider
                // release would push that old range back to the chart.
                this.m_SliderPad.SliderRange = this.m_NavChartAX.RadarRange;

                // Button colour to show the state changed
                this.AutoScale.Image = ((System.Drawing.Image)(resources2.GetObject("AutoOnPlaceholder.Image")));
            }

            // Drop back to normal don't be trying to pick objects anymore
            this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

            // Close any instructional tooltips
            this.m_ToolTipHelp.Hide(this.m_NavChartAX);
        }

        /// <summary>
        /// Centre on object button has been pressed, so activate that facility
        /// </summary>
        private void CentreObject_Click(object sender, EventArgs e)
        {
            // This button toggles: a click while already in centre-object mode falls to the else
            // branch and cancels the mode.
            if (this.m_NavChartAX.InteractionMode != NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_CENTRE_OBJECT)
            {
                // Set the interaction mode to one where anything we click on will be centred in the display
                this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_CENTRE_OBJECT;

                // Retrieve the mouse pointer location in an upper left corner relative basis.
                Point originPt = new Point(0, 0);
                // This gets the chart's top left corner in screen coordinates. It is used to turn
                // the screen mouse position into chart client coordinates.
                Point screenPT = this.m_NavChartAX.PointToScreen(originPt);


                // Convert to screen cords for displaying the tooltip
                Point curPos = Control.MousePosition;
                // ToolTip.Show takes a point relative to the window it is given, so the screen
                // origin is subtracted. For example, a chart origin at (100, 50) and a mouse at
                // (300, 200) put the tooltip at (200, 150) inside the chart, which is beside the
                // pointer.
                Point newOffSet3 = new Point(curPos.X - screenPT.X, curPos.Y - screenPT.Y);

                // In this mode we want to show a little pop up help thing
                m_ToolTipHelp.Show("\n\n  Now click the object to  \n  centre the display on.   \n\n", this.m_NavChartAX, newOffSet3);
            }
            else
            {
                // Drop back to normal don't be trying to pick objects anymore
                this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

                // Close any instructional tooltips
                m_ToolTipHelp.Hide(this.m_NavChartAX);
            }
        }

        /// <summary>
        /// Measure button has been pressed so activate that facility
        /// </summary>
        private void Measure_Click(object sender, EventArgs e)
        {
            // This is only filled in the cancel branch, where the default button image is
            // restored.
            System.ComponentModel.ComponentResourceManager resources = null;

            // Measure mode is entered only when it is not already active and no measurement line
            // is showing. Otherwise the click removes the line and leaves the mode, so the button
            // works as start, then cancel.
            if ((this.m_NavChartAX.InteractionMode != NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_MEASURE)
                && !m_NavChartAX.MeasurementLineVisible)
            {
                // Set the interaction mode to one where a measurement line can be drawn
                this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_MEASURE;

                // Retrieve the mouse pointer location in an upper left corner relative basis.
                Point originPt = new Point(0, 0);
                // Same conversion as in CentreObject_Click: the tooltip offset is the mouse
                // position relative to the chart's top left corner on screen.
                Point screenPT = this.m_NavChartAX.PointToScreen(originPt);

                // Convert to screen cords for displaying the tooltip
                Point curPos = Control.MousePosition;
                Point newOffSet3 = new Point(curPos.X - screenPT.X, curPos.Y - screenPT.Y);

                // In this mode we want to show a little pop up help thing
                m_ToolTipHelp.Show("\n\n  Now click and drag measurement\n    line between two objects.   \n\n", this.m_NavChartAX, newOffSet3);
            }
            else
            {
                // Close the visible measurement line
                this.m_NavChartAX.MeasurementLineVisible = false;

                // Drop back to normal don't be trying to pick objects anymore
                this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

                // Close any instructional tooltips
                m_ToolTipHelp.Hide(this.m_NavChartAX);

                // Change the display button back to appropriate state
                resources = new System.ComponentModel.ComponentResourceManager(typeof(NavChartControl));
                // This restores the designer image that m_NavChartAX_LineAdded swapped for the
                // cancel image.
                this.Measure.Image = ((System.Drawing.Image)(resources.GetObject("Measure.Image")));

                // This text must match the designer's ToolTipText so the button reads the same as
                // at start-up.
                this.Measure.ToolTipText = "Measure between Objects";
            }
        }

        /// <summary>
        /// If we are in any mode and left mouse is pressed we need to cancel the key modes
        /// to clearly indicate we are finished with the mode.
        /// </summary>
        private void m_NavChartAX_LeftButtonDown(object sender, AxNAVCHARTAXLib._DNavChartAXEvents_LeftButtonDownEvent e)
        {
            // Drop back to normal don't be trying to pick objects anymore
            this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

            // Close any instructional tooltips
            this.m_ToolTipHelp.Hide(this.m_NavChartAX);

        }



        /// <summary>
        /// This is called when in any mode, the user has completed their operation so 
        /// it is reset to normal mode
        /// </summary>
        private void m_NavChartAX_LeftButtonUp(object sender, AxNAVCHARTAXLib._DNavChartAXEvents_LeftButtonUpEvent e)
        {
            // Drop back to normal don't be trying to pick objects anymore
            this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

            // Close any instructional tooltips
            this.m_ToolTipHelp.Hide(this.m_NavChartAX);
        }

        /// <summary>
        /// Make sure we have dropped out of the measurement mode
        /// </summary>
        private void m_NavChartAX_LineAdded(object sender, AxNAVCHARTAXLib._DNavChartAXEvents_LineAddedEvent e)
        {
            // The cancel image lives in the Extras resource set, not in this control's designer
            // resources.
            System.Resources.ResourceManager resources2 = null;

            // Drop back to normal don't be trying to pick objects anymore
            this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

            // Close any instructional tooltips
            this.m_ToolTipHelp.Hide(this.m_NavChartAX);

            // Change the display button back to appropriate state
            resources2 = new System.Resources.ResourceManager("Ixmebex.UIControls.Extras", System.Reflection.Assembly.GetExecutingAssembly());
            // Once a line exists, the Measure button becomes a remove button. Measure_Click sees
            // MeasurementLineVisible and takes its cancel branch.
            this.Measure.Image = ((System.Drawing.Image)(resources2.GetObject("MeasureCancel.Image")));

            // This text and the image above are put back by the cancel branch of Measure_Click.
            this.Measure.ToolTipText = "Remove Measurement Line";
        }

        /// <summary>
        /// If we are in any mode and right mouse is pressed we need to cancel the key modes
        /// to clearly indicate we are finished with the mode.
        /// </summary>
        private void m_NavChartAX_RightClickOnCentreObject(object sender, AxNAVCHARTAXLib._DNavChartAXEvents_RightClickOnCentreObjectEvent e)
        {
            // Drop back to normal don't be trying to pick objects anymore
            this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

            // Close any instructional tooltips
            this.m_ToolTipHelp.Hide(this.m_NavChartAX);

        }

        /// <summary>
        /// If we are in any mode and right mouse is pressed we need to cancel the key modes
        /// to clearly indicate we are finished with the mode.
        /// </summary>
        private void m_NavChartAX_RightClickOnInfoText(object sender, AxNAVCHARTAXLib._DNavChartAXEvents_RightClickOnInfoTextEvent e)
        {
            // Drop back to normal don't be trying to pick objects anymore
            this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

            // Close any instructional tooltips
            this.m_ToolTipHelp.Hide(this.m_NavChartAX);
        }

        /// <summary>
        /// If we are in any mode and right mouse is pressed we need to cancel the key modes
        /// to clearly indicate we are finished with the mode.
        /// </summary>
        private void m_NavChartAX_RightClickOnNonCentreObject(object sender, AxNAVCHARTAXLib._DNavChartAXEvents_RightClickOnNonCentreObjectEvent e)
        {
            // Drop back to normal don't be trying to pick objects anymore
            this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

            // Close any instructional tooltips
            this.m_ToolTipHelp.Hide(this.m_NavChartAX);

        }

        /// <summary>
        /// If we are in any mode and right mouse is pressed we need to cancel the key modes
        /// to clearly indicate we are finished with the mode.
        /// </summary>
        private void m_NavChartAX_RightClickOnRadar(object sender, AxNAVCHARTAXLib._DNavChartAXEvents_RightClickOnRadarEvent e)
        {
            // Drop back to normal don't be trying to pick objects anymore
            this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

            // Close any instructional tooltips
            this.m_ToolTipHelp.Hide(this.m_NavChartAX);

        }

        /// <summary>
        /// The chart has been recentred, so drop back out of the centre on object mode
        /// </summary>
        private void m_NavChartAX_ChartRecentred(object sender, System.EventArgs e)
        {

            // Drop back to normal don't be trying to pick objects anymore
            this.m_NavChartAX.InteractionMode = NAVCHARTAXLib.ENavChartAXControlInteraction.NAVCHARTAX_INTERACTION_NONE;

            // Close any instructional tooltips
            this.m_ToolTipHelp.Hide(this.m_NavChartAX);
        }

        /// <summary>
        /// Right-click Radar Menu
        /// Custom menu to include WayPoints functionality
        /// </summary>
        private void m_NavChartAX_AddWayPoint(object sender, AxNAVCHARTAXLib._DNavChartAXEvents_AddWayPointEvent e)
        {
            // Event handled by Parent View.
        }

        /// <summary>
        /// Method to change the squareness of the sliderpad.
        /// </summary>
        private void m_SliderPad_Resize(object sender, System.EventArgs e)
        {
            // Simple redraw...
            this.m_SliderPad.Invalidate();
        }

        #region Accessor/Mutator Methods
        
        /// <summary>
        /// Get or set the radar range
        /// </summary>
        public double RadarRange
        {
            // The chart is the source of truth for the range, and the pad only mirrors it.
            get
            {
                return m_NavChartAX.RadarRange;
            }
            set
            {
                // Setting the range here writes the chart first, then the pad, so the two agree.
                // Setting only the chart would leave the slider showing a stale range.
                this.m_NavChartAX.RadarRange = value;
                this.m_SliderPad.SliderRange = value;
            }
        }

        /// <summary>
        /// Get or set the display units to be used for the chart
        /// </summary>
        public int DisplayUnits
        {
            get
            {
                return m_NavChartAX.DisplayUnits;
            }

            set
            {
                // Units are copied to the pad for the same reason as RadarRange: the slider label
                // must use the chart's units.
                this.m_NavChartAX.DisplayUnits = value;
                this.m_SliderPad.SliderRangeUnits = value;
            }
        }

        /// <summary>
        /// The perimeter grid type to display
        /// </summary>
        public int GridType
        {
            set
            {
                this.m_NavChartAX.GridType = value;
            }
            get
            {
                return this.m_NavChartAX.GridType;
            }
        }


        /// <summary>
        /// Boolean indicating whether the range lines are visible or not
        /// </summary>
        public bool RangeLinesVisible
        {
            get
            {
                return m_NavChartAX.RangeLinesVisible;
            }
            set
            {
                this.m_NavChartAX.RangeLinesVisible = value;
            }
        }

        /// <summary>
        /// Boolean indicating whether the way points are visible or not
        /// </summary>
        public bool WayPointsVisible
        {
            get
            {
                return m_NavChartAX.WayPointsVisible;
            }
            set
            {
                this.m_NavChartAX.WayPointsVisible = value;
            }
        }

        /// <summary>
        /// Boolean indicating whether the fix points are visible or not
        /// </summary>
        public bool FixPointsVisible
        {
            get
            {
                return m_NavChartAX.FixPointsVisible;
            }
            set
            {
                this.m_NavChartAX.FixPointsVisible = value;
            }
        }

        /// <summary>
        /// Boolean indicating whether the error ellipses are visible or not
        /// </summary>
        public bool ErrorEllipsesVisible
        {
            get
            {
                return m_NavChartAX.ErrorEllipsesVisible;
            }
            set
            {
                this.m_NavChartAX.ErrorEllipsesVisible = value;
            }
        }

        /// <summary>
        /// Boolean indicating whether the offsets are visible or not
        /// </summary>
        public bool OffsetsVisible
        {
            get
            {
                return m_NavChartAX.OffsetsVisible;
            }
            set
            {
                this.m_NavChartAX.OffsetsVisible = value;
            }
        }

        /// <summary>
        /// Boolean indicating whether the watch circles are visible or not
        /// </summary>
        public bool WatchCirclesVisible
        {
            get
            {
                return m_NavChartAX.WatchCirclesVisible;
            }
            set
            {
                this.m_NavChartAX.WatchCirclesVisible = value;
            }
        }

        /// <summary>
        /// Boolean indicating whether the way lines are visible or not
        /// </summary>
        public bool WayLinesVisible
        {
            get
            {
                return m_NavChartAX.WayLinesVisible;
            }
            set
            {
                this.m_NavChartAX.WayLinesVisible = value;
            }
        }

        /// <summary>
        /// The scale factor for processing radial or prescaled CEP errors to the chart
        /// </summary>
        public double ErrorEllipseScaleFactor
        {
            get
            {
                return m_NavChartAX.ErrorEllipseScaleFactor;
            }
            set
            {
                this.m_NavChartAX.ErrorEllipseScaleFactor = value;
            }
        }

        /// <summary>
        /// Boolean indicating whether the display is in a diagnostic mode or not
        /// </summary>
        public bool DiagnosticMode
        {
            get
            {
                return m_NavChartAX.DiagnosticMode;
            }
            set
            {
                this.m_NavChartAX.DiagnosticMode = value;
            }
        }

        /// <summary>
        /// The colour to be using for all attached shape graphics
        /// </summary>
        public System.Drawing.Color RadarShapesColour
        {
            get
            {
                int colour;
                colour = m_NavChartAX.RadarShapesColour;
                // The chart stores colour as red in the low byte, green in the next byte and blue
                // in the third. Alpha is always forced to 0xFF, so any transparency given to the
                // setter is lost on the way back.
                return System.Drawing.Color.FromArgb(0xFF, (byte)(colour & 0xFF), (byte)((colour >> 8) & 0xFF), (byte)((colour >> 16) & 0xFF));
            }
            set
            {
                // This packs red, green and blue as R + G*256 + B*65536, and alpha is dropped. For
                // example, (R 10, G 20, B 30) gives 10 + 5120 + 1966080 = 1971210.
                this.m_NavChartAX.RadarShapesColour = (value.R + value.G * 256 + value.B * 256 * 256);
            }
        }

        /// <summary>
        /// Flag indicating whether the shape display is to be overridden with a single colour or not
        /// </summary>
        public bool UseSingleShapeColour
        {
            get
            {
                return m_NavChartAX.UseSingleShapeColour;
            }

            set
            {
                this.m_NavChartAX.UseSingleShapeColour = value;
            }
        }

        /// <summary>
        /// Property to allow us to control how transparent the information test is displayed.
        /// Allowing it to disappear totally when not required, thus giving us a clearer
        /// display that will help with sunlight visibility.
        /// </summary>
        public Double InfoTextTransparency
        {
            get
            {
                return this.m_NavChartAX.InfoTextTransparency;
            }

            set
            {
                this.m_NavChartAX.InfoTextTransparency = value;
            }
        }

        /// <summary>
        /// Flag to indicate the visibility of the top right info text item
        /// </summary>
        public bool InfoTextTopRightVisible
        {
            get
            {
                return m_NavChartAX.InfoTextTopRightVisible;
            }
            set
            {
                this.m_NavChartAX.InfoTextTopRightVisible = value;
            }
        }

        /// <summary>
        /// Flag to indicate the visibility of the top lett info text item
        /// </summary>
        public bool InfoTextTopLeftVisible
        {
            get
            {
                return m_NavChartAX.InfoTextTopLeftVisible;
            }
            set
            {
                this.m_NavChartAX.InfoTextTopLeftVisible = value;
            }
        }

        /// <summary>
        /// Flag to indicate the visibility of the bottom right info text item
        /// </summary>
        public bool InfoTextBottomRightVisible
        {
            get
            {
                return m_NavChartAX.InfoTextBottomRightVisible;
            }
            set
            {
                this.m_NavChartAX.InfoTextBottomRightVisible = value;
            }
        }

        /// <summary>
        /// Flag to indicate the visibility of the bottom left info text item
        /// </summary>
        public bool InfoTextBottomLeftVisible
        {
            get
            {
                return m_NavChartAX.InfoTextBottomLeftVisible;
            }
            set
            {
                this.m_NavChartAX.InfoTextBottomLeftVisible = value;
            }
        }

        /// <summary>
        /// Colour to display the each of the text labels and values
        /// </summary>
        public System.Drawing.Color InfoTextTopRightColour
        {
            get
            {
                int colour;
                colour = m_NavChartAX.InfoTextTopRightColour;
                // Same unpacking as RadarShapesColour: red is the low byte and alpha is always
                // opaque.
                return System.Drawing.Color.FromArgb(0xFF, (byte)(colour & 0xFF), (byte)((colour >> 8) & 0xFF), (byte)((colour >> 16) & 0xFF));
            }
            set
            {
                // Same packing as RadarShapesColour: R + G*256 + B*65536, with alpha dropped.
                this.m_NavChartAX.InfoTextTopRightColour = (value.R + value.G * 256 + value.B * 256 * 256);
            }
        }

        /// <summary>
        /// Colour to display the each of the text labels and values
        /// </summary>
        public System.Drawing.Color InfoTextTopLeftColour
        {
            get
            {
                int colour;
                colour = m_NavChartAX.InfoTextTopLeftColour;
                // Red is the low byte, and the returned alpha is always 0xFF.
                return System.Drawing.Color.FromArgb(0xFF, (byte)(colour & 0xFF), (byte)((colour >> 8) & 0xFF), (byte)((colour >> 16) & 0xFF));
            }
            set
            {
                // This packs as R + G*256 + B*65536 with alpha dropped. White (255, 255, 255)
                // gives 16777215.
                this.m_NavChartAX.InfoTextTopLeftColour = (value.R + value.G * 256 + value.B * 256 * 256);
            }
        }

        /// <summary>
        /// Colour to display the each of the text labels and values
        /// </summary>
        public System.Drawing.Color InfoTextBottomRightColour
        {
            get
            {
                int colour;
                colour = m_NavChartAX.InfoTextBottomRightColour;
                // Red is the low byte, and the returned alpha is always 0xFF.
                return System.Drawing.Color.FromArgb(0xFF, (byte)(colour & 0xFF), (byte)((colour >> 8) & 0xFF), (byte)((colour >> 16) & 0xFF));
            }
            set
            {
                // This packs as R + G*256 + B*65536 with alpha dropped.
                this.m_NavChartAX.InfoTextBottomRightColour = (value.R + value.G * 256 + value.B * 256 * 256);
            }
        }

        /// <summary>
        /// Colour to display the each of the text labels and values
        /// </summary>
        public System.Drawing.Color InfoTextBottomLeftColour
        {
            get
            {
                int colour;
                colour = m_NavChartAX.InfoTextBottomLeftColour;
                // Red is the low byte, and the returned alpha is always 0xFF.
                return System.Drawing.Color.FromArgb(0xFF, (byte)(colour & 0xFF), (byte)((colour >> 8) & 0xFF), (byte)((colour >> 16) & 0xFF));
            }
            set
            {
                // This packs as R + G*256 + B*65536 with alpha dropped.
                this.m_NavChartAX.InfoTextBottomLeftColour = (value.R + value.G * 256 + value.B * 256 * 256);
            }
        }

        public string InfoTextTopRightLabel
        {
            get
            {
                return m_NavChartAX.InfoTextTopRightLabel;
            }
            set
            {
                this.m_NavChartAX.InfoTextTopRightLabel = value;
            }
        }

        public string InfoTextTopLeftLabel
        {
            get
            {
                return m_NavChartAX.InfoTextTopLeftLabel;
            }
            set
            {
                this.m_NavChartAX.InfoTextTopLeftLabel = value;
            }
        }

        public string InfoTextBottomRightLabel
        {
            get
            {
                return m_NavChartAX.InfoTextBottomRightLabel;
            }
            set
            {
                this.m_NavChartAX.InfoTextBottomRightLabel = value;
            }
        }

        public string InfoTextBottomLeftLabel
        {
            get
            {
                return m_NavChartAX.InfoTextBottomLeftLabel;
            }
            set
            {
                this.m_NavChartAX.InfoTextBottomLeftLabel = value;
            }
        }

        public string InfoTextTopRightValue
        {
            get
            {
                return m_NavChartAX.InfoTextTopRightValue;
            }
            set
            {
                this.m_NavChartAX.InfoTextTopRightValue = value;
            }
        }

        public string InfoTextTopLeftValue
        {
            get
            {
                return m_NavChartAX.InfoTextTopLeftValue;
            }
            set
            {
                this.m_NavChartAX.InfoTextTopLeftValue = value;
            }
        }

        public string InfoTextBottomRightValue
        {
            get
            {
                return m_NavChartAX.InfoTextBottomRightValue;
            }
            set
            {
                this.m_NavChartAX.InfoTextBottomRightValue = value;
            }
        }

        public string InfoTextBottomLeftValue
        {
            get
            {
                return m_NavChartAX.InfoTextBottomLeftValue;
            }
            set
            {
                this.m_NavChartAX.InfoTextBottomLeftValue = value;
            }
        }

        /// <summary>
        /// Passes straight through to the chart. The bool result comes from the chart unchanged.
        /// </summary>
        public bool AddObject(int nUID, int nParentUID, int nType, string sName, double dPositionX, double dPositionY)
        {
            return m_NavChartAX.AddObject(nUID, nParentUID, nType, sName, dPositionX, dPositionY);
        }

        public bool RemoveObject(int nUID)
        {
            return m_NavChartAX.RemoveObject(nUID);
        }

        public bool RemoveAllObjects()
        {
            return m_NavChartAX.RemoveAllObjects();
        }

        /// <summary>
        /// Method to retrieve the object type for a UID
        /// </summary>
        public bool GetObjectType(int nUID, ref int pType)
        {
            // pType is written by the chart. The return value says whether the lookup for nUID
            // succeeded.
            return m_NavChartAX.GetObjectType(nUID, ref pType);
        }

        public bool SetObjectMoveable(int nUID, bool pMovable)
        {
            return m_NavChartAX.SetObjectMoveable(nUID, pMovable);
        }

        public bool GetObjectMoveable(int nUID, ref bool pMovable)
        {
            return m_NavChartAX.GetObjectMoveable(nUID, ref pMovable);
        }

        public bool SetObjectShape(int nUID, string szShapePathName)
        {
            return m_NavChartAX.SetObjectShape(nUID, szShapePathName);
        }

        public bool SetObjectWatchCircleVisible(int nUID, bool bVisible)
        {
            return m_NavChartAX.SetObjectWatchCircleVisible(nUID, bVisible);
        }

        public bool GetObjectWatchCircleVisible(int nUID, ref bool pVisible)
        {
            return m_NavChartAX.GetObjectWatchCircleVisible(nUID, ref pVisible);
        }

        public bool SetObjectWatchCircleAttributes(int nUID, double dRadius, int nColour, int nLineStyle)
        {
            // nColour is passed as an int without conversion, unlike the Color properties above,
            // so callers must pack it themselves.
            return m_NavChartAX.SetObjectWatchCircleAttributes(nUID, dRadius, nColour, nLineStyle);
        }

        public bool GetObjectWatchCircleAttributes(int nUID, ref double pdRadius, ref int pnColour, ref int pnLineStyle)
        {
            return m_NavChartAX.GetObjectWatchCircleAttributes(nUID, ref pdRadius, ref pnColour, ref pnLineStyle);
        }

        public bool SetObjectShapeVisible(int nUID, bool bVisible)
        {
            return m_NavChartAX.SetObjectShapeVisible(nUID, bVisible);
        }

        public bool GetObjectShapeVisible(int nUID, ref bool pVisible)
        {
            return m_NavChartAX.GetObjectShapeVisible(nUID, ref pVisible);
        }

        public bool SetObjectNameVisible(int nUID, bool bVisible)
        {
            return m_NavChartAX.SetObjectNameVisible(nUID, bVisible);
        }

        public bool GetObjectNameVisible(int nUID, ref bool pVisible)
        {
            return m_NavChartAX.GetObjectNameVisible(nUID, ref pVisible);
        }

        public bool SetObjectName(int nUID, string sName)
        {
            return m_NavChartAX.SetObjectName(nUID, sName);
        }

        public bool GetObjectName(int nUID, ref string psName)
        {
            return m_NavChartAX.GetObjectName(nUID, ref psName);
        }

        public bool SetObjectErrorEllipseVisible(int nUID, bool bVisible)
        {
            return m_NavChartAX.SetObjectErrorEllipseVisible(nUID, bVisible);
        }

        public bool GetObjectErrorEllipseVisible(int nUID, ref bool pVisible)
        {
            return m_NavChartAX.GetObjectErrorEllipseVisible(nUID, ref pVisible);
        }

        public bool SetObjectErrorEllipseAttributes(int nUID, double dTheta, double dMinor, double dMajor)
        {
            return m_NavChartAX.SetObjectErrorEllipseAttributes(nUID, dTheta, dMinor, dMajor);
        }

        public bool GetObjectErrorEllipseAttributes(int nUID, ref double pdTheta, ref double pdMinor, ref double pdMajor)
        {
            return m_NavChartAX.GetObjectErrorEllipseAttributes(nUID, ref pdTheta, ref pdMinor, ref pdMajor);
        }



        public bool SetObjectPosition(int nUID, double dPositionX, double dPositionY)
        {
            // The position is written before any rescale, so AutoScaleNow sees the new position.
            bool retVal = m_NavChartAX.SetObjectPosition(nUID, dPositionX, dPositionY);

            // Update the slider if we are Auto Scaling
            if (m_bAutoScaleOn)
            {
                // Auto scale if required
                this.m_NavChartAX.AutoScaleNow();

                // Update the Sliderpad
                double range = m_NavChartAX.RadarRange;

                // And update the sliderpad
                this.m_SliderPad.SliderRange = range;
            }

            // The result reflects only the position write. The rescale does not affect it.
            return retVal;
        }

        public bool GetObjectPosition(int nUID, ref double pnPositionX, ref double pnPositionY)
        {
            return m_NavChartAX.GetObjectPosition(nUID, ref pnPositionX, ref pnPositionY);
        }


        /// <summary>
        /// Method to determine whether an object has had at least one valid position input
        /// </summary>
        public bool IsObjectPositionValid(int nUID)
        {
            // True once the object has had at least one position, as reported by the chart.
            return m_NavChartAX.IsObjectPositionValid(nUID);
        }


        public bool SetObjectCRPtoCentre(int nUID, double dOffsetX, double dOffsetY)
        {
            return m_NavChartAX.SetObjectCRPtoCentre(nUID, dOffsetX, dOffsetY);
        }

        public bool GetObjectCRPtoCentre(int nUID, ref double pnOffsetX, ref double pnOffsetY)
        {
            return m_NavChartAX.GetObjectCRPtoCentre(nUID, ref pnOffsetX, ref pnOffsetY);
        }


        public bool SetObjectSnailTrailFading(int nUID, bool bFade)
        {
            return m_NavChartAX.SetObjectSnailTrailFading(nUID, bFade);
        }

        public bool GetObjectSnailTrailFading(int nUID, ref bool pFading)
        {
            return m_NavChartAX.GetObjectSnailTrailFading(nUID, ref pFading);
        }


        public bool SetObjectSnailTrailVisible(int nUID, bool bVisible)
        {
            return m_NavChartAX.SetObjectSnailTrailVisible(nUID, bVisible);
        }

        public bool GetObjectSnailTrailVisible(int nUID, ref bool pVisible)
        {
            return m_NavChartAX.GetObjectSnailTrailVisible(nUID, ref pVisible);
        }


        public bool ResetSnailTrails()
        {
            return m_NavChartAX.ResetSnailTrails();
        }


        public bool SetObjectCourseMadeGoodVisible(int nUID, bool bVisible)
        {
            return m_NavChartAX.SetObjectCourseMadeGoodVisible(nUID, bVisible);
        }

        public bool GetObjectCourseMadeGoodVisible(int nUID, ref bool pVisible)
        {
            return m_NavChartAX.GetObjectCourseMadeGoodVisible(nUID, ref pVisible);
        }


        public bool SetObjectCourseMadeGoodValid(int nUID, bool bValid)
        {
            return m_NavChartAX.SetObjectCourseMadeGoodValid(nUID, bValid);
        }

        public bool GetObjectCourseMadeGoodValid(int nUID, ref bool pValid)
        {
            return m_NavChartAX.GetObjectCourseMadeGoodValid(nUID, ref pValid);
        }


        public bool SetObjectCourseMadeGood(int nUID, double dCourse)
        {
            return m_NavChartAX.SetObjectCourseMadeGood(nUID, dCourse);
        }

        public bool GetObjectCourseMadeGood(int nUID, ref double pCourse)
        {
            return m_NavChartAX.GetObjectCourseMadeGood(nUID, ref pCourse);
        }




        public bool SetObjectHeadingValid(int nUID, bool bValid)
        {
            return m_NavChartAX.SetObjectHeadingValid(nUID, bValid);
        }

        public bool GetObjectHeadingValid(int nUID, ref bool pValid)
        {
            return m_NavChartAX.GetObjectHeadingValid(nUID, ref pValid);
        }

        public bool SetObjectHeadingVisible(int nUID, bool bVisible)
        {
            return m_NavChartAX.SetObjectHeadingVisible(nUID, bVisible);
        }

        public bool GetObjectHeadingVisible(int nUID, ref bool pVisible)
        {
            return m_NavChartAX.GetObjectHeadingVisible(nUID, ref pVisible);
        }


        public bool SetObjectHeading(int nUID, double dHeading)
        {
            return m_NavChartAX.SetObjectHeading(nUID, dHeading);
        }

        public bool GetObjectHeading(int nUID, ref double pHeading)
        {
            return m_NavChartAX.GetObjectHeading(nUID, ref pHeading);
        }

        public bool SetObjectPositionHistory(int nUID, int nHistoryIndex, double dHistoryPositionX, double dHistoryPositionY)
        {
            // nHistoryIndex selects one slot in the object's position history, whose length is set
            // with SetObjectPositionHistoryLength.
            return m_NavChartAX.SetObjectPositionHistory(nUID, nHistoryIndex, dHistoryPositionX, dHistoryPositionY);
        }

        public bool GetObjectPositionHistory(int nUID, int nHistoryIndex, ref double pdHistoryPositionX, ref double pdHistoryPositionY)
        {
            return m_NavChartAX.GetObjectPositionHistory(nUID, nHistoryIndex, ref pdHistoryPositionX, ref pdHistoryPositionY);
        }

        public bool GetObjectPositionHistoryLength(int nUID, ref int pnLength)
        {
            return m_NavChartAX.GetObjectPositionHistoryLength(nUID, ref pnLength);
        }

        public bool SetObjectPositionHistoryLength(int nUID, int nLength)
        {
            return m_NavChartAX.SetObjectPositionHistoryLength(nUID, nLength);
        }


        public bool AddRangeLine(int nUID, int nObjectSourceUID, int nObjectDestUID, int nColour)
        {
            // The line joins two existing objects by their UIDs. nUID names the line itself and is
            // what RemoveRangeLine and the other range line methods take.
            return m_NavChartAX.AddRangeLine(nUID, nObjectSourceUID, nObjectDestUID, nColour);
        }

        public bool RemoveRangeLine(int nUID)
        {
            return m_NavChartAX.RemoveRangeLine(nUID);
        }

        public bool RemoveAllRangeLines()
        {
            return m_NavChartAX.RemoveAllRangeLines();
        }


        public bool SetRangeLineVisible(int nUID, bool bVisible)
        {
            return m_NavChartAX.SetRangeLineVisible(nUID, bVisible);
        }

        public bool GetRangeLineVisible(int nUID, ref bool pnVisible)
        {
            return m_NavChartAX.GetRangeLineVisible(nUID, ref pnVisible);
        }

        /// <summary>
        /// nColour is a raw packed int, passed through unchanged.
        /// </summary>
        public bool SetRangeLineColour(int nUID, int nColour)
        {
            return m_NavChartAX.SetRangeLineColour(nUID, nColour);
        }

        public bool GetRangeLineColour(int nUID, ref int pnColour)
        {
            return m_NavChartAX.GetRangeLineColour(nUID, ref pnColour);
        }

        public bool AddWayLine(int nUID, int nObjectSourceUID, int nObjectDestUID, int nColour, int nStyle)
        {
            // Same UID pattern as AddRangeLine, plus a line style.
            return m_NavChartAX.AddWayLine(nUID, nObjectSourceUID, nObjectDestUID, nColour, nStyle);
        }

        public bool RemoveWayLine(int nUID)
        {
            return m_NavChartAX.RemoveWayLine(nUID);
        }

        public bool RemoveAllWayLines()
        {
            return m_NavChartAX.RemoveAllWayLines();
        }

        public int HitTestScreen(int nScreenCoordX, int nScreenCoordY)
        {
            // Takes screen coordinates and returns the chart's int result unchanged.
            return m_NavChartAX.HitTestScreen(nScreenCoordX, nScreenCoordY);
        }

        public void Redraw()
        {
            // Redraw asks the chart to update its secondary surface. Nothing on this control
            // itself is invalidated.
            m_NavChartAX.UpdateSecondarySurface();
        }
        #endregion
    }
}
