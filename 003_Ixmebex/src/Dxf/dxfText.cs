#region Using directives

using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using System;

#endregion

namespace Ixmebex.Dxf
{
    /// <summary>
    /// Code to handle a DXF text entity
    /// </summary>
    public class DxfText
    {
        #region Public methods

        /// <summary>
        /// Draws the specified DXF text at the specified location
        /// </summary>
        /// <param name="d2DFactory"></param>
        /// <param name="renderTarget"></param>
        /// <param name="data"></param>
        /// <param name="xOffset"></param>
        /// <param name="yOffset"></param>
        /// <param name="xScale"></param>
        /// <param name="yScale"></param>
        public static void Draw(D2DFactory d2DFactory, RenderTarget renderTarget, DL_TextData data, Double xOffset, Double yOffset, Double xScale, Double yScale)
        {
            // Only do this if we have some text to draw...

            if (!String.IsNullOrEmpty(data.Text))
            {
            }
        }

        #endregion
    }
}
