/*
 * Builds and maintains the Direct2D content and plumbing of the chart control: vessel and backdrop
 * geometries made from DXF models, one-item context menus that delete the currently hit line,
 * template or region, timer ticks that advance animations, the render thread and render-target
 * setup, and conversions between logical pixels and model metres. SetRenderMode and the render
 * thread share m_RenderSyncObject, and SetRenderMode also sets the delegate ak, which decides
 * whether the thread draws anything. Model metres become pixels by subtracting
 * m_GlobalOffsetMetres and m_ClientOriginRelMetres, scaling by m_PixelsPerMetre, then applying the
 * pinned-object rotation and pan matrix. Every method logs exceptions and swallows them, so
 * callers get defaults or unchanged state.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;
using MatrixLibrary;

namespace Ixmebex.UI
{
    public sealed partial class D2DChartCore : UserControl
    {
        #region Event Callbacks

        /// <summary>
        /// Replaces the vessel geometry stored under shapeUID with a new one built from the DXF
        /// model, then points every chart object that uses that UID at it. A shapeUID of -1 or a
        /// null geometry leaves the existing shape untouched.
        /// </summary>
        private void CreateVesselGeometryFromModel(long shapeUID, Ixmebex.Dxf.DxfModel model)
        {
            try
            {
                using (Geometry geometry = m_DxfRender.CreateGeometry(m_D2DFactory, model))
                {
                    if (geometry == null || shapeUID == -1)
                        return;

                    // The old shape is removed before Add so the collection never meets a second
                    // entry for the same UID.
                    RemoveVesselShape(shapeUID);

                    // Identity translation of (0, 0), so the stored transformed geometry has the
                    // model's coordinates unchanged.
                    Matrix3x2F matrix = Matrix3x2F.Translation(0.0f, 0.0f);
                    TransformedGeometry transformGeometry = m_D2DFactory.CreateTransformedGeometry(geometry, matrix);
                    m_VesselGeometries.Add(shapeUID, transformGeometry);

                    // Every matching object is updated, not just the first, so several objects can
                    // share one scalable shape.
                    foreach (ChartObject chartObject in m_ChartObjects.Values)
                    {
                        if (chartObject.ScalableShapeUID == shapeUID)
                        {
                            chartObject.ScalableShape = m_VesselGeometries[shapeUID];
                        }
                    }
                }
            }
            catch (Exception e) { Ixmebex.Helpers.WindowsEvent.Log(e); }
        }
        /// <summary>
        /// Rebuilds the backdrop from m_BackdropDxfModel. RemoveBackdrop runs first, so a missing
        /// model, a missing factory or a failed geometry leaves no backdrop rather than a stale
        /// one.
        /// </summary>
        private void CreateBackdropGeometryFromModel()
        {

            try
            {
                RemoveBackdrop();

                if (m_BackdropDxfModel != null && m_D2DFactory != null)
                {
                    m_BackdropGeometry = m_DxfRender.CreateGeometry(m_D2DFactory, m_BackdropDxfModel);

                    if (m_BackdropGeometry == null)
                        return;

                    // Bounds are taken from the untranslated geometry, so they stay in full model
                    // metres including the global offset.
                    m_BackdropGeometryBoundsMetres = m_BackdropGeometry.GetBounds();

                    CreateBackdropGeometryWithGlobalOffsetRemoved();
                }
            }
            catch (Exception e) { Ixmebex.Helpers.WindowsEvent.Log(e); }
        }
        /// <summary>
        /// Direct2D geometry uses single-precision floats, so the backdrop is shifted by minus the
        /// global offset to keep its coordinates small. With an offset of (500000, 6000000), a
        /// point at (500010, 6000020) becomes (10, 20). Call again whenever m_GlobalOffsetMetres
        /// changes.
        /// </summary>
        private void CreateBackdropGeometryWithGlobalOffsetRemoved()
        {
            try
            {
                if (m_BackdropGeometry != null)
                {
                    // The previous shifted copy is disposed before it is replaced.
                    if (m_BackdropGeometryWithGlobalOffsetRemoved != null)
                    {
                        m_BackdropGeometryWithGlobalOffsetRemoved.Dispose();
                        m_BackdropGeometryWithGlobalOffsetRemoved = null;
                    }

                    Matrix3x2F mm = Matrix3x2F.Translation((float)-m_GlobalOffsetMetres.X, (float)-m_GlobalOffsetMetres.Y);
                    TransformedGeometry gg = m_D2DFactory.CreateTransformedGeometry(m_BackdropGeometry, mm);
                    m_BackdropGeometryWithGlobalOffsetRemoved = gg;
                }

                // Regions are re-shifted even when there is no backdrop geometry, so they follow
                // the same offset as the backdrop.
                foreach (PolyRegion poly in m_Regions)
                {
                    poly.CreateGeometryWithGlobalOffsetRemoved(m_GlobalOffsetMetres);
                }
            }
            catch (Exception e) { Ixmebex.Helpers.WindowsEvent.Log(e); }
        }
        /// <summary>
        /// Builds three context menus, each holding a single item whose Click handler deletes the
        /// object held in the matching m_Hit field.
        /// </summary>
        private void CreateContextMenus()
        {
            try
            {
                // Delete Range Bearing Line menu
                m_DeleteRangeBearingLineContextMenu = new ContextMenuStrip();
                m_DeleteRangeBearingLineMenuItem = new ToolStripMenuItem();

                m_DeleteRangeBearingLineContextMenu.Items.AddRange(new ToolStripItem[] { m_DeleteRangeBearingLineMenuItem });
                m_DeleteRangeBearingLineContextMenu.Name = "m_DeleteRangeBearingLineContextMenu";
                m_DeleteRangeBearingLineContextMenu.Size = new System.Drawing.Size(153, 48);

                m_DeleteRangeBearingLineMenuItem.Name = "m_DeleteRangeBearingLineMenuItem";
                m_DeleteRangeBearingLineMenuItem.Size = new System.Drawing.Size(152, 22);
                m_DeleteRangeBearingLineMenuItem.Text = "Delete Range/Bearing Line";
                m_DeleteRangeBearingLineMenuItem.Click += new System.EventHandler(DeleteRangeBearingMenuItem_Click);
                // Delete Run Line Template Menu
                m_DeleteRunLineTemplateContextMenu = new ContextMenuStrip();
                m_DeleteRunLineTemplateMenuItem = new ToolStripMenuItem();

                m_DeleteRunLineTemplateContextMenu.Items.AddRange(new ToolStripItem[] { m_DeleteRunLineTemplateMenuItem });
                m_DeleteRunLineTemplateContextMenu.Name = "m_DeleteRunLineTemplateContextMenu";
                m_DeleteRunLineTemplateContextMenu.Size = new System.Drawing.Size(153, 48);

                m_DeleteRunLineTemplateMenuItem.Name = "m_DeleteRunLineTemplateMenuItem";
                m_DeleteRunLineTemplateMenuItem.Size = new System.Drawing.Size(152, 22);
                m_DeleteRunLineTemplateMenuItem.Text = "Delete Run Line Template";
                m_DeleteRunLineTemplateMenuItem.Click += new System.EventHandler(DeleteRunLineTemplateMenuItem_Click);
                // Delete Region Menu
                m_DeleteRegionContextMenu = new ContextMenuStrip();
                m_DeleteRegionMenuItem = new ToolStripMenuItem();

                m_DeleteRegionContextMenu.Items.AddRange(new ToolStripItem[] { m_DeleteRegionMenuItem });
                m_DeleteRegionContextMenu.Name = "m_DeleteRegionContextMenu";
                m_DeleteRegionContextMenu.Size = new System.Drawing.Size(153, 48);

                m_DeleteRegionMenuItem.Name = "m_DeleteRegionMenuItem";
                m_DeleteRegionMenuItem.Size = new System.Drawing.Size(152, 22);
                m_DeleteRegionMenuItem.Text = "Delete Region";
                m_DeleteRegionMenuItem.Click += new System.EventHandler(DeleteRegionMenuItem_Click);
            }
            catch (Exception e) { Ixmebex.Helpers.WindowsEvent.Log(e); }
        }
        /// <summary>
        /// Removes the range/bearing line held in m_HitRangeBearingLine. A null field means nothing
        /// was hit, and the click then does nothing.
        /// </summary>
        private void DeleteRangeBearingMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_HitRangeBearingLine != null)
                {
                    m_RangeBearingLines.Remove(m_HitRangeBearingLine);
                    // The field is cleared so a second click cannot act on a line that is no
                    // longer in the list.
                    m_HitRangeBearingLine = null;
                    RefreshAll();
                    // Here, and in the run line template handler, aj is invoked with
                    // UIMode.EditRunLineTemplate once the item is removed and the chart refreshed.
                    if (aj != null)
                        aj(UIMode.EditRunLineTemplate);
                }
            }
            catch (Exception exception) { Ixmebex.Helpers.WindowsEvent.Log(exception); }
        }
        /// <summary>
        /// Removes the region held in m_HitRegion, clears the field, redraws, then passes
        /// UIMode.DrawRegion to aj if it is set.
        /// </summary>
        private void DeleteRegionMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_HitRegion != null)
                {
                    m_Regions.Remove(m_HitRegion);
                    m_HitRegion = null;
                    RefreshAll();
                    if (aj != null)
                        aj(UIMode.DrawRegion);
                }
            }
            catch (Exception exception) { Ixmebex.Helpers.WindowsEvent.Log(exception); }
        }
        /// <summary>
        /// Removes the run line template held in m_HitRunLineTemplate. It follows the same order as
        /// the other delete handlers: remove, clear the field, refresh, then notify aj.
        /// </summary>
        private void DeleteRunLineTemplateMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_HitRunLineTemplate != null)
                {
                    m_RunLineTemplates.Remove(m_HitRunLineTemplate);
                    m_HitRunLineTemplate = null;
                    RefreshAll();
                    if (aj != null)
                        aj(UIMode.EditRunLineTemplate);
                }
            }
            catch (Exception exception) { Ixmebex.Helpers.WindowsEvent.Log(exception); }
        }
        /// <summary>
        /// Advances each pulsed acoustic path by one animation step and drops paths that have
        /// passed 100 percent by more than a hold delay. A redraw happens only when pulsed paths
        /// are shown and at least one path existed at the start of the tick.
        /// </summary>
        private void RangeLineHouseKeeperTimer_Tick(Object sender, EventArgs e)
        {
            bool bInvalidate;
            try
            {
                bInvalidate = false;
                foreach (PulsedAcousticPath prl in m_PulsedAcousticPaths)
                {
                    prl.PercentAnimated = prl.PercentAnimated + PulsedAcousticPath.AnimationPercentStepSize;
                    bInvalidate = true;
                }
                // With animated paths shown, a path is kept for five extra steps beyond 100
                // percent, otherwise for one. A path at exactly 100 + nHoldDelay survives, because
                // the test is strictly greater.
                int nHoldDelay = m_bShowAnimatedAcousticPaths ? 5 * PulsedAcousticPath.AnimationPercentStepSize : 1 * PulsedAcousticPath.AnimationPercentStepSize;
                m_PulsedAcousticPaths.RemoveAll(delegate(PulsedAcousticPath prl) { return prl.PercentAnimated > 100 + nHoldDelay; });

                if (m_bShowPulsedAcousticPaths)
                {
                    if (bInvalidate)
                        RefreshAll();
                }
            }
            catch (Exception exception) { Ixmebex.Helpers.WindowsEvent.Log(exception); }

        }
        /// <summary>
        /// Steps the calibrating-beacon frame index through 0, 1, 2, 3 and back to 0, redrawing on
        /// each tick. It does this only when the animation is enabled and an animatable beacon
        /// exists.
        /// </summary>
        private void BeaconAnimationTimer_Tick(Object sender, EventArgs e)
        {
            try
            {
                if (m_bShowCalibratingBeaconAnimation && m_bAnimatableBeaconExists)
                {
                    m_CalibrateBeaconAnimationIndex = m_CalibrateBeaconAnimationIndex + 1;

                    if (m_CalibrateBeaconAnimationIndex >= 4)
                        m_CalibrateBeaconAnimationIndex = 0;

                    RefreshAll();
                }
            }
            catch (Exception exception) { Ixmebex.Helpers.WindowsEvent.Log(exception); }
        }
        /// <summary>
        /// Derives the pan offset in pixels from the client origin in metres. With origin (2, -1) m
        /// and 50 px/m, the pan becomes (-100, 50). Nothing changes unless a pinned chart object
        /// exists.
        /// </summary>
        private void ReCalculatePanPositionPixelsFromClientOriginRelMetres()
        {
            try
            {
                ChartObject pinnedObject = GetPinnedChartObject();
                if (pinnedObject != null)
                {
                    m_PanPositionPixels = new Point2F(-m_ClientOriginRelMetres.X * m_PixelsPerMetre, -m_ClientOriginRelMetres.Y * m_PixelsPerMetre);
                }
            }
            catch (Exception exception) { Ixmebex.Helpers.WindowsEvent.Log(exception); }
        }
        /// <summary>
        /// Inverse of the method above: a pan of (-100, 50) px at 50 px/m gives an origin of (2,
        /// -1) m. It is guarded in the same way by the pinned object.
        /// </summary>
        private void ReCalculateClientOriginRelMetresFromPanPositionPixels()
        {
            try
            {
                ChartObject pinnedObject = GetPinnedChartObject();
                if (pinnedObject != null)
                {
                    m_ClientOriginRelMetres = new Point2F(-m_PanPositionPixels.X / m_PixelsPerMetre, -m_PanPositionPixels.Y / m_PixelsPerMetre);
                }
            }
            catch (Exception exception) { Ixmebex.Helpers.WindowsEvent.Log(exception); }
        }
        /// <summary>
        /// The mask test stays true when other modifiers are held with Shift, for example
        /// Ctrl+Shift.
        /// </summary>
        private bool ShiftKeyIsDown()
        {
            bool bResult = false;

            if ((ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                bResult = true;
            }
            return bResult;
        }
        private bool CtrlKeyIsDown()
        {
            bool bResult = false;

            if ((ModifierKeys & Keys.Control) == Keys.Control)
            {
                bResult = true;
            }
            return bResult;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Background render loop. Each pass calls ak while holding m_RenderSyncObject, so
        /// SetRenderMode cannot dispose or swap targets mid-draw. The loop runs at least once and
        /// ends when m_KillThreadEvent is signalled. WaitOne(0) only polls the event, so the loop
        /// never blocks on it.
        /// </summary>
        private void RenderThreadProcedure()
        {
            do
            {
                lock (m_RenderSyncObject)
                {
                    try
                    {
                        if (ak != null)
                            ak();
                    }
                    catch (Exception error) { Ixmebex.Helpers.WindowsEvent.Log(error); }
                }

                // When ak is null, as in the DC-based modes, the thread sleeps 1 ms per pass
                // instead of spinning. When ak is set, the next pass starts immediately.
                if (ak == null)
                    Thread.Sleep(1);
            }
            while (!m_KillThreadEvent.WaitOne(0));
        }
        /// <summary>
        /// Runs as ak in the HWND-based modes. It skips drawing while the control has no parent, or
        /// while the HWND target is missing or occluded, for example when the window is covered or
        /// minimised.
        /// </summary>
        private void RenderSceneInBackground()
        {
            if (Parent == null || ak == null)
                return;

            try
            {
                if (m_RenderMode == RenderModes.HwndRenderTarget || m_RenderMode == RenderModes.BitmapRenderTargetRealTime)
                {
                    if (m_HwndRenderTarget == null || m_HwndRenderTarget.IsOccluded)
                        return;

                    if (m_RenderMode == RenderModes.HwndRenderTarget)
                        RenderScene(m_HwndRenderTarget);
                    else if (m_RenderMode == RenderModes.BitmapRenderTargetRealTime)
                    {
                        // In BitmapRenderTargetRealTime mode only an empty BeginDraw/EndDraw pair
                        // is issued on the window target here. Drawing to the bitmap target
                        // happens through RefreshCompatibleRenderTarget.
                        m_HwndRenderTarget.BeginDraw();
                        m_HwndRenderTarget.EndDraw();
                    }
                }
            }
            catch (Exception error) { Ixmebex.Helpers.WindowsEvent.Log(error); }

        }
        private void RefreshCompatibleRenderTarget()
        {
            RenderScene(m_BitmapRenderTarget);
        }
        /// <summary>
        /// The true argument also invalidates child controls.
        /// </summary>
        private void InvalidateClientRectangle()
        {
            Invalidate(ClientRectangle, true);
        }
        /// <summary>
        /// Switches render mode. The mode is stored first, so a call made before initialization
        /// takes effect when initialization creates the targets. After initialization, the old
        /// resources and targets are torn down and rebuilt for the new mode. The lock keeps the
        /// render thread out during the swap.
        /// </summary>
        private void SetRenderMode(RenderModes rm)
        {
            try
            {
                lock (m_RenderSyncObject)
                {
                    m_RenderMode = rm;

                    if (!IsInitialized && !m_bIsInitializing)
                        return;

                    // Resources are made against m_CurrentRenderTarget (see CreateResources
                    // below), so they are destroyed before the targets they were made with.
                    DestroyResources();

                    // Dispose current render target if exists
                    if (m_DCRenderTarget != null) { m_DCRenderTarget.Dispose(); m_DCRenderTarget = null; }
                    if (m_HwndRenderTarget != null) { m_HwndRenderTarget.Dispose(); m_HwndRenderTarget = null; }
                    if (m_BitmapRenderTarget != null) { m_BitmapRenderTarget.Dispose(); m_BitmapRenderTarget = null; }
                    m_CurrentRenderTarget = null;

                    // Create DC/Hwnd/Bitmap render target and compatible render target
                    SizeU size = new SizeU((uint)ClientSize.Width, (uint)ClientSize.Height);
                    // Alpha is ignored and the usage is GDI-compatible, so the same properties
                    // suit DC, HWND and bitmap targets.
                    RenderTargetProperties rtp = new RenderTargetProperties();
                    rtp.PixelFormat = new PixelFormat(Format.B8G8R8A8_UNORM, AlphaMode.Ignore);
                    rtp.Usage = RenderTargetUsages.GdiCompatible;

                    // DC and OnPaint-bitmap modes draw against a device context, and ak becomes
                    // null so the background thread idles.
                    if (m_RenderMode == RenderModes.DCRenderTarget || m_RenderMode == RenderModes.BitmapRenderTargetOnPaint)
                    {
                        m_DCRenderTarget = m_D2DFactory.CreateDCRenderTarget(rtp);

                        if (m_RenderMode == RenderModes.BitmapRenderTargetOnPaint)
                        {
                            // The compatible bitmap is sized to the client area at this moment, so
                            // a later resize needs another SetRenderMode call to match.
                            m_BitmapRenderTarget = m_DCRenderTarget.CreateCompatibleRenderTarget(
                                CompatibleRenderTargetOptions.GdiCompatible, new SizeF(ClientSize.Width, ClientSize.Height));

                            // Assign compatible render target pointer
                            m_CurrentRenderTarget = m_BitmapRenderTarget;
                        }
                        else
                        {
                            // Assign DC render target as current render target pointer
                            m_CurrentRenderTarget = m_DCRenderTarget;
                        }

                        ak = null;
                    }
                    else
                    {
                        // RetainContents keeps the presented image between frames.
                        HwndRenderTargetProperties hrtp = new HwndRenderTargetProperties(Handle, size,
                            PresentOptions.RetainContents);
                        m_HwndRenderTarget = m_D2DFactory.CreateHwndRenderTarget(rtp, hrtp);

                        if (m_RenderMode == RenderModes.BitmapRenderTargetRealTime)
                        {
                            // Create compatible render target
                            m_BitmapRenderTarget = m_HwndRenderTarget.CreateCompatibleRenderTarget(
                                CompatibleRenderTargetOptions.GdiCompatible, new SizeF(ClientSize.Width, ClientSize.Height));

                            // Assign compatible render target pointer
                            m_CurrentRenderTarget = m_BitmapRenderTarget;
                        }
                        else
                        {
                            // Assign Hwnd render target as current render target pointer
                            m_CurrentRenderTarget = m_HwndRenderTarget;
                        }

                        // HWND-based modes hand drawing to the background thread through
                        // RenderSceneInBackground.
                        ak = new RenderHandler(RenderSceneInBackground);
                    }

                    CreateResources(m_CurrentRenderTarget);
                    RefreshAll();
                }
            }
            catch (Exception e) { Ixmebex.Helpers.WindowsEvent.Log(e); }
        }
        /// <summary>
        /// Converts a pixel position to model metres with the pinned object's rotation and pan
        /// undone. The point is written as a row vector [x, y, 1] and multiplied by the inverse of
        /// that matrix, then passed through the plain pixel-to-metre conversion. Any failure is
        /// logged and the result is (0, 0).
        /// </summary>
        private Point2D LogicalPixelsToModelMetres_WithPinnedObjectTransform_NoYFlip(Point2F positionPixels)
        {
            Point2D result = new Point2D(0, 0);
            try
            {

                Matrix3x2F m_M3x2 = CalculateChartPinnedObjectRotationAndPanMatrix();
                MatrixLibrary.Matrix m = ConvertTo3x3(m_M3x2);
                MatrixLibrary.Matrix mInv = MatrixLibrary.Matrix.Inverse(m);

                MatrixLibrary.Matrix lp = new MatrixLibrary.Matrix(1, 3);

                lp[0, 0] = positionPixels.X;
                lp[0, 1] = positionPixels.Y;
                lp[0, 2] = 1.0;

                // Row-vector times matrix matches the layout ConvertTo3x3 produces, where
                // translation sits in the bottom row.
                MatrixLibrary.Matrix result3x3 = MatrixLibrary.Matrix.Multiply(lp, mInv);

                Point2F positionVector = new Point2F((float)result3x3[0, 0], (float)result3x3[0, 1]);
                result = LogicalPixelsToModelMetres_NoYFlip(new Point2F(positionVector.X, positionVector.Y));
            }
            catch (Exception e) { Ixmebex.Helpers.WindowsEvent.Log(e); }

            return result;
        }
        /// <summary>
        /// Forward counterpart of the method above. It converts metres to plain pixels first, then
        /// applies the pinned rotation and pan matrix. On failure it returns (0, 0).
        /// </summary>
        private Point2F ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(Point2D modelMetres)
        {
            Point2F result = new Point2F(0.0f, 0.0f);
            try
            {

                Matrix3x2F m_M3x2 = CalculateChartPinnedObjectRotationAndPanMatrix();
                MatrixLibrary.Matrix m = ConvertTo3x3(m_M3x2);

                Point2F pp = ModelMetresToLogicalPixels_NoYFlip(modelMetres);
                MatrixLibrary.Matrix lp = new MatrixLibrary.Matrix(1, 3);

                lp[0, 0] = pp.X;
                lp[0, 1] = pp.Y;
                lp[0, 2] = 1.0;

                MatrixLibrary.Matrix result3x3 = MatrixLibrary.Matrix.Multiply(lp, m);

                result = new Point2F((float)result3x3[0, 0], (float)result3x3[0, 1]);
            }
            catch (Exception e) { Ixmebex.Helpers.WindowsEvent.Log(e); }

            return result;
        }
        /// <summary>
        /// metres = pixels / m_PixelsPerMetre + client origin + global offset. With pixel (100,
        /// 50), 50 px/m, origin (1, 2) and offset (1000, 2000), the result is (1003, 2003).
        /// </summary>
        private Point2D LogicalPixelsToModelMetres_NoYFlip(Point2F currentPoint)
        {
            Point2D pos_unit = new Point2D((double)(currentPoint.X / m_PixelsPerMetre + m_ClientOriginRelMetres.X),
                            (double)(currentPoint.Y / m_PixelsPerMetre + m_ClientOriginRelMetres.Y));
            Point2D pos_unit_rel = pos_unit + m_GlobalOffsetMetres;

            return pos_unit_rel;
        }
        /// <summary>
        /// Exact inverse of the method above: (1003 - 1000 - 1) × 50 = 100 and (2003 - 2000 - 2) ×
        /// 50 = 50. The global offset is subtracted in double before the cast to float.
        /// </summary>
        private Point2F ModelMetresToLogicalPixels_NoYFlip(Point2D posUnit)
        {
            Point2D posUnitRel = posUnit - m_GlobalOffsetMetres;
            Point2F posPixel = new Point2F((-m_ClientOriginRelMetres.X + (float)posUnitRel.X) * m_PixelsPerMetre,
                                           (-m_ClientOriginRelMetres.Y + (float)posUnitRel.Y) * m_PixelsPerMetre);

            return posPixel;
        }
        private ChartObject GetPinnedChartObject()
        {
            return GetChartObject(m_PinnedObject);
        }
        /// <summary>
        /// Expands a Direct2D 3x2 affine matrix to 3x3 for the row-vector convention. The third
        /// column stays (0, 0, 1) from the identity, so the matrix can be inverted.
        /// </summary>
        private MatrixLibrary.Matrix ConvertTo3x3(Matrix3x2F m3x2)
        {
            MatrixLibrary.Matrix m = new MatrixLibrary.Matrix(MatrixLibrary.Matrix.Identity(3));

            m[0, 0] = m3x2.M11;
            m[0, 1] = m3x2.M12;
            m[1, 0] = m3x2.M21;
            m[1, 1] = m3x2.M22;
            m[2, 0] = m3x2.M31;
            m[2, 1] = m3x2.M32;

            return m;
        }
        /// <summary>
        /// Keeps only the rotation and scale part and drops the translation row M31/M32. This suits
        /// transforming directions rather than positions.
        /// </summary>
        private MatrixLibrary.Matrix ConvertTo2x2(Matrix3x2F m3x2)
        {
            MatrixLibrary.Matrix m = new MatrixLibrary.Matrix(MatrixLibrary.Matrix.Identity(2));

            m[0, 0] = m3x2.M11;
            m[0, 1] = m3x2.M12;
            m[1, 0] = m3x2.M21;
            m[1, 1] = m3x2.M22;

            return m;
        }
        /// <summary>
        /// Bearing is measured clockwise from +Y, that is, from north when Y points north. Source
        /// (0, 0) to (1, 1) gives atan2 = 45° and a bearing of 45°. To (0, -1) it gives 90 - (-90)
        /// = 180°. To (-1, 0) it gives 90 - 180 = -90, and adding 360 makes it 270°.
        /// </summary>
        private void CalculateRangeBearing(Point3D sourceMetres, Point3D destinationMetres, out double horizontalRange, out double slantRange, out double bearing)
        {
            horizontalRange = 0.0;
            bearing = 0.0;

            double xDist = destinationMetres.X - sourceMetres.X;
            double yDist = destinationMetres.Y - sourceMetres.Y;
            double dist3d = destinationMetres.Z - sourceMetres.Z;

            double trueBearing = Math.Atan2(yDist, xDist) * 180.0 / Math.PI;
            trueBearing = 90.0 - trueBearing;

            // atan2 lies in (-180, 180], so 90 minus it lies in [-90, 270). Adding 360 before the
            // modulo keeps the result in [0, 360).
            bearing = trueBearing + 360.0;
            bearing = bearing % 360.0;
            // Horizontal range uses X and Y only, while slant range adds Z. A difference of (3, 4,
            // 12) gives 5 and 13.
            horizontalRange = Math.Sqrt(xDist * xDist + yDist * yDist);
            slantRange = Math.Sqrt(xDist * xDist + yDist * yDist + dist3d * dist3d);
        }
        /// <summary>
        /// Creates the Direct2D, DirectWrite and imaging factories that render targets and
        /// resources are made from. Direct2D is multithreaded because drawing also runs on the
        /// background render thread.
        /// </summary>
        private void CreateFactories()
        {
            try
            {
                // Create D2D factory
                m_D2DFactory = D2DFactory.CreateFactory(D2DFactoryType.MultiThreaded);

                // Create DWrite factory
                m_DirectWriteFactory = DWriteFactory.CreateFactory();

                // Create WIC factory
                m_ImagingFactory = ImagingFactory.Create();
            }
            catch (Exception e) { Ixmebex.Helpers.WindowsEvent.Log(e); }
        }
        #endregion
    }
}
