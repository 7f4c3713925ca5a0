// Stand-in for Microsoft.WindowsAPICodePack.DirectX (DirectWrite, WIC, DXGI/Graphics): the Windows-only
// text and imaging layers. Plain: text formats keep their settings and a layout measures its text by a
// fixed character width; the imaging factory hands back empty bitmaps.
using System;
using System.Globalization;
using System.IO;

namespace Microsoft.WindowsAPICodePack.DirectX.DirectWrite
{
    public enum FontWeight { Normal = 400, Bold = 700 }
    public enum FontStyle { Normal, Oblique, Italic }
    public enum FontStretch { Undefined, Normal = 5 }
    public enum TextAlignment { Leading, Trailing, Center }
    public enum MeasuringMode { Natural, GdiClassic, GdiNatural }

    public class DWriteFactory : IDisposable
    {
        public static DWriteFactory CreateFactory() => new DWriteFactory();
        /// <summary>
        /// Weight, style, stretch and culture are dropped here; DirectWrite applies them.
        /// </summary>
        public TextFormat CreateTextFormat(string fontFamilyName, float fontSize, FontWeight fontWeight = FontWeight.Normal, FontStyle fontStyle = FontStyle.Normal, FontStretch fontStretch = FontStretch.Normal, CultureInfo cultureInfo = null)
            => new TextFormat { FontFamilyName = fontFamilyName, FontSize = fontSize };
        /// <summary>
        /// Measures a fixed half font size per character, capped at maxWidth, and 1.2 font sizes
        /// tall, unlike DirectWrite, which measures the real glyphs; 10 characters at size 12 give
        /// 60 by 14.4.
        /// </summary>
        public TextLayout CreateTextLayout(string text, TextFormat textFormat, float maxWidth, float maxHeight)
            => new TextLayout { Metrics = new TextMetrics { Width = Math.Min(maxWidth, (text ?? "").Length * textFormat.FontSize * 0.5f), Height = textFormat.FontSize * 1.2f } };
        public void Dispose() { }
    }

    public class TextFormat : IDisposable
    {
        public string FontFamilyName { get; set; }
        public float FontSize { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public void Dispose() { }
    }

    public struct TextMetrics
    {
        public float Width { get; set; }
        public float Height { get; set; }
    }

    public class TextLayout : IDisposable
    {
        public TextMetrics Metrics { get; set; }
        public void Dispose() { }
    }
}

namespace Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent
{
    public enum DesiredAccess { Read = unchecked((int)0x80000000), Write = 0x40000000 }
    public enum DecodeMetadataCacheOption { OnDemand, OnLoad }
    public enum BitmapDitherType { None }
    public enum BitmapPaletteType { Custom, MedianCut }
    public static class PixelFormats { public static readonly Guid Pbgra32Bpp = new Guid("6fddc324-4e03-4bfe-b185-3d77768dc910"); }

    public class BitmapSource : IDisposable { public void Dispose() { } }
    public class BitmapFrameDecode : BitmapSource { public BitmapSource ToBitmapSource() => this; }
    public class BitmapDecoder : IDisposable
    {
        public BitmapFrameDecode GetFrame(int index) => new BitmapFrameDecode();
        public void Dispose() { }
    }
    public class FormatConverter : BitmapSource
    {
        public void Initialize(BitmapSource source, Guid destinationFormat, BitmapDitherType dither, BitmapPaletteType paletteType) { }
        public BitmapSource ToBitmapSource() => this;
    }
    public class ImagingFactory : IDisposable
    {
        public static ImagingFactory Create() => new ImagingFactory();
        /// <summary>
        /// Reads nothing and decodes no image, unlike WIC, which fails on a missing or unreadable
        /// file.
        /// </summary>
        public BitmapDecoder CreateDecoderFromFileName(string fileName, DesiredAccess access, DecodeMetadataCacheOption option) => new BitmapDecoder();
        public BitmapDecoder CreateDecoderFromStream(Stream stream, DecodeMetadataCacheOption option) => new BitmapDecoder();
        public FormatConverter CreateFormatConverter() => new FormatConverter();
        public void Dispose() { }
    }
}

namespace Microsoft.WindowsAPICodePack.DirectX.Graphics
{
    public enum Format { Unknown = 0, B8G8R8A8_UNORM = 87 }
    public class DXGIFactory1 { }
}
