/*
 * Draws the chart control's overlays with Direct2D and DirectWrite: corner info text, a boxed
 * mouse-coordinate tooltip, and grids of small crosses with axis labels, either in absolute
 * coordinates or relative to a pinned chart object. Each method draws on the caller's render
 * target and measures its strings with the shared DirectWrite factory before placing them. Each
 * method uses the shared m_DrawingStateBlock to save and restore the transform and antialias
 * settings around the parts it changes. The grid methods size one interval from a quarter of the
 * smaller control side and snap a 12-by-12 lattice near the model point under the top-left pixel.
 * They then label one column and one row relative to the first lattice point found near the centre
 * pixel. Exceptions are logged and not rethrown, so the caller keeps drawing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using Ixmebex.Helpers;
using Point2F = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F;
using Rectangle = System.Drawing.Rectangle;

namespace Ixmebex.UI
{
    public sealed partial class D2DChartCore : UserControl
    {
        #region Info Text Element Rendering

        /// <summary>
        /// Draws up to four data strings, one per corner, each inset 3 pixels from its two edges,
        /// plus a label beside each: top labels sit under their data and bottom labels sit above
        /// theirs. Each string is measured with a short-lived TextLayout bounded by the control
        /// size, and only the sizes a placement needs are kept.
        /// </summary>
        private void RenderInfoText(RenderTarget renderTarget)
        {
            try
            {
                // Saves the caller's transform and text settings into the shared state block; the
                // identity transform below makes every rectangle here plain control pixels
                // whatever chart transform is active.
                renderTarget.SaveDrawingState(m_DrawingStateBlock);
                renderTarget.Transform = Matrix3x2F.Identity;
                renderTarget.TextAntiAliasMode = TextAntiAliasMode.ClearType;

                // Sizes stay zero for any empty string, so a label whose data string is empty
                // lands directly against the 3-pixel margin instead of leaving a gap.
                SizeF topLeftDataSize = new SizeF(0, 0);
                SizeF topRightDataSize = new SizeF(0, 0);
                SizeF bottomLeftDataSize = new SizeF(0, 0);
                SizeF bottomRightDataSize = new SizeF(0, 0);

                SizeF topLeftLabelSize = new SizeF(0, 0);
                SizeF topRightLabelSize = new SizeF(0, 0);
                SizeF bottomLeftLabelSize = new SizeF(0, 0);
                SizeF bottomRightLabelSize = new SizeF(0, 0);

                if (!string.IsNullOrEmpty(TopLeftData))
                {
                    // The layout is disposed as soon as its metrics are read; it exists only to
                    // measure, and DrawText lays the string out again.
                    using (TextLayout tempTextLayout = m_DirectWriteFactory.CreateTextLayout(
                        TopLeftData, m_TopLeftInfoTextDataFormat, Width, Height))
                    {
                        topLeftDataSize = new SizeF(tempTextLayout.Metrics.Width, tempTextLayout.Metrics.Height);
                    }

                    // Left and top anchored text needs no measurement; the rectangle runs from the
                    // inset point to the right and bottom edges, as RectF here takes left, top,
                    // right, bottom.
                    RectF rect = new RectF(3, 3, Width, Height);

                    renderTarget.DrawText(TopLeftData,
                        m_TopLeftInfoTextDataFormat, rect, m_TopLeftInfoTextDataBrush);
                }
                if (!string.IsNullOrEmpty(TopRightData))
                {
                    using (TextLayout tempTextLayout = m_DirectWriteFactory.CreateTextLayout(
                        TopRightData, m_TopRightInfoTextDataFormat, Width, Height))
                    {
                        topRightDataSize = new SizeF(tempTextLayout.Metrics.Width, tempTextLayout.Metrics.Height);
                    }

                    // Right alignment by measured width: with Width 800 and a 120-pixel-wide
                    // string, left = 800 - 120 - 3 = 677, so the text ends 3 pixels from the right
                    // edge.
                    RectF rect = new RectF(Width - topRightDataSize.Width - 3, 3, Width, Height);

                    renderTarget.DrawText(TopRightData,
                        m_TopRightInfoTextDataFormat, rect, m_TopRightInfoTextDataBrush);
                }
                if (!string.IsNullOrEmpty(BottomLeftData))
                {
                    using (TextLayout tempTextLayout = m_DirectWriteFactory.CreateTextLayout(
                        BottomLeftData, m_BottomLeftInfoTextDataFormat, Width, Height))
                    {
                        bottomLeftDataSize = new SizeF(tempTextLayout.Metrics.Width, tempTextLayout.Metrics.Height);
                    }

                    // Bottom alignment by measured height: with Height 600 and a 14-pixel-tall
                    // string, top = 600 - 14 - 3 = 583.
                    RectF rect = new RectF(3, Height - bottomLeftDataSize.Height - 3, Width, Height);

                    renderTarget.DrawText(BottomLeftData,
                        m_BottomLeftInfoTextDataFormat, rect, m_BottomLeftInfoTextDataBrush);
                }
                if (!string.IsNullOrEmpty(BottomRightData))
                {
                    using (TextLayout tempTextLayout = m_DirectWriteFactory.CreateTextLayout(
                        BottomRightData, m_BottomRightInfoTextDataFormat, Width, Height))
                    {
                        bottomRightDataSize = new SizeF(tempTextLayout.Metrics.Width, tempTextLayout.Metrics.Height);
                    }

                    RectF rect = new RectF(Width - bottomRightDataSize.Width - 3,
                        Height - bottomRightDataSize.Height - 3, Width, Height);

                    renderTarget.DrawText(BottomRightData,
                        m_BottomRightInfoTextDataFormat, rect, m_BottomRightInfoTextDataBrush);
                }
                // Left-anchored, so only the data height above it matters and the label itself is
                // never measured; with data 14 pixels tall the label starts at y = 17.
                if (!string.IsNullOrEmpty(TopLeftLabel))
                {
                    RectF rect = new RectF(3, 3 + topLeftDataSize.Height, Width, Height);

                    renderTarget.DrawText(TopLeftLabel,
                        m_TopLeftInfoTextLabelFormat, rect, m_TopLeftInfoTextLabelBrush);
                }
                if (!string.IsNullOrEmpty(TopRightLabel))
                {
                    using (TextLayout tempTextLayout = m_DirectWriteFactory.CreateTextLayout(
                        TopRightLabel, m_TopRightInfoTextLabelFormat, Width, Height))
                    {
                        topRightLabelSize = new SizeF(tempTextLayout.Metrics.Width, tempTextLayout.Metrics.Height);
                    }

                    // Right-aligned by its own width but stacked under the top-right data height,
                    // so the two strings can differ in width and still share the right margin.
                    RectF rect = new RectF(Width - topRightLabelSize.Width - 3,
                        3 + topRightDataSize.Height, Width, Height);

                    renderTarget.DrawText(TopRightLabel,
                        m_TopRightInfoTextLabelFormat, rect, m_TopRightInfoTextLabelBrush);
                }
                if (!string.IsNullOrEmpty(BottomLeftLabel))
                {
                    using (TextLayout tempTextLayout = m_DirectWriteFactory.CreateTextLayout(
                        BottomLeftLabel, m_BottomLeftInfoTextLabelFormat, Width, Height))
                    {
                        bottomLeftLabelSize = new SizeF(
                            tempTextLayout.Metrics.Width, tempTextLayout.Metrics.Height);
                    }

                    // Stacks above the bottom-left data: with Height 600, data 14 tall and label
                    // 12 tall, top = 600 - 14 - 3 - 12 = 571, so the label ends where the data
                    // begins.
                    RectF rect = new RectF(
                        3, Height - bottomLeftDataSize.Height - 3 - bottomLeftLabelSize.Height, Width, Height);

                    renderTarget.DrawText(BottomLeftLabel,
                        m_BottomLeftInfoTextLabelFormat, rect, m_BottomLeftInfoTextLabelBrush);
                }
                if (!string.IsNullOrEmpty(BottomRightLabel))
                {
                    using (TextLayout tempTextLayout = m_DirectWriteFactory.CreateTextLayout(
                        BottomRightLabel, m_BottomRightInfoTextLabelFormat, Width, Height))
                    {
                        bottomRightLabelSize = new SizeF(
                            tempTextLayout.Metrics.Width, tempTextLayout.Metrics.Height);
                    }

                    // Same stacking as the bottom-left label, with the left edge also pulled in by
                    // the label's own measured width.
                    RectF rect = new RectF(Width - bottomRightLabelSize.Width - 3,
                        Height - bottomRightDataSize.Height - 3 - bottomRightLabelSize.Height, Width, Height);

                    renderTarget.DrawText(BottomRightLabel,
                        m_BottomRightInfoTextLabelFormat, rect, m_BottomRightInfoTextLabelBrush);
                }
                // Restores the caller's transform and text antialias mode so later drawing in the
                // frame is unaffected.
                renderTarget.RestoreDrawingState(m_DrawingStateBlock);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a bad string or format ends only this
                // overlay and the caller goes on drawing.
                WindowsEvent.Log(ex);
            }
        }

        #endregion

        #region Mouse Coordinate Rendering

        /// <summary>
        /// Draws a boxed tooltip beside the mouse position showing its coordinate as
        /// latitude/longitude or as easting/northing in the chart's display unit. The text is
        /// measured first so the box fits it with 3 pixels of padding, and the box moves above or
        /// left of the cursor when it would run off the bottom or right edge.
        /// </summary>
        private void RenderMouseCoordinates(RenderTarget renderTarget)
        {
            try
            {
                renderTarget.SaveDrawingState(m_DrawingStateBlock);
                // Identity transform, because the box is placed in control pixels from
                // m_MouseCoordinatePixels rather than in chart space.
                renderTarget.Transform = Matrix3x2F.Identity;
                renderTarget.TextAntiAliasMode = TextAntiAliasMode.ClearType;

                // Convert to display units
                //
                double x = ConvertInternalToDisplayValue(MouseCoordinateMetres.X);
                double y = ConvertInternalToDisplayValue(MouseCoordinateMetres.Y);

                // Make the dislay string
                //
                string unitStr = ChartUnits.GetSpecificDisplayUnitAsString(m_Unit);
                string longitude = "";
                string latitude = "";
                string displayString = "";

                // Special case for Lat/Long
                //
                if (m_Unit == Ixmebex.UI.Unit.LatLong &&
                    m_IGeodesyHelper != null)
                {
                   // Lat/long text comes from the raw metre coordinates; the display-unit x and y
                   // computed above are used only by the easting/northing branch.
                   m_IGeodesyHelper.ConvertGridToLatLong(
                       MouseCoordinateMetres.X,
                       MouseCoordinateMetres.Y,
                       out longitude,
                       out latitude);

                    displayString = "Lat  = " + latitude + "\r\nLong = " + longitude;
                }
                else
	            {
		            // One decimal place in the chart's display unit followed by the unit string;
		            // CRLF splits the box into two lines.
		            displayString = "E = " + x.ToString("F1") + unitStr + "\r\n" +
                                    "N = " + y.ToString("F1") + unitStr;
	            }

                // Measure the data to get the size of the text pane
                //
                using (TextLayout tempTextLayout = m_DirectWriteFactory.CreateTextLayout(
                       displayString, m_MouseCoordTextLabelFormat, System.Convert.ToSingle(this.Width), System.Convert.ToSingle(this.Height)))
                {
                    // Ceiling keeps fractional text sizes from being cut off, and the extra 6
                    // pixels give 3 pixels of padding on each side.
                    int paneSizeX = (int)Math.Ceiling(tempTextLayout.Metrics.Width) + 6;
                    int paneSizeY = (int)Math.Ceiling(tempTextLayout.Metrics.Height) + 6;

                    // By default the box's top-left corner sits 16 pixels right of and below the
                    // cursor.
                    Point2F offset = new Point2F(16, 16);

                   // Moves the box above the cursor when the space below cannot hold the gap plus
                   // the box: with Height 600, cursor Y 580 and a 40-pixel box, 20 < 56, so the
                   // offset becomes -56 and the box spans y 524 to 564, ending 16 pixels above the
                   // cursor.
                   if ( Height - m_MouseCoordinatePixels.Y < (16 + paneSizeY))
                       offset.Y = -(16 + paneSizeY);

                   // The horizontal test compares the room right of the cursor with the unpadded
                   // text width, and the shift puts the box's right edge exactly on the cursor X
                   // with no 16-pixel gap.
                   if (Width - MouseCoordinatePixels.X < tempTextLayout.Metrics.Width)
                       offset.X = -(paneSizeX);

                    // Left and top are the cursor plus offset; right and bottom are one padded
                    // pane size further on.
                    RectF background = new RectF
                    (
                        m_MouseCoordinatePixels.X + offset.X, m_MouseCoordinatePixels.Y + offset.Y,
                        m_MouseCoordinatePixels.X + offset.X + paneSizeX, m_MouseCoordinatePixels.Y + offset.Y + paneSizeY
                    );

                    // Draw the background colored pane
                    //
                    renderTarget.AntiAliasMode = AntiAliasMode.Aliased; // Needed for the edges of the text pane 
                    renderTarget.FillRectangle(background, m_BackgroundBrush); 
                    renderTarget.DrawRectangle(background, m_MouseCoordTextLabelBrush, 1);

                    // Insets the text to match the 3 pixels of padding counted into the pane size;
                    // right and bottom stay at the box edge.
                    background.Left += 3;
                    background.Top += 3;

                    // Draw the coords
                    //
                    renderTarget.DrawText(displayString,
                        m_MouseCoordTextLabelFormat, background, m_MouseCoordTextLabelBrush);
                }
                // Undoes the identity transform and aliased mode set here, restoring the caller's
                // settings.
                renderTarget.RestoreDrawingState(m_DrawingStateBlock);
            }
            catch (Exception ex)
            {
                // Logged and not rethrown, so the frame carries on without the tooltip.
                WindowsEvent.Log(ex);
            }
        }

        #endregion

        #region Grid lines Rendering

        /// <summary>
        /// Draws a lattice of small crosses at round-number model coordinates, then labels one
        /// column with northing or latitude values and one row with easting or longitude values.
        /// The interval comes from the control size and scale. The lattice is snapped to a multiple
        /// of the interval from the global offset and pulled near the top-left pixel. The labelled
        /// column and row are chosen relative to the first lattice point near the centre pixel.
        /// </summary>
        private void RenderAbsoluteGridLines(RenderTarget renderTarget)
        {
            try
            {
                string unitStr = ChartUnits.GetSpecificDisplayUnitAsString(m_Unit);

                // Work out the physical length of grid cell size to the nearest power of 10 metres
                //
                double pixelSize = (Width > Height ? Height / 4 : Width / 4);
                // The target cell is a quarter of the smaller control side; Width and Height are
                // ints, so that division truncates (a 602-pixel side gives 150). Dividing by the
                // scale turns it into metres, which must be positive for the logarithm below.
                double modelSize = pixelSize / m_PixelsPerMetre;

                // Rounds the target down to a power of ten, then to a whole number of those units:
                // 300 m gives log10 2.48, floored to 2, a unit of 100 m, 3 cells and a 300 m
                // interval; 96 m gives a 10 m unit, round(9.6) = 10 and a 100 m interval.
                double logGridSize = Math.Log10(modelSize);
                logGridSize = Math.Floor(logGridSize);

                double gridSizeMetres = Math.Pow(10, logGridSize);

                // Now, work out how many of those gridlines would fit across that distance
                //
                double cellCount = modelSize / gridSizeMetres;

                //Round to whole units
                //
                cellCount = Math.Round(cellCount);

                // Now calculate the interval between grid points
                //
                double gridIntervalMetres = cellCount * gridSizeMetres;

                // Now, get the start x and y positions in metres
                //
                Matrix3x2F screenFlip = new Matrix3x2F()
                {
                    M11 = 1.0f,
                    M12 = 0.0f,
                    M21 = 0.0f,
                    M22 = -1.0f,
                    M31 = 0.0f,
                    M32 = ClientRectangle.Height
                };

                // screenFlip maps y to ClientRectangle.Height - y, while textFlip mirrors y with
                // no shift; the label transforms combine both with a per-point correction so text
                // drawn into flipped chart space is un-flipped.
                Matrix3x2F textFlip = new Matrix3x2F()
                {
                    M11 = 1.0f,
                    M12 = 0.0f,
                    M21 = 0.0f,
                    M22 = -1.0f,
                    M31 = 0.0f,
                    M32 = 0.0f
                };

                // Model position under the top-left pixel, used to pull the lattice onto the
                // screen.
                Point2D topLeft = LogicalPixelsToModelMetres_WithPinnedObjectTransform_NoYFlip(new Point2F(0, 0));
                Point2D gridOffset = m_GlobalOffsetMetres;

                // Snaps the global offset to a multiple of the interval; the long cast truncates
                // toward zero, so with a 300 m interval 1000 becomes 900 and -1000 becomes -900.
                Point2D gridStart = (new Point2D(gridIntervalMetres * (long)(gridOffset.X / gridIntervalMetres),
                                                 gridIntervalMetres * (long)(gridOffset.Y / gridIntervalMetres)));
                // Steps back by whole intervals toward topLeft: gridStart.X 900 and topLeft.X -250
                // give (1150 / 300) truncated to 3, so gridStart.X becomes 0, still on the global
                // grid and within one interval of topLeft.
                gridStart = gridStart - (new Point2D(gridIntervalMetres * (long)((gridStart.X - topLeft.X) / gridIntervalMetres),
                                                     gridIntervalMetres * (long)((gridStart.Y - topLeft.Y) / gridIntervalMetres)));

                // Now work out what grid points to use
                //
                double screenRadiusSend = ((Height > Width) ? Width : Height);
                // Int32.MinValue marks that no point has been chosen; if none qualifies, the index
                // plus 2 never matches anything in -6..5 and no labels are drawn.
                int showGridX = Int32.MinValue;
                int showGridY = Int32.MinValue;

                // The lattice is 12 by 12, six intervals either side of gridStart; j is the outer
                // loop, so points are checked row by row from j = -6.
                for (int j = -6; j < 6; j++)
                {
                    for (int i = -6; i < 6; i++)
                    {
                        Point2D gridPointMetres = gridStart + (new Point2D(i * gridIntervalMetres, j * gridIntervalMetres));
                        Point2F gridPointScreen = ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(gridPointMetres);

                        Point2F deltaScreen = gridPointScreen - m_CentrePositionPixels;
                        // Distance in logical pixels, since both points are screen positions.
                        double distanceMetres = Math.Sqrt(deltaScreen.X * deltaScreen.X + deltaScreen.Y * deltaScreen.Y);

                        // Both tests are identical, so the first point within 20% of the smaller
                        // side from the centre (120 pixels on a 600-pixel side) sets showGridX and
                        // showGridY together, and later points change nothing.
                        if ((distanceMetres < (screenRadiusSend * 0.2)) && (showGridX == Int32.MinValue))
                        {
                            showGridX = i;
                        }

                        if ((distanceMetres < (screenRadiusSend * 0.2)) && (showGridY == Int32.MinValue))
                        {
                            showGridY = j;
                        }
                    }
                }

                // Now draw the grid lines
                //
                for (int j = -6; j < 6; j++)
                {
                    for (int i = -6; i < 6; i++)
                    {
                        // Coords of lines in screen space:
                        //
                        Point2D screenPoint = gridStart + (new Point2D(i * gridIntervalMetres, j * gridIntervalMetres)); ;

                        // Lat and long
                        string longitude = "";
                        string latitude = "";
                       // In lat/long mode the helper converts each lattice point; latitude feeds
                       // the column labels and longitude the row labels.
                       if (m_Unit == Ixmebex.UI.Unit.LatLong &&	m_IGeodesyHelper != null)
                       {
                      	   m_IGeodesyHelper.ConvertGridToLatLong(
                           		screenPoint.X,
                           		screenPoint.Y,
                           		out longitude,
                           		out latitude);
                       }

                        // Cross positions use the conversion without the pinned-object transform,
                        // unlike the selection pass, and are drawn with whatever transform the
                        // render target had on entry.
                        Point2F dotPointMetresScreen = ModelMetresToLogicalPixels_NoYFlip(screenPoint);
                        Point2F dotPointMetresScreenX = dotPointMetresScreen;
                        Point2F dotPointMetresScreenX2 = dotPointMetresScreen;
                        Point2F dotPointMetresScreenY = dotPointMetresScreen;
                        Point2F dotPointMetresScreenY2 = dotPointMetresScreen;

                        // Arms of 5 pixels each way give a 10-pixel plus sign centred on the
                        // lattice point.
                        dotPointMetresScreenX.X -= 5;
                        dotPointMetresScreenX2.X += 5;
                        dotPointMetresScreenY.Y -= 5;
                        dotPointMetresScreenY2.Y += 5;

                        renderTarget.DrawLine(dotPointMetresScreenX, dotPointMetresScreenX2, m_GridLineBrush);
                        renderTarget.DrawLine(dotPointMetresScreenY, dotPointMetresScreenY2, m_GridLineBrush);

                        // Draw the text axis markers for the main X scales
                        //
                        if (i == showGridX + 2)
                        {
                            // Compose a string
                            //
                            string axisMarker;

                            // Column showGridX + 2 gets one label per row, showing the point's Y
                            // value as northing or latitude.
                            if (m_Unit == Ixmebex.UI.Unit.LatLong &&
                    	         m_IGeodesyHelper != null)
                        	 		{
                            axisMarker = latitude;
                        	 		}
                        	 		else
                        	 		{
	                            double y = ConvertInternalToDisplayValue(screenPoint.Y);
	                            // Precision follows the interval in metres, not the display value:
	                            // 1 m or more prints whole numbers, 0.1 m up to 1 m one decimal,
	                            // anything smaller two decimals.
	                            if (Math.Abs(gridIntervalMetres) >= 1.0)
	                                axisMarker = String.Format("{0:F0}{1}", y, unitStr);
	                            else if (Math.Abs(gridIntervalMetres) >= 0.1)
	                                axisMarker = String.Format("{0:F1}{1}", y, unitStr);
	                            else
	                                axisMarker = String.Format("{0:F2}{1}", y, unitStr);
                        	 		}

                            // Un-flip the text
                            //
                            Matrix3x2F rotnMatrix = CalculateGridRotationCorrectionMatrix(screenPoint);

                            // Direct2D applies a matrix product left to right, so textFlip acts
                            // first, then the point's correction, then screenFlip into control
                            // pixels.
                            Matrix3x2F combinedMatrix = textFlip * rotnMatrix * screenFlip;
                            // Saving per label lets the transform be swapped for the text and put
                            // back before the next cross.
                            renderTarget.SaveDrawingState(m_DrawingStateBlock);

                            renderTarget.Transform = combinedMatrix;

                            // Left markers:
                            //
                            RectF background = new RectF(7, -7, Width, Height);

                            // The rectangle is in the label's transformed space, offset 7 units on
                            // each axis; its far corner only bounds the layout.
                            renderTarget.DrawText(axisMarker,
                                m_GridTextFormat, background, m_GridTextBrush);

                            renderTarget.RestoreDrawingState(m_DrawingStateBlock);
                        }
                        // Now for Y scales
                        //
                        if (j == showGridY + 2)
                        {
                            // Compose a string
                            //
                            string axisMarker;

	                        // Row showGridY + 2 gets one label per column, showing the point's X
	                        // value as easting or longitude.
	                        if (m_Unit == Ixmebex.UI.Unit.LatLong &&
    	                        m_IGeodesyHelper != null)
	                        {
	                            axisMarker = longitude;
	                        }
	                        else
	                        {
	                            double x = ConvertInternalToDisplayValue(screenPoint.X);
	                            if (Math.Abs(gridIntervalMetres) >= 1.0)
	                                axisMarker = String.Format("{0:F0}{1}", x, unitStr);
	                            else if (Math.Abs(gridIntervalMetres) >= 0.1)
	                                axisMarker = String.Format("{0:F1}{1}", x, unitStr);
	                            else
	                                axisMarker = String.Format("{0:F2}{1}", x, unitStr);
	                        }

	                        // Un-flip the text
	                        //
	                        Matrix3x2F rotnMatrix = CalculateGridRotationCorrectionMatrix(screenPoint);

                            // An extra 90-degree rotation, applied first, turns these X labels to
                            // run along the vertical.
                            Matrix3x2F yRotnMatrix = Matrix3x2F.Rotation(90);

                            Matrix3x2F combinedMatrix = yRotnMatrix * textFlip * rotnMatrix * screenFlip;
                            renderTarget.SaveDrawingState(m_DrawingStateBlock);
                            renderTarget.Transform = combinedMatrix;

                            // Draw the top markers
                            //
                            RectF background = new RectF(7, -7, Width, Height);

                            renderTarget.DrawText(axisMarker,
                                m_GridTextFormat, background, m_GridTextBrush);

                            renderTarget.RestoreDrawingState(m_DrawingStateBlock);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and not rethrown, so a failed grid leaves the rest of the frame drawing.
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Draws the same cross lattice as RenderAbsoluteGridLines, but anchored on the pinned
        /// object's primary position and labelled with offsets from it, so the object's own lines
        /// read zero. It has no lat/long mode, and its labels always show converted relative
        /// metres. Its sizing and label-selection steps repeat the absolute version, so a change to
        /// one usually belongs in both.
        /// </summary>
        private void RenderRelativeGridLines(RenderTarget renderTarget, ChartObject pinnedObject)
        {
            // Nothing is drawn without a pinned object; the check sits outside the try, so it
            // simply returns.
            if (pinnedObject == null) return;
            try
            {
                string unitStr = ChartUnits.GetSpecificDisplayUnitAsString(m_Unit);

                // Work out the physical length of grid cell size to the nearest power of 10 metres
                //
                double pixelSize = (Width > Height ? Height / 4 : Width / 4);
                // Same interval rule as the absolute grid: a 150-pixel target at 0.5 pixels per
                // metre yields a 300 m interval.
                double modelSize = pixelSize / m_PixelsPerMetre;

                double logGridSize = Math.Log10(modelSize);
                logGridSize = Math.Floor(logGridSize);
                double gridSizeMetres = Math.Pow(10, logGridSize);

                // Now, work out how many of those gridlines would fit across that distance
                //
                double cellCount = modelSize / gridSizeMetres;

                //Round to whole units
                //
                cellCount = Math.Round(cellCount);

                // Now calculate the interval between grid points
                //
                double gridIntervalMetres = cellCount * gridSizeMetres;

                // Now, get the start x and y positions in metres
                //
                Matrix3x2F screenFlip = new Matrix3x2F()
                {
                    M11 =  1.0f,
                    M12 =  0.0f,
                    M21 =  0.0f,
                    M22 = -1.0f,
                    M31 =  0.0f,
                    M32 =  ClientRectangle.Height
                };               
                
                Matrix3x2F textFlip = new Matrix3x2F()
                {
                    M11 = 1.0f,
                    M12 = 0.0f,
                    M21 = 0.0f,
                    M22 = -1.0f,
                    M31 = 0.0f,
                    M32 = 0.0f
                };

                Point2D topLeft = LogicalPixelsToModelMetres_WithPinnedObjectTransform_NoYFlip(new Point2F(0, 0));
                // The pin position replaces the snapped global offset as the lattice origin.
                Point2D gridPinPosition = pinnedObject.PrimaryPositionMetres;

                // Steps back from the pin by whole intervals toward topLeft, so the pin stays on a
                // lattice point: pin.X 1000, topLeft.X -250 and a 300 m interval give 1250 / 300
                // truncated to 4, so gridStart.X = -200 and the lattice passes through 100, 400,
                // 700 and 1000.
                Point2D gridStart = gridPinPosition - (new Point2D(gridIntervalMetres * (long)((gridPinPosition.X - topLeft.X) / gridIntervalMetres),
                                                 gridIntervalMetres * (long)((gridPinPosition.Y - topLeft.Y) / gridIntervalMetres)));
                // Now work out what grid points to use
                //
                double screenRadiusSend = ((Height > Width) ? Width : Height);
                // Same first-point-near-centre selection as the absolute grid, with the same
                // no-labels outcome when nothing qualifies.
                int showGridX = Int32.MinValue;
                int showGridY = Int32.MinValue;

                for (int j = -6; j < 6; j++)
                {
                    for (int i = -6; i < 6; i++)
                    {
                        Point2D gridPointMetres = gridStart + (new Point2D(i * gridIntervalMetres, j * gridIntervalMetres));
                        Point2F gridPointScreen = ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(gridPointMetres);

                        Point2F deltaScreen = gridPointScreen - m_CentrePositionPixels;
                        double distanceMetres = Math.Sqrt(deltaScreen.X * deltaScreen.X + deltaScreen.Y * deltaScreen.Y);

                        if ((distanceMetres < (screenRadiusSend * 0.2)) && (showGridX == Int32.MinValue))
                        {
                            showGridX = i;
                        }

                        if ((distanceMetres < (screenRadiusSend * 0.2)) && (showGridY == Int32.MinValue))
                        {
                            showGridY = j;
                        }
                    }
                }

                // Now draw the grid lines
                //
                for (int j = -6; j < 6; j++)
                {
                    for (int i = -6; i < 6; i++)
                    {
                        Point2D screenPoint = gridStart + (new Point2D(i * gridIntervalMetres, j * gridIntervalMetres)); ;
                        // Offset from the pin; at the pin's own lattice point it is (0, 0), so
                        // those labels read zero in any unit.
                        Point2D relativeCoordinates = screenPoint - gridPinPosition;

                        // Crosses use the non-pinned conversion and the render target's entry
                        // transform, as in the absolute grid.
                        Point2F dotPointMetresScreen = ModelMetresToLogicalPixels_NoYFlip(screenPoint);
                        Point2F dotPointMetresScreenX = dotPointMetresScreen;
                        Point2F dotPointMetresScreenX2 = dotPointMetresScreen;
                        Point2F dotPointMetresScreenY = dotPointMetresScreen;
                        Point2F dotPointMetresScreenY2 = dotPointMetresScreen;

                        dotPointMetresScreenX.X -= 5;
                        dotPointMetresScreenX2.X += 5;
                        dotPointMetresScreenY.Y -= 5;
                        dotPointMetresScreenY2.Y += 5;

                        renderTarget.DrawLine(dotPointMetresScreenX, dotPointMetresScreenX2,
                            m_GridLineBrush);
                        renderTarget.DrawLine(dotPointMetresScreenY, dotPointMetresScreenY2,
                            m_GridLineBrush);

                        // Draw the text axis markers for the main X scales
                        //
                        if (i == showGridX + 2)
                        {
                            // Compose a string
                            //
                            double y = ConvertInternalToDisplayValue(relativeCoordinates.Y);
                            string xDisplayString;
                            // The Y offset is printed with precision chosen by the interval in
                            // metres, so a 0.5 m interval prints one decimal.
                            if (Math.Abs(gridIntervalMetres) >= 1.0)
                                xDisplayString = String.Format("{0:F0}{1}", y, unitStr);
                            else if (Math.Abs(gridIntervalMetres) >= 0.1)
                                xDisplayString = String.Format("{0:F1}{1}", y, unitStr);
                            else
                                xDisplayString = String.Format("{0:F2}{1}", y, unitStr);

                            // Un-flip the text
                            //
                            Matrix3x2F rotnMatrix = CalculateGridRotationCorrectionMatrix(screenPoint);

                            // Same transform order as the absolute grid: textFlip, then the
                            // point's correction, then screenFlip.
                            Matrix3x2F combinedMatrix = textFlip * rotnMatrix * screenFlip;
                            renderTarget.SaveDrawingState(m_DrawingStateBlock);

                            renderTarget.Transform = combinedMatrix;

                            // Left markers:
                            //
                            RectF background = new RectF
                                (
                                7,
                                -7,
                                Width,
                                Height
                                );

                            renderTarget.DrawText(xDisplayString,
                                m_GridTextFormat, background, m_GridTextBrush);

                            // Restoring here keeps the label transform from leaking into the
                            // crosses drawn for later lattice points.
                            renderTarget.RestoreDrawingState(m_DrawingStateBlock);
                        }
                        // Now for Y scales
                        //
                        if (j == showGridY + 2)
                        {
                            // Compose a string
                            //
                            double x = ConvertInternalToDisplayValue(relativeCoordinates.X);
                            string yDisplayString;
                            if (Math.Abs(gridIntervalMetres) >= 1.0)
                                yDisplayString = String.Format("{0:F0}{1}", x, unitStr);
                            else if (Math.Abs(gridIntervalMetres) >= 0.1)
                                yDisplayString = String.Format("{0:F1}{1}", x, unitStr);
                            else
                                yDisplayString = String.Format("{0:F2}{1}", x, unitStr);

                            // Un-flip the text
                            //
                            Matrix3x2F rotnMatrix = CalculateGridRotationCorrectionMatrix(screenPoint);

                            // The 90-degree rotation is applied before the flip and correction, as
                            // for the absolute X labels.
                            Matrix3x2F yRotnMatrix = Matrix3x2F.Rotation(90);

                            Matrix3x2F combinedMatrix = yRotnMatrix * textFlip * rotnMatrix * screenFlip;
                            renderTarget.SaveDrawingState(m_DrawingStateBlock);
                            renderTarget.Transform = combinedMatrix;

                            // Draw the top markers
                            //
                            RectF background = new RectF
                                (
                                7,
                                -7,
                                Width,
                                Height
                                );

                            renderTarget.DrawText(yDisplayString,
                                m_GridTextFormat, background, m_GridTextBrush);

                            renderTarget.RestoreDrawingState(m_DrawingStateBlock);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed like the other overlays, so the caller's frame continues.
                WindowsEvent.Log(ex);
            }
        }
        #endregion
    }
}
