/*
 * Draws the chart's per-object visuals into a Direct2D render target: point symbols, scaled
 * outline shapes, name labels, region polygons and range/bearing lines with their readouts. Each
 * method builds its own transform from model metres to client pixels from shared view state: the
 * client origin in metres, pixels per metre, the global offset and the rotation correction from
 * CalculateRotationCorrectionMatrix. Symbol and text methods flip Y against the client height so
 * model north points up, and they save or restore the render target's drawing state through the
 * shared m_DrawingStateBlock. Each method logs any exception through WindowsEvent.Log instead of
 * throwing it, so one failing object does not stop the others from being drawn.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Ixmebex.Helpers;
using System.ComponentModel.Design.Serialization;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using MW = Microsoft.WindowsAPICodePack.DirectX;
using Brush = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Brush;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;

namespace Ixmebex.UI
{
    public sealed partial class D2DChartCore : UserControl
    {
        /// <summary>
        /// Performs the rendering of the geometry associated with specified
        /// <paramref name="co"/> in the specified <paramref name="renderTarget"/>.
        /// </summary>
        /// <param name="renderTarget"><see cref="RenderTarget"/> object to render geometry into.</param>
        /// <param name="co">Chart Object whose one and only <see cref="AdditionalType.Primary"/> <see cref="ChartObject.AdditionalList"/> <see cref="AdditionalObject.Geometry"/> is to be rendered.</param>
        private void RenderMainPoint(RenderTarget renderTarget, ChartObject co)
        {
            // Casting both sides to object forces a reference comparison, so only the exact
            // instance returned by GetPinnedChartObject counts as pinned, even if the types define
            // their own equality operator.
            bool isPinned = (object)GetPinnedChartObject() == (object)co;

            bool isHit = co.IsHit;
            ObjectType type = co.ObjectType;
            Point2D pos = co.GetAdditionalPositionMetres(AdditionalType.Primary);
            SolidColorBrush fill = co.GetAdditionalFillBrush(AdditionalType.Primary);
            AdditionalType type2 = AdditionalType.Primary;
            try
            {
                // corr_mat comes first and mat second. mat maps (x, y) to (x, Height - y), so a
                // symbol drawn around (0, 0) uses pixel units with Y pointing up the screen.
                Matrix3x2F corr_mat = this.CalculateRotationCorrectionMatrix(pos);
                Matrix3x2F mat = new Matrix3x2F(1f, 0f, 0f, -1f, 0f, this.ClientRectangle.Height);
                Matrix3x2F mat2 = corr_mat * mat;

                renderTarget.Transform = mat2;

                // This is the base radius in pixels. The vehicle case changes it in place, so the
                // later shapes in that branch use the changed value.
                float size = 8;
                // When the object is hit, the highlight brush replaces the object's own fill for
                // the whole symbol.
                SolidColorBrush brush = isHit ? m_HighlightBrush : fill;

                switch (type)
                {
                    case ObjectType.SubseaVehicle:
                    case ObjectType.SurfaceVehicle:
                        if (type2 == AdditionalType.Primary)
                        {
                            renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;
                            // The outer ring has radius 8 + 2 = 10. Subtracting 4 gives an inner
                            // ring of radius 6, and the crosshair arms below reach ±6, so they end
                            // on the inner ring.
                            size += 2;
                            renderTarget.DrawEllipse(new Ellipse(new Point2F(0, 0), size, size), brush, 2);
                            size -= 4;
                            renderTarget.DrawEllipse(new Ellipse(new Point2F(0, 0), size, size), brush, 2);
                            // The axis-aligned crosshair lines are drawn aliased whatever the
                            // quality setting. Both ellipses are already drawn by then.
                            renderTarget.AntiAliasMode = AntiAliasMode.Aliased;
                            renderTarget.DrawLine(new Point2F(-size, 0), new Point2F(size, 0), brush, 1);
                            renderTarget.DrawLine(new Point2F(0, -size), new Point2F(0, size), brush, 1);
                        }
                        if (type2 == AdditionalType.A)
                        {
                            renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;
                            renderTarget.DrawEllipse(new Ellipse(new Point2F(0, 0), size, size), brush, 2);
                        }
                        if (type2 == AdditionalType.B)
                        {
                            renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;
                            renderTarget.DrawEllipse(new Ellipse(new Point2F(0, 0), size, size), brush, 2);
                            renderTarget.AntiAliasMode = AntiAliasMode.Aliased;
                            renderTarget.DrawLine(new Point2F(-size, -size), new Point2F(size, size), brush, 1);
                            renderTarget.DrawLine(new Point2F(size, -size), new Point2F(-size, size), brush, 1);
                        }
                        break;

                    case ObjectType.MobileBeacon:
                        renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;
                        // The beacon shapes come from prebuilt geometry fields. They are filled at
                        // the local origin, so their own coordinates must be centred on the
                        // object's position.
                        renderTarget.FillGeometry(m_MobileBeaconGeometry, brush);
                        break;

                    case ObjectType.ArrayBeacon:
                        renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;
                        renderTarget.FillGeometry(m_ReferenceBeaconGeometry, brush);
                        break;

                    case ObjectType.WayPoint:
                        // A waypoint is a plus sign with arms of 8 pixels and a 3 pixel stroke,
                        // and no ring.
                        renderTarget.AntiAliasMode = AntiAliasMode.Aliased;
                        renderTarget.DrawLine(new Point2F(-size, 0), new Point2F(size, 0), brush, 3);
                        renderTarget.DrawLine(new Point2F(0, -size), new Point2F(0, size), brush, 3);
                        break;

                    case ObjectType.VehicleReferencePoint:
                        renderTarget.AntiAliasMode = AntiAliasMode.PerPrimitive;
                        // h = 8 / √2 ≈ 5.66, so each diagonal ends at (±5.66, ±5.66), which lies
                        // on the radius-8 circle drawn next.
                        float h = (float)(size / Math.Sqrt(2));
                        renderTarget.DrawLine(new Point2F(-h, -h), new Point2F(h, h), brush, 2);
                        renderTarget.DrawLine(new Point2F(h, -h), new Point2F(-h, h), brush, 2);
                        renderTarget.DrawEllipse(new Ellipse(new Point2F(0, 0), size, size), brush, 2);
                        break;

                    case ObjectType.CalibratingBeacon:
                        renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;
                        // The frame drawn is chosen by m_CalibrateBeaconAnimationIndex. If
                        // animation is off, or no animatable beacon exists, a calibrating beacon
                        // gets no fill at all, only the icon and any rings below.
                        if ((m_bShowCalibratingBeaconAnimation) && m_bAnimatableBeaconExists)
                        {
                            renderTarget.FillGeometry(m_CalibratingBeaconGeometries[m_CalibrateBeaconAnimationIndex], brush);
                        }
                        break;
                }

                // The three beacon types also get a small icon offset GridFontHeight pixels right
                // of the symbol. It is a 9×22 body spanning y -10 to -32, a 3-high cap from -7 to
                // -10, a 2-high cap from -32 to -34, and two 1-pixel corner blocks. The Y values
                // are in the flipped frame, so they sit below the symbol's centre.
                if (type == ObjectType.MobileBeacon || type == ObjectType.CalibratingBeacon || type == ObjectType.ArrayBeacon)
                {
                    Point2F textpos = new Point2F(GridFontHeight, -7);
                    renderTarget.AntiAliasMode = AntiAliasMode.Aliased;
                    renderTarget.FillRectangle(new RectF(textpos.X + 1, textpos.Y + 0, textpos.X + 8, textpos.Y - 3), m_BeaconTopBottomBrush);
                    renderTarget.FillRectangle(new RectF(textpos.X + 0, textpos.Y - 3, textpos.X + 9, textpos.Y - 3 - 22), m_BeaconBodyBrush);
                    renderTarget.FillRectangle(new RectF(textpos.X + 1, textpos.Y - 3 - 22, textpos.X + 1 + 7, textpos.Y - 3 - 22 - 2), m_BeaconTopBottomBrush);
                    renderTarget.FillRectangle(new RectF(textpos.X + 0, textpos.Y - 3 - 21, textpos.X + 1, textpos.Y - 3 - 22), m_BeaconTopBottomBrush);
                    renderTarget.FillRectangle(new RectF(textpos.X + 8, textpos.Y - 3 - 21, textpos.X + 9, textpos.Y - 3 - 22), m_BeaconTopBottomBrush);
                }

                // A radius-12 ring in the pin brush marks a hit object. It lies outside the
                // largest symbol ring (radius 10).
                if (isHit)
                {
                    renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;
                    renderTarget.DrawEllipse(new Ellipse(new Point2F(0, 0), 12, 12), m_PinBrush, 2);
                }

                // A pinned object gets the same radius-12 ring plus four tick marks running from 8
                // to 24 pixels out along each axis. When the object is also hit, the ring is
                // simply drawn twice.
                if ((isPinned) && (type2 == AdditionalType.Primary))
                {
                    renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;
                    renderTarget.DrawEllipse(new Ellipse(new Point2F(0, 0), 12, 12), m_PinBrush, 2);
                    renderTarget.DrawLine(new Point2F(-24, 0), new Point2F(-8, 0), m_PinBrush, 2);
                    renderTarget.DrawLine(new Point2F(8, 0), new Point2F(24, 0), m_PinBrush, 2);
                    renderTarget.DrawLine(new Point2F(0, -24), new Point2F(0, -8), m_PinBrush, 2);
                    renderTarget.DrawLine(new Point2F(0, 8), new Point2F(0, 24), m_PinBrush, 2);
                }
                // This restores whatever state m_DrawingStateBlock holds, which this method never
                // saves itself. The block must therefore already hold the state to return to,
                // including the transform set above.
                renderTarget.RestoreDrawingState(m_DrawingStateBlock);
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed. Drawing stops for this object only, and the
                // restore above is skipped.
                WindowsEvent.Log(ex);
            }
        }


        /// <summary>
        /// Draws an object's outline shape sized in real metres, so it grows and shrinks with zoom,
        /// unlike the fixed-pixel symbols. Nothing is drawn unless the shape is visible and
        /// non-null.
        /// </summary>
        private void RenderScalableShape(RenderTarget renderTarget, ChartObject co)
        {
            try
            {
                if ((co.ScalableShapeVisible) && (co.ScalableShape != null))
                {
                    // The object's position minus m_GlobalOffsetMetres. This puts it in the same
                    // offset-removed frame as m_ClientOriginRelMetres, which is subtracted later.
                    Point2D chartObjectPositionRelModelOrigin = co.PrimaryPositionMetres - m_GlobalOffsetMetres;

                    Matrix3x2F shapeRotMat = Matrix3x2F.Identity;
                    if (co.PrimaryHeadingValid)
                    {
                        // The shape is rotated by 360 minus the heading. For example, a heading of
                        // 90 gives 270, the same as -90. Without a valid heading the shape is
                        // drawn unrotated.
                        shapeRotMat = Matrix3x2F.Rotation(360f - (float)co.PrimaryHeading);
                    }

                    SizeD reqSize = co.ScalableShapeRequiredSizeMetres;

                    RectF shapeBounds = co.ScalableShapeBounds;

                    // The shape's own bounds are stretched to the required size in metres. A
                    // 2-unit-wide shape that must be 10 m wide gets scaleX = 5. Zero bounds width
                    // or height gives a non-finite scale.
                    float scaleX = (float)(reqSize.Width / shapeBounds.Width);
                    float scaleY = (float)(reqSize.Height / shapeBounds.Height);
                    Matrix3x2F scaleMat = Matrix3x2F.Scale(scaleX, scaleY);

                    Matrix3x2F secondTransMat = Matrix3x2F.Translation(
                        -m_ClientOriginRelMetres.X + (float)chartObjectPositionRelModelOrigin.X,
                        -m_ClientOriginRelMetres.Y + (float)chartObjectPositionRelModelOrigin.Y);

                    Matrix3x2F thirdTransMat = Matrix3x2F.Translation(
                        -(float)co.CrpToCentreMetres.X,
                        -(float)co.CrpToCentreMetres.Y);

                    Matrix3x2F zoomMat = Matrix3x2F.Scale(m_PixelsPerMetre, m_PixelsPerMetre);

                    // The matrices apply left to right: first scale to metres, then shift so the
                    // object's reference point sits at the origin, rotate about it, move to the
                    // object's place relative to the client origin, and finally convert metres to
                    // pixels.
                    Matrix3x2F combinedMatrix = scaleMat * thirdTransMat * shapeRotMat * secondTransMat * zoomMat;

                    // A transformed geometry is created for each draw and disposed by the using
                    // block once the shape is rendered.
                    using (TransformedGeometry transformedGeometry = m_D2DFactory.CreateTransformedGeometry(co.ScalableShape, combinedMatrix))
                    {
                        AntiAliasMode antiAliasMode = (m_bHighQualityRendering) ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;

                        // A hit shape is drawn with the highlight brush at width 3. Otherwise it
                        // uses the object's own line brush at width 1.
                        m_DxfRender.Render(m_D2DFactory, renderTarget, transformedGeometry,
                             (co.IsHit) ? m_HighlightBrush : co.LineBrush,
                             (co.IsHit) ? 3 : 1,
                             antiAliasMode);
                    }
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }


        /// <summary>
        /// Performs the rendering of the object text (if any) in the <see cref="RenderTarget"/>.
        /// </summary>
        /// <param name="renderTarget"></param>
        /// <param name="co"></param>
        private void RenderNonScalableEntities(RenderTarget renderTarget, ChartObject co)
        {
            // Region drag points never get a label. Waypoints and vehicle reference points are
            // skipped entirely when their layer is hidden, before any transform work.
            if (co == null)
                return;

            if (co.ObjectType == ObjectType.RegionDragPoint)
                return;

            if (((co.ObjectType == ObjectType.WayPoint) && (!m_bShowWayPoints)) ||
                ((co.ObjectType == ObjectType.VehicleReferencePoint) && (!m_bShowVehicleReferencePoints)))
                return;

            try
            {
                Matrix3x2F corr_mat = this.CalculateRotationCorrectionMatrix(co.PrimaryPositionMetres);
                Matrix3x2F mat = new Matrix3x2F(1f, 0f, 0f, -1f, 0f, this.ClientRectangle.Height);
                Matrix3x2F mat2 = corr_mat * mat;
                // mat3 negates Y before the rest of the chain, which cancels the flip in mat.
                // Apart from corr_mat, local Y then points down the screen as text layout expects,
                // so glyphs are not drawn upside down.
                Matrix3x2F mat3 = new Matrix3x2F(1f, 0f, 0f, -1f, 0f, 0);
                Matrix3x2F mat4 = mat3 * mat2;

                // The state is saved before the transform is replaced, and restored after the
                // text, so the caller's transform survives a successful call.
                renderTarget.SaveDrawingState(m_DrawingStateBlock);
                renderTarget.Transform = mat4;

                // By default the label starts 14 pixels right of and 17 pixels above the anchor.
                // It is laid out in a box as large as the control.
                RectF textrect = new RectF(14, -17, Width, Height);

                renderTarget.TextAntiAliasMode = TextAntiAliasMode.ClearType;

                bool canDisplay = false;
                switch (co.ObjectType)
                {
                    case ObjectType.MobileBeacon:
                    case ObjectType.CalibratingBeacon:
                    case ObjectType.ArrayBeacon:
                        if (m_bShowBeaconLabels) canDisplay = true;
                        break;

                    case ObjectType.WayPoint:
                        if (m_bShowWayPointLabels) canDisplay = true;
                        break;

                    case ObjectType.VehicleReferencePoint:
                        if (m_bShowVehicleReferencePointLabels)
                        {
                            // Reference point labels move to 32 pixels left and 28 pixels up,
                            // above the symbol rather than beside it.
                            textrect = new RectF(-32, -28, Width, Height);
                            canDisplay = true;
                        }
                        break;

                    // Any other object type always shows its name. Beacon, waypoint and reference
                    // point names depend on their own label switches.
                    default:
                        canDisplay = true;
                        break;
                }

                if (canDisplay)
                    renderTarget.DrawText(co.Name, m_ObjectTextFormat, textrect, m_ObjectTextBrush);

                renderTarget.RestoreDrawingState(m_DrawingStateBlock);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Draws a polygon region. A closed region is drawn as a filled geometry. An open region is
        /// drawn as vertex squares joined by lines. A hit region gets a wider line, the hit brushes
        /// and larger squares.
        /// </summary>
        private void RenderRegion(RenderTarget renderTarget, PolyRegion polyRegion, bool bCurrent)
        {
            try
            {
                float lineWidth = 1;

                Brush stroke = m_RegionBrush;
                Brush fill = m_RegionFillBrush;

                int radius = 2;

                bool bClosed = polyRegion.IsClosed;
                // An empty region draws nothing.
                if (polyRegion.Region.Count > 0)
                {
                    if (polyRegion.IsHit)
                    {
                        lineWidth = 3;
                        stroke = m_HitRegionBrush;
                        fill = m_HitRegionFillBrush;
                        radius = 4;
                    }
                    if (bClosed)
                    {
                        // Closed regions use a geometry built elsewhere with the global offset
                        // already removed. If that geometry is null, nothing is drawn even though
                        // the region is closed.
                        if (polyRegion.GeometryWithGlobalOffsetRemoved != null)
                        {
                            Matrix3x2F trans = Matrix3x2F.Translation((((float)-m_ClientOriginRelMetres.X)), ((float)-m_ClientOriginRelMetres.Y));
                            Matrix3x2F scale = Matrix3x2F.Scale(m_PixelsPerMetre, m_PixelsPerMetre);

                            // The translation is applied before the scale: a point at the client
                            // origin maps to pixel (0, 0), and 1 m maps to m_PixelsPerMetre
                            // pixels. No Y flip is applied here.
                            Matrix3x2F comb = trans * scale;

                            using (TransformedGeometry tg = m_D2DFactory.CreateTransformedGeometry(polyRegion.GeometryWithGlobalOffsetRemoved, comb))
                            {
                                AntiAliasMode antiAliasMode = (m_bHighQualityRendering) ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;
                                renderTarget.Dpi = new DpiF(0f, 0f);
                                renderTarget.AntiAliasMode = antiAliasMode;
                                renderTarget.DrawGeometry(tg, stroke, lineWidth);
                                // The fill is painted after the outline, so it covers the inner
                                // half of the stroke.
                                renderTarget.FillGeometry(tg, fill);
                            }
                        }
                    }
                    else
                    {
                        // not closed, render the points and the lines joining them.
                        Point2F start = ModelMetresToLogicalPixels_NoYFlip(polyRegion.Region[0].Point);
                        // Each vertex is marked by a square 2 × radius pixels wide: 4×4 normally,
                        // 8×8 when hit. A single-point region shows only this square.
                        renderTarget.FillRectangle(
                            new RectF(start.X - radius, start.Y - radius,
                                      start.X + radius, start.Y + radius), stroke);

                        Point2F end = new Point2F(0, 0);
                        if (polyRegion.Region.Count > 1)
                        {
                            // Consecutive vertices are joined in order. No segment is drawn from
                            // the last vertex back to the first, which leaves the shape visibly
                            // open.
                            for (int index = 1; index < polyRegion.Region.Count; ++index)
                            {
                                PolyPoint pt = polyRegion.Region[index];
                                end = ModelMetresToLogicalPixels_NoYFlip(pt.Point);
                                renderTarget.DrawLine(start, end, stroke, lineWidth, m_RunLineStrokeStyleSolid);
                                renderTarget.FillRectangle(new RectF(end.X - radius, end.Y - radius, end.X + radius, end.Y + radius), stroke);
                                start = end;
                            }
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
        /// Draws a line from a source object to a destination, with an arrowhead, an optional
        /// circle around the source and a text box at the midpoint. The text box shows slant range,
        /// horizontal range and bearing. The computed values are also stored back on rbl.
        /// </summary>
        private void RenderRangeBearing(RenderTarget renderTarget, RangeBearingLine rbl,
            bool bShowRangeCircle)
        {
            Point3D srcPos3DMetres = null;
            Point3D destPos3DMetres = null;

            // Nothing is drawn if the source object no longer exists.
            ChartObject srcPos = GetChartObject(rbl.SourceUID);
            if (srcPos != null)
            {
                srcPos3DMetres = srcPos.PrimaryPosition3DMetres;
            }
            else
            {
                return;
            }

            ChartObject destPos = GetChartObject(rbl.DestinationUID);
            if (destPos != null)
            {
                destPos3DMetres = destPos.PrimaryPosition3DMetres;
            }
            else
            {
                // With no destination object, the line is drawn only while it is being dragged.
                // The depth of the dragged end is copied from the source, so slant and horizontal
                // range then come out the same.
                if (rbl.DestinationType == ObjectType.RangeBearingLineDragPoint)
                {
                    // the line is being dragged: use the dragged position,
                    // at the depth of the source.
                    destPos3DMetres = new Point3D(rbl.DraggedDestinationPositionMetres.X, rbl.DraggedDestinationPositionMetres.Y, srcPos3DMetres.Z);
                }
                else
                {
                    return;
                }
            }

            try
            {
                float lineSize = Convert.ToSingle(1.5);
                float boxRadius = 14;
                // The large or normal text format is chosen by the view setting. The same format
                // is used to measure the text and to draw it, so the box fits.
                TextFormat format = m_bShowRangeBearingLargeFont ? m_RangeBearingTextFormatLarger : m_RangeBearingTextFormat;

                if (rbl.IsHit)
                {
                    lineSize = 3;
                    boxRadius = 20;
                }

                // length is the on-screen line length in pixels. It is used only for placing the
                // arrow and sizing the circle, not for the reported range.
                Point2F src = ModelMetresToLogicalPixels_NoYFlip(new Point2D(srcPos3DMetres.X, srcPos3DMetres.Y));
                Point2F dst = ModelMetresToLogicalPixels_NoYFlip(new Point2D(destPos3DMetres.X, destPos3DMetres.Y));
                Point2D delta = (Point2D)(dst - src);
                double length = delta.Length;
                double horRange = 0;
                double range = 0;
                double bearing = 0;

                CalculateRangeBearing(srcPos3DMetres, destPos3DMetres, out horRange, out range, out bearing);

                // rbl keeps the values in internal units. Only the local copies are converted for
                // display below.
                rbl.HorizontalRange = horRange;
                rbl.SlantRange = range;
                rbl.Bearing = bearing;

                horRange = ConvertInternalToDisplayValue(horRange);
                range = ConvertInternalToDisplayValue(range);

                String units = ChartUnits.GetSpecificDisplayUnitAsString(m_Unit);

                string info = String.Format("S {0:F2}{1}\r\nH {2:F2}{3}, {4:F1}°",
                    range, units, horRange, units, bearing);

                RectF textRect;
                // The text is measured with DirectWrite, and its box is centred on the local
                // origin, which the text transform later places at the line's midpoint.
                using (TextLayout tl = m_DirectWriteFactory.CreateTextLayout(info, format, Width, Height))
                {
                    textRect = new RectF(
                        -tl.Metrics.Width / 2,
                         -tl.Metrics.Height / 2,
                        tl.Metrics.Width / 2,
                         tl.Metrics.Height / 2);
                }

                // The arrow base is moved past the midpoint by enough to clear the text box. For a
                // 60×30 box with boxRadius 14: textRadius = 14 + 4 + 67.08/2 ≈ 51.5. On a
                // 200-pixel line, pos ≈ 0.55 + 0.258 = 0.808. A line of zero length makes pos and
                // the direction non-finite.
                float textRadius = boxRadius + 4 + (float)Math.Sqrt((textRect.Width * textRect.Width) + (textRect.Height * textRect.Height)) / 2;
                float pos = 0.55f + (float)(textRadius / length);

                Point2F arrowBase = src + (dst - src) * pos;

                // delta is scaled to unit length, and its components form the 2×1 direction matrix
                // that CreateArrowHead uses to orient the head.
                MatrixLibrary.Matrix rotationMatrix = new MatrixLibrary.Matrix(2, 1);
                rotationMatrix[0, 0] = delta.X = delta.X / length;
                rotationMatrix[1, 0] = delta.Y = delta.Y / length;

                using (Geometry arrowHead = CreateArrowHead(renderTarget, rotationMatrix, arrowBase,
                    boxRadius, 50.0f))
                {
                    // The arrowhead is filled before the line, so the line is painted over it.
                    renderTarget.FillGeometry(arrowHead, m_RangeBearingBrush);
                }

                renderTarget.DrawLine(src, dst, m_RangeBearingBrush, lineSize, m_RangeBearingStrokeStyle);

                if (bShowRangeCircle)
                {
                    // The circle is centred on the source with the on-screen line length as its
                    // radius, so it passes through the destination.
                    renderTarget.DrawEllipse(new Ellipse(src, (float)length, (float)length), m_RangeBearingBrush, lineSize, m_RangeBearingStrokeStyle);
                }

                // The midpoint is computed in metres, and only X and Y are used. The text
                // transform places it on screen through the rotation correction.
                Point2D midpoint = new Point2D(srcPos3DMetres.X + destPos3DMetres.X, srcPos3DMetres.Y + destPos3DMetres.Y);
                midpoint.X /= 2;
                midpoint.Y /= 2;

                // render text
                Matrix3x2F corr_mat = this.CalculateRotationCorrectionMatrix(midpoint);
                Matrix3x2F mat = new Matrix3x2F(1f, 0f, 0f, -1f, 0f, this.ClientRectangle.Height);
                Matrix3x2F mat3 = new Matrix3x2F(1f, 0f, 0f, -1f, 0f, 0);

                // This uses the same double Y flip as object labels, so the range text reads
                // upright.
                Matrix3x2F mat2 = mat3 * corr_mat * mat;
                renderTarget.SaveDrawingState(m_DrawingStateBlock);
                renderTarget.Transform = mat2;

                // expand it a little for the background box
                textRect.Left -= 2;
                textRect.Top -= 2;
                textRect.Right += 2;
                textRect.Bottom += 2;

                // The rectangle has just been grown by 2 pixels on each side. The background fills
                // that larger box, and the box is shrunk back before the text is drawn.
                renderTarget.FillRectangle(textRect, m_BackgroundBrush);

                renderTarget.TextAntiAliasMode = TextAntiAliasMode.ClearType;

                // shrink back for the text itself
                textRect.Left += 2;
                textRect.Top += 2;
                textRect.Right -= 2;
                textRect.Bottom -= 2;

                // The text is drawn after the background, in the line's brush, inside the measured
                // box.
                renderTarget.DrawText(info, format, textRect, m_RangeBearingBrush);

                renderTarget.RestoreDrawingState(m_DrawingStateBlock);
            }
            catch (Exception ex)
            {
                // Errors are logged. The drawing state saved above is not restored on this path.
                WindowsEvent.Log(ex);
            }
        }
    }
}
