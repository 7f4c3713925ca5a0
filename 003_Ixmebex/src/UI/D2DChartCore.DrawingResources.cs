/*
 * Builds the drawing resources that the chart control keeps in its fields and that other parts of
 * the class use for painting. It creates solid color brushes from the matching color fields,
 * DirectWrite text formats, a clipping layer, cursors, geometries and stroke styles. Brushes and
 * the layer come from the render target passed in. The drawing state block and stroke styles come
 * from m_D2DFactory, and the text formats come from m_DirectWriteFactory. Both factories, and the
 * m_RingScaleTextFormat and m_CalibratingBeaconGeometries arrays, must exist before the call. Any
 * exception is logged, and every field not yet assigned keeps its previous value.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using Ixmebex.Helpers;
using Ixmebex.UI;
using DXGIFactory1 = Microsoft.WindowsAPICodePack.DirectX.Graphics.DXGIFactory1;
using TextAlignment = Microsoft.WindowsAPICodePack.DirectX.DirectWrite.TextAlignment;
using FontStyle = Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStyle;
using SizeF = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF;

namespace Ixmebex.UI
{
    public sealed partial class D2DChartCore : UserControl
    {
        /// <summary>
        /// Fills every drawing field in a fixed order inside one try block. If one step throws, all
        /// steps after it are skipped, and the failure is only logged. Callers cannot tell from the
        /// return that the resources are incomplete.
        /// </summary>
        private void CreateResources(RenderTarget renderTarget)
        {
            try
            {
                // The state block comes from the factory, not from renderTarget, unlike the
                // brushes below. It is stored for drawing code that saves and restores target
                // state.
                m_DrawingStateBlock = m_D2DFactory.CreateDrawingStateBlock();
                // Each brush is created on this renderTarget, so it belongs to that target. The
                // brush is built from whatever the color field holds at the moment of the call.
                m_BackgroundBrush = renderTarget.CreateSolidColorBrush(m_BackgroundColor);
                m_BackdropGeometryBrush = renderTarget.CreateSolidColorBrush(m_BackdropGeometryColor);
                m_MouseCoordTextLabelBrush = renderTarget.CreateSolidColorBrush(m_MouseCoordTextLabelColor);
                m_TopLeftInfoTextLabelBrush = renderTarget.CreateSolidColorBrush(m_TopLeftInfoTextLabelColor);
                m_TopRightInfoTextLabelBrush = renderTarget.CreateSolidColorBrush(m_TopRightInfoTextLabelColor);
                m_BottomLeftInfoTextLabelBrush = renderTarget.CreateSolidColorBrush(m_BottomLeftInfoTextLabelColor);
                m_BottomRightInfoTextLabelBrush = renderTarget.CreateSolidColorBrush(m_BottomRightInfoTextLabelColor);


                // Each info corner has two brushes: the label brushes above and these data
                // brushes. Label text and data text can therefore be colored separately.
                m_TopRightInfoTextDataBrush = renderTarget.CreateSolidColorBrush(m_TopRightInfoTextDataColor);
                m_TopLeftInfoTextDataBrush = renderTarget.CreateSolidColorBrush(m_TopLeftInfoTextDataColor);
                m_BottomRightInfoTextDataBrush = renderTarget.CreateSolidColorBrush(m_BottomRightInfoTextDataColor);
                m_BottomLeftInfoTextDataBrush = renderTarget.CreateSolidColorBrush(m_BottomLeftInfoTextDataColor);
                m_ObjectTextBrush = renderTarget.CreateSolidColorBrush(m_ObjectTextColor);
                m_HighlightBrush = renderTarget.CreateSolidColorBrush(m_HighlightColor);
                m_PinBrush = renderTarget.CreateSolidColorBrush(m_PinColor);
                m_BeaconBodyBrush = renderTarget.CreateSolidColorBrush(m_BeaconBodyColor);
                m_BeaconTopBottomBrush = renderTarget.CreateSolidColorBrush(m_BeaconTopBottomColor);
                m_VehicleCRPBrush = renderTarget.CreateSolidColorBrush(m_VehicleCRPColor);
                m_WayPointBrush = renderTarget.CreateSolidColorBrush(m_WayPointColor);
                m_VehicleReferencePointBrush = renderTarget.CreateSolidColorBrush(m_VehicleReferencePointColor);
                m_GridLineBrush = renderTarget.CreateSolidColorBrush(m_GridLineColor);
                m_GridTextBrush = renderTarget.CreateSolidColorBrush(m_GridTextColor);
                m_CompassRingBrush = renderTarget.CreateSolidColorBrush(m_CompassRingColor);
                m_NorthSymbolBrush = renderTarget.CreateSolidColorBrush(m_NorthSymbolColor);
                m_NorthRingBrush = renderTarget.CreateSolidColorBrush(m_NorthRingColor);
                m_BannerBrush = renderTarget.CreateSolidColorBrush(m_BannerColor);

                // Range Bearings
                m_RangeBearingBrush = renderTarget.CreateSolidColorBrush(m_RangeBearingColor);

                // Regions and RegionSurfaces
                m_RegionBrush = renderTarget.CreateSolidColorBrush(m_RegionColor);
                // The hit variants pair with the plain region brushes, giving a second outline and
                // fill color for a region in its hit state.
                m_HitRegionBrush = renderTarget.CreateSolidColorBrush(m_HitRegionColor);
                m_RegionFillBrush = renderTarget.CreateSolidColorBrush(m_RegionFillColor);
                m_HitRegionFillBrush = renderTarget.CreateSolidColorBrush(m_HitRegionFillColor);

                // Run lines
                m_RunLineActiveBrush = renderTarget.CreateSolidColorBrush(m_RunLineActiveColor);
                // Active and inactive run lines get separate brushes. These pair with the solid
                // and dashed run line stroke styles created further down.
                m_RunLineInActiveBrush = renderTarget.CreateSolidColorBrush(m_RunLineInActiveColor);

                // Watch Circles
                m_WatchCircleNotTriggeredBrush = renderTarget.CreateSolidColorBrush(m_WatchCircleNotTriggeredColor);
                // The not-triggered state has both an outline and a fill brush. The warning and
                // alarm states each have a brush plus a separate line brush.
                m_WatchCircleNotTriggeredFillBrush = renderTarget.CreateSolidColorBrush(m_WatchCircleNotTriggeredFillColor);
                m_WatchCircleWarningBrush = renderTarget.CreateSolidColorBrush(m_WatchCircleWarningColor);
                m_WatchCircleAlarmBrush = renderTarget.CreateSolidColorBrush(m_WatchCircleAlarmColor);
                m_WatchCircleWarningLineBrush = renderTarget.CreateSolidColorBrush(m_WatchCircleWarningLineColor);
                m_WatchCircleAlarmLineBrush = renderTarget.CreateSolidColorBrush(m_WatchCircleAlarmLineColor);

                // The error ellipse has a single brush, with no fill or state variants.
                m_ErrorEllipseBrush = renderTarget.CreateSolidColorBrush(m_ErrorEllipseColor);

                // Range Lines
                m_RangeLineTxBrush = renderTarget.CreateSolidColorBrush(m_RangeLineTxColor);
                // The received-range-line brushes cover four cases, each with its own brush: not
                // used, good, so-so and bad. The transmit and information lines each have one more
                // brush.
                m_RangeLineRxNotUsedBrush = renderTarget.CreateSolidColorBrush(m_RangeLineRxNotUsedColor);
                m_RangeLineRxGoodBrush = renderTarget.CreateSolidColorBrush(m_RangeLineRxGoodColor);
                m_RangeLineRxSoSoBrush = renderTarget.CreateSolidColorBrush(m_RangeLineRxSoSoColor);
                m_RangeLineRxBadBrush = renderTarget.CreateSolidColorBrush(m_RangeLineRxBadColor);
                m_RangeLineInformationBrush = renderTarget.CreateSolidColorBrush(m_RangeLineInformationColor);

                // The mouse coordinate format and the object text format use a fixed size of 16.
                // The formats after them take their sizes from fields or named values.
                m_MouseCoordTextLabelFormat = m_DirectWriteFactory.CreateTextFormat(
                   "Arial", 16, FontWeight.Normal, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                // Leading alignment puts the text at the start edge of its layout box.
                m_MouseCoordTextLabelFormat.TextAlignment = TextAlignment.Leading;

                // Same settings as the mouse coordinate format. It is a separate object, so it can
                // be changed without affecting mouse coordinate text.
                m_ObjectTextFormat = m_DirectWriteFactory.CreateTextFormat(
                   "Arial", 16, FontWeight.Normal, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                m_ObjectTextFormat.TextAlignment = TextAlignment.Leading;

                // The four info label formats use normal weight. The matching data formats further
                // down are identical except for bold weight, which sets values apart from their
                // labels.
                m_TopLeftInfoTextLabelFormat = m_DirectWriteFactory.CreateTextFormat(
                    "Arial", m_TopLeftInfoTextLabelFontHeight, FontWeight.Normal, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                m_TopLeftInfoTextLabelFormat.TextAlignment = TextAlignment.Leading;

                // The font size comes from m_TopRightInfoTextLabelFontHeight at the moment of the
                // call.
                m_TopRightInfoTextLabelFormat = m_DirectWriteFactory.CreateTextFormat(
                    "Arial", m_TopRightInfoTextLabelFontHeight, FontWeight.Normal, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                m_TopRightInfoTextLabelFormat.TextAlignment = TextAlignment.Leading;

                // The font size comes from m_BottomLeftInfoTextLabelFontHeight at the moment of
                // the call.
                m_BottomLeftInfoTextLabelFormat = m_DirectWriteFactory.CreateTextFormat(
                    "Arial", m_BottomLeftInfoTextLabelFontHeight, FontWeight.Normal, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                m_BottomLeftInfoTextLabelFormat.TextAlignment = TextAlignment.Leading;

                // The font size comes from m_BottomRightInfoTextLabelFontHeight at the moment of
                // the call.
                m_BottomRightInfoTextLabelFormat = m_DirectWriteFactory.CreateTextFormat(
                    "Arial", m_BottomRightInfoTextLabelFontHeight, FontWeight.Normal, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                m_BottomRightInfoTextLabelFormat.TextAlignment = TextAlignment.Leading;

                // Bold weight is the only difference from the matching top-left label format.
                m_TopLeftInfoTextDataFormat = m_DirectWriteFactory.CreateTextFormat(
                    "Arial", m_TopLeftInfoTextDataFontHeight, FontWeight.Bold, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                m_TopLeftInfoTextDataFormat.TextAlignment = TextAlignment.Leading;

                // Bold weight is the only difference from the matching top-right label format.
                m_TopRightInfoTextDataFormat = m_DirectWriteFactory.CreateTextFormat(
                    "Arial", m_TopRightInfoTextDataFontHeight, FontWeight.Bold, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                m_TopRightInfoTextDataFormat.TextAlignment = TextAlignment.Leading;

                // Bold weight is the only difference from the matching bottom-left label format.
                m_BottomLeftInfoTextDataFormat = m_DirectWriteFactory.CreateTextFormat(
                    "Arial", m_BottomLeftInfoTextDataFontHeight, FontWeight.Bold, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                m_BottomLeftInfoTextDataFormat.TextAlignment = TextAlignment.Leading;

                // Bold weight is the only difference from the matching bottom-right label format.
                m_BottomRightInfoTextDataFormat = m_DirectWriteFactory.CreateTextFormat(
                    "Arial", m_BottomRightInfoTextDataFontHeight, FontWeight.Bold, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                m_BottomRightInfoTextDataFormat.TextAlignment = TextAlignment.Leading;

                // The range bearing text has two formats at two heights. This one uses
                // RangeBearingFontHeight; the next uses RangeBearingFontHeightLarger.
                m_RangeBearingTextFormat = m_DirectWriteFactory.CreateTextFormat(
                    "Arial", RangeBearingFontHeight, FontWeight.Normal, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                m_RangeBearingTextFormat.TextAlignment = TextAlignment.Leading;

                // Apart from the height, this format matches m_RangeBearingTextFormat.
                m_RangeBearingTextFormatLarger = m_DirectWriteFactory.CreateTextFormat(
                    "Arial", RangeBearingFontHeightLarger, FontWeight.Normal, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                m_RangeBearingTextFormatLarger.TextAlignment = TextAlignment.Leading;

                // Grid labels use GridFontHeight with leading alignment.
                m_GridTextFormat = m_DirectWriteFactory.CreateTextFormat(
                    "Arial", GridFontHeight, FontWeight.Normal, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                m_GridTextFormat.TextAlignment = TextAlignment.Leading;

                // The banner format is the only one in this method with centered alignment. Banner
                // text is centered in the layout rectangle it is drawn into.
                m_BannerTextFormat = m_DirectWriteFactory.CreateTextFormat(
                    "Arial", BannerFontHeight, FontWeight.Normal, FontStyle.Normal, FontStretch.Normal,
                    System.Globalization.CultureInfo.CurrentUICulture);
                m_BannerTextFormat.TextAlignment = TextAlignment.Center;

                // The array must already be allocated, because this loop only fills its slots. The
                // font size grows by one per slot, starting at 13. For example, an array of length
                // 4 gets sizes 13, 14, 15 and 16 at indices 0 to 3. An empty array gets no
                // formats.
                for (int i = 0; i < m_RingScaleTextFormat.Length; i++)
                {
                    m_RingScaleTextFormat[i] = m_DirectWriteFactory.CreateTextFormat(
                        "Arial", 13 + i, FontWeight.Normal, FontStyle.Normal, FontStretch.Normal,
                        System.Globalization.CultureInfo.CurrentUICulture);
                    m_RingScaleTextFormat[i].TextAlignment = TextAlignment.Leading;
                }

                // Create a Layer to use to clip to the size of the window
                m_Layer = renderTarget.CreateLayer(new SizeF(Width, Height));

                // Create some custom cursors
                using (Stream Strm = this.GetType().Assembly.GetManifestResourceStream(this.GetType(), "Hand.cur"))
                    m_HandCursor = new Cursor(Strm);
                // Same lookup as above, for the add-waypoint cursor.
                using (Stream Strm = this.GetType().Assembly.GetManifestResourceStream(this.GetType(), "AddWP24x24.cur"))
                    m_AddWPCursor = new Cursor(Strm);
                // Same lookup as above, for the range bearing cursor.
                using (Stream Strm = this.GetType().Assembly.GetManifestResourceStream(this.GetType(), "RangeBearing24x24.cur"))
                    m_RangeBearingCursor = new Cursor(Strm);
                // Same lookup as above, for the run line cursor.
                using (Stream Strm = this.GetType().Assembly.GetManifestResourceStream(this.GetType(), "RunLine24x24.cur"))
                    m_RunLineCursor = new Cursor(Strm);
                // Same lookup as above, for the cross cursor.
                using (Stream Strm = this.GetType().Assembly.GetManifestResourceStream(this.GetType(), "Cross24x24.cur"))
                    m_CrossCursor = new Cursor(Strm);
                // Same lookup as above, for the move cursor.
                using (Stream Strm = this.GetType().Assembly.GetManifestResourceStream(this.GetType(), "Move24x24.cur"))
                    m_MoveCursor = new Cursor(Strm);

                // North symbol on compass ring
                m_NorthSymbolGeometryOutLine = CreateNorthSymbolGeometryOutline();
                // The fill is stored apart from the outline, so the two can be drawn with
                // different brushes.
                m_NorthSymbolGeometryFill = CreateNorthSymbolGeometryFill();

                // North marker
                m_NorthNGeometryOutLine = CreateNorthNGeometryOutline();

                // Beacons
                m_MobileBeaconGeometry = CreateMobileBeaconGeometry();
                // The mobile and reference beacons each get one geometry.
                m_ReferenceBeaconGeometry = CreateReferenceBeaconGeometry();
                // The four calibrating geometries go into slots 0 to 3, in the order of the
                // methods' angle names. The array must hold at least four elements.
                m_CalibratingBeaconGeometries[0] = CreateCalibrating_00_BeaconGeometry();
                m_CalibratingBeaconGeometries[1] = CreateCalibrating_45_BeaconGeometry();
                m_CalibratingBeaconGeometries[2] = CreateCalibrating_90_BeaconGeometry();
                m_CalibratingBeaconGeometries[3] = CreateCalibrating_135_BeaconGeometry();

                // Stroke styles
                // Dotted w/caps
                StrokeStyleProperties StrokeStyleProp = new StrokeStyleProperties();
                StrokeStyleProp.StartCap = CapStyle.Flat;
                StrokeStyleProp.EndCap = CapStyle.Flat;
                StrokeStyleProp.DashCap = CapStyle.Square;
                StrokeStyleProp.MiterLimit = 1.5f;
                StrokeStyleProp.Join = LineJoin.Miter;
                StrokeStyleProp.DashStyle = DashStyle.Dot;
                StrokeStyleProp.DashOffset = 0.0f;
                m_RangeBearingStrokeStyle = m_D2DFactory.CreateStrokeStyle(StrokeStyleProp);

                // Because DashStyle is reassigned just before each call, moving these lines would
                // hand the wrong dash pattern to a style.
                StrokeStyleProp.DashStyle = DashStyle.Solid;
                m_RunLineStrokeStyleSolid = m_D2DFactory.CreateStrokeStyle(StrokeStyleProp);
                StrokeStyleProp.DashStyle = DashStyle.Dash;
                m_RunLineStrokeStyleDotted = m_D2DFactory.CreateStrokeStyle(StrokeStyleProp);

                // The watch circle stroke is dash-dot, with the same caps and join as the strokes
                // above.
                StrokeStyleProp.DashStyle = DashStyle.DashDot;
                m_WatchCircleStrokeStyle = m_D2DFactory.CreateStrokeStyle(StrokeStyleProp);

                // Hit test
                m_HitTestStrokeStyle = m_D2DFactory.CreateStrokeStyle(new StrokeStyleProperties());

                // Compass North north symbol
                StrokeStyleProp.StartCap = CapStyle.Flat;
                StrokeStyleProp.EndCap = CapStyle.Flat;
                StrokeStyleProp.DashCap = CapStyle.Square;
                StrokeStyleProp.MiterLimit = 1.5f;
                StrokeStyleProp.Join = LineJoin.Bevel;
                StrokeStyleProp.DashStyle = DashStyle.Solid;
                StrokeStyleProp.DashOffset = 0.0f;
                // This is the last stroke style. The shared properties value is not used after
                // this point.
                m_NorthSymbolStrokeStyle = m_D2DFactory.CreateStrokeStyle(StrokeStyleProp);

            } catch (Exception Exc) { WindowsEvent.Log(Exc); }
        }

    }
}
