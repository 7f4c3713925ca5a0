using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using Ixmebex.Helpers;
using Ixmebex.UI;

namespace Ixmebex.UI
{
    public sealed partial class D2DChartCore : UserControl
    {
        #region Public Methods

        /// <summary>
        /// Determines the extents of all the objects in the chart, and then calculates the m_PixelsPerMetre
        /// and m_ClientOriginRelMetres variables to make all the objects fit into the view plus a border.
        /// </summary>
        public void ZoomToFit()
        {
            // All failures here are logged and swallowed. The chart can be left partly updated if
            // an exception occurs mid-way.
            try
            {
                Point2D minExtent = new Point2D(0.0, 0.0);
                Point2D maxExtent = new Point2D(0.0, 0.0);
                // The view is only changed when extents could be calculated. Otherwise the current
                // zoom and pan are kept, and no event is raised.
                if (this.CalculateGlobalOffsetMetresFromExtents(out minExtent, out maxExtent) == true)
                {
                    // Calculate the new width and height of the extents area, in Metres
                    double newWidthMetres = maxExtent.X - minExtent.X;
                    double newHeightMetres = maxExtent.Y - minExtent.Y;

                    // Actually, don't allow a lowest extents of 10x10m. If it gets near to this, 
                    // it will pop out a very bad approx of the ship object (solid square)
                    if (newWidthMetres > 100000)
                    {
                        newWidthMetres = 100000;
                    }
                    else if (newWidthMetres < 10)
                    {
                        newWidthMetres = 10;
                    }
                    // for height, don't allow a zoom less than 10m
                    if (newHeightMetres > 10000000)
                    {
                        newHeightMetres = 10000000;
                    }
                    else if (newHeightMetres < 10)
                    {
                        newHeightMetres = 10;
                    }

                    // Calculate new PixelsPerMetre, using the max extents of all the objects
                    float newPixelsPerMetre_X;
                    float newPixelsPerMetre_Y;
                    newPixelsPerMetre_X = (float)(this.Width / newWidthMetres);
                    newPixelsPerMetre_Y = (float)(this.Height / newHeightMetres);
                    // Take the smaller one of the above, to ensure all objects are in view
                    if (newPixelsPerMetre_X < newPixelsPerMetre_Y)
                    {
                        m_PixelsPerMetre = newPixelsPerMetre_X;
                    }
                    else
                    {
                        m_PixelsPerMetre = newPixelsPerMetre_Y;
                    }
                    // Finally, since it all fits perfectly, we will zoom out a bit from
                    // this value just to give a border of space around all the objects in view
                    m_PixelsPerMetre *= 0.8f;

                    // Calculate m_ClientSizeMetres, which is the size of the control in Metres
                    m_ClientSizeMetres = new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF(
                        (float)((double)this.Width / m_PixelsPerMetre),
                        (float)((double)this.Height / m_PixelsPerMetre)
                        );

                    // Calculate a new value for the variable that stores the client origin, 
                    // relative to the top left of the virual window. This can be affected by 
                    // any value in m_GlobalOffsetMetres, or by the current pinned object (if there is one).
                    ChartObject pinnedObject = this.GetPinnedChartObject();
                    double pinnedObjectPositionXRel = 0;
                    double pinnedObjectPositionYRel = 0;
                    if (pinnedObject != null)
                    {
                        Point2D pinnedObjectPositionMetres = pinnedObject.PrimaryPositionMetres;
                        // The pinned position is taken relative to maxExtent. Subtracting it from
                        // the origin centres the view on the pinned object rather than on the
                        // middle of the extents.
                        pinnedObjectPositionXRel = pinnedObjectPositionMetres.X - maxExtent.X;
                        pinnedObjectPositionYRel = pinnedObjectPositionMetres.Y - maxExtent.Y;
                    }
                    // The origin is placed so that the extents sit centred in the client area,
                    // then shifted by the pinned object's offset. Example with no pin: 500 px wide
                    // and 100 m of extents give 5 px/m, which becomes 4 after the border factor.
                    // The client is then 125 m wide, and X = -(125 + 100) / 2 = -112.5 m.
                    m_ClientOriginRelMetres = new Point2F(
                        (float)((0 - pinnedObjectPositionXRel) - (((double)m_ClientSizeMetres.Width + newWidthMetres) / 2.0)),
                        (float)((0 - pinnedObjectPositionYRel) - (((double)m_ClientSizeMetres.Height + newHeightMetres) / 2.0))
                        );

                    // Whats our pan position? Set to centre of control
                    m_CentrePositionPixels = new Point2F(this.Width / 2, this.Height / 2);

                    // Calculate m_PanPositionPixels from m_ClientOriginRelMetres.
                    ReCalculatePanPositionPixelsFromClientOriginRelMetres();

                    // Create the backdrop, the rectangle that encloses all the objects
                    CreateBackdropGeometryWithGlobalOffsetRemoved();

                    // Refresh the display
                    RefreshAll();

                    // Ensure anyone that is interested knows the scaling has changed
                    if (OnChartObjectScalingChanged != null)
                    {
                        OnChartObjectScalingChanged(new System.Drawing.Point(this.Width / 2, this.Height / 2), m_PixelsPerMetre);
                    }
                    // The flag is set only on a successful fit. An exception above leaves it
                    // unchanged.
                    this.DumpRequired = true;
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Zooms the chart to the supplied pixel level, centered around the pixel point supplied.
        /// </summary>
        public void ZoomAtPoint(System.Drawing.Point clientPoint, float newPixelsPerUnit)
        {
            try
            {
                // Calculate the mouse position relative to the control, using the WIN API mouse drag point
                m_ZRelPixels = new Point2F(
                    clientPoint.X,
                    this.ClientRectangle.Height - clientPoint.Y);

                // We need to convert m_ZRelPixels to a value relative to the client area
                Point2F ZRelXYMetres = new Point2F(m_ZRelPixels.X / m_PixelsPerMetre, m_ZRelPixels.Y / m_PixelsPerMetre);
                // m_ZAbsMetres is the chart position under the cursor, taken at the old zoom.
                // Example: origin X = 100 m, cursor 200 px in, 2 px/m gives 100 m, so the cursor
                // is over X = 200 m.
                m_ZAbsMetres = new Point2F(m_ClientOriginRelMetres.X + ZRelXYMetres.X, m_ClientOriginRelMetres.Y + ZRelXYMetres.Y);

                // Now set pixels per unit
                m_PixelsPerMetre = newPixelsPerUnit;

                // Now calculate the distance between the client area origin and the mouse, at the new level of zoom.
                Point2F ZRelXYMetresNewLevel = new Point2F(m_ZRelPixels.X / m_PixelsPerMetre, m_ZRelPixels.Y / m_PixelsPerMetre);

                // Now adjust the client origin based on the measurement in m_ZAbsMetres. This keeps the mouse over the spot.
                m_ClientOriginRelMetres.X = m_ZAbsMetres.X - ZRelXYMetresNewLevel.X;
                m_ClientOriginRelMetres.Y = m_ZAbsMetres.Y - ZRelXYMetresNewLevel.Y;

                // Calculate m_ClientSizeMetres, which is the size of the control in meters
                m_ClientSizeMetres.Width = (float)((double)this.ClientRectangle.Width / m_PixelsPerMetre);
                m_ClientSizeMetres.Height = (float)((double)this.ClientRectangle.Height / m_PixelsPerMetre);

                // Calculate m_PanPositionPixels from m_ClientOriginRelMetres.
                ReCalculatePanPositionPixelsFromClientOriginRelMetres();

                // Refresh the display
                RefreshAll();
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Makes the currently displayed chart objects brighter by the 
        /// amount supplied, for example, amountBrighter = 0.2 for 20% brighter.
        /// </summary>
        /// <param name="amountBrighter"></param>
        public void SetBrightness(double amountBrighter)
        {
            try
            {
                // Backdrop
                Utilities.SetBrushBrightness(m_BackdropGeometryColor, ref m_BackdropGeometryBrush, amountBrighter);

                // Mouse
                Utilities.SetBrushBrightness(m_MouseCoordTextLabelColor, ref m_MouseCoordTextLabelBrush, amountBrighter);

                // Info Text, Labels
                Utilities.SetBrushBrightness(m_TopLeftInfoTextLabelColor, ref m_TopLeftInfoTextLabelBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_TopRightInfoTextLabelColor, ref m_TopRightInfoTextLabelBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_BottomLeftInfoTextLabelColor, ref m_BottomLeftInfoTextLabelBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_BottomRightInfoTextLabelColor, ref m_BottomRightInfoTextLabelBrush, amountBrighter);

                // Info Text, Data 
                Utilities.SetBrushBrightness(m_TopLeftInfoTextDataColor, ref m_TopLeftInfoTextDataBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_TopRightInfoTextDataColor, ref m_TopRightInfoTextDataBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_BottomLeftInfoTextDataColor, ref m_BottomLeftInfoTextDataBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_BottomRightInfoTextDataColor, ref m_BottomRightInfoTextDataBrush, amountBrighter);

                // Various 
                Utilities.SetBrushBrightness(m_ObjectTextColor, ref m_ObjectTextBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_HighlightColor, ref m_HighlightBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_PinColor, ref m_PinBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_BeaconBodyColor, ref m_BeaconBodyBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_BeaconTopBottomColor, ref m_BeaconTopBottomBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_VehicleCRPColor, ref m_VehicleCRPBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_WayPointColor, ref m_WayPointBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_VehicleReferencePointColor, ref m_VehicleReferencePointBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_GridLineColor, ref m_GridLineBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_GridTextColor, ref m_GridTextBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_CompassRingColor, ref m_CompassRingBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_NorthSymbolColor, ref m_NorthSymbolBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_NorthRingColor, ref m_NorthRingBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_BannerColor, ref m_BannerBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_RangeBearingColor, ref m_RangeBearingBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_RegionColor, ref m_RegionBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_HitRegionColor, ref m_HitRegionBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_RegionFillColor, ref m_RegionFillBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_HitRegionFillColor, ref m_HitRegionFillBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_RunLineActiveColor, ref m_RunLineActiveBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_RunLineInActiveColor, ref m_RunLineInActiveBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_WatchCircleNotTriggeredColor, ref m_WatchCircleNotTriggeredBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_WatchCircleNotTriggeredFillColor, ref m_WatchCircleNotTriggeredFillBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_WatchCircleWarningColor, ref m_WatchCircleWarningBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_WatchCircleAlarmColor, ref m_WatchCircleAlarmBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_WatchCircleWarningLineColor, ref m_WatchCircleWarningLineBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_WatchCircleAlarmLineColor, ref m_WatchCircleAlarmLineBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_ErrorEllipseColor, ref m_ErrorEllipseBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_RangeLineTxColor, ref m_RangeLineTxBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_RangeLineRxGoodColor, ref m_RangeLineRxGoodBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_RangeLineRxNotUsedColor, ref m_RangeLineRxNotUsedBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_RangeLineRxSoSoColor, ref m_RangeLineRxSoSoBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_RangeLineRxBadColor, ref m_RangeLineRxBadBrush, amountBrighter);
                Utilities.SetBrushBrightness(m_RangeLineInformationColor, ref m_RangeLineInformationBrush, amountBrighter);

                // Do each object
                foreach (ChartObject item in this.m_ChartObjects.Values)
                {
                    item.SetBrightness(amountBrighter);
                }

                // Refresh the display
                this.RefreshAll();
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }
        #endregion

        #region Exposed Functions for objects in the chart

        /// <summary>
        /// Gets the ChartObject as a reference, from the supplied unique identifier.
        /// </summary>
        /// <returns></returns>
        internal ChartObject GetChartObject(long uid)
        {
            ChartObject o = null;
            try
            {
                // -1 is the "no object" value used for uids, as with PinnedObject. For it, or for
                // an unknown uid, the method returns null.
                if (uid != -1 &&
                    this.m_ChartObjects.ContainsKey(uid))
                {
                    o = this.m_ChartObjects[uid];
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
            return o;
        }
        #endregion

        #region Methods closely related to serializing state of chart

        /// <summary>
        /// Serializes the current state of the chart, into the element
        /// supplied. Note, this does not include Channel or Surface vessel
        /// colours as they are set in the Preferences.
        /// </summary>
        public void SaveJobSpecifiXML(ref System.Xml.XmlDocument doc, ref System.Xml.XmlElement element)
        {
            // With a null element nothing is written and no error is logged.
            if (element == null)
            {
                return;
            }
            try
            {
                // State
                XMLHelper.SaveAttribute(ref doc, ref element, "MaximumHistoryForAllObjects", this.m_nMaximumHistoryForAllObjects);
                XMLHelper.SaveAttribute(ref doc, ref element, "TopLeftLabel", this.m_TopLeftLabel);
                XMLHelper.SaveAttribute(ref doc, ref element, "TopRightLabel", this.m_TopRightLabel);
                XMLHelper.SaveAttribute(ref doc, ref element, "BottomLeftLabel", this.m_BottomLeftLabel);
                XMLHelper.SaveAttribute(ref doc, ref element, "BottomRightLabel", this.m_BottomRightLabel);
                XMLHelper.SaveAttribute(ref doc, ref element, "HighQualityRendering", this.m_bHighQualityRendering);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowBannerMessage", this.m_bShowBannerMessage);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowBackdrop", this.m_bShowBackdrop);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowHistory", this.m_bShowHistory);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowCourseMadeGoodArrows", this.m_bShowCourseMadeGoodArrows);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowHeadingArrows", this.m_bShowHeadingArrows);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowRangeBearingLines", this.m_bShowRangeBearingLines);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowRangeBearingLargeFont", this.m_bShowRangeBearingLargeFont);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowPulsedAcousticPaths", this.m_bShowPulsedAcousticPaths);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowAcousticPaths", this.m_bShowAcousticPaths);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowWatchCircles", this.m_bShowWatchCircles);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowWayPoints", this.m_bShowWayPoints);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowVehicleReferencePoints", this.m_bShowVehicleReferencePoints);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowRunLines", this.m_bShowRunLines);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowInfoText", this.m_bShowInfoText);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowPolarGrid", this.m_bShowPolarGrid);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowPolarCompassRing", this.m_bShowPolarCompassRing);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowPolarNSEWAxes", this.m_bShowPolarNSEWAxes);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowMiniNorthUpSymbol", this.m_bShowMiniNorthUpSymbol);

                // These attribute names keep the "m_" prefix. LoadJobSpecificXML reads them back
                // under exactly these names, so both sides must change together.
                XMLHelper.SaveEnumAttribute<ChartOrientation>(ref doc, ref element, "m_ChartOrientation", this.m_ChartOrientation);
                XMLHelper.SaveEnumAttribute<GridStyle>(ref doc, ref element, "m_GridStyle", this.m_GridStyle);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowCurvedAcousticPaths", this.m_bShowCurvedAcousticPaths);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowAnimatedAcousticPaths", this.m_bShowAnimatedAcousticPaths);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowBeaconLabels", this.m_bShowBeaconLabels);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowWayPointLabels", this.m_bShowWayPointLabels);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowVehicleReferencePointLabels", this.m_bShowVehicleReferencePointLabels);
                XMLHelper.SaveAttribute(ref doc, ref element, "ShowCalibratingBeaconAnimation", this.m_bShowCalibratingBeaconAnimation);
                XMLHelper.SaveAttribute(ref doc, ref element, "AllowPanning", this.m_bAllowPanning);
                // The interaction mode is written here, but the loader always resets it to Pan.
                XMLHelper.SaveEnumAttribute<UIMode>(ref doc, ref element, "InteractionMode", this.m_InteractionMode);
                XMLHelper.SaveEnumAttribute<RunLineType>(ref doc, ref element, "SelectedRunLineType", this.m_SelectedRunLineType);
                XMLHelper.SaveAttribute(ref doc, ref element, "SelectedRunLineSpacingMetres", this.m_SelectedRunLineSpacingMetres);
                XMLHelper.SaveAttribute(ref doc, ref element, "SelectedRunLineCount", this.m_SelectedRunLineCount);
                XMLHelper.SaveAttribute(ref doc, ref element, "ErrorEllipseScaleFactor", this.m_ErrorEllipseScaleFactor);
                XMLHelper.SaveAttribute(ref doc, ref element, "BackdropGeometryLineWidth", this.m_BackdropGeometryLineWidth);

