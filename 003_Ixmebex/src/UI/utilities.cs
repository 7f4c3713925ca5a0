using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;

using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;  // SolidColorBrush
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;  // Imagingfactory



// Direct2D Utilitlies

namespace Ixmebex.UI
{
    public class Utilities
    {
        public static void SetBrushTransparency(ref SolidColorBrush brush, float alpha)
        {
            // The Color is written back whole, so the new alpha takes effect only through that
            // assignment.
            ColorF brushC = brush.Color;
            brushC.Alpha = alpha;
            brush.Color = brushC;
        }

        public static void SetBrushColor(ref SolidColorBrush brush, byte r, byte g, byte b)
        {
            ColorF brushC = brush.Color;
            // Maps each byte to 0–1, for example 128 becomes about 0.502. Alpha is left as it was.
            brushC.Red = r / 255f;
            brushC.Green = g / 255f;
            brushC.Blue = b / 255f;
            brush.Color = brushC;
        }

        public static void SetBrushColor(ref SolidColorBrush brush, ColorF color)
        {
            brush.Color = color;
        }

        /// <summary>
        /// Gets a new color that is brighted (or darkened) than the original color by the amount given (range is 
        /// from -1 to 1)
        /// </summary>
        /// <param name="drawingColor">Original color to be brightened</param>
        /// <param name="amountBrighter">Amount to be brightened or darkened, negative values darken</param>
        /// <returns>New brightened/darker color</returns>
        public static Color GetBrightenedColor(Color drawingColor, double amountBrighter)
        {
            // If colour conversion throws, the exception is logged and not rethrown, and red is
            // returned in place of the brightened colour.
            Color newColor = Color.Red;
            try
            {
                HSL origColor = ColorSpace.RGBtoHSL(drawingColor);
                double z = origColor.Luminance;
                double newLuminance = z + amountBrighter;
                // Clamps the shifted luminance to 0–1, so 0.8 + 0.5 gives 1 and 0.2 - 0.5 gives 0.
                if (newLuminance > 1)
                {
                    newLuminance = 1;
                }
                else if (newLuminance < 0)
                {
                    newLuminance = 0;
                }
                origColor.Luminance = newLuminance;
                RGB brighterRgb = ColorSpace.HSLtoRGB(origColor);
                // Keeps the alpha of the input colour. Only the RGB channels come from the
                // luminance change.
                newColor = System.Drawing.Color.FromArgb(drawingColor.A, brighterRgb.Red, brighterRgb.Green, brighterRgb.Blue);
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
            return newColor;
        }

        public static void SetBrushBrightness(ColorF originalColorF, ref SolidColorBrush brush, double amountBrighter)
        {
            // If any conversion step throws, the brush is still assigned, and this red is what it
            // gets.
            ColorF newColor = new ColorF(1.0f, 0f, 0f);
            try
            {
                Color originalColor = ToColor(originalColorF);
                HSL origColor = ColorSpace.RGBtoHSL(originalColor);
                double z = origColor.Luminance;
                double newLuminance = z + amountBrighter;
                if (newLuminance > 1)
                {
                    newLuminance = 1;
                }
                else if (newLuminance < 0)
                {
                    newLuminance = 0;
                }
                origColor.Luminance = newLuminance;
                RGB brighterRgb = ColorSpace.HSLtoRGB(origColor);
                // Converts 0–255 channels back to 0–1 floats and keeps the alpha of the original
                // ColorF, not the brush's current alpha.
                newColor = new ColorF(brighterRgb.Red / 255f, brighterRgb.Green / 255f, brighterRgb.Blue / 255f, originalColorF.Alpha);
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
            brush.Color = newColor;
        }

        public static float GetBrushBrightness(SolidColorBrush brush)
        {
            ColorF brushC = brush.Color;
            Color color = ToColor(brushC);
            // Brightness is taken from the Y (luma) part of YUV, not from the HSL luminance used
            // when setting brightness.
            YUV yuv = ColorSpace.RGBtoYUV(color);
            return (float)yuv.Y;
        }

        public static ColorF ToColorF(System.Drawing.Color c)
        {
            ColorF newC = new ColorF(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f);
            return newC;
        }

        public static System.Drawing.Color ToColor(ColorF cf)
        {
            // Math.Round rounds halves to even, so 0.5 * 255 = 127.5 gives 128. FromArgb throws if
            // a ColorF component lies outside 0–1 and its scaled value falls outside 0–255.
            System.Drawing.Color newC = System.Drawing.Color.FromArgb(
                (int)Math.Round(cf.Alpha * 255, 0),
                (int)Math.Round(cf.Red * 255, 0),
                (int)Math.Round(cf.Green * 255, 0),
                (int)Math.Round(cf.Blue * 255, 0));
            return newC;
        }

        /// <summary>
        /// Creates a Direct2D compatiable bitmap from an image file 
        /// </summary>
        /// <param name="renderTarget">Any RenderTarget object</param>
        /// <param name="wicFactory">An Windows Imagingfactory object</param>
        /// <param name="fileName">Image file path/name</param>
        /// <returns>A direct2d compatiable bitmap (D2DBitmap)</returns>
        public static D2DBitmap LoadBitmapFromFile(RenderTarget renderTarget, ImagingFactory wicFactory, string fileName)
        {
            BitmapDecoder decoder = wicFactory.CreateDecoderFromFileName(fileName, DesiredAccess.Read, DecodeMetadataCacheOption.OnLoad);
            D2DBitmap bitmap = CreateBitmapFromDecoder(renderTarget, wicFactory, decoder);
            decoder.Dispose();  
            return bitmap;
        }

        /// <summary>
        /// Creates a Direct2D compatiable bitmap from an image stream - usefuly when storing the image as a Resource
        /// </summary>
        /// <param name="renderTarget">Any RenderTarget object</param>
        /// <param name="wicFactory">An Windows Imagingfactory object</param>
        /// <param name="ioStream">Image stream </param>
        /// <returns>A direct2d compatiable bitmap (D2DBitmap)</returns>
        public static D2DBitmap LoadBitmapFromStream(RenderTarget renderTarget, ImagingFactory wicFactory, Stream ioStream)
        {
            // The stream is not closed here, so the caller still owns ioStream.
            BitmapDecoder decoder = wicFactory.CreateDecoderFromStream(ioStream, DecodeMetadataCacheOption.OnLoad);
            D2DBitmap bitmap = CreateBitmapFromDecoder(renderTarget, wicFactory, decoder);
            decoder.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Creates a Direct2D compatiable bitmap from a Bitmapdecoder - a lower level function that the 
        /// functions above use to creat a bitmap
        /// </summary>
        public static D2DBitmap CreateBitmapFromDecoder(RenderTarget renderTarget, ImagingFactory wicFactory, BitmapDecoder decoder)
        {
            // Only the first frame is decoded, so a multi-frame image yields just its first frame.
            BitmapFrameDecode frame = decoder.GetFrame(0);
            FormatConverter converter = wicFactory.CreateFormatConverter();
            // Converts to 32-bit premultiplied BGRA, a pixel format Direct2D accepts for bitmaps
            // made from WIC sources.
            converter.Initialize(
                frame.ToBitmapSource(),
                PixelFormats.Pbgra32Bpp,
                BitmapDitherType.None,
                BitmapPaletteType.MedianCut);
            D2DBitmap bitmap = renderTarget.CreateBitmapFromWicBitmap(converter.ToBitmapSource());
            // The converter and frame are disposed only after the Direct2D bitmap has been created
            // from them. The caller owns the returned bitmap.
            converter.Dispose();
            frame.Dispose();
            return bitmap;
        }
    }
}
