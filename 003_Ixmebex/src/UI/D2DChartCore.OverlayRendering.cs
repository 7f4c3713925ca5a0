/*
 * Draws the chart's overlay layers onto a Direct2D render target: polygon regions, range and
 * bearing lines, run-line templates, pulsed and static acoustic paths, watch circles, error
 * ellipses, the north symbol, and heading and course-made-good arrows. Each collection-level
 * method walks a shared collection (m_ChartObjects, m_Regions, m_RangeBearingLines and so on),
 * resolves object UIDs through GetChartObject, and hands each item to a per-item method. The
 * per-item methods convert model metres to logical pixels with ModelMetresToLogicalPixels_NoYFlip
 * and choose brushes from the item's state. Methods that need upright text or rotated shapes save
 * into the single shared m_DrawingStateBlock, set a transform, draw, then restore, so these
 * save/restore pairs must not nest. Every method catches and logs its own exceptions, so a failure
 * ends only the drawing done inside that try block.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;
using RectangleF = System.Drawing.RectangleF;
using Ixmebex.Helpers;


namespace Ixmebex.UI
{
    public sealed partial class D2DChartCore : UserControl
    {
        #region "RenderMethods"

        /// <summary>
        /// The whole loop sits in one try block, so an exception from one region also stops drawing
        /// of the regions after it for this frame.
        /// </summary>
        private void RenderRegions(RenderTarget renderTarget)
        {
            try
            {
                // Each layer sets its own anti-alias mode rather than relying on the mode a
                // previous layer left on the render target: per-primitive when high-quality
                // rendering is on, aliased otherwise.
                renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;

                // Render the new region first as it will be over the top.
                if (m_CurrentRegion != null)
                {
                    RenderRegion(renderTarget, m_CurrentRegion, true);  // true = current
                }

                // Stored regions are drawn with the current flag false; m_CurrentRegion is null
                // whenever no region is in progress.
                foreach (PolyRegion region in m_Regions)
                {
                    RenderRegion(renderTarget, region, false);  // false = not current
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// The line being dragged is drawn only once both of its endpoints resolve to objects,
        /// meaning neither UID is the -1 placeholder.
        /// </summary>
        private void RenderRangeBearingLines(RenderTarget renderTarget)
        {
            try
            {
                renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;

                // Render the new range and bearing line first as it will be over the top of existing lines.
                if (m_CurrentDraggedRangeLine != null && m_CurrentDraggedRangeLine.SourceUID != -1 && m_CurrentDraggedRangeLine.DestinationUID != -1)
                {
                    RenderRangeBearing(renderTarget, m_CurrentDraggedRangeLine, true);  // true = current
                }

                foreach (RangeBearingLine rangeBearingLine in m_RangeBearingLines)
                {
                    // A line touching a waypoint at either end is hidden unless waypoints are
                    // shown. For example, a line from a waypoint to a vehicle reference point is
                    // skipped while m_bShowWayPoints is false, whatever the reference-point
                    // setting.
                    if (m_bShowWayPoints || (rangeBearingLine.SourceType != ObjectType.WayPoint && rangeBearingLine.DestinationType != ObjectType.WayPoint))
                    {
                        // The same rule applies to vehicle reference points. A line must pass both
                        // filters to be drawn.
                        if (m_bShowVehicleReferencePoints || (rangeBearingLine.SourceType != ObjectType.VehicleReferencePoint && rangeBearingLine.DestinationType != ObjectType.VehicleReferencePoint))
                        {
                            RenderRangeBearing(renderTarget, rangeBearingLine, false);  // false = not current
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Draws a template's elements at offsets from its centre object, then optionally a range
        /// and bearing annotation from the centre to the outer drag point. If the centre UID no
        /// longer resolves, nothing is drawn.
        /// </summary>
        private void RenderRunLineTemplate(RenderTarget renderTarget, RunLineTemplate runLineTemplate, bool bShowRangeBearingCircle)
        {
            ChartObject centreObject = GetChartObject(runLineTemplate.CentreUID);
            if (centreObject == null)
            {
                return; // No centre, so drop out.
            }
            try
            {
                // Standard circle and line definitions.
                float fLineWidthInActive = 1.5f;
                float fLineWidthActive = 1.5f;
                // This 14 px value serves both as the gap that places the annotation arrowhead and
                // as the arrowhead size passed to CreateArrowHead.
                float l_fRangeBearingTextSpace = 14.0f;
                TextFormat runlineTextFormat = m_RangeBearingTextFormat;
                // Element positions are stored as metre offsets from the centre, so every element
                // point below is centreMetres plus an offset.
                Point2D centreMetres = centreObject.PrimaryPositionMetres;
                Point2D outerMetres = runLineTemplate.OuterDragPointMetres;

                // Now get the logical pixel centre positions so we can work in pixels for drawing.
                Point2F pixelCentre = ModelMetresToLogicalPixels_NoYFlip(centreMetres);
                Point2F pixelOuter = ModelMetresToLogicalPixels_NoYFlip(outerMetres);
                // deltaPixels provides the on-screen length here and is later normalised in place
                // to give the arrow direction.
                Point2D deltaPixels = (Point2D)(pixelOuter - pixelCentre);
                double lengthPixels = deltaPixels.Length;

                foreach (RunLineElement element in runLineTemplate.Elements)
                {
                    float width = fLineWidthActive;

                    // A hit element is drawn 3 px wide instead of 1.5 px. Dotted elements always
                    // use fLineWidthInActive, so the highlight shows only on solid ones.
                    if (element.IsHit)
                    {
                        width = 3.0f;
                    }

                    // Line Element
                    if (element is Runline_LineElement)
                    {
                        Runline_LineElement lineElement = element as Runline_LineElement;
                        Point2F from = ModelMetresToLogicalPixels_NoYFlip(centreMetres + lineElement.FromMetres);
                        Point2F to = ModelMetresToLogicalPixels_NoYFlip(centreMetres + lineElement.ToMetres);
                        SolidColorBrush brush = null;
                        // A dotted line always uses the inactive brush and the dotted stroke,
                        // whatever its IsActive flag.
                        if (element.IsDotted)
                        {
                            brush = m_RunLineInActiveBrush;
                        }
                        else
                        {
                            brush = element.IsActive ? m_RunLineActiveBrush : m_RunLineInActiveBrush;
                        }
                        renderTarget.DrawLine(from, to, brush, element.IsDotted ? fLineWidthInActive : width, element.IsDotted ? m_RunLineStrokeStyleDotted : m_RunLineStrokeStyleSolid);
                    }
                    // Circle Element
                    else if (element is Runline_CircleElement)
                    {
                        Runline_CircleElement circleElement = element as Runline_CircleElement;
                        Point2F offset = ModelMetresToLogicalPixels_NoYFlip(centreMetres + circleElement.OffsetMetres);
                        // The radius scales by pixels per metre. For example, a 10 m radius at 2
                        // px/m gives a 20 px radius.
                        float radius = (float)(circleElement.RadiusMetres * m_PixelsPerMetre);
                        SolidColorBrush brush = null;
                        // A circle gets the active brush only when it is active and not dotted;
                        // every other case uses the inactive brush.
                        if (element.IsActive)
                        {
                            brush = element.IsDotted ? m_RunLineInActiveBrush : m_RunLineActiveBrush;
                        }
                        else
                        {
                            brush = m_RunLineInActiveBrush;
                        }
                        // Only solid circles with UseFill are filled: with the background brush
                        // when active, which hides what lies beneath, and with the inactive brush
                        // otherwise. The fill goes first so the outline stays visible on top.
                        if (circleElement.UseFill && !element.IsDotted)
                        {
                            renderTarget.FillEllipse(new Ellipse(offset, radius, radius), element.IsActive ? m_BackgroundBrush : m_RunLineInActiveBrush);
                        }
                        renderTarget.DrawEllipse(new Ellipse(offset, radius, radius), brush, element.IsDotted ? fLineWidthInActive : width, element.IsDotted ? m_RunLineStrokeStyleDotted : m_RunLineStrokeStyleSolid);
                    }
                }

                // The annotation is drawn only on request. RenderRunLineTemplates asks for it only
                // for the template being dragged.
                if (bShowRangeBearingCircle)
                {
                    // Now work out the far position.
                    // We use internal metres values for all calcs as it's the most accurate.
                    double slantRangeMetres;
                    double bearingDegrees;
                    double theta;
                    // Both points get Z = 0, so the slant range is the horizontal distance between
                    // centre and outer point.
                    CalculateRangeBearing(new Point3D(centreMetres.X, centreMetres.Y, 0), new Point3D(outerMetres.X, outerMetres.Y, 0), out slantRangeMetres, out theta, out bearingDegrees);
                    string units = ChartUnits.GetSpecificDisplayUnitAsString(m_Unit);
                    // The range is converted from internal metres to the current display unit so
                    // it matches the units text appended after it.
                    slantRangeMetres = ConvertInternalToDisplayValue(slantRangeMetres);

                    // Two lines of text: range to two decimals followed by the unit string, then
                    // bearing to one decimal with a degree sign. For example, a range of 123.456
                    // becomes "123.46" plus the units.
                    string text = string.Format("{0:F2}{1}\r\n{2:F1}°", slantRangeMetres, units, bearingDegrees);

                    RectF textLayoutRectangle;
                    // The layout is built only to measure the text and is disposed straight away.
                    // The rectangle is centred on the origin, spanning the full text width and
                    // height, so its final position depends entirely on the transform set below.
                    using (TextLayout textLayout = m_DirectWriteFactory.CreateTextLayout(text, runlineTextFormat, Width, Height))
                    {
                        textLayoutRectangle = new RectF(-textLayout.Metrics.Width / 2, -textLayout.Metrics.Height / 2, textLayout.Metrics.Width / 2, textLayout.Metrics.Height / 2);
                    }

                    // We need to calc the actual pixel distance on screen first. 
                    float pixelDistanceToMove = l_fRangeBearingTextSpace + 4 + (float)Math.Sqrt(textLayoutRectangle.Width * textLayoutRectangle.Width + textLayoutRectangle.Height * textLayoutRectangle.Height) / 2;
                    // The arrowhead sits at a fraction of the centre-to-outer line. With a 200 px
                    // line and the 51.54 px above, the fraction is 0.55 + 0.2577 ≈ 0.808, placing
                    // it about 161.5 px from the centre.
                    float fractionDistanceToMove = 0.55f + (float)(pixelDistanceToMove / lengthPixels);
                    Point2F midPoint = pixelCentre + ((pixelOuter - pixelCentre) * (double)fractionDistanceToMove);

                    // Now the screen movement is known, work out the coordinates of the end line.
                    MatrixLibrary.Matrix nNormals = new MatrixLibrary.Matrix(2, 1);
                    // This chained assignment normalises deltaPixels in place and copies the unit
                    // direction into the 2×1 matrix that CreateArrowHead takes.
                    nNormals[0, 0] = deltaPixels.X = deltaPixels.X / lengthPixels;
                    nNormals[1, 0] = deltaPixels.Y = deltaPixels.Y / lengthPixels;

                    // The geometry is disposed right after filling because a new one is created on
                    // every call.
                    using (Geometry geometry = CreateArrowHead(renderTarget, nNormals, midPoint, l_fRangeBearingTextSpace, 50))
                    {
                        renderTarget.FillGeometry(geometry, m_RangeBearingBrush);
                    }

                    // Draw the centre line.
                    renderTarget.DrawLine(pixelCentre, pixelOuter, m_RangeBearingBrush, fLineWidthInActive, m_RangeBearingStrokeStyle);

                    // Draw the text in a rectangle in the appropriate place.
                    // Calculate the midpoint so we can work out where to drop the text.
                    Point2D midPointMetres = centreMetres + outerMetres;
                    midPointMetres.X /= 2;
                    midPointMetres.Y /= 2;

                    // We need to counter act the rotation that will have been applied
                    // to the parent container. We must do simple rotation
                    // because we don't want to compensate for the mirror effect.
                    Matrix3x2F rotation = CalculateRotationCorrectionMatrix(midPointMetres);
                    // The first matrix flips Y and shifts by the client height. The second also
                    // negates Y but has no translation, so the text is flipped about its own
                    // origin.
                    Matrix3x2F invertYMatrix = new Matrix3x2F(1, 0, 0, -1, 0f, ClientRectangle.Height);
                    Matrix3x2F invertXMatrix = new Matrix3x2F(1, 0, 0, -1, 0f, 0f);

                    // Must also account for our y flip correction because DirectX text doesn't work if flipped.
                    Matrix3x2F finalMatrix = invertXMatrix * rotation * invertYMatrix;

                    // We need to save drawing settings here temporarily.
                    renderTarget.SaveDrawingState(m_DrawingStateBlock);
                    renderTarget.Transform = finalMatrix;

                    // The rectangle grows by 2 px on each side for a padded background box, then
                    // shrinks back so the text is laid out in its measured bounds.
                    textLayoutRectangle.Left -= 2;
                    textLayoutRectangle.Top -= 2;
                    textLayoutRectangle.Right += 2;
                    textLayoutRectangle.Bottom += 2;
                    renderTarget.FillRectangle(textLayoutRectangle, m_BackgroundBrush);
                    renderTarget.TextAntiAliasMode = TextAntiAliasMode.ClearType;
                    textLayoutRectangle.Left += 2;
                    textLayoutRectangle.Top += 2;
                    textLayoutRectangle.Right -= 2;
                    textLayoutRectangle.Bottom -= 2;
                    renderTarget.DrawText(text, runlineTextFormat, textLayoutRectangle, m_RangeBearingBrush);

                    // Restores the transform and text mode so later layers draw in the normal
                    // chart space.
                    renderTarget.RestoreDrawingState(m_DrawingStateBlock);
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// The dragged template is drawn only when both its centre and outer drag point UIDs are
        /// set, and it is the only one drawn with the range and bearing annotation.
        /// </summary>
        private void RenderRunLineTemplates(RenderTarget renderTarget)
        {
            try
            {
                renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;

                // Render the new range and bearing line first as it will be over the top of existing line.s.
                if (m_CurrentDraggedRunLineTemplate != null && m_CurrentDraggedRunLineTemplate.CentreUID != -1 && m_CurrentDraggedRunLineTemplate.OuterDragPointUID != -1)
                {
                    RenderRunLineTemplate(renderTarget, m_CurrentDraggedRunLineTemplate, true);  // true = current
                }

                // Stored templates whose centre object has been removed are skipped here before
                // the per-template method is called.
                foreach (RunLineTemplate runLineTemplate in m_RunLineTemplates)
                {
                    ChartObject centreObject = GetChartObject(runLineTemplate.CentreUID);
                    if (centreObject != null)
                    {
                        RenderRunLineTemplate(renderTarget, runLineTemplate, false);  // false = not current
                    }
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Maps the acoustic state to a brush; any state not listed falls back to the transmit
        /// brush. In curved mode the fixed value 50 is passed in place of percentAnimated, so the
        /// pulse progress reaches only the straight-line renderer.
        /// </summary>
        private void RenderPulsedAcousticPath(RenderTarget renderTarget, Point2D sourceMetres, Point2D destinationMetres, int percentAnimated, AcousticPathState state, float lineWidth, bool bShowArrow)
        {
            try
            {
                Point2F p1 = ModelMetresToLogicalPixels_NoYFlip(sourceMetres);
                Point2F p2 = ModelMetresToLogicalPixels_NoYFlip(destinationMetres);
                SolidColorBrush brush;
                switch (state)
                {
                    case AcousticPathState.Transmit:
                        brush = m_RangeLineTxBrush;
                        break;
                    case AcousticPathState.ReceiveRed:
                        brush = m_RangeLineRxBadBrush;
                        break;
                    case AcousticPathState.ReceiveAmber:
                        brush = m_RangeLineRxSoSoBrush;
                        break;
                    case AcousticPathState.ReceiveGreen:
                        brush = m_RangeLineRxGoodBrush;
                        break;
                    case AcousticPathState.ReceiveDeepSkyBlue:
                        brush = m_RangeLineRxNotUsedBrush;
                        break;
                    case AcousticPathState.Information:
                        brush = m_RangeLineInformationBrush;
                        break;
                    default:
                        brush = m_RangeLineTxBrush;
                        break;
                }
                // This flag is shared with RenderStaticPath, so pulsed and static paths always
                // switch between curved and straight together.
                if (m_bShowCurvedAcousticPaths)
                {
                    RenderBezierSegment(renderTarget, p1, p2, 50, brush, lineWidth, bShowArrow);
                }
                else
                {
                    RenderLineSegment(renderTarget, p1, p2, percentAnimated, brush, lineWidth, bShowArrow);
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Uses the same state-to-brush mapping as the pulsed path. The straight segment is always
        /// passed 100 percent, the value a pulse has when fully animated.
        /// </summary>
        private void RenderStaticPath(RenderTarget renderTarget, Point2D sourceMetres, Point2D destinationMetres, AcousticPathState state, float lineWidth, bool bShowArrow)
        {
            try
            {
                Point2F p1 = ModelMetresToLogicalPixels_NoYFlip(sourceMetres);
                Point2F p2 = ModelMetresToLogicalPixels_NoYFlip(destinationMetres);
                SolidColorBrush brush;
                switch (state)
                {
                    case AcousticPathState.Transmit:
                        brush = m_RangeLineTxBrush;
                        break;
                    case AcousticPathState.ReceiveRed:
                        brush = m_RangeLineRxBadBrush;
                        break;
                    case AcousticPathState.ReceiveAmber:
                        brush = m_RangeLineRxSoSoBrush;
                        break;
                    case AcousticPathState.ReceiveGreen:
                        brush = m_RangeLineRxGoodBrush;
                        break;
                    case AcousticPathState.ReceiveDeepSkyBlue:
                        brush = m_RangeLineRxNotUsedBrush;
                        break;
                    case AcousticPathState.Information:
                        brush = m_RangeLineInformationBrush;
                        break;
                    default:
                        brush = m_RangeLineTxBrush;
                        break;
                }
                if (m_bShowCurvedAcousticPaths)
                {
                    RenderBezierSegment(renderTarget, p1, p2, 50, brush, lineWidth, bShowArrow);
                }
                else
                {
                    RenderLineSegment(renderTarget, p1, p2, 100, brush, lineWidth, bShowArrow);
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// A path is skipped when its source or destination UID no longer resolves; the destination
        /// is looked up only after the source is found. This layer does not set the anti-alias
        /// mode, so it draws with whatever mode the render target currently has.
        /// </summary>
        private void RenderPulsedAcousticPaths(RenderTarget renderTarget)
        {
            try
            {
                foreach (PulsedAcousticPath pulsedAcousticPath in m_PulsedAcousticPaths)
                {
                    ChartObject source = GetChartObject(pulsedAcousticPath.SourceUID);
                    if (source != null)
                    {
                        ChartObject destination = GetChartObject(pulsedAcousticPath.DestinationUID);
                        if (destination != null)
                        {
                            // Each path carries its own animation percentage, state, width and
                            // arrow flag; only the endpoint positions come from the chart objects.
                            RenderPulsedAcousticPath(renderTarget, source.PrimaryPositionMetres, destination.PrimaryPositionMetres, pulsedAcousticPath.PercentAnimated, pulsedAcousticPath.DisplayState, pulsedAcousticPath.LineWidth, pulsedAcousticPath.ShowArrow);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Same UID resolution and skipping as the pulsed paths, and it likewise leaves the
        /// anti-alias mode as it finds it.
        /// </summary>
        private void RenderStaticPaths(RenderTarget renderTarget)
        {
            try
            {
                foreach (StaticPath staticPath in m_StaticPaths)
                {
                    ChartObject source = GetChartObject(staticPath.SourceUID);
                    if (source != null)
                    {
                        ChartObject destination = GetChartObject(staticPath.DestinationUID);
                        if (destination != null)
                        {
                            RenderStaticPath(renderTarget, source.PrimaryPositionMetres, destination.PrimaryPositionMetres, staticPath.DisplayState, staticPath.LineWidth, staticPath.ShowArrow);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Nothing is drawn unless the object's single watch circle is visible.
        /// </summary>
        private void RenderSingleWatchCircle(RenderTarget renderTarget, ChartObject sourceObject)
        {
            try
            {
                if (sourceObject.SingleWatchCircleVisible)
                {
                    Point2F centre = ModelMetresToLogicalPixels_NoYFlip(sourceObject.PrimaryPositionMetres);
                    float radius = (float)((sourceObject.SingleWatchCircleRadiusMetres) * m_PixelsPerMetre);
                    // A circle that has not triggered is only outlined. Any other status fills and
                    // outlines the circle with the alarm brush.
                    if (sourceObject.SingleWatchCircleStatus == WatchStatus.NotTriggered)
                    {
                        renderTarget.DrawEllipse(new Ellipse(centre, radius, radius), m_WatchCircleNotTriggeredBrush, 1.0f, m_WatchCircleStrokeStyle);
                    }
                    else
                    {
                        Ellipse ellipse = new Ellipse(centre, radius, radius);
                        renderTarget.FillEllipse(ellipse, m_WatchCircleAlarmBrush);
                        renderTarget.DrawEllipse(ellipse, m_WatchCircleAlarmBrush, 1.0f, m_WatchCircleStrokeStyle);
                    }
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Every chart object gets a single and a double watch circle pass, and each pass checks
        /// the object's own visibility flags.
        /// </summary>
        private void RenderWatchCircles(RenderTarget renderTarget)
        {
            try
            {
                renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;

                foreach (ChartObject chartObject in m_ChartObjects.Values)
                {
                    RenderSingleWatchCircle(renderTarget, chartObject);
                    RenderDoubleWatchCircle(renderTarget, chartObject);
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// The transform chain rotates by the negated ellipse angle first, then applies the chart
        /// rotation correction for the object's position, then the Y flip with a client-height
        /// offset.
        /// </summary>
        private void RenderErrorEllipse(RenderTarget renderTarget, ChartObject co)
        {
            try
            {
                Matrix3x2F rotation = CalculateRotationCorrectionMatrix(co.PrimaryPositionMetres);
                Matrix3x2F invertYMatrix = new Matrix3x2F(1, 0, 0, -1, 0f, ClientRectangle.Height);
                Matrix3x2F ellipseThetaRotation = Matrix3x2F.Rotation((float)-(co.ErrorEllipseTheta));
                Matrix3x2F finalMatrix = ellipseThetaRotation * rotation * invertYMatrix;

                // We need to save drawing settings here temporarily.
                renderTarget.SaveDrawingState(m_DrawingStateBlock);
                renderTarget.Transform = finalMatrix;

                // Do the final render at 0, 0 so that when we apply the rotation and y flip 
                // we are rotating around the centre position.
                Point2F offsetPixels = new Point2F(0, 0);
                // The X radius comes from the minor axis and the Y radius from the major axis,
                // before the theta rotation. For example, a scale factor of 2, a 1.5 m minor axis
                // and 4 px/m give a 12 px X radius.
                float minorRadius = (float)(m_ErrorEllipseScaleFactor * co.ErrorEllipseMinorMetres * m_PixelsPerMetre);
                float majorRadius = (float)(m_ErrorEllipseScaleFactor * co.ErrorEllipseMajorMetres * m_PixelsPerMetre);
                renderTarget.DrawEllipse(new Ellipse(offsetPixels, minorRadius, majorRadius), m_ErrorEllipseBrush, 1.0f);
                renderTarget.RestoreDrawingState(m_DrawingStateBlock);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// An ellipse is drawn for every chart object; this method checks no visibility flag before
        /// calling RenderErrorEllipse.
        /// </summary>
        private void RenderErrorEllipses(RenderTarget renderTarget)
        {
            try
            {
                renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;

                foreach (ChartObject co in m_ChartObjects.Values)
                {
                    RenderErrorEllipse(renderTarget, co);
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Draws the north symbol in fixed screen space, centred at half the control width (integer
        /// division, so a width of 801 gives 400) and 60 px down.
        /// </summary>
        private void RenderNorthSymbol(RenderTarget renderTarget)
        {
            try
            {
                ChartObject pinnedObject = GetPinnedChartObject();

                // We need to save drawing settings here temporarily.
                renderTarget.SaveDrawingState(m_DrawingStateBlock);
                // The identity transform detaches the symbol from the chart's pan, zoom and
                // rotation, so it stays in the same screen spot.
                renderTarget.Transform = Matrix3x2F.Identity;

                // First of all, make the whole transformation matrix object and reuse it rather
                // than create a new one each time through the loop because it absolutely kills
                // performance when this is repeatedly created.
                Point2F centre = new Point2F(Width / 2, 60);

                Matrix3x2F invertYMatrix = new Matrix3x2F(1, 0, 0, -1, 0f, 0);
                Matrix3x2F yFlipRotation = CalculateChartPositiveRotationMatrix(pinnedObject);
                Matrix3x2F scale = Matrix3x2F.Scale((float)0.2, 0.2f);
                Matrix3x2F offset = Matrix3x2F.Translation(centre.X, centre.Y);
                // The letter transform leaves out the chart rotation, so the N stays upright while
                // only the arrow turns. A point is flipped in Y, scaled to a fifth, then moved to
                // the centre.
                Matrix3x2F objectNTransformMatrix = invertYMatrix * scale * offset;
                // The arrow transform inserts the rotation derived from the pinned object between
                // the flip and the scale, so it turns about its own origin before being shrunk and
                // placed.
                Matrix3x2F transformMatrix = invertYMatrix * yFlipRotation * scale * offset;

                // Create the transformed geometry objects with no Z.
                using (Geometry d = m_D2DFactory.CreateTransformedGeometry(m_NorthNGeometryOutLine, objectNTransformMatrix))
                {
                    renderTarget.DrawGeometry(d, m_NorthSymbolBrush, 3, m_NorthSymbolStrokeStyle);
                }
                using (Geometry d = m_D2DFactory.CreateTransformedGeometry(m_NorthSymbolGeometryOutLine, transformMatrix))
                {
                    using (Geometry e = m_D2DFactory.CreateTransformedGeometry(m_NorthSymbolGeometryFill, transformMatrix))
                    {
                        // The arrow outline and its fill come from two separate geometries that
                        // share one transform, so they stay aligned.
                        renderTarget.DrawGeometry(d, m_NorthSymbolBrush, 1, m_NorthSymbolStrokeStyle);
                        renderTarget.FillGeometry(e, m_NorthSymbolBrush);
                    }
                }

                // Fancy green ring.
                renderTarget.DrawEllipse(new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Ellipse(centre, 50, 50), m_NorthRingBrush, 7.0f);
                renderTarget.RestoreDrawingState(m_DrawingStateBlock);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Draws a heading arrow for up to three filter states of the object, then a
        /// course-made-good arrow. The two parts have separate try blocks, so a failure in the
        /// heading part does not stop the course-made-good part.
        /// </summary>
        private void RenderHeadingArrow(RenderTarget renderTarget, ChartObject sourceObject)
        {
            // Display Filter Heading
            try
            {
                if (sourceObject.HeadingVisible && m_bShowHeadingArrows)
                {
                    for (int filterIndex = 0; filterIndex < 3; filterIndex++)
                    {
                        // Filter state index 1 is drawn only when raw acoustic positions are
                        // shown.
                        if (filterIndex == 1 && !m_bShowRawAcousticPositions)
                        {
                            continue;
                        }
                        ChartObjectState filter = sourceObject.State[filterIndex];
                        if (filter.HeadingValid)
                        {
                            Point2F pixelObjectPosition = ModelMetresToLogicalPixels_NoYFlip(filter.CurrentPosition2D);
                            // Converts a compass heading, clockwise from north, into a
                            // counter-clockwise angle from +X. For example, a heading of 0 gives
                            // 90°, a direction of (0, 1), and a heading of 90 gives (1, 0).
                            double clientAngle = 90 - filter.Heading;
                            double cosTheta = Math.Cos((clientAngle) * Math.PI / 180);
                            double sinTheta = Math.Sin((clientAngle) * Math.PI / 180);
                            // The shaft length is a tenth of the smaller control dimension, with
                            // GridFontHeight as the minimum. For example, an 800×600 control gives
                            // 60 px.
                            float lineLength = this.Width > this.Height ? (this.Height / 10) : (this.Width / 10);
                            if ((float)lineLength < GridFontHeight)
                            {
                                lineLength = GridFontHeight;
                            }
                            // Continuing the 60 px example: the arrowhead sits 85 px out, and the
                            // shaft runs from 9 px to 62 px from the object, leaving a gap at the
                            // object itself.
                            float arrowHeadOffset = 25;
                            float offset = lineLength + arrowHeadOffset;
                            Point2F pixelArrowHead = pixelObjectPosition + new Point2F((float)(cosTheta) * (offset), (float)(sinTheta) * (offset));
                            Point2F pixelEnd = pixelObjectPosition + new Point2F((float)(cosTheta) * 9, (float)(sinTheta) * 9);
                            lineLength += 2;
                            Point2F pixelStart = pixelObjectPosition + new Point2F((float)(cosTheta) * (lineLength), (float)(sinTheta) * (lineLength));
                            MatrixLibrary.Matrix nNormals = new MatrixLibrary.Matrix(2, 1);
                            nNormals[0, 0] = cosTheta;
                            nNormals[1, 0] = sinTheta;

                            // Render semi transparent for this operation.
                            ColorF colour = filter.FillBrush.Color;
                            colour.Alpha = 0.5f;
                            filter.FillBrush.Color = colour;

                            using (Geometry geometry = CreateArrowHead(renderTarget, nNormals, pixelArrowHead, arrowHeadOffset, 50))
                            {
                                renderTarget.FillGeometry(geometry, filter.FillBrush);
                            }
                            // The 7 px shaft is drawn after the arrowhead with the same
                            // semi-transparent brush.
                            renderTarget.DrawLine(pixelEnd, pixelStart, filter.FillBrush, 7);

                            // Restore full opacity.
                            colour.Alpha = 1.0f;
                            filter.FillBrush.Color = colour;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }

            // Display CMG
            try
            {
                // The course-made-good arrow needs three conditions: the object flag, a valid
                // value and the global display switch. It uses the primary position, not the
                // per-filter positions.
                if (sourceObject.CourseMadeGoodVisible && sourceObject.CourseMadeGoodValid && m_bShowCourseMadeGoodArrows)
                {
                    Point2F pixelObjectPosition = ModelMetresToLogicalPixels_NoYFlip(sourceObject.PrimaryPositionMetres);
                    double clientAngle = 90 - sourceObject.CourseMadeGood;
                    double cosTheta = Math.Cos((clientAngle) * Math.PI / 180);
                    double sinTheta = Math.Sin((clientAngle) * Math.PI / 180);
                    // The shaft length here is an eighth of the smaller dimension, with a minimum
                    // of 15 px. For example, 800×600 gives 75 px, an arrowhead 100 px out, and a
                    // shaft from 9 px to 77 px.
                    float lineLength = this.Width > this.Height ? (this.Height / 8) : (this.Width / 8);
                    if ((float)lineLength < 15)
                    {
                        lineLength = 15;
                    }
                    float arrowHeadOffset = 25;
                    float offset = lineLength + arrowHeadOffset;
                    Point2F pixelArrowHead = pixelObjectPosition + new Point2F((float)(cosTheta) * (offset), (float)(sinTheta) * (offset));
                    Point2F pixelEnd = pixelObjectPosition + new Point2F((float)(cosTheta) * 9, (float)(sinTheta) * 9);
                    lineLength += 2;
                    Point2F pixelStart = pixelObjectPosition + new Point2F((float)(cosTheta) * (lineLength), (float)(sinTheta) * (lineLength));
                    MatrixLibrary.Matrix nNormals = new MatrixLibrary.Matrix(2, 1);
                    nNormals[0, 0] = cosTheta;
                    nNormals[1, 0] = sinTheta;
                    using (Geometry geometry = CreateArrowHead(renderTarget, nNormals, pixelArrowHead, arrowHeadOffset, 50))
                    {
                        // This arrowhead is only outlined at 1 px, and its shaft is 2 px wide,
                        // which keeps it visually distinct from the filled heading arrows.
                        renderTarget.DrawGeometry(geometry, sourceObject.PrimaryFillBrush, 1);
                    }
                    renderTarget.DrawLine(pixelEnd, pixelStart, sourceObject.PrimaryFillBrush, 2);
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Sets the anti-alias mode once, then draws heading and course arrows for every chart
        /// object.
        /// </summary>
        private void RenderHeadingArrows(RenderTarget renderTarget)
        {
            try
            {
                renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;

                foreach (ChartObject chartObject in m_ChartObjects.Values)
                {
                    RenderHeadingArrow(renderTarget, chartObject);
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        #endregion
    }
}