                // The view geometry below is saved unconditionally. On load it is only restored
                // when the pinned uid refers to an existing chart object.
                XMLHelper.SaveAttribute(ref doc, ref element, "PinnedObject", this.m_PinnedObject);
                XMLHelper.SaveAttribute(ref doc, ref element, "PixelsPerUnit", this.m_PixelsPerMetre);
                XMLHelper.SavePoint2D(ref doc, ref element, "MouseCoordinateMetres", this.m_MouseCoordinateMetres);
                XMLHelper.SavePoint2F(ref doc, ref element, "MouseCoordinatePixels", this.m_MouseCoordinatePixels);
                XMLHelper.SavePoint2F(ref doc, ref element, "PanPositionPixels", this.m_PanPositionPixels);
                XMLHelper.SavePoint2F(ref doc, ref element, "CentrePositionPixels", this.m_CentrePositionPixels);
                XMLHelper.SavePoint2D(ref doc, ref element, "GlobalOffsetMetres", this.m_GlobalOffsetMetres);
                XMLHelper.SaveRectF(ref doc, ref element, "BackdropGeometryBoundsMetres", this.m_BackdropGeometryBoundsMetres);
                XMLHelper.SavePoint2F(ref doc, ref element, "ClientOriginRelMetres", this.m_ClientOriginRelMetres);
                XMLHelper.SaveSizeF(ref doc, ref element, "ClientSizeMetres", this.m_ClientSizeMetres);
                XMLHelper.SavePoint2F(ref doc, ref element, "ZRelPixels", this.m_ZRelPixels);
                XMLHelper.SavePoint2F(ref doc, ref element, "ZAbsMetres", this.m_ZAbsMetres);

