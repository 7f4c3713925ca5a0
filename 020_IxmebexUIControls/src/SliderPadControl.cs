/*
 * Draws a WinForms slider whose position in [0, 1] maps logarithmically to a range in metres, from
 * 1,000,000 at the top (position 0) down to 1 at the bottom (position 1), and lets the user drag
 * it with the left mouse button. SliderPosition and SliderRange both write m_dSliderPosition and
 * call UpdateSliderRange, which caches the formatted range text and its unit string for the Paint
 * handler to draw. The mouse handlers set the active and hover flags that pick colours. They also
 * notify delegates registered through SubscribeToMouseSliderEvents, passing either the new
 * position after a drag or the raw wheel delta. The button, guide line and range text are drawn
 * only in the vertical layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace Ixmebex.UIControls
{
    public partial class SliderPadControl : UserControl
    {
        /// <summary>
        /// Handlers receive args carrying the new SliderPosition after a drag, or only WheelDelta
        /// after a wheel turn; the other member keeps whatever default SliderPositionEventArgs
        /// gives it.
        /// </summary>
        public delegate void SliderPositionEventHandler(object sender, SliderPositionEventArgs e);

        // Status and operating controls.
        private bool m_bEnabled = false;
        /// <summary>
        /// Set by a left-button drag in the mouse-move handler and cleared on any mouse up; Paint
        /// uses it to switch the range text and label to the active colour.
        /// </summary>
        private bool m_bActive;                     // When user is active and has the mouse captured.
        /// <summary>
        /// Toggled by MouseEnter and MouseLeave; when false, Paint outlines the button in the
        /// inactive colour even during a drag.
        /// </summary>
        private bool m_bHovered;                    // When user has mouse hovering above the control.

        // Positional and visual elements.
        private double m_dSliderPosition;           // Slider position, [0 .. 1] where 0 = top and 1 = bottom.
        /// <summary>
        /// Switches the track geometry, the mouse-to-position mapping and the bar fill; the button,
        /// guide line and text are painted only when this is false.
        /// </summary>
        private bool m_bHorizontal;                 // Slider is horizontal or vertical.
        /// <summary>
        /// Besides sizing the button itself, this sets the track's end margins in
        /// GetSliderTrackRectangle and the height of the range text boxes above the button.
        /// </summary>
        private Size m_ButtonSize;
        /// <summary>
        /// Thickness of the track across its length, and also the diameter of the round caps drawn
        /// at the ends of the fill.
        /// </summary>
        private int m_nSliderBarWidth;

        /// <summary>
        /// Multicast delegate built with Delegate.Combine; it is null until the first subscription,
        /// which is why both places that raise it check for null first.
        /// </summary>
        private SliderPositionEventHandler m_SliderEvent;

        // Colours
        private Color m_BarColour;
        /// <summary>
        /// Outline and label colour when the pointer is not over the control, and always the colour
        /// of the guide line.
        /// </summary>
        private Color m_ButtonColourInActive;
        /// <summary>
        /// Outline colour while hovered, and the text colour for the label and range number while
        /// dragging.
        /// </summary>
        private Color m_ButtonColourActive;

        // Label.
        private string m_SliderLabel;
        /// <summary>
        /// Used for the label only while the pointer hovers and no drag is in progress.
        /// </summary>
        private Color m_SliderLabelColour;
        /// <summary>
        /// Unlike the range fonts, this has no fallback to the control's Font, so a non-empty
        /// SliderLabel is drawn with whatever is stored here.
        /// </summary>
        private Font m_SliderLabelFont;

        // Range.
        private bool m_bSliderRangeVisible;
        /// <summary>
        /// Number drawn above the button; it stays null until UpdateSliderRange first runs, which
        /// the constructor does.
        /// </summary>
        private string m_SliderRange;               // The displayed value of the range
        private int m_nSliderRangeUnits;            // Given in unit (0 = feet, 1 = kilometers, 2 = meters, 3 = nautical miles)
        /// <summary>
        /// Colour of the range number and unit while not dragging.
        /// </summary>
        private Color m_SliderRangeColour;
        /// <summary>
        /// Null means the control's Font is used for the number.
        /// </summary>
        private Font m_SliderRangeFont;
        /// <summary>
        /// Null means the control's Font is used for the unit string.
        /// </summary>
        private Font m_SliderRangeUnitsFont;

        // Slider Border
        private bool m_bSliderBorderVisible;        // Border is visible?
        /// <summary>
        /// Drawn with a 3-pixel pen around the client area when SliderBorderVisible is true.
        /// </summary>
        private Color m_SliderBorderColour;         // Border Colour

        // Units displayed on the slider 
        private string m_sDisplayedUnitsString;      // "ft", "m", "nm", "km"

        /// <summary>
        /// The shown setup code never creates this, so it can stay null; ReleaseComponents checks
        /// for that before disposing it.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Every default is set before the first range update, because UpdateSliderRange reads
        /// m_nSliderRangeUnits and must find it already set to metres.
        /// </summary>
        public SliderPadControl()
        {
            // If any step throws, the partly built control is disposed before the exception is
            // passed on.
            try
            {
                // Control setup.
                InitializeComponent();

                // Double buffering keeps the repeated Invalidate and Refresh calls during a drag
                // from flickering.
                this.DoubleBuffered = true;
                
                // State variables.
                m_dSliderPosition = 0.0; 
                m_SliderEvent = null;
                m_bEnabled = true;
                m_bActive = false;
                m_bHovered = false;

                // Painting.
                m_bHorizontal = false;
                // With these defaults and the 103x289 client size, the track runs from y 52 to y
                // 269 (see GetSliderTrackRectangle).
                m_ButtonSize = new Size(40, 32);
                m_nSliderBarWidth = 13;
                m_BarColour = Color.FromArgb(255, 40, 90, 40);
                m_ButtonColourInActive = Color.FromArgb(255, 50, 160, 50);
                m_ButtonColourActive = Color.FromArgb(255, 60, 220, 60);
                m_SliderLabel = null;
                m_SliderLabelColour = Color.FromArgb(255, 0, 0, 0);
                m_SliderLabelFont = null;
                m_bSliderRangeVisible = false;
                m_SliderRange = null;
                // Metric units, so the first range text is shown in m or km.
                m_nSliderRangeUnits = (int)RangeType.RT_Metres;
                m_SliderRangeColour = Color.FromArgb(255, 0, 255, 0);
                m_SliderRangeFont = null;
                m_SliderRangeUnitsFont = null;
                m_bSliderBorderVisible = true;
                m_SliderBorderColour = Color.FromArgb(255, 0, 64, 0);

                // Set range (Default is 20m)
                SliderPosition = ConvertRangeToSliderPosition(20);
                // ConvertRangeToSliderPosition(20) = (6 - 1.30103) / 6 ≈ 0.78316. The setter above
                // already built the text from 10^(6 - 6 * 0.78316), which equals 20 only up to
                // floating-point error; this call rebuilds the text from exactly 20.
                UpdateSliderRange(20);
            }
            catch
            {
                // Clean up if a problem.
                base.Dispose(true);

                // A bare throw keeps the original stack trace.
                throw;
            }

        }

        /** @brief release the designer components. */
        private void ReleaseComponents()
        {
            // components can be null here (see its field), so the check avoids a null dereference.
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// Clamps the value to [0, 1], stores it, then rebuilds the cached range text from it.
        /// Example: 1.3 is clamped to 1.0, which gives 10^0 = 1 metre.
        /// </summary>
        public double SliderPosition
        {
            get { return m_dSliderPosition; }
            set
            {
                // NaN fails both comparisons and is stored unchanged.
                if (value < 0.0)
                    value = 0.0;
                if (value > 1.0)
                    value = 1.0;

                m_dSliderPosition = value;

                // Update range value.
                double dSliderRange = ConvertSliderPositionToRange(value);
                UpdateSliderRange(dSliderRange);

                // Invalidate control.
                Invalidate();
            }
        }

        /// <summary>
        /// Range in metres. Reading converts the stored position to a range; writing converts the
        /// range to a position.
        /// </summary>
        public double SliderRange
        {
            get
            {
                // Recomputed on each read, so it returns 10^(6 - 6p) rather than the value last
                // assigned. For example, assigning 5,000,000 reads back 1,000,000, because the
                // position was clamped to 0.
                return ConvertSliderPositionToRange(m_dSliderPosition);
            }
            set
            {
                // Zero gives Log10 = -infinity, so the converted position is +infinity and clamps
                // to 1, the 1-metre end.
                if (value < 0.0)
                    value = 0.0;

                // Like SliderPosition, this setter clamps the converted position to 0..1.
                // Negative ranges are raised to 0.
                m_dSliderPosition = Math.Min(1.0, Math.Max(0.0, ConvertRangeToSliderPosition(value)));
                // The cached text comes from the assigned value itself, not from the clamped
                // position, so the two can differ outside 1 to 1,000,000 metres.
                UpdateSliderRange(value);

                // Invalidate control.
                Invalidate();
            }
        }

        /// <summary>
        /// Each appearance setter from here on stores the value and calls Invalidate, so the change
        /// shows at the next paint.
        /// </summary>
        public Color BarColour
        {
            get { return m_BarColour; }
            set
            {
                m_BarColour = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Also changes the track, because GetSliderTrackRectangle centres a bar of this width, and
        /// Paint draws the end caps at this size.
        /// </summary>
        public int BarWidth
        {
            get { return m_nSliderBarWidth; }
            set
            {
                m_nSliderBarWidth = value;
                Invalidate();
            }
        }

        public Color ButtonColourInActive
        {
            get { return m_ButtonColourInActive; }
            set
            {
                m_ButtonColourInActive = value;
                Invalidate();
            }
        }

        public Color ButtonColourActive
        {
            get { return m_ButtonColourActive; }
            set
            {
                m_ButtonColourActive = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Changes the track's length as well as the button, because the track margins are computed
        /// from the button size.
        /// </summary>
        public Size ButtonSize
        {
            get { return m_ButtonSize; }
            set
            {
                m_ButtonSize = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Only the drag handler checks this. Paint draws the same either way, and wheel
        /// notifications are sent regardless.
        /// </summary>
        public bool SliderEnabled
        {
            // The U1 marshalling attributes describe a one-byte boolean and only matter when the
            // accessor is marshalled for interop.
            [return: MarshalAs(UnmanagedType.U1)]
            get{ return m_bEnabled;}

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_bEnabled = value;
                Invalidate();
            }
        }

        public bool Horizontal
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bHorizontal; }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_bHorizontal = value;
                Invalidate();
            }
        }

        public string SliderLabel
        {
            get { return m_SliderLabel; }
            set
            {
                m_SliderLabel = value;
                Invalidate();
            }
        }

        public Color SliderLabelColour
        {
            get { return m_SliderLabelColour; }
            set
            {
                m_SliderLabelColour = value;
                Invalidate();
            }
        }

        public Font SliderLabelFont
        {
            get { return m_SliderLabelFont; }
            set
            {
                m_SliderLabelFont = value;
                Invalidate();
            }
        }

        public bool SliderRangeVisible
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bSliderRangeVisible; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_bSliderRangeVisible = value;
                Invalidate();
            }
        }

        public Color SliderRangeColour
        {
            get { return m_SliderRangeColour; }
            set
            {
                m_SliderRangeColour = value;
                Invalidate();
            }
        }

        public Font SliderRangeFont
        {
            get { return m_SliderRangeFont; }
            set
            {
                m_SliderRangeFont = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Only invalidates. The cached text and unit string are rebuilt in the new units the next
        /// time SliderPosition or SliderRange is set.
        /// </summary>
        public int SliderRangeUnits
        {
            get { return m_nSliderRangeUnits; }
            set
            {
                m_nSliderRangeUnits = value;
                Invalidate();
            }
        }

        public Font SliderRangeUnitsFont
        {
            get { return m_SliderRangeUnitsFont; }
            set
            {
                m_SliderRangeUnitsFont = value;
                Invalidate();
            }
        }

        public bool SliderBorderVisible
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bSliderBorderVisible; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_bSliderBorderVisible = value;
                Invalidate();
            }
        }

        public Color SliderBorderColour
        {
            get { return m_SliderBorderColour; }
            set
            {
                m_SliderBorderColour = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Appends the handler to the invocation list; a handler added twice is called twice.
        /// </summary>
        public void SubscribeToMouseSliderEvents(SliderPositionEventHandler del)
        {
            m_SliderEvent = (SliderPositionEventHandler)Delegate.Combine(m_SliderEvent, del);
        }

        /// <summary>
        /// Delegate.Remove takes out the last matching entry and leaves the list unchanged if the
        /// handler is absent; removing the only handler sets the field back to null.
        /// </summary>
        public void UnSubscribeToMouseSliderEvents(SliderPositionEventHandler del)
        {
            m_SliderEvent = (SliderPositionEventHandler)Delegate.Remove(m_SliderEvent, del);
        }
        
        /** @brief designer support routines. */
        private void InitializeComponent()
        {
            this.SuspendLayout();

            // Control.
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.ForeColor = Color.Black;
            this.Name = "SliderPadControl";
            this.Size = new System.Drawing.Size(103, 289);

            // Add events.
            Paint += new PaintEventHandler(SliderPadControl_Paint);
            MouseDown += new MouseEventHandler(SliderPadControl_MouseDown);
            MouseMove += new MouseEventHandler(SliderPadControl_MouseMove);
            MouseUp += new MouseEventHandler(SliderPadControl_MouseUp);
            KeyDown += new KeyEventHandler(SliderPadControl_KeyDown);
            DoubleClick +=new EventHandler(SliderPadControl_DoubleClick);
            MouseWheel +=new MouseEventHandler(SliderPadControl_MouseWheel);

            MouseEnter += new EventHandler(SliderPadControl_MouseEnter);
            MouseLeave += new EventHandler(SliderPadControl_MouseLeave);

            this.ResumeLayout(false);
        }

        /** @brief provide a helper method for drawing rounded-corner rectangles. */
        private GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius)
        {
            // Traces the outline clockwise from the top-left corner. Each corner is a quarter arc
            // inside a square of side 2 * cornerRadius, and the straight edges join the arcs. With
            // the button's radius of 3, each corner box is 6x6 pixels. The caller owns the
            // returned path and must dispose it, as Paint does.
            GraphicsPath path = null;

            path = new GraphicsPath();
            path.AddArc(rect.X, rect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
            path.AddLine(rect.X + cornerRadius, rect.Y, rect.Right - cornerRadius * 2, rect.Y);
            path.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
            path.AddLine(rect.Right, rect.Y + cornerRadius * 2, rect.Right, rect.Y + rect.Height - cornerRadius * 2);
            path.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y + rect.Height - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 0, 90);
            path.AddLine(rect.Right - cornerRadius * 2, rect.Bottom, rect.X + cornerRadius * 2, rect.Bottom);
            path.AddArc(rect.X, rect.Bottom - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 90, 90);
            path.AddLine(rect.X, rect.Bottom - cornerRadius * 2, rect.X, rect.Y + cornerRadius * 2);
            // Closing the figure joins the left edge back to the first arc, so FillPath and
            // DrawPath treat the shape as one closed outline.
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Same outline for fractional coordinates; the float casts leave the values unchanged.
        /// </summary>
        private GraphicsPath CreateRoundedRectanglePath(RectangleF rect, float cornerRadius)
        {
            GraphicsPath path = null;

            path = new GraphicsPath();
            path.AddArc((float)rect.X, (float)rect.Y, (float)(cornerRadius * 2), (float)(cornerRadius * 2), 180, 90);
            path.AddLine((float)(rect.X + cornerRadius), (float)rect.Y, (float)(rect.Right - cornerRadius * 2), (float)rect.Y);
            path.AddArc((float)(rect.X + rect.Width - cornerRadius * 2), (float)rect.Y, (float)(cornerRadius * 2), (float)(cornerRadius * 2), 270, 90);
            path.AddLine((float)rect.Right, (float)(rect.Y + cornerRadius * 2), (float)rect.Right, (float)(rect.Y + rect.Height - cornerRadius * 2));
            path.AddArc((float)(rect.X + rect.Width - cornerRadius * 2), (float)(rect.Y + rect.Height - cornerRadius * 2), (float)(cornerRadius * 2), (float)(cornerRadius * 2), 0, 90);
            path.AddLine((float)(rect.Right - cornerRadius * 2), (float)rect.Bottom, (float)(rect.X + cornerRadius * 2), (float)rect.Bottom);
            path.AddArc((float)rect.X, (float)(rect.Bottom - cornerRadius * 2), (float)(cornerRadius * 2), (float)(cornerRadius * 2), 90, 90);
            path.AddLine((float)rect.X, (float)(rect.Bottom - cornerRadius * 2), (float)rect.X, (float)(rect.Y + cornerRadius * 2));
            path.CloseFigure();

            return path;

        }

        /** @brief retrieve the rectangle within which the slider travel. */
        private Rectangle GetSliderTrackRectangle()
        {
            // Both layouts centre a bar of BarWidth across the client area and shorten it at the
            // ends by multiples of the button size. Vertical example with client 103x289, button
            // 40x32 and bar 13: X = 51 - 6 = 45, Width = 13, Y = 48 + 4 = 52, Height = 289 - 72 =
            // 217, so the track ends 20 pixels above the bottom.
            Rectangle sliderRect = this.ClientRectangle;
            Rectangle result = sliderRect;

            if(m_bHorizontal)
            {
                // Horizontal, slider range is "right to left".
                int nHorizontalCentre = sliderRect.Y + (sliderRect.Height / 2);
                // Horizontal layout: the start moves right by 1.5 button widths and the width
                // shrinks by 2.5, e.g. by 60 and 100 pixels for a 40-pixel button.
                result.Y          = nHorizontalCentre - (BarWidth / 2);
                result.Height     = BarWidth;
                result.X         += (m_ButtonSize.Width * 3)/2;
                result.Width     -= (m_ButtonSize.Width * 5)/2;
            }
            else
            {
                // Vertical, slider range is "top to bottom".
                int nVerticalCentre = sliderRect.X + (sliderRect.Width / 2);
                result.X            = nVerticalCentre - (BarWidth / 2);
                result.Width        = BarWidth;
                // The top margin of 1.5 button heights + 4 leaves room for the button half above
                // the track and the range text above that. At position 0 the button starts at y
                // 36, and the 34-pixel text box above it starts at y 2.
                result.Y           += (m_ButtonSize.Height * 3)/2 + 4;
                // The bottom margin is half a button height + 4, enough for the button's lower
                // half at position 1.
                result.Height      -= (m_ButtonSize.Height * 4)/2 + 8;
            }

            return result;
        }

        /** @brief paint the custom control. */
        private void SliderPadControl_Paint(object sender, PaintEventArgs e)
        {
            Graphics graphics = null;

            // Paint the slider.
            graphics = e.Graphics;
            // HighSpeed is used for the plain background and border; antialiasing is switched on
            // afterwards for the curved shapes and text.
            graphics.SmoothingMode = SmoothingMode.HighSpeed;

            Rectangle rectPaint = this.ClientRectangle;

            // Clear to background.
            SolidBrush brushBackground = new SolidBrush(this.BackColor);
            graphics.FillRectangle(brushBackground, rectPaint);

            // Paint border
            if (m_bSliderBorderVisible)
            {
                // Shrinking by one keeps the right and bottom edges inside the client area, since
                // DrawRectangle covers Width + 1 by Height + 1 pixels.
                rectPaint.Width -= 1;
                rectPaint.Height -= 1;
                graphics.DrawRectangle(new Pen(m_SliderBorderColour, 3), rectPaint);
            }

            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;


            // Create brushes
            SolidBrush brushBar = new SolidBrush(BarColour);
            SolidBrush buttonBrushInActive = new SolidBrush(ButtonColourInActive);
            SolidBrush buttonBrushActive = new SolidBrush(ButtonColourActive);

            // Draw track bar
            Rectangle rectThis = GetSliderTrackRectangle();

            // Draw slider position.
            Rectangle rectSlider = rectThis;
            
            // Only the vertical branch draws the button, guide line and range text.
            if(m_bHorizontal)
            {
                // Draw track bar
                rectSlider.X = rectThis.X;
                // The horizontal fill starts at the track start and covers SliderPosition of the track
                // width, e.g. 0.5 of a 200-pixel track fills 100 pixels.
                rectSlider.Width = (int)Math.Round(rectThis.Width * m_dSliderPosition);
                graphics.FillRectangle(brushBar,rectSlider);
                // A single round cap of BarWidth diameter is centred on the track's starting edge.
                Rectangle rectEllipse = rectThis;
                int radius    = (rectEllipse.Height/2);

                rectEllipse.X -= radius;
                rectEllipse.Width = BarWidth;
                graphics.FillEllipse(brushBar, rectEllipse);

            }
            else
            {
                // Draw track bar
                rectSlider.Y = rectThis.Y + (int)Math.Round(rectThis.Height * m_dSliderPosition);
                // The filled part runs from the slider point to the track bottom, so a higher
                // slider (smaller position, longer range) shows more bar. Example: height 217 and
                // position 0.78316 give Y = 52 + 170 = 222, and a height of 269 - 222 = 47.
                rectSlider.Height = (rectThis.Y + rectThis.Height) - rectSlider.Y;
                graphics.FillRectangle(brushBar,rectSlider);

                // Draw ellipse part
                int nRadius = rectThis.Width / 2;
                Rectangle rectEllipse = rectThis;
                // A circle of BarWidth diameter near the track's bottom end rounds the bottom of
                // the fill. With a 13-pixel bar, nRadius is 6, so for the example track the circle
                // spans y 264 to 277.
                rectEllipse.Y = rectThis.Y + rectThis.Height - nRadius +1;
                rectEllipse.Height = BarWidth;
                graphics.FillEllipse(brushBar, rectEllipse);

                rectEllipse = rectThis;
                // A second circle at the top of the fill rounds that end and moves with the
                // slider.
                rectEllipse.Y = rectSlider.Y - nRadius +1;
                rectEllipse.Height = BarWidth;
                graphics.FillEllipse(brushBar, rectEllipse);

                // Draw button
                Rectangle rectButton = rectSlider;
                // The button is centred on the track axis and vertically on the top of the fill.
                // For example, a 40x32 button at y 222 becomes the rectangle (31, 206, 40, 32).
                int nCenter = rectThis.X + rectThis.Width / 2;
                rectButton.Y -= m_ButtonSize.Height / 2;
                rectButton.Height = m_ButtonSize.Height;
                rectButton.X = nCenter - (m_ButtonSize.Width / 2);
                rectButton.Width = m_ButtonSize.Width;

                // The guide line runs up the axis between points one button height above the track
                // top and one button height above the fill's top, since rectThis.Height -
                // rectSlider.Height equals rectSlider.Y - rectThis.Y. In the example it runs from
                // y 20 to y 190. When range text is shown, its background box is filled afterwards
                // and hides the part of the line it overlaps.
                Point p2 = new Point(nCenter, rectThis.Y - rectButton.Height);
                Point p1 = new Point(nCenter, rectThis.Y - rectButton.Height + rectThis.Height - rectSlider.Height);
                Pen isobarPen = new Pen(buttonBrushInActive);
                graphics.DrawLine(isobarPen, p2, p1);

                GraphicsPath graphicsPath = CreateRoundedRectanglePath(rectButton, 3);
                // FitBlackBox with centred alignment on both axes centres each string in its
                // rectangle horizontally and vertically.
                StringFormat format = new StringFormat(StringFormatFlags.FitBlackBox);
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;

                if (SliderRangeVisible)
                {
                    // The text box sits directly above the button and is one button height plus 2
                    // pixels tall, here y 172 to 206. It is cleared to the background first so the
                    // guide line does not show through.
                    Rectangle TextRect = rectButton;

                    TextRect.Y -= (ButtonSize.Height + 2);
                    TextRect.Height = ButtonSize.Height +2;

                    graphics.FillRectangle(brushBackground, TextRect);

                    // After a 2-pixel gap, the top half-height strip holds the range number and
                    // the next strip, one pixel lower, holds the unit; in the example these are y
                    // 174 to 190 and y 191 to 207.
                    TextRect.Y += 2;
                    
                    TextRect.Height = ButtonSize.Height / 2;

                    Rectangle UnitsRect = TextRect;
                    UnitsRect.Y = TextRect.Y + TextRect.Height+1;
                    UnitsRect.Height = (ButtonSize.Height / 2);

                    // While dragging, the number and unit take the active button colour instead of
                    // SliderRangeColour.
                    if (m_bActive)
                    {
                        graphics.DrawString(m_SliderRange, m_SliderRangeFont ?? this.Font, new SolidBrush(m_ButtonColourActive), (RectangleF)TextRect, format);
                        graphics.DrawString(m_sDisplayedUnitsString, m_SliderRangeUnitsFont ?? this.Font, new SolidBrush(m_ButtonColourActive), (RectangleF)UnitsRect, format);
                    }
                    else
                    {
                        graphics.DrawString(m_SliderRange, m_SliderRangeFont ?? this.Font, new SolidBrush(m_SliderRangeColour), (RectangleF)TextRect, format);
                        graphics.DrawString(m_sDisplayedUnitsString, m_SliderRangeUnitsFont ?? this.Font, new SolidBrush(m_SliderRangeColour), (RectangleF)UnitsRect, format);
                    }

                }

                // The button is filled after the text, so it covers any text that overlaps its top
                // and gives the outline and label an opaque background.
                graphics.FillPath(brushBackground, graphicsPath);

                // Colour choice: hovered while dragging uses the active colour for both outline
                // and label; hovered only uses the active outline with SliderLabelColour;
                // otherwise both use the inactive colour, even during a drag that has left the
                // control.
                if (m_bHovered)
                {
                    if (m_bActive)
                    {
                        graphics.DrawPath(new Pen(m_ButtonColourActive, 3), graphicsPath);
                        // No label draws nothing, as .NET's DrawString does for an empty string (Mono's refuses its null font).
                        if (!string.IsNullOrEmpty(m_SliderLabel))
                            graphics.DrawString(m_SliderLabel, m_SliderLabelFont, new SolidBrush(m_ButtonColourActive), (RectangleF)rectButton, format);
                    }
                    else
                    {
                        graphics.DrawPath(new Pen(m_ButtonColourActive, 3), graphicsPath);
                        if (!string.IsNullOrEmpty(m_SliderLabel))
                            graphics.DrawString(m_SliderLabel, m_SliderLabelFont, new SolidBrush(m_SliderLabelColour), (RectangleF)rectButton, format);
                    }
                }
                else
                {
                    graphics.DrawPath(new Pen(m_ButtonColourInActive, 3), graphicsPath);
                    if (!string.IsNullOrEmpty(m_SliderLabel))
                        graphics.DrawString(m_SliderLabel, m_SliderLabelFont, new SolidBrush(m_ButtonColourInActive), (RectangleF)rectButton, format);
                }
                
                // Releases the path returned by CreateRoundedRectanglePath, which this method
                // owns.
                graphicsPath.Dispose();
            }
        }

        /** @brief Host would put us in an active state, update state. */
        private void SliderPadControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Recalculate as needed.
            SliderPadControl_MouseMove(sender, e);
        }

        /** @brief State updated. */
        private void SliderPadControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Check for an active button.
            SliderPositionEventArgs args = null;

            // Double check we are enabled.
            if (m_bEnabled)
            {
                // Control.MouseButtons gives the current button state rather than e.Button.
                // 0x00100000 is the MouseButtons.Left flag, so the drag is tracked whatever other
                // buttons are also held.
                uint nButtons = (uint)Control.MouseButtons;

                if ((nButtons & 0x00100000) != 0)
                {
                    // The position is the pointer's offset along the track divided by the track
                    // length, and the setter clamps points past either end. Example: e.Y = 160 on
                    // the 52 to 269 track gives (160 - 52) / 217 ≈ 0.498, which is about 1,030
                    // metres.
                    Rectangle sliderRect = GetSliderTrackRectangle();

                    // Calculate new position.
                    // Update position
                    if (m_bHorizontal)
                    {
                        SliderPosition = (double)(e.X - sliderRect.X) / sliderRect.Width;
                    }
                    else
                    {
                        SliderPosition = (double)(e.Y - sliderRect.Y) / sliderRect.Height;
                    }

                    // Notify external clients we have a valid reading.
                    if (m_SliderEvent != null)
                    {
                        // Only SliderPosition is filled in, and by now the setter has already
                        // clamped it.
                        args = new SliderPositionEventArgs();
                        args.SliderPosition = m_dSliderPosition;

                        // Alert client.
                        m_SliderEvent(this, args);
                    }

                    // Set drawing traits.
                    m_bActive = true;

                    // Move slider to "active" position.
                    Invalidate();
                    // The setter already invalidated; Refresh repaints at once so the button
                    // follows the pointer without waiting for the message queue.
                    Refresh();
                }
            }
        }

        /** @brief Host would cease be in an active state, update state. */
        private void SliderPadControl_MouseUp(object sender, MouseEventArgs e)
        {
            // Don't need to recalculate, last position is acceptable.
            Capture = false;

            // Set drawing traits.
            m_bActive = false;

            // Move slider to "passive" position.
            Invalidate();
            // Clears the active state on any button release and repaints at once in the passive
            // colours.
            Refresh();
        }

        /** @brief Host would like to increment/decrement the slider. */
        private void SliderPadControl_MouseWheel(object sender, MouseEventArgs e)
        {
            // The wheel does not move the slider here and SliderEnabled is not checked;
            // subscribers get only the delta and decide what to do.
            SliderPositionEventArgs args = null;

            // Notify external clients we have a valid reading.
            if (m_SliderEvent != null)
            {
                args = new SliderPositionEventArgs();
                // Delta is positive when the wheel turns away from the user.
                args.WheelDelta = e.Delta;

                // Alert client.
                m_SliderEvent(this, args);
            }

        }

        private void SliderPadControl_DoubleClick(object sender, EventArgs e)
        {
            uint pV = (uint)Control.MouseButtons;
            Point mousePosition = Control.MousePosition;
            Point pt = this.PointToScreen(mousePosition);
        }

        private void SliderPadControl_MouseEnter(object sender, EventArgs e)
        {
            // Hover only changes colours, so a repaint is all that is needed.
            m_bHovered = true;
            this.Invalidate();
        }

        private void SliderPadControl_MouseLeave(object sender, EventArgs e)
        {
            m_bHovered = false;
            this.Invalidate();
        }

        /// <summary>
        /// Takes a range in metres and caches its display text and unit. The feet, nautical-mile
        /// and mile settings all work in feet; any other setting works in metres. GetUpperLimit is
        /// applied to the converted value, and the display switches to km when the result is 1000
        /// or more, or to nm when it reaches one nautical mile in feet.
        /// </summary>
        private void UpdateSliderRange(double dRangeInMetres)
        {
            // 1 metre = 3.280839895013123 feet
            // 1 nm = 6,076.1154855643035 feet

            double dRange = 0.0;
            double dRange1K = 0.0;
            double dConvertRange = 0.0; ;
            double dMaxRange;

            // Decide on current units
            bool bMetric = true;
            int nUnits = (int)RangeType.RT_Metres;
            switch (m_nSliderRangeUnits)
            {
                case (int)RangeType.RT_Feet:
                case (int)RangeType.RT_NM:
                case (int)RangeType.RT_Miles:
                    // Example: 20 m becomes 65.6168 ft.
                    dConvertRange = dRangeInMetres * 3.280839895013123;
                    bMetric       = false;
                    nUnits        = (int)RangeType.RT_Feet;
                    break;
                default:
                    // Metres, kilometres and any unrecognised value share the metric path, so
                    // RT_Kilometres still starts from metres and shows km only past the threshold.
                    dConvertRange = dRangeInMetres;
                    bMetric       = true;
                    nUnits        = (int)RangeType.RT_Metres;
                    break;
            }
            dRange1K = GetUpperLimit(dConvertRange);

            if (bMetric)
            {
                if (dRange1K >= 1000)
                {
                    // Example: an upper limit of 1500 gives 1.5, shown as km.
                    dRange = dRange1K / 1000;
                    m_sDisplayedUnitsString = GetUnitsString((int)RangeType.RT_Kilometres);
                }
                else
                {
                    dRange = dRange1K;
                    m_sDisplayedUnitsString = GetUnitsString(nUnits);
                }
            }
            else
            {
                // Feet in a nautical mile
                dMaxRange = 6076.1154855643035;
                // The switch compares the limited value, but the nm figure divides the unlimited
                // feet value and then applies GetUpperLimit again, this time in nautical miles.
                if (dRange1K >= dMaxRange)
                {
                    dRange = dConvertRange / dMaxRange;
                    dRange       = GetUpperLimit(dRange);
                    m_sDisplayedUnitsString = GetUnitsString((int)RangeType.RT_NM);
                }
                else
                {
                    dRange = dRange1K;
                    m_sDisplayedUnitsString = GetUnitsString(nUnits);
                }
            }
            // ToString uses the current culture, so the decimal separator follows the user's
            // locale.
            m_SliderRange = dRange.ToString();
        }

        /// <summary>
        /// Maps a RangeType value to the suffix drawn under the number. RT_Miles also yields "ft",
        /// matching UpdateSliderRange's feet path, and any unmapped value yields "?".
        /// </summary>
        private string GetUnitsString(int nUnit)
        {
            string Units = null;

            Units = null;
            switch (nUnit)
            {
                case (int)RangeType.RT_Feet:
                    Units = "ft"; break;
                case (int)RangeType.RT_Kilometres:
                    Units = "km"; break;   
                case (int)RangeType.RT_Metres:
                    Units = "m"; break;    
                case (int)RangeType.RT_NM:
                    Units = "nm"; break;     
                case (int)RangeType.RT_Miles:
                    Units = "ft"; break;     
                default:
                    // Should never happen
                    Units = "?"; break;
            }
            return Units;
        }

        /// <summary>
        /// Each sixth of travel is one decade: position 0 gives 1,000,000 m, 0.5 gives 1,000 m,
        /// 0.78316 gives about 20 m, and 1 gives 1 m.
        /// </summary>
        private double ConvertSliderPositionToRange(double dSliderPos)
        {
            // Log scale max => 1Mm
            double dSliderRange = Math.Pow(10.0, 6.0 - (6.0 * dSliderPos));

            return dSliderRange;
        }

        private double ConvertRangeToSliderPosition(double dRange)
        {
            // This is the inverse of ConvertSliderPositionToRange and is not clamped. 20 m gives
            // 0.78316, ranges above 1,000,000 give negative positions, 0 gives +infinity and
            // negative ranges give NaN, so callers must clamp.
            double dSliderPosition = (6.0 - (Math.Log10(dRange))) / 6.0;

            return dSliderPosition;
        }

        private void SliderPadControl_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /**
          @brief Release unmanaged resources, clean up.
        */
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Check...
            if (disposing)
            {
                // Designer components are released first; the finally block makes sure the base
                // control is still disposed if that throws.
                try
                {
                    ReleaseComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Finalizer path: managed members are left alone and only the base class cleans
                // up.
                base.Dispose(false);
            }
        }

    }
}
