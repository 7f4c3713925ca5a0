/*
 * Turns a DXF ellipse or elliptical arc into a Direct2D geometry. The centre and major-axis vector
 * are converted from model units, scaled and offset. The arc is drawn axis-aligned in a path
 * geometry, then rotated about the centre by the major axis angle. Any exception is logged and
 * null is returned, so callers must handle a null geometry.
 */
using System;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Ixmebex.Helpers;

namespace Ixmebex.Dxf
{
    public class DxfEllipse
    {
        public static Geometry CreateGeometry(D2DFactory d2DFactory,
     DL_EllipseData data, double xOffset, double yOffset, double xScale, double yScale, Ixmebex.UI.Unit modelUnits)
        {
            TransformedGeometry transformedGeometry = null;

            try
            {
                // The major axis vector is relative to the centre; scaling its components
                // separately means unequal xScale and yScale change both its angle and its length.
                var dxfAxisVector = new System.Drawing.PointF((float)(UI.ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.MajorAxisVectorX) * xScale),
                                               (float)(UI.ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.MajorAxisVectorY) * yScale));

                var dxfAngleRadians = Math.Atan2(dxfAxisVector.Y, dxfAxisVector.X);
                var dxfAngleDegrees = (float)(dxfAngleRadians * 180 / Math.PI);
                var dxfMajorRadius = Math.Sqrt((dxfAxisVector.X * dxfAxisVector.X) + (dxfAxisVector.Y * dxfAxisVector.Y));
                // For example an axis vector of (0, 2) gives an angle of 90 degrees and a major
                // radius of 2, and with a ratio of 0.5 a minor radius of 1.
                var dxfMinorRadius = data.MinorToMajorRatio * dxfMajorRadius;

                float dxfX = (float)(xOffset + UI.ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.CentreX) * xScale);
                float dxfY = (float)(yOffset + UI.ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.CentreY) * yScale);

                float radiusX = (float)dxfMajorRadius;
                float radiusY = (float)dxfMinorRadius;

                // Uses the forward span from start to end; the full-ellipse case below overrides it.
                bool useLargeArc = (((data.EndRadians - data.StartRadians) % (2.0 * Math.PI)) + (2.0 * Math.PI)) % (2.0 * Math.PI) > Math.PI;
                // The half turn added to both parameters cancels with the negated cosine and sine
                // below, so each point is the centre plus (major·cos t, minor·sin t).
                double angle = Math.PI;

                var startRadians = data.StartRadians;
                var endRadians = data.EndRadians;
                var angleDiff = System.Math.Abs(endRadians - startRadians);
                angleDiff %= 2.0 * System.Math.PI;

                bool closed = false;
                // A span within one degree of zero or of a full turn is drawn as a whole ellipse.
                // Start 0 and end 2π give a span of 0, so the end moves back one degree to give
                // two distinct points, and the figure is closed.
                if ((System.Math.Abs(angleDiff) < (Math.PI / 180)) || System.Math.Abs(angleDiff - (Math.PI * 2)) < (Math.PI / 180))
                {
                    if (startRadians < endRadians - (Math.PI))
                    {
                        endRadians -= (Math.PI / 180);
                    }
                    else
                    {
                        endRadians -= (Math.PI / 180);
                    }
                    closed = true;
                    useLargeArc = true;
                }

                startRadians += angle;
                endRadians += angle;

                Point2F startFacaPos = new Point2F((float)(-dxfMajorRadius * Math.Cos(startRadians)), (float)(-dxfMinorRadius * Math.Sin(startRadians)));
                Point2F endFacaPos = new Point2F((float)(-dxfMajorRadius * Math.Cos(endRadians)), (float)(-dxfMinorRadius * Math.Sin(endRadians)));

                Point2F startPos = new Point2F((float)(dxfX + startFacaPos.X), (float)(dxfY + startFacaPos.Y));
                Point2F endPos = new Point2F((float)(dxfX + endFacaPos.X), (float)(dxfY + endFacaPos.Y));

                // Rotation is left at zero because the whole figure is rotated afterwards; the
                // large-arc flag picks between the two clockwise arcs joining the points.
                var directArcSegment = new ArcSegment(
                    endPos,
                    new SizeF(radiusX, radiusY),
                    0.0f,
                    SweepDirection.Clockwise,
                    useLargeArc == false ? ArcSize.Small : ArcSize.Large);

                var ellipseFigure = d2DFactory.CreatePathGeometry();
                using (var ellipseSink = ellipseFigure.Open())
                {
                    ellipseSink.BeginFigure(new Point2F(startPos.X, startPos.Y), FigureBegin.Filled);

                    ellipseSink.AddArc(directArcSegment);

                    ellipseSink.EndFigure(closed ? FigureEnd.Closed : FigureEnd.Open);
                    ellipseSink.Close();
                }
                // Rotation takes degrees and pivots on the centre, turning the axis-aligned arc
                // onto the DXF major axis.
                Matrix3x2F mat = Matrix3x2F.Rotation(dxfAngleDegrees, new Point2F(dxfX, dxfY));
                transformedGeometry = d2DFactory.CreateTransformedGeometry(ellipseFigure, mat);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
            return transformedGeometry;
        }
    }
}