                // Run Line Templates
                foreach (RunLineTemplate item in this.m_RunLineTemplates)
                {
                    item.SaveXML(ref doc, ref element, "RunLineTemplate");
                }
                // Range Bearing Lines
                foreach (RangeBearingLine item in this.m_RangeBearingLines)
                {
                    item.SaveXML(ref doc, ref element, "RangeBearingLine");
                }
                // Polylines
                foreach (PolyRegion item in this.m_Regions)
                {
                    item.SaveXML(ref doc, ref element, "Region");
                }
                // Static Paths (Lines)
                foreach (StaticPath item in this.m_StaticPaths)
                {
                    item.SaveXML(ref doc, ref element, "StaticPath");
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Loads the state of this instance from the element supplied.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public bool LoadJobSpecificXML(System.Xml.XmlElement element,
            bool bSupportsRadarChartOnly,
            bool bLogEventIfAttributeNotPresent)
        {
            if (element == null)
            {
                return false;
            }
            bool bLoadedPinnedObject = false;

            // First load the properties associated with our internal class members
            try
            {
                // This sets the property rather than the field, so any logic in the setter runs
                // during a load.
                this.MaximumHistoryForAllObjects = XMLHelper.LoadAttribute(element, "MaximumHistoryForAllObjects", 200, bLogEventIfAttributeNotPresent);
                this.m_TopLeftLabel = XMLHelper.LoadAttribute(element, "TopLeftLabel", string.Empty, bLogEventIfAttributeNotPresent);
                this.m_TopRightLabel = XMLHelper.LoadAttribute(element, "TopRightLabel", string.Empty, bLogEventIfAttributeNotPresent);
                this.m_BottomLeftLabel = XMLHelper.LoadAttribute(element, "BottomLeftLabel", string.Empty, bLogEventIfAttributeNotPresent);
                this.m_BottomRightLabel = XMLHelper.LoadAttribute(element, "BottomRightLabel", string.Empty, bLogEventIfAttributeNotPresent);
                this.m_bHighQualityRendering = XMLHelper.LoadAttribute(element, "HighQualityRendering", true, bLogEventIfAttributeNotPresent);
                this.m_bShowBackdrop = XMLHelper.LoadAttribute(element, "ShowBackdrop", true, bLogEventIfAttributeNotPresent);
                this.m_bShowHistory = XMLHelper.LoadAttribute(element, "ShowHistory", true, bLogEventIfAttributeNotPresent);
                this.m_bShowCourseMadeGoodArrows = XMLHelper.LoadAttribute(element, "ShowCourseMadeGoodArrows", false, bLogEventIfAttributeNotPresent);
                this.m_bShowHeadingArrows = XMLHelper.LoadAttribute(element, "ShowHeadingArrows", true, bLogEventIfAttributeNotPresent);
                this.m_bShowRangeBearingLines = XMLHelper.LoadAttribute(element, "ShowRangeBearingLines", true, bLogEventIfAttributeNotPresent);
                this.m_bShowRangeBearingLargeFont = XMLHelper.LoadAttribute(element, "ShowRangeBearingLargeFont", false, bLogEventIfAttributeNotPresent);
                this.m_bShowPulsedAcousticPaths = XMLHelper.LoadAttribute(element, "ShowPulsedAcousticPaths", true, bLogEventIfAttributeNotPresent);
                this.m_bShowAcousticPaths = XMLHelper.LoadAttribute(element, "ShowAcousticPaths", false, bLogEventIfAttributeNotPresent);
                this.m_bShowWatchCircles = XMLHelper.LoadAttribute(element, "ShowWatchCircles", true, bLogEventIfAttributeNotPresent);
                this.m_bShowWayPoints = XMLHelper.LoadAttribute(element, "ShowWayPoints", true, bLogEventIfAttributeNotPresent);
                this.m_bShowVehicleReferencePoints = XMLHelper.LoadAttribute(element, "ShowVehicleReferencePoints", true, bLogEventIfAttributeNotPresent);
                this.m_bShowRunLines = XMLHelper.LoadAttribute(element, "ShowRunLines", true, bLogEventIfAttributeNotPresent);
                this.m_bShowInfoText = XMLHelper.LoadAttribute(element, "ShowInfoText", true, bLogEventIfAttributeNotPresent);
                this.m_bShowPolarGrid = XMLHelper.LoadAttribute(element, "ShowPolarGrid", false, bLogEventIfAttributeNotPresent);
                this.m_bShowPolarCompassRing = XMLHelper.LoadAttribute(element, "ShowPolarCompassRing", false, bLogEventIfAttributeNotPresent);
                this.m_bShowPolarNSEWAxes = XMLHelper.LoadAttribute(element, "ShowPolarNSEWAxes", false, bLogEventIfAttributeNotPresent);
                this.m_bShowMiniNorthUpSymbol = XMLHelper.LoadAttribute(element, "ShowMiniNorthUpSymbol", true, bLogEventIfAttributeNotPresent);

                // The enum attributes are read under the same "m_" names that SaveJobSpecifiXML
                // writes.
                this.m_ChartOrientation = XMLHelper.LoadEnumAttribute<ChartOrientation>(element, "m_ChartOrientation", ChartOrientation.NorthUp, bLogEventIfAttributeNotPresent);
                this.m_GridStyle = XMLHelper.LoadEnumAttribute<GridStyle>(element, "m_GridStyle", GridStyle.None, bLogEventIfAttributeNotPresent);
                this.m_bShowCurvedAcousticPaths = XMLHelper.LoadAttribute(element, "ShowCurvedAcousticPaths", false, bLogEventIfAttributeNotPresent);
                this.m_bShowAnimatedAcousticPaths = XMLHelper.LoadAttribute(element, "ShowAnimatedAcousticPaths", true, bLogEventIfAttributeNotPresent);
                this.m_bShowBeaconLabels = XMLHelper.LoadAttribute(element, "ShowBeaconLabels", true, bLogEventIfAttributeNotPresent);
                this.m_bShowWayPointLabels = XMLHelper.LoadAttribute(element, "ShowWayPointLabels", true, bLogEventIfAttributeNotPresent);
                this.m_bShowVehicleReferencePointLabels = XMLHelper.LoadAttribute(element, "ShowVehicleReferencePointLabels", true, bLogEventIfAttributeNotPresent);
                this.m_bShowCalibratingBeaconAnimation = XMLHelper.LoadAttribute(element, "ShowCalibratingBeaconAnimation", true, bLogEventIfAttributeNotPresent);
                this.m_bAllowPanning = XMLHelper.LoadAttribute(element, "AllowPanning", true, bLogEventIfAttributeNotPresent);
                // Always start in pan mode
                this.m_InteractionMode = UIMode.Pan;
                this.m_SelectedRunLineType = XMLHelper.LoadEnumAttribute<RunLineType>(element, "SelectedRunLineType", RunLineType.Circle, bLogEventIfAttributeNotPresent);
                this.m_SelectedRunLineSpacingMetres = XMLHelper.LoadAttribute(element, "SelectedRunLineSpacingMetres", (double)20, bLogEventIfAttributeNotPresent);

                this.m_SelectedRunLineCount = XMLHelper.LoadAttribute(element, "SelectedRunLineCount", 12, bLogEventIfAttributeNotPresent);
                this.m_ErrorEllipseScaleFactor = XMLHelper.LoadAttribute(element, "ErrorEllipseScaleFactor", (double)10, bLogEventIfAttributeNotPresent);
                // The width is saved as a double, so it is read back with a double default before
                // narrowing to float.
                this.m_BackdropGeometryLineWidth = (float)XMLHelper.LoadAttribute(element, "BackdropGeometryLineWidth", (double)1, bLogEventIfAttributeNotPresent);

                // If we have a pinned object, then ensure its in the list of loaded objects
                // because if we attempt to zoom and 
                // we can't retrieve the current position of the pinned vehicle it will cause 
                // an exception and trash the Trace Listener's log file :(
                long nPinnedObject = XMLHelper.LoadAttribute(element, "PinnedObject", (long)-1, bLogEventIfAttributeNotPresent);
                // Without a valid pinned object, none of the zoom, pan or offset values below are
                // loaded. The chart keeps its current view instead.
                if (nPinnedObject != -1 && this.m_ChartObjects.ContainsKey(nPinnedObject) == true)
                {
                    this.m_PinnedObject = nPinnedObject;
                    // The saved scale is restored with the same default of 1 px/m.
                    this.m_PixelsPerMetre = (float)XMLHelper.LoadAttribute(element, "PixelsPerUnit", (double)1, bLogEventIfAttributeNotPresent);

                    // Load pixelsPerUnit, mouse positions as converted
                    this.m_MouseCoordinateMetres = XMLHelper.LoadPoint2D(element, "MouseCoordinateMetres", new Point2D(0, 0), bLogEventIfAttributeNotPresent);
                    this.m_MouseCoordinatePixels = XMLHelper.LoadPoint2F(element, "MouseCoordinatePixels", new Point2F(0, 0), bLogEventIfAttributeNotPresent);
                    this.m_PanPositionPixels = XMLHelper.LoadPoint2F(element, "PanPositionPixels", new Point2F(0, 0), bLogEventIfAttributeNotPresent);
                    this.m_CentrePositionPixels = XMLHelper.LoadPoint2F(element, "CentrePositionPixels", new Point2F(0, 0), bLogEventIfAttributeNotPresent);

                    // Load m_GlobalOffsetMetres, this is read for access to the property XMLElementGlobalOffset
                    this.m_GlobalOffsetMetres = XMLHelper.LoadPoint2D(element, "GlobalOffsetMetres", new Point2D(0, 0), bLogEventIfAttributeNotPresent);
                    // This is not neccessarily zero, if our backdrop doesn't encompass the acoustic array!
                    // Of course, it has not been removed from any vehicles if it is not zero!
                    this.m_BackdropGeometryBoundsMetres = XMLHelper.LoadRectF(element, "BackdropGeometryBoundsMetres", new RectF(0, 0, 0, 0), bLogEventIfAttributeNotPresent);

                    // The origin, client size and zoom anchors are restored as saved. They are not
                    // recalculated for the current control size.
                    this.m_ClientOriginRelMetres = XMLHelper.LoadPoint2F(element, "ClientOriginRelMetres", new Point2F(0, 0), bLogEventIfAttributeNotPresent);
                    this.m_ClientSizeMetres = XMLHelper.LoadSizeF(element, "ClientSizeMetres", new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF(0, 0), bLogEventIfAttributeNotPresent);
                    this.m_ZRelPixels = XMLHelper.LoadPoint2F(element, "ZRelPixels", new Point2F(0, 0), bLogEventIfAttributeNotPresent);
                    this.m_ZAbsMetres = XMLHelper.LoadPoint2F(element, "ZAbsMetres", new Point2F(0, 0), bLogEventIfAttributeNotPresent);

                    // The caller can use this flag to tell whether the saved view was restored or
                    // still needs setting, for example by ZoomToFit.
                    bLoadedPinnedObject = true;
                }

                // May 2012: The following are set for those charts that don't support their
                // setting. If the user reloads a job from C-Credo and this control is Radar Only, 
                // then users will be at a loss working out why they cannot pan etc - so manually set the values here.
                if (bSupportsRadarChartOnly)
                {
                    this.m_bAllowPanning = false;
                    this.m_bShowPolarGrid = true;
                    this.m_bShowPolarCompassRing = true;
                    this.m_bShowPolarNSEWAxes = true;
                    this.m_bShowMiniNorthUpSymbol = false;
                    this.m_GridStyle = GridStyle.None;
                }
            }
            catch (Exception ex)
            {
                // A failure in the attribute section is logged, and loading still continues with
                // the child elements.
                WindowsEvent.Log(ex);
            }

            // Load the child nodes
            try
            {
                // Clear static paths, acoustic paths, run line templates and range bearing lins
                this.m_StaticPaths.Clear();
                // These lists are cleared before loading, so a reload replaces their contents
                // instead of appending to them.
                this.m_PulsedAcousticPaths.Clear();
                this.m_RangeBearingLines.Clear();
                this.m_RunLineTemplates.Clear();
                this.m_Regions.Clear();

                // Now load from xml
                foreach (System.Xml.XmlElement childElement in element.ChildNodes)
                {
                    if (childElement.Name == "RunLineTemplate")
                    {
                        RunLineTemplate newRunLineTemplate = new RunLineTemplate();
                        // Each child has its own try block, so one malformed item is skipped and
                        // the rest still load. An item is only added after its LoadXML succeeds.
                        try
                        {
                            newRunLineTemplate.LoadXML(childElement, bLogEventIfAttributeNotPresent);
                            this.m_RunLineTemplates.Add(newRunLineTemplate);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("Exception Loading D2DChartCore: \r\n" + ex.ToString());
                        }
                    }
                    else if (childElement.Name == "RangeBearingLine")
                    {
                        RangeBearingLine newRangeBearingLine = new RangeBearingLine();
                        try
                        {
                            newRangeBearingLine.LoadXML(childElement, bLogEventIfAttributeNotPresent);
                            this.m_RangeBearingLines.Add(newRangeBearingLine);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("Exception Loading D2DChartCore: \r\n" + ex.ToString());
                        }
                    }
                    else if (childElement.Name == "Region")
                    {
                        // Regions are built with the chart's Direct2D factory, so m_D2DFactory
                        // must exist before loading.
                        PolyRegion newRegion = new PolyRegion(this.m_D2DFactory);
                        try
                        {
                            newRegion.LoadXML(childElement, bLogEventIfAttributeNotPresent);
                            this.m_Regions.Add(newRegion);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("Exception Loading D2DChartCore: \r\n" + ex.ToString());
                        }
                    }
                    else if (childElement.Name == "StaticPath")
                    {
                        StaticPath newPath = new StaticPath();
                        try
                        {
                            newPath.LoadXML(childElement, bLogEventIfAttributeNotPresent);
                            this.m_StaticPaths.Add(newPath);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("Exception Loading D2DChartCore: \r\n" + ex.ToString());
                        }
                    }
                }

                // Refresh the display
                this.RefreshAll();
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
            // This is true only when a pinned object and its view geometry were restored. A null
            // element also returns false.
            return bLoadedPinnedObject;
        }
        #endregion

        #region Disposing

        /// <summary>
        /// It appears the WndProc message WM_Destroy is not always handled by the Dispose function, 
        /// so closing the window can cause an AccessViolation and Application crash.
        /// So trigger the event ourselves here and kill the thread.
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // 0x02 is WM_DESTROY. Setting the kill event here stops the render thread before the
            // window handle goes away.
            if (m.Msg == 0x02) // WM_DESTROY 
            {
                this.m_KillThreadEvent.Set();
            }
            // The base handler still runs after the thread is signalled, so normal destroy
            // processing is kept.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Responds to the parent of this control changing. When the control is removed
        /// from its parent, the render target is released.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnParentChanged(EventArgs e)
        {
            // The lock is shared with rendering, so the render target is not released in the
            // middle of a draw.
            lock (this.m_RenderSyncObject)
            {
                if (this.Parent == null)
                {
                    // The render target is dropped only when the control is detached. Re-parenting
                    // to another parent keeps it.
                    m_RenderTarget = null;
                }
            }
            base.OnParentChanged(e);
        }
        #endregion
    }
}
