/*
 * Builds two Direct2D path geometries for a calibrating beacon from hard-coded point lists that
 * lie within about ±8.3 units of the origin. Both methods follow the same steps. They create a
 * PathGeometry from m_D2DFactory, open its sink, and trace one filled figure from a start point
 * through every listed point. They then close the figure back to the start and close the sink.
 * Each outline pairs an outer arc of radius about 8.3 with inner arcs of radius about 7.2 that
 * meet near the origin: the first method cuts them along the x and y axes, the second along the
 * diagonals. Exceptions are passed to WindowsEvent.Log instead of propagating, so callers can
 * receive null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;

using Ixmebex.Helpers;

namespace Ixmebex.UI
{
    public sealed partial class D2DChartCore : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The path runs along the outer arc from (0, 8.3) to (8.3, 0), in along the x axis to the
        /// origin, and out along the y axis to (0, 7.2). It then takes an inner arc through the
        /// quarter with negative x and positive y, comes back in and out along the negative y axis,
        /// and takes an inner arc through the quarter with positive x and negative y. Finally it
        /// goes out to (8.3, 0) and follows the outer arc through negative y and negative x back to
        /// the start.
        /// </summary>
        private Geometry CreateCalibrating_90_BeaconGeometry()
        {
            // Stays null if CreatePathGeometry throws, and in that case the method returns null.
            PathGeometry beaconGeometry = null;
            try
            {
                // Lies on the outer arc of radius 8.3; it is not repeated at the end of the list
                // because FigureEnd.Closed supplies the last segment, from (-1.1, 8.2) back to
                // here.
                Point2F beaconStart = new Point2F(0f, 8.3f);
                // Points are visited in list order, so moving or dropping one changes the
                // outline's shape, not just its smoothness. Turns at the centre use points just
                // off the origin, such as (0.2, 0) then (0, 0.1), so no segment passes through (0,
                // 0). The inner arcs hold radius about 7.2, e.g. (-5.0, 5.2) gives sqrt(25 +
                // 27.04) ≈ 7.2.
                List<Point2F> lineSegments = new List<Point2F>()
                {
                    new Point2F(0.8f,8.2f),
                    new Point2F(1.6f,8.1f),
                    new Point2F(2.4f,7.9f),
                    new Point2F(3.0f,7.7f),
                    new Point2F(3.8f,7.3f),
                    new Point2F(4.5f,6.9f),
                    new Point2F(5.2f,6.4f),
                    new Point2F(5.9f,5.7f),
                    new Point2F(6.4f,5.2f),
                    new Point2F(7.0f,4.3f),
                    new Point2F(7.5f,3.4f),
                    new Point2F(7.9f,2.4f),
                    new Point2F(8.1f,1.4f),
                    new Point2F(8.3f,0.3f),
                    new Point2F(8.3f, 0f),
                    new Point2F(7.2f,0f),
                    new Point2F(0.2f,0f),
                    new Point2F(0f,0.1f),
                    new Point2F(0f,7.2f),
                    new Point2F(-0.7f,7.2f),
                    new Point2F(-1.5f,7.1f),
                    new Point2F(-2.3f,6.8f),
                    new Point2F(-3.2f,6.4f),
                    new Point2F(-4.1f,5.9f),
                    new Point2F(-5.0f,5.2f),
                    new Point2F(-5.6f,4.5f),
                    new Point2F(-6.3f,3.5f),
                    new Point2F(-6.7f,2.6f),
                    new Point2F(-7.0f,1.7f),
                    new Point2F(-7.2f,0.7f),
                    new Point2F(-7.2f,0),
                    new Point2F(-0.2f,0f),
                    new Point2F(0f,-0.1f),
                    new Point2F(0f,-7.2f),
                    new Point2F(0.9f,-7.2f),
                    new Point2F(1.9f,-6.9f),
                    new Point2F(2.8f,-6.6f),
                    new Point2F(3.9f,-6.0f),
                    new Point2F(4.8f,-5.4f),
                    new Point2F(5.4f,-4.8f),
                    new Point2F(6.0f,-4.0f),
                    new Point2F(6.5f,-3.2f),
                    new Point2F(6.8f,-2.3f),
                    new Point2F(7.1f,-1.5f),
                    new Point2F(7.2f,-0.7f),
                    new Point2F(7.2f,0),
                    new Point2F(8.3f,0f),
                    new Point2F(8.1f,-1.3f),
                    new Point2F(7.9f,-2.3f),
                    new Point2F(7.6f,-3.2f),
                    new Point2F(7.1f,-4.2f),
                    new Point2F(6.5f,-5.0f),
                    new Point2F(5.9f,-5.8f),
                    new Point2F(5.0f,-6.6f),
                    new Point2F(4.1f,-7.1f),
                    new Point2F(3.1f,-7.7f),
                    new Point2F(2,-8f),
                    new Point2F(1.0f,-8.2f),
                    new Point2F(0.2f,-8.3f),
                    new Point2F(-0.9f,-8.2f),
                    new Point2F(-2.2f,-7.9f),
                    new Point2F(-3.2f,-7.6f),
                    new Point2F(-4.1f,-7.1f),
                    new Point2F(-4.9f,-6.6f),
                    new Point2F(-5.5f,-6.1f),
                    new Point2F(-6.2f,-5.4f),
                    new Point2F(-6.8f,-4.7f),
                    new Point2F(-7.2f,-3.9f),
                    new Point2F(-7.6f,-3.2f),
                    new Point2F(-7.9f,-2.4f),
                    new Point2F(-8.1f,-1.7f),
                    new Point2F(-8.2f,-0.9f),
                    new Point2F(-8.3f,0),
                    new Point2F(-8.2f,1.0f),
                    new Point2F(-8.0f,2.0f),
                    new Point2F(-7.8f,2.8f),
                    new Point2F(-7.4f,3.7f),
                    new Point2F(-6.9f,4.5f),
                    new Point2F(-6.5f,5.1f),
                    new Point2F(-5.9f,5.7f),
                    new Point2F(-5.3f,6.3f),
                    new Point2F(-4.7f,6.8f),
                    new Point2F(-3.9f,7.3f),
                    new Point2F(-3.2f,7.6f),
                    new Point2F(-2.4f,7.9f),
                    new Point2F(-1.8f,8.1f),
                    new Point2F(-1.1f,8.2f),
                };
                // A fresh geometry is created on every call, and all of its figure data is written
                // through the sink opened below.
                beaconGeometry = m_D2DFactory.CreatePathGeometry();
                // The using block disposes the sink after Close, and also when a call inside it
                // throws.
                using (GeometrySink beaconSink = beaconGeometry.Open())
                {
                    // FigureBegin.Filled gives the figure an interior that can be filled, not only
                    // an outline that can be stroked.
                    beaconSink.BeginFigure(beaconStart, FigureBegin.Filled);
                    // AddLines joins the points with straight segments, so every arc is a
                    // polyline; the first outer stretch reaches (8.3, 0) from the start in 15
                    // segments.
                    beaconSink.AddLines(lineSegments);
                    // FigureEnd.Closed adds the closing segment from the last listed point back to
                    // beaconStart.
                    beaconSink.EndFigure(FigureEnd.Closed);
                    // Close must follow EndFigure and must be called before the geometry is drawn.
                    beaconSink.Close();
                }
            }
            catch (Exception ex) { WindowsEvent.Log(ex); }
            // On success this is the finished geometry. After a logged exception it is null if
            // creation failed, otherwise the geometry object as it stood when the exception was
            // thrown.
            return beaconGeometry;
        }

        /// <summary>
        /// Built the same way as CreateCalibrating_90_BeaconGeometry, but the centre cuts follow
        /// the diagonals. The path runs along the outer arc through positive x to (5.8, -5.8), then
        /// in along that diagonal to the origin and out to (5.1, 5.1). Inner arcs join the
        /// diagonals through positive y and through negative y. The outer arc then goes the long
        /// way round, through negative y, negative x and positive y, back to the start.
        /// </summary>
        private Geometry CreateCalibrating_135_BeaconGeometry()
        {
            // Stays null if CreatePathGeometry throws.
            PathGeometry beaconGeometry = null;
            try
            {
                // On the diagonal at radius sqrt(5.8² + 5.8²) ≈ 8.2, matching the outer arc; inner
                // diagonal points such as (5.1, 5.1) give ≈ 7.2.
                Point2F beaconStart = new Point2F(5.8f, 5.8f);
                // (5.8, -5.8) and (5.1, -5.1) each appear twice, because the path crosses that
                // diagonal once going inward and again going back out to the outer arc. Both
                // visits must stay where they are for the outline to close as traced.
                List<Point2F> lineSegments = new List<Point2F>()
                {
                    //Region 90-135
                    new Point2F(6.4f,5.2f),
                    new Point2F(6.9f,4.6f),
                    new Point2F(7.3f,3.9f),
                    new Point2F(7.6f,3.3f),
                    new Point2F(7.9f,2.5f),
                    new Point2F(8.1f,1.7f),
                    new Point2F(8.2f,0.8f),
                    new Point2F(8.2f,-0.1f),
                    new Point2F(8.2f,-0.9f),
                    new Point2F(8.0f,-1.9f),
                    new Point2F(7.7f,-3f),
                    new Point2F(7.3f,-3.9f),
                    new Point2F(6.7f,-4.8f),
                    new Point2F(6.1f,-5.6f),
                    new Point2F(5.8f,-5.8f),
                    //Region 135-180
                    new Point2F(5.1f,-5.1f),
                    new Point2F(0.1f,-0.1f),
                    new Point2F(0.1f,0.1f),
                    new Point2F(5.1f,5.1f),
                    new Point2F(4.6f,5.6f),
                    new Point2F(4.0f,6f),
                    new Point2F(3.2f,6.5f),
                    new Point2F(2.3f,6.8f),
                    new Point2F(1.3f,7.1f),
                    new Point2F(0.1f,7.2f),
                    new Point2F(-0.8f,7.2f),
                    new Point2F(-1.9f,6.9f),
                    new Point2F(-3.0f,6.6f),
                    new Point2F(-3.8f,6.1f),
                    new Point2F(-4.5f,5.6f),
                    new Point2F(-5.1f,5.1f),
                    new Point2F(-0.1f,0.1f),
                    new Point2F(-0.1f,-0.1f),
                    new Point2F(-5.1f,-5.1f),
                    new Point2F(-4.5f,-5.7f),
                    new Point2F(-3.6f,-6.3f),
                    new Point2F(-2.7f,-6.7f),
                    new Point2F(-1.5f,-7.0f),
                    new Point2F(-0.4f,-7.2f),
                    new Point2F(0.4f,-7.2f),
                    new Point2F(1.4f,-7.1f),
                    new Point2F(2.3f,-6.8f),
                    new Point2F(3.2f,-6.5f),
                    new Point2F(3.9f,-6.0f),
                    new Point2F(4.5f,-5.6f),
                    new Point2F(5.1f,-5.1f),
                    //End of Calibrated 135
                    //Uncalibrated 135 
                    //Region 135-180
                    new Point2F(5.8f,-5.8f),
                    new Point2F(4.8f,-6.7f),
                    new Point2F(4.0f,-7.2f),
                    new Point2F(3.1f,-7.7f),
                    new Point2F(2.1f,-8.0f),
                    new Point2F(1.0f,-8.2f),
                    new Point2F(0f,-8.2f),
                    new Point2F(-1.2f,-8.2f),
                    new Point2F(-2.1f,-8.0f),
                    new Point2F(-3.3f,-7.6f),
                    new Point2F(-4.3f,-7.1f),
                    new Point2F(-5.1f,-6.5f),
                    new Point2F(-5.7f,-6f),
                    new Point2F(-6.4f,-5.2f),
                    new Point2F(-7.2f,-4.1f),
                    new Point2F(-7.6f,-3.1f),
                    new Point2F(-8.0f,-2.1f),
                    new Point2F(-8.2f,-1.2f),
                    new Point2F(-8.2f,-0.4f),
                    //Region 90-135
                    new Point2F(-8.2f,0.5f),
                    new Point2F(-8.1f,1.5f),
                    new Point2F(-7.9f,2.3f),
                    new Point2F(-7.7f,3.1f),
                    new Point2F(-7.3f,3.8f),
                    new Point2F(-6.9f,4.5f),
                    new Point2F(-6.4f,5.2f),
                    new Point2F(-5.8f,5.8f),
                    new Point2F(-5.1f,6.5f),
                    new Point2F(-4.3f,7.1f),
                    new Point2F(-3.5f,7.5f),
                    new Point2F(-2.6f,7.8f),
                    new Point2F(-1.7f,8.1f),
                    new Point2F(-0.9f,8.2f),
                    new Point2F(-0.1f,8.2f),
                    new Point2F(0.7f,8.2f),
                    new Point2F(1.4f,8.1f),
                    new Point2F(2.4f,7.9f),
                    new Point2F(3.1f,7.6f),
                    new Point2F(3.9f,7.3f),
                    new Point2F(4.4f,7f),
                    new Point2F(5f,6.5f),
                    //End of Uncalibrate 135
                };
                // Created fresh per call, exactly as in the 90 version.
                beaconGeometry = m_D2DFactory.CreatePathGeometry();
                using (GeometrySink beaconSink = beaconGeometry.Open())
                {
                    // Same sink order as above: BeginFigure, AddLines, EndFigure, then Close.
                    beaconSink.BeginFigure(beaconStart, FigureBegin.Filled);
                    beaconSink.AddLines(lineSegments);
                    beaconSink.EndFigure(FigureEnd.Closed);
                    beaconSink.Close();
                }
            }
            catch (Exception ex) { WindowsEvent.Log(ex); }
            // Null after a failed factory call, so callers must handle a missing geometry.
            return beaconGeometry;
        }
    }
}
