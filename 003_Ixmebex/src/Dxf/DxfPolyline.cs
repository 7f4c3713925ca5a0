/*
 * Converts a DXF polyline into a Direct2D path geometry. Each vertex is converted from model
 * units, scaled and offset; the first becomes the figure's start and the rest are added as
 * straight segments. Bit 0 of Flags decides whether the figure is closed back to its start.
 * Exceptions are logged and swallowed, so an empty vertex list yields null.
 */
using System;
using Ixmebex.Helpers;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Ixmebex.UI;
using System.Collections.Generic;

namespace Ixmebex.Dxf
{
    public class DxfPolyline
    {
        public static Geometry CreateGeometry(D2DFactory d2DFactory, DL_PolylineData data, double xOffset, double yOffset, double xScale, double yScale, Unit modelUnits )
        {
            PathGeometry pathGeometry = null;

            try
            {
                DL_VertexData vertex = data.Vertices[0];
                // Each coordinate maps as converted value times scale plus offset; for example, a
                // converted X of 2 with xScale 10 and xOffset 5 gives 25.
                Point2F point = new Point2F((float)(ChartUnits.ConvertDisplayToInternalValue(modelUnits, vertex.X) * xScale + xOffset), (float)(ChartUnits.ConvertDisplayToInternalValue(modelUnits, vertex.Y) * yScale + yOffset));

                List<Point2F> points = new List<Point2F>();
                Point2F pointn;
                for (int i = 1; i < data.Vertices.Count; ++i) // Remember to skip first one...
                {
                    vertex = data.Vertices[i];
                    pointn = new Point2F((float)(ChartUnits.ConvertDisplayToInternalValue(modelUnits, vertex.X) * xScale + xOffset), (float)(ChartUnits.ConvertDisplayToInternalValue(modelUnits, vertex.Y) * yScale + yOffset));
                    points.Add(pointn);
                }

                bool polyClosed = false;
                if ((data.Flags & 0x1) != 0)
                    polyClosed = true;

                // create the path geometry...
                pathGeometry = d2DFactory.CreatePathGeometry();
                using (GeometrySink sink = pathGeometry.Open())
                {
                    sink.BeginFigure(point, FigureBegin.Filled);
                    // With a single vertex the list is empty and the figure holds only its start
                    // point.
                    sink.AddLines(points);
                    sink.EndFigure(polyClosed ? FigureEnd.Closed : FigureEnd.Open);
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
