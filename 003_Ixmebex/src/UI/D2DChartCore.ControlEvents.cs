/*
 * Runs the chart control's lifetime, resizing, mouse input and painting, and turns gestures into
 * changes of zoom, pan, hovered or moving objects, and items being drawn: regions, run line
 * templates and range bearing lines. Mouse positions are converted to a bottom-left origin by
 * subtracting Y from the client height before hit testing or conversion to metres. Mouse down
 * records the click point and the current origin and starts a pan or drag, mouse move updates it,
 * and mouse up commits the item to its list and raises InteractionModeChangedEvent. Dispose,
 * OnResize and OnPaint hold m_RenderSyncObject while they touch Direct2D targets and resources;
 * the mouse handlers take no lock. Each override catches its exceptions and logs them through
 * WindowsEvent.Log instead of letting them escape.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Design;

using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;

using Ixmebex.Helpers;

using SizeF = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF;

namespace Ixmebex.UI
{
    #region Public Control Class

    public sealed partial class D2DChartCore : System.Windows.Forms.UserControl
    {
        #region Events

        /// <summary>
        /// Releases m_Lc first, outside the lock, then releases the comparer, resources, factories
        /// and render targets under the render lock. m_bDisposed makes a second call skip the
        /// release, but base.Dispose still runs on every call. If a release step throws, the
        /// exception is logged and base.Dispose is skipped for that call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing == true && m_bDisposed == false)
                {
                    if (null != m_Lc)
                    {
                        m_Lc.Dispose();
                        m_Lc = null;
                    }

                    bool lockTaken = false;
                    try
                    {
                        // Taking the render lock keeps OnResize and OnPaint from using a factory
                        // or target while it is being disposed here.
                        Monitor.Enter(m_RenderSyncObject, ref lockTaken);

                        m_ChartObjectComparer = null;
                        // Resources are created against a render target (see CreateResources in
                        // OnResize), so they are destroyed before the factories and targets they
                        // came from.
                        DestroyResources();

                        if (null != m_D2DFactory)
                        {
                            m_D2DFactory.Dispose();
                        }
                        m_D2DFactory = null;

                        if (null != m_DirectWriteFactory)
                        {
                            m_DirectWriteFactory.Dispose();
                        }
                        m_DirectWriteFactory = null;

                        if (null != m_ImagingFactory)
                        {
                            m_ImagingFactory.Dispose();
                        }
                        m_ImagingFactory = null;

                        if (null != m_DCRenderTarget)
                        {
                            m_DCRenderTarget.Dispose();
                        }
                        m_DCRenderTarget = null;

                        if (null != m_BitmapRenderTarget)
                        {
                            m_BitmapRenderTarget.Dispose();
                        }
                        m_BitmapRenderTarget = null;

                        if (null != m_HwndRenderTarget)
                        {
                            m_HwndRenderTarget.Dispose();
                        }
                        m_HwndRenderTarget = null;
                        // m_CurrentRenderTarget only points at one of the targets disposed above,
                        // so it is cleared without being disposed a second time.
                        m_CurrentRenderTarget = null;

                        // The flag is set inside the lock, after every release step has succeeded.
                        m_bDisposed = true;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(m_RenderSyncObject);
                        }
                    }
                }
                // Runs whether or not disposing is true, so the base control always gets its own
                // cleanup call unless an earlier step threw.
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        #region Mouse Events
        /// <summary>
        /// Keeps the metre extent of the shorter client side fixed and derives the scale and the
        /// other side from it. Bitmap targets are fixed in size, so in the bitmap modes they are
        /// rebuilt at the new size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            try
            {
                // Integer division, so an odd size rounds down: a width of 801 gives a centre X of
                // 400.
                m_CentrePositionPixels = new Point2F(this.ClientRectangle.Width / 2, this.ClientRectangle.Height / 2);

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(m_RenderSyncObject, ref lockTaken);
                    // Before a render target exists only the centre is updated; the scale and
                    // targets are left alone.
                    if (null != RenderTarget)
                    {
                        // Example: an 800x600 client showing 100 m vertically gives 600 / 100 = 6
                        // pixels per metre, and the width becomes 800 / 6, about 133 metres.
                        if (this.ClientRectangle.Width > this.ClientRectangle.Height)
                        {
                            m_PixelsPerMetre = this.ClientRectangle.Height / m_ClientSizeMetres.Height;
                            m_ClientSizeMetres.Width = this.ClientRectangle.Width / m_PixelsPerMetre;
                        }
                        else
                        {
                            m_PixelsPerMetre = this.ClientRectangle.Width / m_ClientSizeMetres.Width;
                            m_ClientSizeMetres.Height = this.ClientRectangle.Height / m_PixelsPerMetre;
                        }

                        // The pan position in pixels depends on pixels per metre, so it must be
                        // recomputed after the scale changes or the view would shift.
                        ReCalculatePanPositionPixelsFromClientOriginRelMetres();

                        // ClientSize is never negative, so the uint casts keep the value.
                        SizeU RenderTargetSize = new SizeU((uint)this.ClientSize.Width, (uint)this.ClientSize.Height);
                        if (null != m_HwndRenderTarget)
                        {
                            m_HwndRenderTarget.Resize(RenderTargetSize);
                        }
                        // Resources tied to the old bitmap target are destroyed before it is
                        // disposed and recreated for the new one. In OnPaint mode the new bitmap
                        // target comes from the DC target; in real-time mode it comes from the
                        // window target.
                        if (RenderModes.BitmapRenderTargetOnPaint == m_RenderMode)
                        {
                            DestroyResources();
                            m_BitmapRenderTarget.Dispose();
                            m_BitmapRenderTarget = m_DCRenderTarget.CreateCompatibleRenderTarget(CompatibleRenderTargetOptions.GdiCompatible, 
                                new SizeF(this.ClientSize.Width, this.ClientSize.Height));
                            m_CurrentRenderTarget = m_BitmapRenderTarget;
                            CreateResources(m_CurrentRenderTarget);
                        }
                        else if (RenderModes.BitmapRenderTargetRealTime == m_RenderMode)
                        {
                            DestroyResources();
                            m_BitmapRenderTarget.Dispose();
                            m_BitmapRenderTarget = m_HwndRenderTarget.CreateCompatibleRenderTarget(CompatibleRenderTargetOptions.GdiCompatible,
                                new SizeF(this.ClientSize.Width, this.ClientSize.Height));
                            m_CurrentRenderTarget = m_BitmapRenderTarget;
                            CreateResources(m_CurrentRenderTarget);
                        }

                        // Redraw happens while the lock is still held, so no render sees a
                        // half-rebuilt target.
                        RefreshAll();
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(m_RenderSyncObject);
                    }
                }

                // Called after the finally block has released the lock, so Resize handlers run
                // without it.
                base.OnResize(e);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            try
            {
                // One wheel notch is 120 delta. With a banner font height of 12, Factor is
                // 120*0.1/12 = 1, so the scale doubles. Scrolling the other way gives a Factor of
                // -1 and a rescale of 1/2, so the scale halves.
                float Factor = e.Delta * 0.1f / BannerFontHeight;
                // Positive and negative factors give reciprocal rescales, so one notch in and one
                // notch out return to the starting scale.
                float RescaleFactor = (Factor >= 0.0f) ? (Factor + 1.0f) : (1.0f / (1.0f - Factor));

                float NewPixelsPerMetre = m_PixelsPerMetre * RescaleFactor;

                // LimitScale is the number of metres the shorter client side would span at the new
                // scale; it is clamped and then turned back into pixels per metre.
                float LimitScale = 1.0f;
                if (this.ClientRectangle.Width > this.ClientRectangle.Height)
                {
                    LimitScale = this.ClientRectangle.Height / NewPixelsPerMetre;
                }
                else
                {
                    LimitScale = this.ClientRectangle.Width / NewPixelsPerMetre;
                }

                // Example: a 600 px height at 6 pixels per metre doubled to 12 gives 50 m, which
                // is in range and kept. Zooming to 1200 pixels per metre would give 0.5 m, clamped
                // to 1 m, so the scale becomes 600.
                if (LimitScale < 1.0f /*metre*/)
                {
                    LimitScale = 1.0f;
                }
                else if (LimitScale > 80000000.0f)
                {
                    LimitScale = 80000000.0f;
                }

                if (this.ClientRectangle.Width > this.ClientRectangle.Height)
                {
                    NewPixelsPerMetre = this.ClientRectangle.Height / LimitScale;
                }
                else
                {
                    NewPixelsPerMetre = this.ClientRectangle.Width / LimitScale;
                }
                // The raw, unflipped mouse location is passed, so the zoom is anchored under the
                // cursor.
                ZoomAtPoint(e.Location, NewPixelsPerMetre);
                // Subscribers get the same clamped scale and point that the control applied.
                if (null != ZoomPanEvent)
                {
                    ZoomPanEvent(e.Location, NewPixelsPerMetre);
                }
                base.OnMouseWheel(e);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        // not thread safe but does not write to a chart object
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            try
            {
                // Y is flipped so that hit testing works with a bottom-left origin.
                m_ClickPointPixels = new Point2F(e.X, (this.ClientRectangle.Height - e.Y));
                if (e.Button == MouseButtons.Left)
                {
                    // Unlike the single-click hit tests, this one also accepts vehicle reference
                    // points, so they can be pinned.
                    ChartObject hitObject = HitTestChartObject(m_ClickPointPixels,
                        ObjectType.SurfaceVehicle | ObjectType.SubseaVehicle | ObjectType.MobileBeacon | ObjectType.CalibratingBeacon | ObjectType.ArrayBeacon | ObjectType.WayPoint | ObjectType.VehicleReferencePoint);

                    if (null != hitObject)
                    {
                        // Pinning is by UID; a double click on empty space leaves the current pin
                        // unchanged.
                        PinnedObject = hitObject.UID;
                    }
                }
                base.OnMouseDoubleClick(e);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        // not thread safe but does not write to a chart object
        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                // The flipped click point is stored for later moves and drags; m_ClickPointPixels
                // is shared with OnMouseMove and OnMouseUp.
                m_ClickPointPixels = new Point2F(e.X, (this.ClientRectangle.Height - e.Y));
                // OnMouseMove measures a pan as an offset from this snapshot, not from the last
                // move, so small movements do not add up rounding errors.
                m_ClientRectOriginAbsMetresOnMouseDown = m_ClientOriginRelMetres;
                // A middle-button pan works in any interaction mode and swaps in the hand cursor;
                // OnMouseUp restores the saved cursor on middle release.
                if (MouseButtons.Middle == e.Button && true == m_bAllowPanning)
                {
                    m_bPanning = true;
                    // Capture keeps mouse moves coming to the control while the pointer is outside
                    // it during the pan.
                    this.Capture = true;
                    m_CursorBeforePan = this.Cursor;
                    this.Cursor = m_HandCursor;
                }
                else if (MouseButtons.Left == e.Button)
                {
                    // Here the hit result only triggers a redraw; the left-button behaviour then
                    // depends on InteractionMode alone.
                    ChartObject hitObject = HitTestChartObject(m_ClickPointPixels,
                        ObjectType.SurfaceVehicle | ObjectType.SubseaVehicle | ObjectType.MobileBeacon | ObjectType.CalibratingBeacon | ObjectType.ArrayBeacon | ObjectType.WayPoint);
                    if (null != hitObject)
                    {
                        RefreshAll();
                    }
                    // Only the first matching mode runs. A left-button pan sets capture but keeps
                    // the current cursor.
                    if (UIMode.Pan == InteractionMode && true == m_bAllowPanning)
                    {
                        ClearPolyRegionHitState();
                        RefreshAll();

                        m_bPanning = true;
                        this.Capture = true;
                    }
                    else if (UIMode.AddWayPoint == InteractionMode && true == m_bShowWayPoints)
                    {
                        ClearPolyRegionHitState();
                        RefreshAll();
                    }
                    else if (UIMode.EditRunLineTemplate == InteractionMode && true == m_bShowRunLines)
                    {
                        ClearPolyRegionHitState();
                        RefreshAll();

                        // m_HoveredObject is set by OnMouseMove in this mode, so a press on a
                        // beacon or waypoint starts a template drag from it with the chosen type,
                        // spacing and count.
                        if (null != m_HoveredObject)
                        {
                            // first drag drag from element - store the information
                            if (null == m_CurrentDraggedRunLineTemplate)
                            {
                                m_CurrentDraggedRunLineTemplate = new RunLineTemplate(m_HoveredObject.UID, 0, m_HoveredObject.PrimaryPositionMetres, SelectedRunLineType, SelectedRunLineSpacingMetres, SelectedRunLineCount);
                            }
                        }
                        else
                        {
                            // toggle the hit elements of a hit template
                            RunLineTemplate hitTemplate = HitTestRunLineTemplate(m_ClickPointPixels);
                            if (null != hitTemplate && true == hitTemplate.IsHit)
                            {
                                foreach (RunLineElement element in hitTemplate.Elements)
                                {
                                    if (true == element.IsHit)
                                    {
                                        element.IsActive = !element.IsActive;
                                    }
                                }
                            }
                        }
                    }
                    else if (UIMode.DrawRegion == InteractionMode && true == m_bShowRegions)
                    {
                        // In region mode a press only records the cursor position; points are
                        // added to the region on mouse up.
                        m_MouseCoordinateMetres = LogicalPixelsToModelMetres_WithPinnedObjectTransform_NoYFlip(m_ClickPointPixels);
                        m_MouseCoordinatePixels = new Point2F(e.X, e.Y);
                        ClearPolyRegionHitState();
                        RefreshAll();
                    }
                    else if (InteractionMode == UIMode.DrawRangeBearingLine && m_bShowRangeBearingLines)
                    {
                        ClearPolyRegionHitState();
                        RefreshAll();

                        // A press on a hovered object starts a line from it. The destination
                        // starts as a drag point at the source's position and follows the mouse
                        // until release.
                        if (null != m_HoveredObject)
                        {
                            // first drag drag from element - store the information
                            if (null == m_CurrentDraggedRangeLine)
                            {
                                m_CurrentDraggedRangeLine = new RangeBearingLine(m_HoveredObject.UID, m_HoveredObject.ObjectType, m_HoveredObject.PrimaryPositionMetres, 0, ObjectType.RangeBearingLineDragPoint, m_HoveredObject.PrimaryPositionMetres);
                            }
                        }
                    }
                    else if (InteractionMode == UIMode.MoveObject)
                    {
                        // The pinned object is never picked up, and without a hovered object
                        // nothing is moved.
                        if (null != m_HoveredObject && m_HoveredObject != GetPinnedChartObject())
                        {
                            m_MovingObject = m_HoveredObject;
                            Point2F movePointPixels = ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(m_MovingObject.PrimaryPositionMetres);
                            // m_ClickDelta keeps the grab offset, so the object does not jump to
                            // the cursor. Example: pressing 5 px right of the object's position
                            // gives (5, 0), which OnMouseMove subtracts from every later position.
                            m_ClickDelta = m_ClickPointPixels - movePointPixels;
                        }
                    }
                }
                else if (MouseButtons.Right == e.Button)
                {
                    // Menus are placed in screen coordinates from the raw, unflipped mouse
                    // position.
                    Point ScreenPointPixels = this.PointToScreen(new Point(e.X, e.Y));
                    // Priority on right click: chart object, then range bearing line, then run
                    // line template, then region; when nothing is hit the chart menu is requested.
                    ChartObject hitObject = HitTestChartObject(m_ClickPointPixels,
                        ObjectType.SurfaceVehicle | ObjectType.SubseaVehicle | ObjectType.MobileBeacon | ObjectType.CalibratingBeacon | ObjectType.ArrayBeacon | ObjectType.WayPoint);
                    if (null != hitObject)
                    {
                        RefreshAll();
                        if (null != ContextMenuEvent)
                        {
                            ContextMenuEvent(hitObject.UID, hitObject.ObjectType, hitObject.PrimaryPositionMetres, ScreenPointPixels);
                        }
                    }
                    else
                    {
                        // The hit line stays in m_HitRangeBearingLine after the delete menu opens.
                        m_HitRangeBearingLine = HitTestRangeBearing(m_ClickPointPixels);
                        if (null != m_HitRangeBearingLine)
                        {
                            ClearPolyRegionHitState();
                            RefreshAll();
                            m_DeleteRangeBearingLineContextMenu.Show(ScreenPointPixels);
                        }
                        else
                        {
                            m_HitRunLineTemplate = HitTestRunLineTemplate(m_ClickPointPixels);
                            if (null != m_HitRunLineTemplate)
                            {
                                ClearPolyRegionHitState();
                                RefreshAll();
                                m_DeleteRunLineTemplateContextMenu.Show(ScreenPointPixels);
                            }
                            else
                            {
                                // Unlike the other branches, region hit state is not cleared here,
                                // so the redraw below can show which region was hit.
                                m_HitRegion = HitTestPolyRegions(m_ClickPointPixels);
                                if (null != m_HitRegion)
                                {
                                    // refresh all to hilight hit region
                                    RefreshAll();
                                    m_DeleteRegionContextMenu.Show(ScreenPointPixels);
                                }
                                else
                                {
                                    ClearPolyRegionHitState();
                                    RefreshAll();
                                    // show chart context menu
                                    if (null != ContextMenuEvent)
                                    {
                                        // A UID of -1, ObjectType.None and a zero position are
                                        // what the event gets when no object was hit.
                                        ContextMenuEvent(-1, ObjectType.None, new Point2D(0, 0), ScreenPointPixels);
                                    }
                                }
                            }
                        }
                    }
                }
                base.OnMouseDown(e);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }


        // not thread safe but does not write to a chart object
        protected override void OnMouseMove(MouseEventArgs e)
        {
            try
            {
                // Same flipped coordinates as OnMouseDown, so differences from m_ClickPointPixels
                // are in one frame.
                Point2F MouseMovePixels = new Point2F(e.X, (this.ClientRectangle.Height - e.Y));
                // This mode is checked first, so a middle-button drag does not pan while the
                // control is in MouseCoordinates mode.
                if (UIMode.MouseCoordinates == InteractionMode)
                {
                    m_MouseCoordinateMetres = LogicalPixelsToModelMetres_WithPinnedObjectTransform_NoYFlip(MouseMovePixels);
                    m_MouseCoordinatePixels = new Point2F(e.X, e.Y);
                    RefreshAll();
                }
                else if (true == m_bPanning &&
                    (MouseButtons.Middle == e.Button || MouseButtons.Left == e.Button) && true == m_bAllowPanning)
                {
                    // The pixel delta from the press point is converted to metres and subtracted
                    // from the origin saved on press. Example: a 60 px drag to the right at 6
                    // pixels per metre moves the origin 10 m left.
                    SizeF XYPanChangePixels = new SizeF(MouseMovePixels.X - m_ClickPointPixels.X, MouseMovePixels.Y - m_ClickPointPixels.Y);
                    SizeF XYPanChangeMetres = new SizeF(XYPanChangePixels.Width / m_PixelsPerMetre, XYPanChangePixels.Height / m_PixelsPerMetre);
                    m_ClientOriginRelMetres.X = m_ClientRectOriginAbsMetresOnMouseDown.X - XYPanChangeMetres.Width;
                    m_ClientOriginRelMetres.Y = m_ClientRectOriginAbsMetresOnMouseDown.Y - XYPanChangeMetres.Height;
                    ReCalculatePanPositionPixelsFromClientOriginRelMetres();
                    RefreshAll();
                }
                else if (UIMode.AddWayPoint == InteractionMode && true == m_bShowWayPoints)
                {
                    m_MouseCoordinateMetres = LogicalPixelsToModelMetres_WithPinnedObjectTransform_NoYFlip(MouseMovePixels);
                    m_MouseCoordinatePixels = new Point2F(e.X, e.Y);
                    RefreshAll();
                }
                else if (UIMode.EditRunLineTemplate == InteractionMode && true == m_bShowRunLines)
                {
                    bool bRefresh = false;
                    // set hovered
                    ChartObject hitObject = HitTestChartObject(MouseMovePixels,
                        ObjectType.MobileBeacon | ObjectType.CalibratingBeacon | ObjectType.ArrayBeacon | ObjectType.WayPoint);
                    // Redraw only when the hovered object changes, not on every move.
                    if (m_HoveredObject != hitObject)
                    {
                        m_HoveredObject = hitObject;
                        bRefresh = true;
                    }

                    // move dragged element
                    if (null != m_CurrentDraggedRunLineTemplate && -1 != m_CurrentDraggedRunLineTemplate.CentreUID && -1 != m_CurrentDraggedRunLineTemplate.OuterDragPointUID)
                    {
                        Point2D MouseMoveMetres = LogicalPixelsToModelMetres_WithPinnedObjectTransform_NoYFlip(MouseMovePixels);
                        m_CurrentDraggedRunLineTemplate.OuterDragPointMetres = MouseMoveMetres;
                        // Recomputes the template from its new outer drag point so the preview
                        // follows the mouse.
                        m_CurrentDraggedRunLineTemplate.UpdateTemplateParameters(this);
                        bRefresh = true;
                    }

                    // refresh
                    if (true == bRefresh)
                    {
                        RefreshAll();
                    }
                }
                else if (UIMode.DrawRegion == InteractionMode && true == m_bShowRegions)
                {
                    m_MouseCoordinateMetres = LogicalPixelsToModelMetres_WithPinnedObjectTransform_NoYFlip(MouseMovePixels);
                    m_MouseCoordinatePixels = new Point2F(e.X, e.Y);

                    // hit test on first point and finish?
                    if (null != m_CurrentRegion)
                    {
                        // Marks the region as hit while the cursor is over its start point, and
                        // moves the trailing point to the cursor so the next edge is shown as a
                        // preview.
                        bool lastHitStateValue = HitTestPolyRegionStartPoint(m_CurrentRegion, MouseMovePixels);
                        m_CurrentRegion.IsHit = lastHitStateValue;
                        m_CurrentRegion.UpdateLastDragPoint(m_MouseCoordinateMetres, true);
                    }
                    RefreshAll();
                }
                else if (InteractionMode == UIMode.DrawRangeBearingLine && m_bShowRangeBearingLines)
                {
                    bool bRefresh = false;
                    // set hovered
                    ChartObject hitObject = HitTestChartObject(MouseMovePixels,
                        ObjectType.SurfaceVehicle | ObjectType.SubseaVehicle | ObjectType.MobileBeacon | ObjectType.CalibratingBeacon | ObjectType.ArrayBeacon |
                        ObjectType.WayPoint | ObjectType.VehicleReferencePoint);
                    if (m_HoveredObject != hitObject)
                    {
                        m_HoveredObject = hitObject;
                        bRefresh = true;
                    }

                    // move dragged element
                    if (null != m_CurrentDraggedRangeLine && -1 != m_CurrentDraggedRangeLine.SourceUID &&
                        ObjectType.RangeBearingLineDragPoint == m_CurrentDraggedRangeLine.DestinationType /* quick rough check */)
                    {
                        // Only the dragged end follows the mouse; the source stays at the position
                        // taken on press.
                        Point2D MouseMoveMetres = LogicalPixelsToModelMetres_WithPinnedObjectTransform_NoYFlip(MouseMovePixels);
                        m_CurrentDraggedRangeLine.DraggedDestinationPositionMetres = MouseMoveMetres;
                        bRefresh = true;
                    }

                    // refresh
                    if (true == bRefresh)
                    {
                        RefreshAll();
                    }
                }
                else if (UIMode.MoveObject == InteractionMode)
                {
                    bool bRefresh = false;

                    // While nothing is being moved, the hover only tracks movable objects; a hit
                    // on an object that is not movable leaves the earlier hover as it was.
                    if (null == m_MovingObject)
                    {
                        // set the moving object
                        ChartObject hitObject = HitTestChartObject(MouseMovePixels,
                            ObjectType.SurfaceVehicle | ObjectType.SubseaVehicle | ObjectType.MobileBeacon | ObjectType.CalibratingBeacon | ObjectType.ArrayBeacon | ObjectType.WayPoint);

                        if (null != hitObject)
                        {
                            if (true == hitObject.MovableByMouse)
                            {
                                m_HoveredObject = hitObject;
                                bRefresh = true;
                            }
                        }
                        else // null received as hit object -- internal test can happen on the last hovered object being null
                        {
                            m_HoveredObject = null;
                            bRefresh = true;
                        }

                    }
                    else
                    {
                        // continue moving the object
                        if (MouseButtons.Left == e.Button)
                        {
                            // do not move pinned object as it and 'zeros' all other objects
                            if (m_HoveredObject != GetPinnedChartObject())
                            {
                                // The grab offset from OnMouseDown is removed so the object keeps
                                // its position relative to the cursor.
                                Point2F movePointPixels = MouseMovePixels - m_ClickDelta;
                                Point2D movePointMetres = LogicalPixelsToModelMetres_WithPinnedObjectTransform_NoYFlip(movePointPixels);
                                // Position changes during the drag skip the history update;
                                // MovingObjectCompleteEvent is raised on mouse up.
                                m_MovingObject.SetPrimaryPositionMetres_WithoutHistoryUpdate(movePointMetres);
                                m_MouseCoordinateMetres = movePointMetres;
                                m_MouseCoordinatePixels = new Point2F(e.X, e.Y);

                                // Subscribers get every intermediate position in model metres.
                                if (null != MovingObjectEvent)
                                {
                                    MovingObjectEvent(m_MovingObject.UID, m_MovingObject.ObjectType, movePointMetres);
                                }

                                bRefresh = true;
                            }
                        }
                    }

                    if (true == bRefresh)
                    {
                        RefreshAll();
                    }
                }
                base.OnMouseMove(e);
            }
            catch (Exception ex)
            {
                // After a failure the pan state is reset and capture released, so the control is
                // not left panning with the mouse up.
                this.Capture = false;
                m_ClickPointPixels = new Point2F(0, 0);
                m_ClientRectOriginAbsMetresOnMouseDown = new Point2F(0, 0);
                m_bPanning = false;
                WindowsEvent.Log(ex);
            }
        }

        // not thread safe but does not write to a chart object
        protected override void OnMouseUp(MouseEventArgs e)
        {
            try
            {
                // Flipped like the press point so the release position matches the hit tests.
                Point2F MouseFinishPointPixels = new Point2F(e.X, (this.ClientRectangle.Height - e.Y));

                // Hit test state is cleared before any branch runs, whichever button was released.
                ClearHitTestState();

                if (e.Button == MouseButtons.Middle)
                {
                    this.Capture = false;
                    m_ClickPointPixels = new Point2F(0, 0);
                    m_ClientRectOriginAbsMetresOnMouseDown = new Point2F(0, 0);
                    m_bPanning = false;

                    // The cursor is restored only if a middle-button press saved one.
                    if (null != m_CursorBeforePan)
                    {
                        this.Cursor = m_CursorBeforePan;
                        m_CursorBeforePan = null;
                    }

                    if (null != InteractionModeChangedEvent)
                    {
                        InteractionModeChangedEvent(UIMode.Pan);
                    }
                }
                else if (MouseButtons.Left == e.Button)
                {
                    if (UIMode.Pan == InteractionMode)
                    {
                        this.Capture = false;
                        m_ClickPointPixels = new Point2F(0, 0);
                        m_ClientRectOriginAbsMetresOnMouseDown = new Point2F(0, 0);
                        m_bPanning = false;

                        if (null != InteractionModeChangedEvent)
                        {
                            InteractionModeChangedEvent(UIMode.Pan);
                        }
                    }
                    else if (UIMode.AddWayPoint == InteractionMode && true == m_bShowWayPoints)
                    {
                        // The waypoint is placed at the release point, not at the press point.
                        Point2D MouseCoordinateMetres = LogicalPixelsToModelMetres_WithPinnedObjectTransform_NoYFlip(MouseFinishPointPixels);
                        if (null != AddWayPointEvent)
                        {
                            AddWayPointEvent(ObjectType.WayPoint, MouseCoordinateMetres);
                        }
                        if (null != InteractionModeChangedEvent)
                        {
                            InteractionModeChangedEvent(UIMode.AddWayPoint);
                        }
                    }
                    else if (UIMode.EditRunLineTemplate == InteractionMode && true == m_bShowRunLines)
                    {
                        // add dragged element
                        if (null != m_CurrentDraggedRunLineTemplate)
                        {
                            if (-1 != m_CurrentDraggedRunLineTemplate.CentreUID)
                            {
                                // check they are not hovering over the centre element, if so, discard this as it is an accidental click
                                // i.e. we're clicking to turn an element off
                                if (null == m_HoveredObject || (null != m_HoveredObject && m_HoveredObject.UID != m_CurrentDraggedRunLineTemplate.CentreUID))
                                {
                                    m_CurrentDraggedRunLineTemplate.UpdateTemplateParameters(this);
                                    m_RunLineTemplates.Add(m_CurrentDraggedRunLineTemplate);
                                }
                            }

                            // The drag is cleared whether the template was added or discarded, so
                            // the next press starts fresh.
                            m_CurrentDraggedRunLineTemplate = null;
                        }

                        if (null != InteractionModeChangedEvent)
                        {
                            InteractionModeChangedEvent(UIMode.EditRunLineTemplate);
                        }
                    }
                    else if (UIMode.DrawRegion == InteractionMode && true == m_bShowRegions)
                    {
                        m_MouseCoordinateMetres = LogicalPixelsToModelMetres_WithPinnedObjectTransform_NoYFlip(MouseFinishPointPixels);
                        m_MouseCoordinatePixels = new Point2F(e.X, e.Y);

                        // hit test on first point and finish?
                        if (null == m_CurrentRegion)
                        {
                            // A new region starts with a fixed first point and a trailing point
                            // (flag true) that follows the mouse.
                            m_CurrentRegion = new PolyRegion(m_D2DFactory);
                            m_CurrentRegion.Add(m_MouseCoordinateMetres, false);
                            m_CurrentRegion.Add(m_MouseCoordinateMetres, true);
                        }
                        else
                        {
                            // Releasing over the start point closes the region; any other release
                            // fixes a vertex.
                            bool bHit = HitTestPolyRegionStartPoint(m_CurrentRegion, MouseFinishPointPixels);
                            if (true == bHit)
                            {
                                // finish region
                                // remove "last point" dummy element from og region
                                m_CurrentRegion.Region.RemoveAt(m_CurrentRegion.Region.Count - 1);
                                m_CurrentRegion.IsHit = false;
                                // Both geometries are built before the region joins m_Regions.
                                m_CurrentRegion.CreateGeometry();
                                // The second geometry has m_GlobalOffsetMetres removed.
                                m_CurrentRegion.CreateGeometryWithGlobalOffsetRemoved(m_GlobalOffsetMetres);
                                m_Regions.Add(m_CurrentRegion);
                                m_CurrentRegion = null;

                                if (null != InteractionModeChangedEvent)
                                {
                                    InteractionModeChangedEvent(UIMode.DrawRegion);
                                }
                            }
                            else
                            {
                                // update last drag to ensure it is where the mouse was released
                                m_CurrentRegion.UpdateLastDragPoint(m_MouseCoordinateMetres, false);
                                // The trailing point is fixed at the release position and a new
                                // trailing point is added for the next edge.
                                m_CurrentRegion.Add(m_MouseCoordinateMetres, true);
                            }
                        }
                    }
                    else if (UIMode.DrawRangeBearingLine == InteractionMode && true == m_bShowRangeBearingLines)
                    {
                        // add dragged element
                        if (null != m_CurrentDraggedRangeLine)
                        {
                            // check they are hovering over a valid ChartObject other than the source as it may have been dropped on empty space
                            if (-1 != m_CurrentDraggedRangeLine.SourceUID && null != m_HoveredObject &&
                                m_HoveredObject.UID != m_CurrentDraggedRangeLine.SourceUID)
                            {
                                m_CurrentDraggedRangeLine.DestinationUID = m_HoveredObject.UID;
                                m_CurrentDraggedRangeLine.DestinationType = m_HoveredObject.ObjectType;
                                m_CurrentDraggedRangeLine.DraggedDestinationPositionMetres = m_HoveredObject.PrimaryPositionMetres;
                            }
                            else
                            {
                                // clear out
                                m_CurrentDraggedRangeLine.DestinationUID = -1;
                                m_CurrentDraggedRangeLine.DestinationType = ObjectType.None;
                                m_CurrentDraggedRangeLine.DraggedDestinationPositionMetres = new Point2D(0, 0);
                            }

                            // A line is added only if both ends are set, distinct and real objects
                            // rather than a drag point; otherwise it is dropped.
                            if (m_CurrentDraggedRangeLine.SourceUID != -1 && m_CurrentDraggedRangeLine.DestinationUID != -1 &&
                                m_CurrentDraggedRangeLine.SourceUID != m_CurrentDraggedRangeLine.DestinationUID &&
                                m_CurrentDraggedRangeLine.DestinationType != ObjectType.RangeBearingLineDragPoint)
                            {
                                m_RangeBearingLines.Add(m_CurrentDraggedRangeLine);
                            }
                            m_CurrentDraggedRangeLine = null;
                        }
                        if (null != InteractionModeChangedEvent)
                        {
                            InteractionModeChangedEvent(UIMode.DrawRangeBearingLine);
                        }
                    }
                    else if (UIMode.MoveObject == InteractionMode)
                    {
                        // The completion event is raised only if an object was actually picked up
                        // on press.
                        if (null != MovingObjectCompleteEvent && null != m_MovingObject)
                        {
                            MovingObjectCompleteEvent(m_MovingObject.UID, m_MovingObject.ObjectType);
                        }

                        m_MovingObject = null;
                        m_ClickDelta = new Point2F(0, 0);
                        m_MouseCoordinateMetres = new Point2D(0, 0);
                        // Coordinates this far into negative values lie outside the client area,
                        // which puts the cursor readout off screen.
                        m_MouseCoordinatePixels = new Point2F(-1000, -1000);

                        if (null != InteractionModeChangedEvent)
                        {
                            InteractionModeChangedEvent(UIMode.MoveObject);
                        }
                    }
                }
                // Redraws after every release, whichever button or mode.
                RefreshAll();
                base.OnMouseUp(e);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            try
            {
                // These are the modes that show a cursor readout, so it is moved off screen when
                // the pointer leaves.
                if (UIMode.MouseCoordinates == InteractionMode || UIMode.DrawRegion == InteractionMode || UIMode.MoveObject == InteractionMode ||
                    UIMode.AddWayPoint == InteractionMode)
                {
                    m_MouseCoordinateMetres = new Point2D(0, 0);
                    m_MouseCoordinatePixels = new Point2F(-1000, -1000);
                    RefreshAll();
                }
                base.OnMouseLeave(e);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }
        #endregion

        #region Paint Events

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                // The background is filled only in design mode or before initialization; otherwise
                // it is left unpainted here.
                if (true == this.DesignMode || false == IsInitialized)
                {
                    // Draw the control's background
                    using (SolidBrush backgroundBrush = new SolidBrush(Color.Black))
                    {
                        e.Graphics.FillRectangle(backgroundBrush, this.ClientRectangle);
                    }
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        // not thread safe but does not write to a chart object
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (true == this.DesignMode || false == IsInitialized)
                {
                    using (SolidBrush drawBrush = new SolidBrush(Color.White))
                    {
                        e.Graphics.DrawString("D2DChartCore", Font, drawBrush, this.Width / 2f, this.Height / 2f);
                        // Returning inside the using block still disposes the brush.
                        return;
                    }
                }

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(m_RenderSyncObject, ref lockTaken);
                    // Only the two DC-based modes draw in OnPaint; the other modes draw nothing
                    // here.
                    if (RenderModes.DCRenderTarget == m_RenderMode || RenderModes.BitmapRenderTargetOnPaint == m_RenderMode)
                    {
                        // Returning here still releases the lock through the finally block.
                        if (null == m_DCRenderTarget)
                        {
                            return;
                        }
                        if (RenderModes.DCRenderTarget == m_RenderMode)
                        {
                            try
                            {
                                // An exception from binding is caught and discarded, and rendering
                                // still goes ahead.
                                m_DCRenderTarget.BindDC(e.Graphics.GetHdc(), new Rect(0, 0, this.Width, this.Height));
                            }
                            catch (Exception ex)
                            {
                                ex.ToString();
                            }

                            RenderScene(m_DCRenderTarget);
                            // The HDC is released after rendering so the Graphics object can be
                            // used again.
                            e.Graphics.ReleaseHdc();
                            e.Dispose();
                        }
                        else if (RenderModes.BitmapRenderTargetOnPaint == m_RenderMode)
                        {
                            // In OnPaint bitmap mode the DC target is bound and the bitmap target's
                            // contents are drawn onto it. The scene itself is rendered into the
                            // bitmap target elsewhere.
                            m_DCRenderTarget.BindDC(e.Graphics.GetHdc(), new Rect(0, 0, this.Width, this.Height));
                            m_DCRenderTarget.BeginDraw();
                            // The bitmap is stretched over the whole control with linear
                            // interpolation.
                            m_DCRenderTarget.DrawBitmap(m_BitmapRenderTarget.Bitmap, 1.0f, BitmapInterpolationMode.Linear, new RectF(0, 0, this.Width, this.Height));
                            m_DCRenderTarget.EndDraw();
                            e.Graphics.ReleaseHdc();
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(m_RenderSyncObject);
                    }
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }
        #endregion
        #endregion


        #region Private Methods

        /// <summary>
        /// Removes every static path, pulsed acoustic path and range bearing line that has the UID
        /// at either end, and every run line template centred on it. None of these lists is locked
        /// here.
        /// </summary>
        private void RemoveAssociatedLinesAndPathsFromObject(long objectUID)
        {
            m_StaticPaths.RemoveAll(sp =>
            {
                if (sp.DestinationUID != objectUID && sp.SourceUID != objectUID)
                    return false;
                return true;
            });
            m_PulsedAcousticPaths.RemoveAll(sp =>
            {
                if (sp.DestinationUID != objectUID && sp.SourceUID != objectUID)
                    return false;
                return true;
            });
            m_RangeBearingLines.RemoveAll(sp =>
            {
                if (sp.DestinationUID != objectUID && sp.SourceUID != objectUID)
                    return false;
                return true;
            });
            // remove run lines based on the centre uid
            m_RunLineTemplates.RemoveAll(sp =>
            {
                if (sp.CentreUID != objectUID)
                    return false;
                return true;
            });
        }

        #endregion
    }

    #endregion
}
