/*
 * Builds a Direct2D path geometry for one DXF arc. The centre and radius are converted from model
 * units, then scaled and offset into drawing space. The arc is traced from the start angle to the
 * end angle as a single open figure. Any exception is logged through WindowsEvent.Log and
 * swallowed, so callers receive null when the failure comes before the geometry is created.
 */
using System;
using Ixmebex.Helpers;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Ixmebex.UI;

namespace Ixmebex.Dxf
{
    public class DxfArc
    {
        public static Geometry CreateGeometry(D2DFactory d2DFactory, DL_ArcData data, double xOffset, double yOffset, double xScale, double yScale, Unit modelUnits)
        {
            PathGeometry pathGeometry = null;

            try
            {
                // scaled centre point...
                float centreX = (float)(xOffset + ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.CentreX) * xScale);
                float centreY = (float)(yOffset + ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.CentreY) * yScale);
                // The radii use the absolute scales, so a negative scale (a flipped axis) still
                // gives a positive radius, and unequal x and y scales turn the circle into an
                // ellipse.
                float radiusX = (float)(ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.Radius) * Math.Abs(xScale));
                float radiusY = (float)(ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.Radius) * Math.Abs(yScale));

                
                // create the path geometry...
                pathGeometry = d2DFactory.CreatePathGeometry();
                using (GeometrySink sink = pathGeometry.Open())
                {
                    float angle1 = (float)data.StartAngleDegrees;
                    float angle2 = (float)data.EndAngleDegrees;
                    // Keeps the sweep positive from start to end: for start 350 and end 10, angle2
                    // becomes 370, which gives a 20-degree sweep through zero.
                    if (angle2 < angle1)
                        angle2 += 360.0f;

                    Point2F startPoint   = new Point2F((float)(centreX + radiusX * Math.Cos(angle1 * Math.PI / 180)), (float)(centreY + radiusY * Math.Sin(angle1 * Math.PI / 180)));
                    Point2F endPoint     = new Point2F((float)(centreX + radiusX * Math.Cos(angle2 * Math.PI / 180)), (float)(centreY + radiusY * Math.Sin(angle2 * Math.PI / 180)));

                    // path...
                    sink.BeginFigure(startPoint, FigureBegin.Filled);

                    float diffAngle = angle2 - angle1;
                    // A sweep of more than 180 degrees needs the large-arc flag, because the start
                    // point, end point and radii alone fit two arcs; for example, 0 to 270 gives a
                    // sweep of 270 and so ArcSize.Large.
                    bool largeArc = diffAngle > 180;
                    var arcSegment = new ArcSegment(endPoint, new SizeF(radiusX, radiusY), 0, SweepDirection.Clockwise, largeArc ? ArcSize.Large : ArcSize.Small);
                    sink.AddArc(arcSegment);

                    sink.EndFigure(FigureEnd.Open);
                    sink.Close(); // end the geometry definition...
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }

            return pathGeometry;
        }
    }
}
