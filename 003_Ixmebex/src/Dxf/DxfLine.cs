using System;
using System.Collections.Generic;
using Ixmebex.Helpers;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Ixmebex.UI;

namespace Ixmebex.Dxf
{
    /// <summary>
    /// Code to handle a DXF line entity, creating a Direct2D Geometry that represents it
    /// </summary>
    public class DxfLine
    {
        public static Geometry CreateGeometry(D2DFactory d2DFactory, DL_LineData data, double xOffset, double yOffset, double xScale, double yScale, Unit modelUnits)
        {
            PathGeometry pathGeometry = null;

            try
            {
                Point2F start = new Point2F((float)(ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.X1) * xScale + xOffset), (float)(ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.Y1) * yScale + yOffset));
                Point2F end = new Point2F((float)(ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.X2) * xScale + xOffset), (float)(ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.Y2) * yScale + yOffset));

                pathGeometry = d2DFactory.CreatePathGeometry();
                using (GeometrySink sink = pathGeometry.Open())
                {
                    sink.BeginFigure(start, FigureBegin.Filled);
                    sink.AddLines(new List<Point2F> { end });
                    sink.EndFigure(FigureEnd.Open);
                    sink.Close();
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
