#region Using directives

using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Ixmebex.Helpers;
using Ixmebex.UI;
using System;

#endregion

namespace Ixmebex.Dxf
{
    /// <summary>
    /// Code to handle a DXF circle entity, creaing a Direct2D Geometry that represents it
    /// </summary>
    public class DxfCircle
    {
        #region Public methods

        /// <summary>
        /// Creates a Direct2D Geometry for a DXF circle, scaling and offsetting it into screen coordinates
        /// </summary>
        /// <param name="d2DFactory"></param>
        /// <param name="data"></param>
        /// <param name="xOffset"></param>
        /// <param name="yOffset"></param>
        /// <param name="xScale"></param>
        /// <param name="yScale"></param>
        /// <param name="modelUnits"></param>
        /// <returns></returns>
        public static Geometry CreateGeometry(D2DFactory d2DFactory, DL_CircleData data, Double xOffset, Double yOffset, Double xScale, Double yScale, Unit modelUnits)
        {
            // Stays null if any step below throws, so callers must handle a null geometry.
            EllipseGeometry retVal = null;

            try
            {
                // Apply offset and scale to our location and radius values...

                var x = (Single)(xOffset + ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.CentreX) * xScale);
                var y = (Single)(yOffset + ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.CentreY) * yScale);
                // The radii use the absolute scale because a negative scale flips the axis. The
                // centre keeps the sign so it mirrors, but the radius must stay positive. For
                // example, yScale -2 with radius 5 gives radiusY 10.
                var radiusX = (Single)(ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.Radius) * (xScale >= 0 ? xScale : -xScale));
                var radiusY = (Single)(ChartUnits.ConvertDisplayToInternalValue(modelUnits, data.Radius) * (yScale >= 0 ? yScale : -yScale));

                var ellipse = new Ellipse(new Point2F(x, y), radiusX, radiusY);

                retVal = d2DFactory.CreateEllipseGeometry(ellipse);
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed rather than rethrown.
                WindowsEvent.Log(exception);
            }

            return retVal;
        }

        #endregion
    }
}
