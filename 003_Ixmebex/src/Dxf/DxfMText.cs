/*
 * Holds one static Draw method that takes a Direct2D factory, a render target, text data, offsets
 * and scales.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;

namespace Ixmebex.Dxf
{
	public class DxfMText
	{
		public static void Draw(D2DFactory d2DFactory, RenderTarget renderTarget, DL_MTextData data, double xOffset, double yOffset, double xScale, double yScale)
		{
			// Null or empty text makes the method return at once, before the factory or render
			// target is used.
			if (string.IsNullOrEmpty(data.Text))
				return;
		}
	}
}
