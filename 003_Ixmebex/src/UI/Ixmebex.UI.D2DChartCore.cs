/*
 * Draws the chart with Direct2D. RenderScene begins a frame, clears it and sets a rotation, pan
 * and flip transform, then layers the background, regions, grids, watch and path overlays, chart
 * objects and mouse readouts before ending the draw. Grid drawing branches on the grid style, and
 * the polar grid centres ring scales, axes and a compass ring on the pinned chart object. Text
 * labels replace the scene transform with their own, so the drawing state is saved before them and
 * restored after them, and later layers keep the scene transform. Watch-circle setters look up a
 * chart object by uid, store values on it and can refresh; RenderDoubleWatchCircle reads those
 * values back. Render failures are logged rather than propagated.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;


using Ixmebex.UI;

using Ixmebex.Diamond.LicenseProvider;

using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX;

using Rect = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Rectangle;

namespace Ixmebex.UI
{
    public sealed partial class D2DChartCore : UserControl
    {

        #region D2DChart Grid Rendering Functions

        /// <summary>
        /// Draws up to five concentric range rings around the pinned object, each with a distance
        /// label. Spacing follows a 1-2-5 sequence chosen from the control size and the
        /// pixels-per-metre scale, so the largest ring is normally the biggest 1-2-5 value that
        /// does not exceed maxRadiusMetres.
        /// </summary>
        private void RenderRingScales(RenderTarget renderTarget, ChartObject pinnedObject)
        {
            if (pinnedObject == null)
                return;
            try
            {
                // Better way to control these circles
                // is to first determine theoretical
                // max radius
                // Then use LOG stuff to determine values [0.1 * n]
                double maxConstraint = Width < Height ? Height : Width;
                // This radius uses the larger of width and height; for example, an 800×600 control
                // at 10 px/m gives 400/10 = 40 m.
                double maxRadiusMetres = (maxConstraint / 2.0) / m_PixelsPerMetre;

                // spacing factors
                int[] spacings = new int[] { 1, 2, 5 };

                string unitString = ChartUnits.GetSpecificDisplayUnitAsString(m_Unit);

                double minBest = double.MaxValue;
                int iBest = 0;
                double multiplierBest = 0.001; // i.e. 1mm

                // For each spacing factor, the multiplier grows by tens from 1 mm until spacing ×
                // multiplier first exceeds maxRadiusMetres; the 15-step cap bounds the search.
                for (int i = 0; i < spacings.Length; i++)
                {
                    double multiplier = 0.001;
                    double d = 0.0;
                    for (int j = 0; j < 15; j++)
                    {
                        d = spacings[i] * multiplier;
                        if (d > maxRadiusMetres)
                            break;
                        multiplier *= 10.0; // (1, 10, 100) and (2, 20, 200) and (5, 50, 500) etc.
                    }

                    // is this better than what we have so far
                    if (d < minBest)
                    {
                        // This is the closest - but we need to go down one level
                        minBest = d;
                        // The strict comparison keeps the earlier spacing on a tie, and
                        // multiplierBest is stored with iBest so that spacings[iBest] ×
                        // multiplierBest equals minBest.
                        iBest = i;
                        multiplierBest = multiplier; 
                    }
                }

                // go down one level - to get the best
                iBest--;
                // minBest is the smallest round value above the limit, so stepping one place back
                // in the 1-2-5 sequence gives the largest ring that fits. Example: at 40 m the
                // candidates are 100 (1×100), 200 (2×100) and 50 (5×10); 5×10 wins, and stepping
                // back gives 2×10 = 20 m.
                if (iBest < 0)
                {
                    iBest = 2;
                    multiplierBest /= 10;
                }

                Point2D centreMetres = pinnedObject.PrimaryPositionMetres;
                Point2F centrePoint = ModelMetresToLogicalPixels_NoYFlip(centreMetres);

                // Render up to 5 circles
                for (int i = 0; i < 5; i++)
                {
                    // Each pass converts the current spacing to pixels. Rings of 40 px or less are
                    // skipped but still advance the sequence, so fewer than five may appear.
                    float radius = (float)(spacings[iBest] * multiplierBest * m_PixelsPerMetre);

                    if (radius > 40)
                    {
                        renderTarget.DrawEllipse(new Ellipse(centrePoint, radius, radius), m_GridLineBrush);

                        // The label size scales with the ring radius and is clamped between 12 and
                        // 11 plus the number of text formats; the format whose FontSize is nearest
                        // to it is then used.
                        float maxFontSize = (12 + m_RingScaleTextFormat.Length - 1);
                        float fontSize = radius / GridFontHeight;

                        if (fontSize < 12.0f)
                            fontSize = 12;
                        else if (fontSize > maxFontSize)
                            fontSize = maxFontSize;

                        TextFormat ocf = m_RingScaleTextFormat[0];
                        double best = double.MaxValue;

                        for (int j = 0; j < m_RingScaleTextFormat.Length; j++)
                        {
                            double d = Math.Abs(m_RingScaleTextFormat[j].FontSize - fontSize);
                            if (d < best)
                            {
                                best = d;
                                ocf = m_RingScaleTextFormat[j];
                            }
                        }

                        // measure
                        string scaleText;
                        double measureValue = spacings[iBest] * multiplierBest;
                        measureValue = ConvertInternalToDisplayValue(measureValue);
                        // Decimal places increase as the value shrinks, so a small spacing keeps a
                        // significant digit: 20 prints as "20" and 0.05 as "0.05".
                        if (measureValue >= 1.0)
                            scaleText = String.Format("{0:F0} {1}", measureValue, unitString);
                        else if (measureValue >= 0.1)
                            scaleText = String.Format("{0:F1} {1}", measureValue, unitString);
                        else if (measureValue >= 0.01)
                            scaleText = String.Format("{0:F2} {1}", measureValue, unitString);
                        else if (measureValue >= 0.001)
                            scaleText = String.Format("{0:F3} {1}", measureValue, unitString);
                        else if (measureValue >= 0.0001)
                            scaleText = String.Format("{0:F4} {1}", measureValue, unitString);
                        else 
                            scaleText = String.Format("{0:F5} {1}", measureValue, unitString);

                        Point2F drawPoint = new Point2F(0, 0);

                        using (TextLayout tl = m_DirectWriteFactory.CreateTextLayout(scaleText, ocf, Width, Height))
                        {
                            // The label is centred horizontally on the ring and placed beyond its
                            // edge by the radius plus the font size plus 2 px, in the same
                            // unflipped pixel space as the ring.
                            drawPoint = new Point2F(centrePoint.X - (tl.Metrics.Width / 2.0f), centrePoint.Y + radius + fontSize + 2.0f);
                        }

                        Matrix3x2F m3x2P1 = Matrix3x2F.Translation(drawPoint.X, drawPoint.Y);

                        Point2F tranPoint;
                        // The offset is measured from the ring centre to the pan position when
                        // panning is allowed, and to the centre position otherwise.
                        if (m_bAllowPanning)
                            tranPoint = m_PanPositionPixels - centrePoint;
                        else
                            tranPoint = m_CentrePositionPixels - centrePoint;
                        Matrix3x2F m3x2P2 = Matrix3x2F.Translation(tranPoint.X, tranPoint.Y);

                        // flip the vertical axis
                        Matrix3x2F m3x2P3 = new Matrix3x2F(1, 0, 0, -1, 0, ClientRectangle.Height);

                        // flip the matrix
                        Matrix3x2F m3x2P4 = new Matrix3x2F(1, 0, 0, -1, 0, 0);
                        // Row-vector matrices apply left to right: mirror y about zero, move to
                        // drawPoint, shift by tranPoint, then mirror about the client height. The
                        // two mirrors cancel on the glyphs, which stay upright, while the position
                        // still gets the screen flip.
                        Matrix3x2F m3x2P5 = m3x2P4 * m3x2P1 * m3x2P2 * m3x2P3;

                        // Setting Transform replaces the scene transform set in RenderScene, so
                        // the state is saved here and restored after the text for the next rings
                        // and later layers.
                        renderTarget.SaveDrawingState(m_DrawingStateBlock);
                        renderTarget.Transform = m3x2P5;
                        renderTarget.DrawText(scaleText, ocf,
                            new RectF(0.0f, 0.0f, Width, Height),
                            m_GridTextBrush,
                            DrawTextOptions.None, MeasuringMode.Natural);

                        renderTarget.RestoreDrawingState(m_DrawingStateBlock);

                        // if screen panning then offset with pan position
                        // else off with the default pinnedObjectPosition
                    }

                    // increment the iBest for next spacing
                    iBest--;
                    // Wrapping from spacing 1 to spacing 5 also divides the multiplier by ten.
                    // Continuing the example, the five rings are 20, 10, 5, 2 and 1 m, which is
                    // 200, 100, 50, 20 and 10 px, and only the first three pass the 40 px test.
                    if (iBest < 0)
                    {
                        iBest = spacings.Length - 1;
                        multiplierBest /= 10.0;
                    }
                }
            }
            catch (Exception exc)
            {
                Ixmebex.Helpers.WindowsEvent.Log(exc);
            }
        
        }


        /// <summary>
        /// Draws a thick ring at the edge of the view around the pinned object, with 16 ticks
        /// across it and four direction letters; all sizes come from the smaller of width and
        /// height.
        /// </summary>
        private void RenderMainCompassRing(RenderTarget renderTarget, ChartObject pinnedObject)
        {
            //  1. Draw N, S, E, W around edge
            // 2. Draw 16 tick marks each 22.5 degrees [Good for testing degree rotation of N, S, E, W letters]

            // use pinned object centre
            if (pinnedObject == null)
                return;
            try
            {
                float maxConstraint = Width > Height ? Height : Width;
                float radius = (float)(maxConstraint / 2.0);

                Point2D centreMetres = pinnedObject.PrimaryPositionMetres;
                Point2F centrePoint = ModelMetresToLogicalPixels_NoYFlip(centreMetres);

                // draw a ring representing boundry of outer radius of TextFormat
                float fontsize = maxConstraint / 30.0f;
                // The stroke is one thirtieth of the smaller dimension wide, and the radius is
                // pulled in by half of it so the stroke's outer edge sits at half that dimension.
                // Example: 600 px gives a 20 px stroke centred at 290 px, spanning 280 to 300 px.
                float halfRingWidth = fontsize / 2;
                radius -= halfRingWidth;
                renderTarget.DrawEllipse(
                    new Ellipse(centrePoint, radius, radius),
                    m_CompassRingBrush, fontsize);

                // draw tick marks from inside of ring to outside of ring
                // 22.5 degree intervals
                for (int i = 0; i < 16; i++)
                {
                    // NOTE: Compass Orientations North = 0 degrees and are postive clockwise about compass ring
                    // For inner/outer ticks - we need to make sure they fit in inside the ring NSEW labels should fit OUTSIDE the ring boundaries
                    double angularOrientation = 2.0 * Math.PI * i / 16.0;
                    // Angles are measured from +y, with sin giving x and cos giving y, so i = 0
                    // lands on +y and i = 4 on +x. Each tick spans the stroke from its inner edge
                    // to its outer edge.
                    Point2F outerPoint = centrePoint + new Point2F((float)((radius + halfRingWidth) * Math.Sin(angularOrientation)), (float)((radius + halfRingWidth) * Math.Cos(angularOrientation)));
                    Point2F innerPoint = centrePoint + new Point2F((float)((radius - halfRingWidth) * Math.Sin(angularOrientation)), (float)((radius - halfRingWidth) * Math.Cos(angularOrientation)));
                    renderTarget.DrawLine(outerPoint, innerPoint, m_GridLineBrush, 2.0f);
                 }

                // First Determine Best TextFormat to use
                TextFormat ocf = m_RingScaleTextFormat[0];
                double best = double.MaxValue;

                // Same nearest-FontSize choice as the ring labels, but the target size here is not
                // clamped first.
                for (int j = 0; j < m_RingScaleTextFormat.Length; j++)
                {
                    double d = Math.Abs(m_RingScaleTextFormat[j].FontSize - fontsize);
                    if (d < best)
                    {
                        best = d;
                        ocf = m_RingScaleTextFormat[j];
                    }
                }

                // Measure text regardless of East or West or North or South
                using (TextLayout tl = m_DirectWriteFactory.CreateTextLayout("M", ocf, Width, Height))
                {
                    // "M" is measured once, and its width and height offset all four letter
                    // anchors, so every letter is placed with the same box.
                    Point2F northPixel = new Point2F(centrePoint.X - tl.Metrics.Width - 1, centrePoint.Y + radius + (tl.Metrics.Height / 2.0f));
                    Point2F westPixel = new Point2F(centrePoint.X - tl.Metrics.Width - 1, centrePoint.Y - radius + (tl.Metrics.Height / 2.0f));

                    Point2F southPixel = new Point2F(centrePoint.X - radius - (tl.Metrics.Width / 2.0f), centrePoint.Y + tl.Metrics.Height);
                    Point2F eastPixel = new Point2F(centrePoint.X + radius - (tl.Metrics.Width / 2.0f), centrePoint.Y + tl.Metrics.Height);

                    // don't just flip y - here because dealing with text - will mirror image
                    // this means we have to create matrix for each point - based on orientation of the letter
                    // but we do NOT want to flip each point

                    Matrix3x2F mat1 = CalculateGridRotationCorrectionMatrix(northPixel);
                    Matrix3x2F mat2 = CalculateGridRotationCorrectionMatrix(westPixel);
                    Matrix3x2F mat3 = CalculateGridRotationCorrectionMatrix(southPixel);
                    Matrix3x2F mat4 = CalculateGridRotationCorrectionMatrix(eastPixel);
                    Matrix3x2F matF = new Matrix3x2F(1, 0, 0, -1, 0, ClientRectangle.Height);
                    Matrix3x2F matYF = new Matrix3x2F(1, 0, 0, -1, 0, 0);

                    // Each letter gets a correction matrix built from its own anchor, wrapped in
                    // the same mirror-about-zero and mirror-about-height pair used for the ring
                    // labels so the glyphs do not come out mirrored.
                    Matrix3x2F m3x2Final1 = matYF * mat1 * matF;
                    Matrix3x2F m3x2Final2 = matYF * mat2 * matF;
                    Matrix3x2F m3x2Final3 = matYF * mat3 * matF;
                    Matrix3x2F m3x2Final4 = matYF * mat4 * matF;

                    // One save before the four letters and one restore after them put the scene
                    // transform back.
                    renderTarget.SaveDrawingState(m_DrawingStateBlock);

                    renderTarget.Transform = m3x2Final1;
                    renderTarget.DrawText("N", ocf,
                        new RectF(0.0f, 0.0f, Width, Height),
                        m_GridTextBrush,
                        DrawTextOptions.None, MeasuringMode.Natural);

                    renderTarget.Transform = m3x2Final2;
                    renderTarget.DrawText("S", ocf,
                        new RectF(0.0f, 0.0f, Width, Height),
                        m_GridTextBrush,
                        DrawTextOptions.None, MeasuringMode.Natural);

                    renderTarget.Transform = m3x2Final3;
                    renderTarget.DrawText("W", ocf,
                        new RectF(0.0f, 0.0f, Width, Height),
                        m_GridTextBrush,
                        DrawTextOptions.None, MeasuringMode.Natural);

                    renderTarget.Transform = m3x2Final4;
                    renderTarget.DrawText("E", ocf,
                        new RectF(0.0f, 0.0f, Width, Height),
                        m_GridTextBrush,
                        DrawTextOptions.None, MeasuringMode.Natural);
                    renderTarget.RestoreDrawingState(m_DrawingStateBlock);
                }
            }
            catch (Exception exc)
            {
                Ixmebex.Helpers.WindowsEvent.Log(exc);
            }
        }

        /// <summary>
        /// Draws two crossing lines through the pinned object, each as long as the smaller control
        /// dimension, because the radius is half of that dimension.
        /// </summary>
        private void RenderMainCompassAxes(RenderTarget renderTarget, ChartObject pinnedObject)
        {
            // use pinned object centre
            if (pinnedObject == null)
                return;
            try
            {

                double maxConstraint = Width > Height ? Height : Width;
                float radius = (float)(maxConstraint / 2.0);

                // get pinned object position
                Point2D centreMetres = pinnedObject.PrimaryPositionMetres;
                Point2F centrePoint = ModelMetresToLogicalPixels_NoYFlip(centreMetres);

                renderTarget.DrawLine(centrePoint + new Point2F(-radius, 0), centrePoint + new Point2F(radius, 0), m_GridLineBrush);
                renderTarget.DrawLine(centrePoint + new Point2F(0, -radius), centrePoint + new Point2F(0, radius), m_GridLineBrush);

            }
            catch (Exception exc)
            {
                Ixmebex.Helpers.WindowsEvent.Log(exc);
            }
        }


        /// <summary>
        /// Ring scales are drawn whenever a pinned object exists; the axes and the compass ring
        /// follow only when their flags are set, so they are drawn over the rings.
        /// </summary>
        private void RenderPolarGrid(RenderTarget renderTarget, ChartObject pinnedObject)
        {
            if (pinnedObject == null)
                return;

            try
            {
                RenderRingScales(renderTarget, pinnedObject);
                if (m_bShowPolarNSEWAxes)
                {
                    RenderMainCompassAxes(renderTarget, pinnedObject);
                }

                if (m_bShowPolarCompassRing)
                    RenderMainCompassRing(renderTarget, pinnedObject);
            }
            catch (Exception exc)
            {
                Ixmebex.Helpers.WindowsEvent.Log(exc);
            }
        }

        /// <summary>
        /// A relative grid needs the pinned object and draws nothing without one; an absolute grid
        /// does not use it; None or any unlisted style draws nothing.
        /// </summary>
        private void RenderGrid(RenderTarget renderTarget)
        {
            try
            {
                switch (m_GridStyle)
                {
                    case GridStyle.Relative:
                        ChartObject cs = GetPinnedChartObject();
                        if (cs != null)
                            RenderRelativeGridLines(renderTarget, cs);
                        break;
                    case GridStyle.Absolute:
                        RenderAbsoluteGridLines(renderTarget);
                        break;
                    case GridStyle.None:
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                Ixmebex.Helpers.WindowsEvent.Log(exc);
            }
        }


        #endregion

        #region D2DChart Custom Rendering Functions

        /// <summary>
        /// Draws the banner text rotated by 45 degrees about the centre pixel; a null or empty
        /// message draws nothing.
        /// </summary>
        private void RenderBanner(RenderTarget renderTarget)
        {
            if (String.IsNullOrEmpty(m_Bannermessage))
                return;
            try
            {
                renderTarget.SaveDrawingState(m_DrawingStateBlock);

                // This replaces the scene flip and pan instead of combining with them, so the
                // banner is placed in plain pixels; the saved state is restored afterwards.
                renderTarget.Transform = Matrix3x2F.Rotation(-45.0f, m_CentrePositionPixels);

                using (TextLayout tl = m_DirectWriteFactory.CreateTextLayout(m_Bannermessage, m_BannerTextFormat, Width, Height))
                {
                    // The box starts two thirds of the text width left of centre and half its
                    // height above it, so the text's midpoint falls a sixth of its width before
                    // the centre along the rotated line.
                    RectF r = new RectF(m_CentrePositionPixels.X - ((tl.Metrics.Width * 2.0f) / 3.0f),
                        m_CentrePositionPixels.Y - tl.Metrics.Height / 2.0f,
                        Width, Height);

                    renderTarget.DrawText(
                        m_Bannermessage,
                        m_BannerTextFormat, r, m_BannerBrush,
                        DrawTextOptions.None, MeasuringMode.Natural);
                }
                renderTarget.RestoreDrawingState(m_DrawingStateBlock);


            }
            catch (Exception exc)
            {
                Ixmebex.Helpers.WindowsEvent.Log(exc);
            }
        }

        /// <summary>
        /// Renders one complete frame; a null target draws nothing. Layers are drawn in call order,
        /// so each later layer covers the earlier ones.
        /// </summary>
        private void RenderScene(RenderTarget renderTarget)
        {
            if (renderTarget == null)
                return;
            try
            {

                renderTarget.BeginDraw();
                renderTarget.Clear(m_BackgroundColor);

                // the flip / rotation and panning matrices
                Matrix3x2F mFlip = new Matrix3x2F(1, 0, 0, -1, 0, ClientRectangle.Height);
                Matrix3x2F mTransForm = CalculateChartPinnedObjectRotationAndPanMatrix();
                // The pinned-object rotation and pan apply first, then the flip about the client
                // height turns y-up model space into y-down pixels. The label helpers in this file
                // restore this transform after replacing it.
                Matrix3x2F matrix = mTransForm * mFlip;
                renderTarget.Transform = matrix;

                // Fetched once and passed to the polar grid, which returns early when it is null.
                ChartObject pinnedObject = GetPinnedChartObject();

                RenderBackgroundBitmap(renderTarget);
                RenderRegions(renderTarget);

                if (m_bShowBannerMessage)
                    RenderBanner(renderTarget);

                if (m_bShowBackdrop)
                    RenderBackdrop(renderTarget);

                if (m_bShowMiniNorthUpSymbol)
                    RenderNorthSymbol(renderTarget);

                if (m_bShowRunLines)
                    RenderRunLineTemplates(renderTarget);

                RenderGrid(renderTarget);

                if (m_bShowPolarGrid)
                    RenderPolarGrid(renderTarget, pinnedObject);

                if (m_bShowErrorEllipses)
                    RenderErrorEllipses(renderTarget);

                if (m_bShowWatchCircles)
                    RenderWatchCircles(renderTarget);

                RenderHeadingArrows(renderTarget);

                if (m_bShowAcousticPaths)
                    RenderStaticPaths(renderTarget);

                if (m_bShowPulsedAcousticPaths)
                    RenderPulsedAcousticPaths(renderTarget);

                if (m_bShowRangeBearingLines)
                    RenderRangeBearingLines(renderTarget);

                // iterate through the main chart objects - render them and their shadows - also history
                foreach (ChartObject cs in m_ChartObjects.Values)
                {
                    // Region drag points are never drawn here and null entries are skipped.
                    // Waypoints and vehicle reference points appear only when their show flags are
                    // set.
                    if (cs != null && cs.ObjectType != ObjectType.RegionDragPoint)
                    {
                        if ((cs.ObjectType != ObjectType.WayPoint || m_bShowWayPoints) &&
                            (cs.ObjectType != ObjectType.VehicleReferencePoint || m_bShowVehicleReferencePoints))
                        {
                            // For each object the scalable shape is drawn first, then the optional
                            // history, then the main point and the non-scalable entities on top.
                            RenderScalableShape(renderTarget, cs);

                            if (m_bShowHistory)
                                RenderHistory(renderTarget, cs);

                            RenderMainPoint(renderTarget, cs);
                            RenderNonScalableEntities(renderTarget, cs);
                        }
                    }
                }

                if (m_bShowInfoText)
                    RenderInfoText(renderTarget);

                // Mouse coordinates are shown only in these four interaction modes.
                if ((InteractionMode == UIMode.MouseCoordinates) ||
                    (InteractionMode == UIMode.MoveObject) ||
                    (InteractionMode == UIMode.AddWayPoint) ||
                    (InteractionMode == UIMode.DrawRegion))
                {
                    RenderMouseCoordinates(renderTarget);
                }

                Tags tag1;
                ErrorCode ec;

                // TryEndDraw reports the result of ending the draw through its out parameters.
                renderTarget.TryEndDraw(out tag1, out ec);
                DumpMembers();

            }
            catch (Exception exc)
            {
                Ixmebex.Helpers.WindowsEvent.Log(exc);
            }
            // This runs after the catch, so the dump request is cleared even when rendering threw.
            DumpRequired = false;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Escape (0x1B) cancels the region in progress: it removes the region, clears the
            // polygon hit state and redraws. The base call still raises KeyPress for other
            // handlers.
            if (e.KeyChar == 0x1B)
            {
                RemoveCurrentRegion();
                ClearPolyRegionHitState();
                RefreshAll();
            }
            base.OnKeyPress(e);
        }

        private void DumpMembers()
        {
            try
            {
                if (!DumpRequired) return;
            }
            catch (Exception e)
            {
                Ixmebex.Helpers.WindowsEvent.Log(e);
            }
        }

        private void DumpMatrix(Matrix3x2F m)
        {
            try
            {
                if (!DumpRequired) return;
            }
            catch (Exception e)
            {
                Ixmebex.Helpers.WindowsEvent.Log(e);
            }
        }

        #endregion

        #region D2DChart Watch Circle Functions

        /// <summary>
        /// Stores both radii in metres in any order, because RenderDoubleWatchCircle sorts them. An
        /// unknown uid returns false and changes nothing. Passing bRefesh as false allows several
        /// values to be updated before a single refresh.
        /// </summary>
        public bool SetObjectDoubleWatchCircleRadius(long uid, double radius1Metres, double radius2Metres, Boolean bRefesh = true)
        {
            bool result = false;
            if (m_ChartObjects.ContainsKey(uid))
            {
                ChartObject cs = m_ChartObjects[uid];
                cs.DoubleWatchCircleRadius1Metres = radius1Metres;
                cs.DoubleWatchCircleRadius2Metres = radius2Metres;
                if (bRefesh)
                    RefreshAll();
                result = true;
            }
            return result;
        }


        /// <summary>
        /// Returns true only when the uid exists; an exception is logged and the result stays
        /// false.
        /// </summary>
        public bool SetObjectDoubleWatchCircleVisibility(long uid, bool bVisible, Boolean bRefesh = true)
        {
            bool result = false;
            try
            {
                if (m_ChartObjects.ContainsKey(uid))
                {
                    ChartObject cs = m_ChartObjects[uid];
                    cs.DoubleWatchCircleVisible = bVisible;
                    if (bRefesh)
                        RefreshAll();
                    result = true;
                }
            }
            catch (Exception exc)
            {
                Ixmebex.Helpers.WindowsEvent.Log(exc);
            }
            return result;
        }

        /// <summary>
        /// The inner and outer statuses are stored separately, and each picks its own brushes when
        /// the circle is drawn.
        /// </summary>
        public bool SetObjectDoubleWatchCircleStatus(long uid, WatchStatus wsInnerStatus, WatchStatus wsOuterStatus, Boolean bRefesh = true)
        {
            bool result = false;
            try
            {
                if (m_ChartObjects.ContainsKey(uid))
                {
                    ChartObject cs = m_ChartObjects[uid];
                    cs.DoubleWatchCircleInnerStatus = wsInnerStatus;
                    cs.DoubleWatchCircleOuterStatus = wsOuterStatus;
                    if (bRefesh)
                        RefreshAll();
                    result = true;
                }
            }
            catch (Exception exc)
            {
                Ixmebex.Helpers.WindowsEvent.Log(exc);
            }
            return result;
        }

        /// <summary>
        /// Draws a band between the two radii and a filled inner disc around the object, coloured
        /// by the stored statuses; a hidden circle draws nothing.
        /// </summary>
        private void RenderDoubleWatchCircle(RenderTarget renderTarget, ChartObject sourceObject)
        {
            try
            {
                if (sourceObject.DoubleWatchCircleVisible)
                {
                    Point2F position = ModelMetresToLogicalPixels_NoYFlip(sourceObject.PrimaryPositionMetres);

                    float innerPixelRadius = 0;
                    float outerPixelRadius = 0;

                    // Sorting the radii makes the setter's argument order irrelevant; equal radii
                    // take the else branch and give a zero-width band, which is raised to 1 px
                    // below.
                    if (sourceObject.DoubleWatchCircleRadius1Metres < sourceObject.DoubleWatchCircleRadius2Metres)
                    {
                        innerPixelRadius = (float)(sourceObject.DoubleWatchCircleRadius1Metres * m_PixelsPerMetre);
                        outerPixelRadius = (float)(sourceObject.DoubleWatchCircleRadius2Metres * m_PixelsPerMetre);
                    }
                    else
                    {
                        outerPixelRadius = (float)(sourceObject.DoubleWatchCircleRadius1Metres * m_PixelsPerMetre);
                        innerPixelRadius = (float)(sourceObject.DoubleWatchCircleRadius2Metres * m_PixelsPerMetre);
                    }


                    // The not-triggered brushes are the defaults, so a status with no case below
                    // is drawn as not triggered.
                    SolidColorBrush innerRegionColour = m_WatchCircleNotTriggeredFillBrush;
                    SolidColorBrush innerLineColour = m_WatchCircleNotTriggeredBrush;


                    SolidColorBrush outerRegionColour = m_WatchCircleNotTriggeredFillBrush;
                    SolidColorBrush outerLineColour = m_WatchCircleNotTriggeredBrush;

                    switch (sourceObject.DoubleWatchCircleInnerStatus)
                    {
                        case WatchStatus.NotTriggered:
                            innerRegionColour = m_WatchCircleNotTriggeredFillBrush;
                            innerLineColour = m_WatchCircleNotTriggeredBrush;
                            break;
                        case WatchStatus.Warning:
                            innerRegionColour = m_WatchCircleWarningBrush;
                            innerLineColour = m_WatchCircleWarningBrush;
                            break;
                        case WatchStatus.Alarm:
                            innerRegionColour = m_WatchCircleAlarmBrush;
                            innerLineColour = m_WatchCircleAlarmBrush;
                            break;
                        // The NotTriggered* statuses keep the neutral fill and change only the
                        // outline colour.
                        case WatchStatus.NotTriggeredWarning:
                            innerRegionColour = m_WatchCircleNotTriggeredFillBrush;
                            innerLineColour = m_WatchCircleWarningLineBrush;
                            break;
                        case WatchStatus.NotTriggeredAlarm:
                            innerRegionColour = m_WatchCircleNotTriggeredFillBrush;
                            innerLineColour = m_WatchCircleAlarmLineBrush;
                            break;

                    }

                    switch (sourceObject.DoubleWatchCircleOuterStatus)
                    {
                        case WatchStatus.NotTriggered:
                            outerRegionColour = m_WatchCircleNotTriggeredFillBrush;
                            outerLineColour = m_WatchCircleNotTriggeredBrush;
                            break;
                        case WatchStatus.Warning:
                            outerRegionColour = m_WatchCircleWarningBrush;
                            outerLineColour = m_WatchCircleWarningBrush;
                            break;
                        case WatchStatus.Alarm:
                            outerRegionColour = m_WatchCircleAlarmBrush;
                            outerLineColour = m_WatchCircleAlarmBrush;
                            break;
                        case WatchStatus.NotTriggeredWarning:
                            outerRegionColour = m_WatchCircleNotTriggeredFillBrush;
                            outerLineColour = m_WatchCircleWarningLineBrush;
                            break;
                        case WatchStatus.NotTriggeredAlarm:
                            outerRegionColour = m_WatchCircleNotTriggeredFillBrush;
                            outerLineColour = m_WatchCircleAlarmLineBrush;
                            break;

                    }



                    // The band is a single stroke as wide as the gap between the radii, centred
                    // half a width inside the outer radius so it covers exactly inner to outer.
                    // Example: radii of 50 and 80 px give a 30 px stroke at 65 px. Widths of 1 px
                    // or less are set to 1.
                    float outerLineWidth = outerPixelRadius - innerPixelRadius;
                    if (outerLineWidth <= 1)
                        outerLineWidth = 1;
                    float outerLineRadius = outerLineWidth / 2;
                    float adjustedOuterPixelRadius = outerPixelRadius - outerLineRadius;

                    // outer arc - 
                    renderTarget.DrawEllipse(
                        new Ellipse(position, adjustedOuterPixelRadius, adjustedOuterPixelRadius),
                        outerRegionColour, outerLineWidth);

                    // fill the inner area
                    renderTarget.FillEllipse(new
                        Ellipse(position, innerPixelRadius, innerPixelRadius),
                        innerRegionColour);

                    // rings
                    renderTarget.DrawEllipse(
                        new Ellipse(position, outerPixelRadius, outerPixelRadius),
                        outerLineColour, 1, m_WatchCircleStrokeStyle);

                    // The 1 px outlines at both radii are drawn last, so they stay on top of the
                    // band and the fill.
                    renderTarget.DrawEllipse(new
                        Ellipse(position, innerPixelRadius, innerPixelRadius),
                        innerLineColour, 1, m_WatchCircleStrokeStyle);
                }
            }
            catch (Exception exc)
            {
                Ixmebex.Helpers.WindowsEvent.Log(exc);
            }
        }


        #endregion

        private delegate void RenderHandler();

        // public delegates
        public delegate void ObjectMovedDelegate(long uid, ObjectType type, Point2D modelMetres);
        public delegate void ObjectFinishedMoveDelegate(long uid, ObjectType type);
        public delegate void ObjectCreatedDelegate(ObjectType type, Point2D modelMetres);

        /// <summary>
        /// Carries both the model position in metres and the screen point, whose type is
        /// System.Drawing.Point rather than a Direct2D point.
        /// </summary>
        public delegate void ContextMenuDelegate(long uid, ObjectType type, Point2D modelMetres, System.Drawing.Point screenPoint);
        public delegate void UIInteractionCompleteDelegate(UIMode interactionCompleted);
        public delegate void ZoomChangeDelegate(System.Drawing.Point zoomPoint, float pixelsPerMetres);
    }


}
