/*
 * Releases the chart's Direct2D, DirectWrite and cursor resources, and hit-tests a mouse point
 * given in logical pixels against chart objects, polygon regions and range-bearing lines. Each hit
 * test first clears the IsHit flags of its own collection. It then projects model positions in
 * metres into pixels with ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip and sets
 * IsHit on the single item it picks, so drawing code can highlight it. Most tests treat a distance
 * under 12 pixels as a hit. Exceptions are logged through WindowsEvent.Log rather than rethrown,
 * so callers get whatever result had been chosen so far, often null.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;
using Ixmebex.Helpers;


namespace Ixmebex.UI
{
    public sealed partial class D2DChartCore : UserControl
    {
        /// <summary>
        /// Dispose of all drawing resources
        /// </summary>
        private void DestroyResources()
        {
            // Every resource is disposed and then set to null, so a second call skips what is
            // already gone and creation code can use null as a sign that a resource must be built
            // again.
            try
            {
                // destroy resources first - otherwise can get "D2D Error 0x88990001".
                // https://directxforjava.codeplex.com/discussions/57583
                // https://msdn.microsoft.com/en-us/library/windows/desktop/ee719636.aspx
                // https://social.msdn.microsoft.com/Forums/vstudio/en-US/9daac507-8f32-49ab-af37-d960a0a3cb92/d2d1error-0x88990001-when-disposing-objects?forum=directxgeneral

                if (m_BackdropGeometryBrush != null)
                {
                    // The backdrop geometry brush is released before the text formats and
                    // everything else that follows.
                    m_BackdropGeometryBrush.Dispose();
                    m_BackdropGeometryBrush = null;
                }


                if (m_MouseCoordTextLabelFormat != null)
                {
                    m_MouseCoordTextLabelFormat.Dispose();
                    m_MouseCoordTextLabelFormat = null;
                }
                if (m_ObjectTextFormat != null)
                {
                    m_ObjectTextFormat.Dispose();
                    m_ObjectTextFormat = null;
                }
                if (m_TopLeftInfoTextLabelFormat != null)
                {
                    m_TopLeftInfoTextLabelFormat.Dispose();
                    m_TopLeftInfoTextLabelFormat = null;
                }
                if (m_TopRightInfoTextLabelFormat != null)
                {
                    m_TopRightInfoTextLabelFormat.Dispose();
                    m_TopRightInfoTextLabelFormat = null;
                }
                if (m_BottomLeftInfoTextLabelFormat != null)
                {
                    m_BottomLeftInfoTextLabelFormat.Dispose();
                    m_BottomLeftInfoTextLabelFormat = null;
                }
                if (m_BottomRightInfoTextLabelFormat != null)
                {
                    m_BottomRightInfoTextLabelFormat.Dispose();
                    m_BottomRightInfoTextLabelFormat = null;
                }
                if (m_TopLeftInfoTextDataFormat != null)
                {
                    m_TopLeftInfoTextDataFormat.Dispose();
                    m_TopLeftInfoTextDataFormat = null;
                }
                if (m_TopRightInfoTextDataFormat != null)
                {
                    m_TopRightInfoTextDataFormat.Dispose();
                    m_TopRightInfoTextDataFormat = null;
                }
                if (m_BottomLeftInfoTextDataFormat != null)
                {
                    m_BottomLeftInfoTextDataFormat.Dispose();
                    m_BottomLeftInfoTextDataFormat = null;
                }
                if (m_BottomRightInfoTextDataFormat != null)
                {
                    m_BottomRightInfoTextDataFormat.Dispose();
                    m_BottomRightInfoTextDataFormat = null;
                }
                if (m_RangeBearingTextFormat != null)
                {
                    m_RangeBearingTextFormat.Dispose();
                    m_RangeBearingTextFormat = null;
                }
                if (m_RangeBearingTextFormatLarger != null)
                {
                    m_RangeBearingTextFormatLarger.Dispose();
                    m_RangeBearingTextFormatLarger = null;
                }
                if (m_GridTextFormat != null)
                {
                    m_GridTextFormat.Dispose();
                    m_GridTextFormat = null;
                }
                if (m_BannerTextFormat != null)
                {
                    m_BannerTextFormat.Dispose();
                    m_BannerTextFormat = null;
                }
                // Only the elements are null-checked; the array itself is kept and reused, and its
                // length decides how many formats are released.
                for (int i = 0; i < m_RingScaleTextFormat.Length; i++)
                {
                    if (m_RingScaleTextFormat[i] != null)
                    {
                        m_RingScaleTextFormat[i].Dispose();
                        m_RingScaleTextFormat[i] = null;
                    }
                }
                // The layer is released before the cursors and brushes that follow.
                if (m_Layer != null)
                {
                    m_Layer.Dispose();
                    m_Layer = null;
                }
                // Cursors are released here with the drawing resources, so any code that sets a
                // cursor must run after they are recreated.
                if (m_HandCursor != null)
                {
                    m_HandCursor.Dispose();
                    m_HandCursor = null;
                }
                if (m_AddWPCursor != null)
                {
                    m_AddWPCursor.Dispose();
                    m_AddWPCursor = null;
                }
                if (m_RangeBearingCursor != null)
                {
                    m_RangeBearingCursor.Dispose();
                    m_RangeBearingCursor = null;
                }
                if (m_RunLineCursor != null)
                {
                    m_RunLineCursor.Dispose();
                    m_RunLineCursor = null;
                }
                if (m_CrossCursor != null)
                {
                    m_CrossCursor.Dispose();
                    m_CrossCursor = null;
                }
                if (m_MoveCursor != null)
                {
                    m_MoveCursor.Dispose();
                    m_MoveCursor = null;
                }
                if (m_BackgroundBitmap != null)
                {
                    m_BackgroundBitmap.Dispose();
                    m_BackgroundBitmap = null;
                }
                // From here to the stroke styles every solid and fill brush is released one by
                // one; a new brush field needs its own block here.
                if (m_MouseCoordTextLabelBrush != null)
                {
                    m_MouseCoordTextLabelBrush.Dispose();
                    m_MouseCoordTextLabelBrush = null;
                }
                if (m_TopLeftInfoTextLabelBrush != null)
                {
                    m_TopLeftInfoTextLabelBrush.Dispose();
                    m_TopLeftInfoTextLabelBrush = null;
                }
                if (m_TopRightInfoTextLabelBrush != null)
                {
                    m_TopRightInfoTextLabelBrush.Dispose();
                    m_TopRightInfoTextLabelBrush = null;
                }
                if (m_BottomLeftInfoTextLabelBrush != null)
                {
                    m_BottomLeftInfoTextLabelBrush.Dispose();
                    m_BottomLeftInfoTextLabelBrush = null;
                }
                if (m_BottomRightInfoTextLabelBrush != null)
                {
                    m_BottomRightInfoTextLabelBrush.Dispose();
                    m_BottomRightInfoTextLabelBrush = null;
                }
                if (m_TopRightInfoTextDataBrush != null)
                {
                    m_TopRightInfoTextDataBrush.Dispose();
                    m_TopRightInfoTextDataBrush = null;
                }
                if (m_TopLeftInfoTextDataBrush != null)
                {
                    m_TopLeftInfoTextDataBrush.Dispose();
                    m_TopLeftInfoTextDataBrush = null;
                }
                if (m_BottomRightInfoTextDataBrush != null)
                {
                    m_BottomRightInfoTextDataBrush.Dispose();
                    m_BottomRightInfoTextDataBrush = null;
                }
                if (m_BottomLeftInfoTextDataBrush != null)
                {
                    m_BottomLeftInfoTextDataBrush.Dispose();
                    m_BottomLeftInfoTextDataBrush = null;
                }
                if (m_ObjectTextBrush != null)
                {
                    m_ObjectTextBrush.Dispose();
                    m_ObjectTextBrush = null;
                }
                if (m_RangeBearingBrush != null)
                {
                    m_RangeBearingBrush.Dispose();
                    m_RangeBearingBrush = null;
                }
                if (m_RegionBrush != null)
                {
                    m_RegionBrush.Dispose();
                    m_RegionBrush = null;
                }
                if (m_HitRegionBrush != null)
                {
                    m_HitRegionBrush.Dispose();
                    m_HitRegionBrush = null;
                }
                if (m_RegionFillBrush != null)
                {
                    m_RegionFillBrush.Dispose();
                    m_RegionFillBrush = null;
                }
                if (m_HitRegionFillBrush != null)
                {
                    m_HitRegionFillBrush.Dispose();
                    m_HitRegionFillBrush = null;
                }
                if (m_RunLineActiveBrush != null)
                {
                    m_RunLineActiveBrush.Dispose();
                    m_RunLineActiveBrush = null;
                }
                if (m_RunLineInActiveBrush != null)
                {
                    m_RunLineInActiveBrush.Dispose();
                    m_RunLineInActiveBrush = null;
                }
                if (m_WatchCircleNotTriggeredBrush != null)
                {
                    m_WatchCircleNotTriggeredBrush.Dispose();
                    m_WatchCircleNotTriggeredBrush = null;
                }
                if (m_WatchCircleNotTriggeredFillBrush != null)
                {
                    m_WatchCircleNotTriggeredFillBrush.Dispose();
                    m_WatchCircleNotTriggeredFillBrush = null;
                }
                if (m_WatchCircleWarningBrush != null)
                {
                    m_WatchCircleWarningBrush.Dispose();
                    m_WatchCircleWarningBrush = null;
                }
                if (m_WatchCircleAlarmBrush != null)
                {
                    m_WatchCircleAlarmBrush.Dispose();
                    m_WatchCircleAlarmBrush = null;
                }
                if (m_WatchCircleWarningLineBrush != null)
                {
                    m_WatchCircleWarningLineBrush.Dispose();
                    m_WatchCircleWarningLineBrush = null;
                }
                if (m_WatchCircleAlarmLineBrush != null)
                {
                    m_WatchCircleAlarmLineBrush.Dispose();
                    m_WatchCircleAlarmLineBrush = null;
                }
                if (m_ErrorEllipseBrush != null)
                {
                    m_ErrorEllipseBrush.Dispose();
                    m_ErrorEllipseBrush = null;
                }
                if (m_RangeLineTxBrush != null)
                {
                    m_RangeLineTxBrush.Dispose();
                    m_RangeLineTxBrush = null;
                }

                if (m_RangeLineRxNotUsedBrush != null)
                {
                    m_RangeLineRxNotUsedBrush.Dispose();
                    m_RangeLineRxNotUsedBrush = null;
                }

                if (m_RangeLineRxGoodBrush != null)
                {
                    m_RangeLineRxGoodBrush.Dispose();
                    m_RangeLineRxGoodBrush = null;
                }

                if (m_RangeLineRxSoSoBrush != null)
                {
                    m_RangeLineRxSoSoBrush.Dispose();
                    m_RangeLineRxSoSoBrush = null;
                }

                if (m_RangeLineRxBadBrush != null)
                {
                    m_RangeLineRxBadBrush.Dispose();
                    m_RangeLineRxBadBrush = null;
                }

                if (m_RangeLineInformationBrush != null)
                {
                    m_RangeLineInformationBrush.Dispose();
                    m_RangeLineInformationBrush = null;
                }

                if (m_BackgroundBrush != null)
                {
                    m_BackgroundBrush.Dispose();
                    m_BackgroundBrush = null;
                }
                if (m_HighlightBrush != null)
                {
                    m_HighlightBrush.Dispose();
                    m_HighlightBrush = null;
                }

                if (m_PinBrush != null)
                {
                    m_PinBrush.Dispose();
                    m_PinBrush = null;
                }
                if (m_BeaconBodyBrush != null)
                {
                    m_BeaconBodyBrush.Dispose();
                    m_BeaconBodyBrush = null;
                }
                if (m_BeaconTopBottomBrush != null)
                {
                    m_BeaconTopBottomBrush.Dispose();
                    m_BeaconTopBottomBrush = null;
                }
                if (m_VehicleCRPBrush != null)
                {
                    m_VehicleCRPBrush.Dispose();
                    m_VehicleCRPBrush = null;
                }
                if (m_WayPointBrush != null)
                {
                    m_WayPointBrush.Dispose();
                    m_WayPointBrush = null;
                }
                if (m_VehicleReferencePointBrush != null)
                {
                    m_VehicleReferencePointBrush.Dispose();
                    m_VehicleReferencePointBrush = null;
                }
                if (m_GridLineBrush != null)
                {
                    m_GridLineBrush.Dispose();
                    m_GridLineBrush = null;
                }
                if (m_GridTextBrush != null)
                {
                    m_GridTextBrush.Dispose();
                    m_GridTextBrush = null;
                }
                if (m_CompassRingBrush != null)
                {
                    m_CompassRingBrush.Dispose();
                    m_CompassRingBrush = null;
                }
                if (m_NorthSymbolBrush != null)
                {
                    m_NorthSymbolBrush.Dispose();
                    m_NorthSymbolBrush = null;
                }
                if (m_NorthRingBrush != null)
                {
                    m_NorthRingBrush.Dispose();
                    m_NorthRingBrush = null;
                }
                if (m_BannerBrush != null)
                {
                    m_BannerBrush.Dispose();
                    m_BannerBrush = null;
                }
                // Stroke styles come after the brushes. m_HitTestStrokeStyle is also used by
                // HitTestChartObject, so hit testing after this point passes a null style.
                if (m_RangeBearingStrokeStyle != null)
                {
                    m_RangeBearingStrokeStyle.Dispose();
                    m_RangeBearingStrokeStyle = null;
                }
                if (m_RunLineStrokeStyleSolid != null)
                {
                    m_RunLineStrokeStyleSolid.Dispose();
                    m_RunLineStrokeStyleSolid = null;
                }
                if (m_RunLineStrokeStyleDotted != null)
                {
                    m_RunLineStrokeStyleDotted.Dispose();
                    m_RunLineStrokeStyleDotted = null;
                }
                if (m_WatchCircleStrokeStyle != null)
                {
                    m_WatchCircleStrokeStyle.Dispose();
                    m_WatchCircleStrokeStyle = null;
                }
                if (m_HitTestStrokeStyle != null)
                {
                    m_HitTestStrokeStyle.Dispose();
                    m_HitTestStrokeStyle = null;
                }
                if (m_NorthSymbolStrokeStyle != null)
                {
                    m_NorthSymbolStrokeStyle.Dispose();
                    m_NorthSymbolStrokeStyle = null;
                }
                // Path geometries for the north symbol and the beacon shapes are released after
                // the brushes and stroke styles.
                if (m_NorthSymbolGeometryOutLine != null)
                {
                    m_NorthSymbolGeometryOutLine.Dispose();
                    m_NorthSymbolGeometryOutLine = null;
                }
                if (m_NorthNGeometryOutLine != null)
                {
                    m_NorthNGeometryOutLine.Dispose();
                    m_NorthNGeometryOutLine = null;
                }
                if (m_NorthSymbolGeometryFill != null)
                {
                    m_NorthSymbolGeometryFill.Dispose();
                    m_NorthSymbolGeometryFill = null;
                }

                if (m_MobileBeaconGeometry != null)
                {
                    m_MobileBeaconGeometry.Dispose();
                    m_MobileBeaconGeometry = null;
                }


                if (m_ReferenceBeaconGeometry != null)
                {
                    m_ReferenceBeaconGeometry.Dispose();
                    m_ReferenceBeaconGeometry = null;
                }

                // The loop bound is a fixed 4, so m_CalibratingBeaconGeometries must hold at least
                // four slots.
                for (int i = 0; i < 4; i++)
                {
                    if (m_CalibratingBeaconGeometries[i] != null)
                    {
                        m_CalibratingBeaconGeometries[i].Dispose();
                        m_CalibratingBeaconGeometries[i] = null;
                    }
                }

                // The drawing state block is released last.
                if (m_DrawingStateBlock != null)
                {
                    m_DrawingStateBlock.Dispose();
                    m_DrawingStateBlock = null;
                }
            
                

            }
            catch (Exception er)
            {
                // One throwing Dispose ends the method there, and every resource after it in the
                // sequence keeps its reference.
                WindowsEvent.Log(er);
            }

        }

        /// <summary>
        /// Set all objects Hit state to false
        /// </summary>
        private void ClearHitTestState()
        {
            // Resets IsHit on chart objects, range-bearing lines and every element of every
            // run-line template. Poly regions are reset separately by ClearPolyRegionHitState.
            try
            {

                // Chart Objects
                foreach (ChartObject ch in m_ChartObjects.Values)
                {
                    ch.IsHit = false;
                }

                // Range Bearing Lines
                foreach (RangeBearingLine rbl in m_RangeBearingLines)
                {
                    rbl.IsHit = false;
                }

                // Run Lines
                foreach (RunLineTemplate rlt in m_RunLineTemplates)
                {
                    foreach (RunLineElement rle in rlt.Elements)
                    {
                        rle.IsHit = false;
                    }
                }
            }
            catch (Exception er)
            {
                WindowsEvent.Log(er);
            }

        }

        /// <summary>
        /// Returns a ChartObject on Mouse Click hit test
        /// </summary>
        /// <param name="clickPointPixels"></param>
        /// <param name="typeToMatch"></param>
        /// <returns></returns>
        private ChartObject HitTestChartObject(Point2F clickPointPixels, ObjectType typeToMatch = ObjectType.All)
        {
            // Starts at MaxValue so the first object inside the 12 pixel radius always becomes the
            // candidate.
            double closest = double.MaxValue;
            ChartObject co = null;

            try
            {
                // set all objects hit to false
                foreach (ChartObject ch in m_ChartObjects.Values)
                {
                    // All flags are cleared up front, so after the call only the returned object,
                    // if any, has IsHit set.
                    ch.IsHit = false;
                }

                foreach (ChartObject ch in m_ChartObjects.Values)
                {
                    // typeToMatch is used as a bit mask: an object matches when it shares any flag
                    // with the mask. The ObjectType.All default is meant to let every type
                    // through.
                    if ((ch.ObjectType & typeToMatch) != 0)
                    {
                        // Waypoints can only be picked by their centre while m_bShowWayPoints is
                        // set, so hidden waypoints are not picked this way.
                        if ((ch.ObjectType != ObjectType.WayPoint) || (ch.ObjectType == ObjectType.WayPoint && m_bShowWayPoints))
                        {
                            // Vehicle reference points are gated the same way by
                            // m_bShowVehicleReferencePoints.
                            if ((ch.ObjectType != ObjectType.VehicleReferencePoint) || (ch.ObjectType == ObjectType.VehicleReferencePoint && m_bShowVehicleReferencePoints))
                            {
                                // The object's centre is converted to the same logical pixel space
                                // as the click point, so the distance below is in pixels whatever
                                // the zoom.
                                Point2F objectCentre = ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(ch.PrimaryPositionMetres);
                                Point2F diff = clickPointPixels - objectCentre;
                                // For example, a click at (100,100) and a centre at (106,108) give
                                // diff (-6,-8) and distance 10.
                                double distance = Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);

                                // 10 is under the 12 pixel radius, so that object becomes a
                                // candidate.
                                if (distance < 12.0)
                                {
                                    // The comparison is strict, so when two objects are the same
                                    // distance away, the one enumerated first keeps the hit.
                                    if (distance < closest)
                                    {
                                        closest = distance;
                                        co = ch;
                                    }
                                }
                            }
                        }
                    }
                }

                // Now look into the scalable shape

                if (co == null)
                {
                    // This second pass runs only when no centre was within 12 pixels. The
                    // chart-wide pinned rotation and pan matrix is computed once and shared by
                    // every object in the loop.
                    Matrix3x2F chartPinnedObjectRotationAndPanMatrix = CalculateChartPinnedObjectRotationAndPanMatrix();

                    // Only the type mask and a non-null ScalableShape gate this pass; the show
                    // flags of the first pass are not checked here.
                    foreach (ChartObject ch in m_ChartObjects.Values)
                    {
                        if ((ch.ObjectType & typeToMatch) != 0)
                        {
                            if (ch.ScalableShape != null)
                            {
                                // The object position is made relative to m_GlobalOffsetMetres
                                // before the client origin offset is applied below.
                                Point2D objectOffsetMetres = ch.PrimaryPositionMetres - m_GlobalOffsetMetres;

                                // An object without a valid heading keeps the identity rotation,
                                // so its shape is tested unrotated.
                                Matrix3x2F rotationMatrix = Matrix3x2F.Identity;
                                if (ch.PrimaryHeadingValid)
                                {
                                    // Matrix3x2F.Rotation takes degrees, so a heading of 90 gives
                                    // a rotation of 270 degrees, which is the same as -90.
                                    rotationMatrix = Matrix3x2F.Rotation(360f - (float)ch.PrimaryHeading);
                                }
                                // Moves the shape from its own origin to the object's place
                                // relative to the client origin, still in metres.
                                Matrix3x2F moveToObjectOriginMatrix = Matrix3x2F.Translation(-(float)m_ClientOriginRelMetres.X + (float)objectOffsetMetres.X,
                                                                                                 (float)-m_ClientOriginRelMetres.Y + (float)objectOffsetMetres.Y);
                                // The same uniform pixels-per-metre scale is applied to X and Y,
                                // so shapes keep their aspect ratio.
                                Matrix3x2F scaleMatrix = Matrix3x2F.Scale(m_PixelsPerMetre, m_PixelsPerMetre);

                                // Direct2D matrices act on row vectors, so the product applies
                                // left to right. The shape is rotated about its own origin, moved
                                // to the object, scaled to pixels, then given the chart's pinned
                                // rotation and pan.
                                Matrix3x2F finalMatrix = rotationMatrix * moveToObjectOriginMatrix * scaleMatrix * chartPinnedObjectRotationAndPanMatrix;
                                // Does the click point lie inside this shape (with 3 pixel fuzz factor)
                                if (ch.ScalableShape.StrokeContainsPoint(clickPointPixels, 3f, m_HitTestStrokeStyle, 0.1f, finalMatrix))
                                {
                                    // The first shape whose stroke contains the point wins. Shapes
                                    // are not ranked by distance, so overlapping shapes resolve in
                                    // enumeration order.
                                    co = ch;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Setting the flag only on the winner works because every flag was cleared at the
                // start of the method.
                if (co != null)
                    co.IsHit = true;

            }
            catch (Exception er)
            {
                // If an exception is thrown after a candidate is chosen, that candidate is still
                // returned, but its IsHit may not have been set.
                WindowsEvent.Log(er);
            }
            return co;
        }

        /// <summary>
        /// Set all objects Region Hit state to false
        /// </summary>
        private void ClearPolyRegionHitState()
        {
            // Only regions in m_Regions are reset; m_CurrentRegion has its flag cleared inside
            // HitTestPolyRegions.
            foreach (PolyRegion pr in m_Regions)
            {
                pr.IsHit = false;
            }
        }

        /// <summary>
        /// Returns a Poly Region on mouse click
        /// </summary>
        /// <param name="clickPointPixels"></param>
        /// <returns></returns>
        private PolyRegion HitTestPolyRegions(Point2F clickPointPixels)
        {

            // The method returns null when regions are hidden, when nothing is within reach, or
            // when an exception is thrown before a match.
            PolyRegion polyRegion = null;
            try
            {
                // set all objects hit to false
                foreach (PolyRegion pr in m_Regions)
                {
                    // Flags are cleared even when regions are hidden, so turning regions off also
                    // drops any highlight on the next test.
                    pr.IsHit = false;
                }

                // don't process regions when they are not visible
                if (m_bShowRegions)
                {
                    // closest out of all the regions
                    double closest = Double.MaxValue;

                    // if there is a current region then hit test this one first
                    if (m_CurrentRegion != null)
                    {
                        // The region that is currently being edited is tested first and is given
                        // its chance to win.
                        m_CurrentRegion.IsHit = false;

                        double distance = double.MaxValue;
                        // HitTestPolyRegion reports its distance through the out parameter, and
                        // that distance decides between competing regions.
                        if (HitTestPolyRegion(m_CurrentRegion, clickPointPixels, out distance))
                        {
                            // Later regions need a strictly smaller distance to win, so on a tie
                            // the current region keeps the hit.
                            if (distance < closest)
                            {
                                closest = distance;
                                polyRegion = m_CurrentRegion;
                            }
                        }
                    }

                    // now test all the closed regions
                    foreach (PolyRegion pr in m_Regions)
                    {
                        // Each region starts at MaxValue. A region with fewer than three points
                        // keeps that value, and since the comparison below is strict it can never
                        // win.
                        double distance = double.MaxValue;

                        if (HitTestPolyRegion(pr, clickPointPixels, out distance))
                        {
                            // A point inside a closed region but more than 12 pixels from every
                            // edge is ranked by the distance to its closing edge. So when regions
                            // are nested, the one whose closing edge is nearer wins.
                            if (distance < closest)
                            {
                                closest = distance;
                                polyRegion = pr;
                            }
                        }

                    }

                    // Only the chosen region is flagged, which can be m_CurrentRegion or one of
                    // m_Regions.
                    if (polyRegion != null)
                        polyRegion.IsHit = true;
                }

            }
            catch (Exception er)
            {
                WindowsEvent.Log(er);
            }
            return polyRegion;
        }

        /// <summary>
        /// Returns a true if hittest on Poly region start point, else false
        /// </summary>
        /// <param name="polyRegion"></param>
        /// <param name="clickPointPixels"></param>
        /// <returns></returns>
        private bool HitTestPolyRegionStartPoint(PolyRegion polyRegion, Point2F clickPointPixels)
        {

            // At least four points are needed before the start point counts as a target.
            bool match = false;
            if (polyRegion.Region.Count >= 4)
            {
                // Region[0] is projected into pixels so it can be compared with the click in the
                // same space.
                Point2F regionStartPointPixels = ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(polyRegion.Region[0].Point);
                double distance = Math.Sqrt((regionStartPointPixels.X - clickPointPixels.X) * (regionStartPointPixels.X - clickPointPixels.X) +
                                            (regionStartPointPixels.Y - clickPointPixels.Y) * (regionStartPointPixels.Y - clickPointPixels.Y));
                // For example, a start point at (50,50) and a click at (58,56) are 10 pixels
                // apart, so the test matches.
                if (distance < 12.0)
                {
                    match = true;
                }
            }
            return match;

        }

        /// <summary>
        /// Returns true if the passed in Point is inside or within X pixels of the supplied region
        /// </summary>
        /// <param name="polyRegion"></param>
        /// <param name="clickPointPixels"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        private bool HitTestPolyRegion(PolyRegion polyRegion, Point2F clickPointPixels, out double distance)
        {
            // MaxValue is what the caller sees when the region has fewer than three points and no
            // edges are tested.
            distance = double.MaxValue;
            bool match = false;

            // test whether the point lies inside a closed region
            if (polyRegion.IsClosed)
            {
                // A closed region matches when the click lies inside it. The edges are still
                // measured below, so that the caller gets a distance to rank by.
                match = InsidePolygon(polyRegion, (Point2D)clickPointPixels);
            }

            // test the region edges
            if (polyRegion.Region.Count >= 3)
            {
                // Edges are walked from vertex 0, each ending at the next vertex, with every
                // vertex projected into logical pixels.
                Point2F lastRegionPointPixels = ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(polyRegion.Region[0].Point);
                Point2F newRegionPointPixels = new Point2F(0, 0);

                for (int i = 1; i < polyRegion.Region.Count; i++)
                {
                    newRegionPointPixels = ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(polyRegion.Region[i].Point);
                    // The click is measured against the edge from the previous vertex to this one
                    // with the shared DistanceFromPointToLine helper.
                    distance = DistanceFromPointToLine((Point2D)clickPointPixels, (Point2D)lastRegionPointPixels, (Point2D)newRegionPointPixels);
                    if (distance < 12.0)
                    {
                        match = true;
                        // Breaking keeps the distance of the edge that matched; otherwise the loop
                        // goes on and the distance ends up as that of the last edge tested.
                        break;
                    }
                    else
                        lastRegionPointPixels = newRegionPointPixels;

                }

                // Close poly if needed
                if (!match)
                {
                    // The closing edge from the last vertex back to vertex 0 is tested for every
                    // region of three or more points, whether or not IsClosed is set.
                    newRegionPointPixels = ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(polyRegion.Region[0].Point);
                    // This sets distance again, so a point that matched only by being inside the
                    // polygon reports its distance from the closing edge.
                    distance = DistanceFromPointToLine((Point2D)clickPointPixels, (Point2D)lastRegionPointPixels, (Point2D)newRegionPointPixels);
                    if (distance < 12.0)
                    {
                        match = true;
                    }
                }
            }


            // The result is true when the point is inside a closed region or within 12 pixels of
            // any edge.
            return match;
        }

        /// <summary>
        /// Test to see if mouse click point is inside the polygon
        /// </summary>
        /// <param name="polyRegion"></param>
        /// <param name="mousePointPixels"></param>
        /// <returns></returns>
        private bool InsidePolygon(PolyRegion polyRegion, Point2D mousePointPixels)
        {
            // Uses the winding-angle method: the signed angles each edge makes as seen from the
            // mouse point are added up.
            double angle = 0;
            int numPoints = polyRegion.Region.Count;

            // If there are less than 3 points then it is not a closed polygon so return false
            if (numPoints > 2)
            {
                // The modulo joins the last vertex back to the first, so the polygon is always
                // treated as closed here.
                for (int i = 0; i < numPoints; i++)
                {
                    Point2F point1 = ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(polyRegion.Region[i].Point);
                    Point2F point2 = ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(polyRegion.Region[(i + 1) % numPoints].Point);

                    // Vectors run from the mouse point to both vertices of the edge, all in
                    // logical pixels.
                    double v1x = point1.X - mousePointPixels.X;
                    double v1y = point1.Y - mousePointPixels.Y;
                    double v2x = point2.X - mousePointPixels.X;
                    double v2y = point2.Y - mousePointPixels.Y;

                    // Each edge adds its signed turn in the range [-π, π]. For a point inside a
                    // square, each of the four edges adds about π/2.
                    double singleAngle = Angle2D(v1x, v1y, v2x, v2y);
                    angle += singleAngle;
                }

                // Inside, the sum is about ±2π, and outside it is about 0, so π splits the two
                // cases. The square example gives 2π, which is inside.
                if (Math.Abs(angle) < Math.PI)
                    return false;
                else
                    return true;
            }
            else
            {
                // Two points or fewer cannot enclose an area.
                return false;
            }
        }

        /// <summary>
        /// Returns the signed angle from vector (x1,y1) to vector (x2,y2) in radians, normalised to
        /// [-π, π].
        /// </summary>
        double Angle2D(double x1, double y1, double x2, double y2)
        {
            double dtheta, theta1, theta2;

            theta1 = Math.Atan2(y1, x1);
            theta2 = Math.Atan2(y2, x2);
            // For example, (-1,1) has theta1 = 3π/4 and (-1,-1) has theta2 = -3π/4, so the raw
            // difference is -3π/2.
            dtheta = theta2 - theta1;
            while (dtheta > Math.PI)
                dtheta -= Math.PI * 2;
            // Adding 2π turns -3π/2 into π/2, which is the shorter turn between the two vectors.
            while (dtheta < -Math.PI)
                dtheta += Math.PI * 2;

            return (dtheta);
        }


        /// <summary>
        /// Return a range bearing line if the passed in Point is within X pixels of the supplied line
        /// </summary>
        /// <param name="clickPointPixels"></param>
        /// <returns></returns>
        private RangeBearingLine HitTestRangeBearing(Point2F clickPointPixels)
        {
            // Returns null when lines are hidden, when no line is near the click, or when an
            // exception is thrown first.
            RangeBearingLine rangeBearingLine = null;
            try
            {

                // set all objects hit to false
                foreach (RangeBearingLine rbl in m_RangeBearingLines)
                {
                    // Flags are cleared even when the lines are hidden, so a stale highlight does
                    // not stay on screen.
                    rbl.IsHit = false;
                }

                if (m_bShowRangeBearingLines)
                {
                    double closest = double.MaxValue;
                    foreach (RangeBearingLine rbl in m_RangeBearingLines)
                    {
                        // A line is drawn between two chart objects looked up by UID; if either
                        // end is missing, the line is skipped.
                        ChartObject kobSrc = GetChartObject(rbl.SourceUID);
                        if (kobSrc != null)
                        {
                            ChartObject kobDst = GetChartObject(rbl.DestinationUID);
                            if (kobDst != null)
                            {
                                // Both ends are projected into logical pixels, so the distance is
                                // measured in pixels whatever the zoom.
                                Point2F kobSrcPosition = ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(kobSrc.PrimaryPositionMetres);
                                Point2F kobDstPosition = ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(kobDst.PrimaryPositionMetres);
                                double distance = DistanceFromPointToLine((Point2D)clickPointPixels, (Point2D)kobSrcPosition, (Point2D)kobDstPosition);

                                // The first line within 12 pixels is taken and flagged at once, so
                                // the order of m_RangeBearingLines decides between lines that
                                // overlap.
                                if (distance < 12.0)
                                {
                                    rangeBearingLine = rbl;
                                    rangeBearingLine.IsHit = true;
                                    break;
                                }

                                if (distance < 12.0 && distance < closest)
                                {
                                    closest = distance;
                                    rangeBearingLine = rbl;

                                }
                            }
                        }
                    }

                    // Flags whichever line was chosen, which is the same line already flagged in
                    // the loop.
                    if (rangeBearingLine != null)
                        rangeBearingLine.IsHit = true;

                }
            }
            catch (Exception er)
            {
                // On an exception the lines may have been cleared with none flagged, and the
                // method returns whatever it had chosen before the throw.
                WindowsEvent.Log(er);
            }

            return rangeBearingLine;
        }
    }
}
