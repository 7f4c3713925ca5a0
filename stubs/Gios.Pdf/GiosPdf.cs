// Stand-in for the Gios PDF.NET library (namespace Gios.Pdf), which cannot be had: only the members
// the program's reports call. Pages keep their text areas, images and tables as drawing steps, and
// SaveToFile renders the pages committed with SaveToDocument through PDFsharp into a real PDF.
// Coordinates are in the document's units (points times the scale factor), y downwards from the
// top of the page; images are placed at their pixel size at the given dpi; cell padding is in points.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace Gios.Pdf
{
    public enum BorderType { RowsAndBounds, CompleteGrid }

    public class PdfDocumentFormat
    {
        public static readonly PdfDocumentFormat A4 = new PdfDocumentFormat(595.28, 841.89);
        internal readonly double Width, Height;
        private PdfDocumentFormat(double width, double height) { Width = width; Height = height; }
    }

    public class PdfDocument
    {
        internal readonly PdfDocumentFormat Format;
        internal double SF = 1;
        private readonly List<PdfPage> m_Pages = new List<PdfPage>();

        static PdfDocument()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new FontFileResolver();
        }

        public PdfDocument(PdfDocumentFormat format) { Format = format; }

        public void SetScaleFactor(double scaleFactor) { SF = scaleFactor; }

        public PdfPage NewPage() { return new PdfPage(this); }

        public PdfImage NewImage(Bitmap bitmap) { return new PdfImage(bitmap); }

        public PdfTable NewTable(Font font, int rows, int columns, double cellPadding)
        {
            return new PdfTable(font, rows, columns, cellPadding);
        }

        internal void Commit(PdfPage page) { m_Pages.Add(page); }

        public void SaveToFile(string fileName)
        {
            using (var document = new PdfSharp.Pdf.PdfDocument())
            {
                foreach (PdfPage page in m_Pages)
                {
                    var pdfPage = document.AddPage();
                    pdfPage.Width = XUnit.FromPoint(Format.Width);
                    pdfPage.Height = XUnit.FromPoint(Format.Height);
                    using (XGraphics g = XGraphics.FromPdfPage(pdfPage))
                        foreach (Action<XGraphics> step in page.Steps)
                            step(g);
                }
                document.Save(fileName);
            }
        }
    }

    public class PdfPage
    {
        private readonly PdfDocument m_Document;
        private bool m_Committed;
        internal readonly List<Action<XGraphics>> Steps = new List<Action<XGraphics>>();

        internal PdfPage(PdfDocument document) { m_Document = document; }

        public void Add(PdfTextArea textArea) { Steps.Add(textArea.Draw); }

        public void Add(PdfTablePage tablePage) { Steps.AddRange(tablePage.Steps); }

        public void Add(PdfImage image, double posX, double posY, double dpi)
        {
            double x = posX * m_Document.SF, y = posY * m_Document.SF;
            double width = image.Width * 72.0 / dpi, height = image.Height * 72.0 / dpi;
            Steps.Add(g => g.DrawImage(XImage.FromStream(new MemoryStream(image.Png)), x, y, width, height));
        }

        /// <summary>Commits the page to its document; pages are written in the order committed.</summary>
        public void SaveToDocument()
        {
            if (!m_Committed)
            {
                m_Committed = true;
                m_Document.Commit(this);
            }
        }
    }

    public class PdfArea
    {
        internal readonly XRect Rect;

        public PdfArea(PdfDocument document, double posX, double posY, double width, double height)
            : this(document, posX, posY, width, height, true) { }

        public PdfArea(PdfDocument document, double posX, double posY, double width, double height, bool scaled)
        {
            double sf = document.SF;
            Rect = new XRect(posX * sf, posY * sf, width * sf, height * sf);
        }
    }

    public class PdfTextArea
    {
        private readonly Font m_Font;
        private readonly Color m_Color;
        private readonly XRect m_Rect;
        private readonly ContentAlignment m_Alignment;
        private readonly string m_Text;

        public PdfTextArea(Font font, Color color, PdfArea area, ContentAlignment alignment, string text)
        {
            m_Font = font; m_Color = color; m_Rect = area.Rect; m_Alignment = alignment; m_Text = text;
        }

        internal void Draw(XGraphics g) { Paint.Text(g, m_Font, m_Color, m_Rect, m_Alignment, m_Text); }
    }

    public class PdfImage
    {
        internal readonly byte[] Png;
        internal readonly int Width, Height;

        internal PdfImage(Bitmap bitmap)
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                Png = stream.ToArray();
            }
        }
    }

    public class PdfCell
    {
        internal string Content = "";
        internal Font Font;
        internal Color Fore = Color.Black, Back = Color.White;
        internal ContentAlignment Alignment = ContentAlignment.MiddleCenter;

        public int ColSpan { get; set; } = 1;

        public void SetContent(object content) { Content = content?.ToString() ?? ""; }
        public void SetFont(Font font) { Font = font; }
        public void SetColors(Color foreground, Color background) { Fore = foreground; Back = background; }
        public void SetContentAlignment(ContentAlignment alignment) { Alignment = alignment; }
        internal PdfCell Copy() { return (PdfCell)MemberwiseClone(); }
    }

    public class PdfCellRange
    {
        internal readonly PdfCell[] Cells;

        internal PdfCellRange(IEnumerable<PdfCell> cells) { Cells = cells.ToArray(); }

        public void SetColors(Color foreground, Color background) { foreach (PdfCell c in Cells) c.SetColors(foreground, background); }
        public void SetFont(Font font) { foreach (PdfCell c in Cells) c.SetFont(font); }
        public void SetContentAlignment(ContentAlignment alignment) { foreach (PdfCell c in Cells) c.SetContentAlignment(alignment); }
    }

    public class PdfRow : PdfCellRange
    {
        internal PdfRow(IEnumerable<PdfCell> cells) : base(cells) { }
        public PdfCell this[int column] { get { return Cells[column]; } }
    }

    public class PdfColumn : PdfCellRange
    {
        internal PdfColumn(IEnumerable<PdfCell> cells) : base(cells) { }
    }

    public class PdfTablePage
    {
        internal readonly List<Action<XGraphics>> Steps = new List<Action<XGraphics>>();
    }

    /// <summary>
    /// A header row over rows x columns cells. Each CreateTablePage lays out the header and the
    /// next rows that fit in the area, as they are at that moment.
    /// </summary>
    public class PdfTable
    {
        private readonly Font m_Font;
        private readonly double m_Padding;
        private readonly int m_nColumns;
        private int m_NextRow;
        private double[] m_Widths;
        private Color m_BorderColor = Color.Black;
        private double m_BorderWidth = 1;
        private BorderType m_BorderType = BorderType.CompleteGrid;

        public PdfRow HeadersRow { get; }
        public PdfRow[] Rows { get; }
        public PdfColumn[] Columns { get; }

        internal PdfTable(Font font, int rows, int columns, double cellPadding)
        {
            m_Font = font;
            m_Padding = cellPadding;
            m_nColumns = columns;
            m_Widths = Enumerable.Repeat(1.0, columns).ToArray();
            HeadersRow = new PdfRow(Enumerable.Range(0, columns).Select(c => new PdfCell()));
            Rows = Enumerable.Range(0, rows).Select(r => new PdfRow(Enumerable.Range(0, columns).Select(c => new PdfCell()))).ToArray();
            Columns = Enumerable.Range(0, columns).Select(c => new PdfColumn(Rows.Select(r => r.Cells[c]))).ToArray();
        }

        public PdfCell Cell(int row, int column) { return Rows[row].Cells[column]; }

        public void SetColors(Color foreground, Color background) { foreach (PdfRow r in Rows) r.SetColors(foreground, background); }

        public void SetBorders(Color color, double width, BorderType type) { m_BorderColor = color; m_BorderWidth = width; m_BorderType = type; }

        /// <summary>Relative widths; the columns share the area's width in these proportions.</summary>
        public void SetColumnsWidth(int[] widths)
        {
            m_Widths = Enumerable.Range(0, m_nColumns).Select(c => (double)(c < widths.Length ? widths[c] : widths.Last())).ToArray();
        }

        public PdfTablePage CreateTablePage(PdfArea area)
        {
            var page = new PdfTablePage();
            XRect r = area.Rect;
            double total = m_Widths.Sum();
            var x = new double[m_nColumns + 1];
            x[0] = r.X;
            for (int c = 0; c < m_nColumns; c++)
                x[c + 1] = x[c] + r.Width * m_Widths[c] / total;

            var pen = new XPen(Paint.Color(m_BorderColor), m_BorderWidth);
            double y = r.Y;
            bool header = true;
            foreach (PdfRow row in new[] { HeadersRow }.Concat(Rows.Skip(m_NextRow)))
            {
                double height = row.Cells.Max(cell => new XFont(Paint.Name(cell.Font ?? m_Font), (cell.Font ?? m_Font).SizeInPoints).GetHeight()) + 2 * m_Padding;
                if (!header && y + height > r.Bottom)
                    break;
                for (int c = 0; c < m_nColumns; c += Math.Max(1, row.Cells[c].ColSpan))
                {
                    PdfCell cell = row.Cells[c].Copy();
                    var rect = new XRect(x[c], y, x[Math.Min(m_nColumns, c + Math.Max(1, cell.ColSpan))] - x[c], height);
                    Font font = cell.Font ?? m_Font;
                    bool grid = m_BorderType == BorderType.CompleteGrid;
                    page.Steps.Add(g =>
                    {
                        g.DrawRectangle(new XSolidBrush(Paint.Color(cell.Back)), rect);
                        Paint.Text(g, font, cell.Fore, new XRect(rect.X + m_Padding, rect.Y + m_Padding, rect.Width - 2 * m_Padding, rect.Height - 2 * m_Padding), cell.Alignment, cell.Content);
                        if (grid)
                            g.DrawRectangle(pen, rect);
                    });
                }
                y += height;
                double bottom = y;
                page.Steps.Add(g => g.DrawLine(pen, x[0], bottom, x[m_nColumns], bottom));
                if (!header)
                    m_NextRow++;
                header = false;
            }
            double tableTop = r.Y, tableBottom = y;
            page.Steps.Add(g => g.DrawRectangle(pen, x[0], tableTop, x[m_nColumns] - x[0], tableBottom - tableTop));
            return page;
        }
    }

    internal static class Paint
    {
        internal static string Name(Font font) { return font.OriginalFontName ?? font.Name; }

        internal static XColor Color(Color c) { return XColor.FromArgb(c.A, c.R, c.G, c.B); }

        internal static void Text(XGraphics g, Font font, Color color, XRect r, ContentAlignment alignment, string text)
        {
            var xfont = new XFont(Name(font), font.SizeInPoints, (XFontStyleEx)(int)font.Style);
            string[] lines = (text ?? "").Replace("\r\n", "\n").Split('\n');
            double lineHeight = xfont.GetHeight();
            int a = (int)alignment;
            // ContentAlignment: 0x00F top, 0x0F0 middle, 0x700 bottom; 0x111 left, 0x222 centre, 0x444 right.
            double y = (a & 0x0F0) != 0 ? r.Y + (r.Height - lineHeight * lines.Length) / 2
                     : (a & 0x700) != 0 ? r.Bottom - lineHeight * lines.Length : r.Y;
            var brush = new XSolidBrush(Color(color));
            foreach (string line in lines)
            {
                if (line.Length > 0)
                {
                    double width = g.MeasureString(line, xfont).Width;
                    double x = (a & 0x222) != 0 ? r.X + (r.Width - width) / 2 : (a & 0x444) != 0 ? r.Right - width : r.X;
                    g.DrawString(line, xfont, brush, x, y, XStringFormats.TopLeft);
                }
                y += lineHeight;
            }
        }
    }

    /// <summary>Finds TrueType files in the system's font folders (Windows, or /usr/share/fonts and the like).</summary>
    internal class FontFileResolver : IFontResolver
    {
        private readonly Dictionary<string, string> m_Files = new Dictionary<string, string>();

        public FontFileResolver()
        {
            string[] folders =
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts")
            };
            foreach (string folder in folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)))
                foreach (string file in Directory.GetFiles(folder, "*.ttf", SearchOption.AllDirectories))
                {
                    string key = Key(Path.GetFileNameWithoutExtension(file));
                    if (!m_Files.ContainsKey(key))
                        m_Files[key] = file;
                }
        }

        private static string Key(string name) { return new string(name.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant(); }

        private string Find(params string[] keys) { return keys.FirstOrDefault(m_Files.ContainsKey); }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            foreach (string family in new[] { familyName, "Arial", "Liberation Sans", "DejaVu Sans" })
            {
                string k = Key(family);
                string face = bold ? Find(k + "bold", k + "bd") : null;
                if (face != null)
                    return new FontResolverInfo(face, false, italic);
                face = Find(k, k + "regular", k + "book");
                if (face != null)
                    return new FontResolverInfo(face, bold, italic);
            }
            string any = m_Files.Keys.FirstOrDefault();
            return any == null ? null : new FontResolverInfo(any, bold, italic);
        }

        public byte[] GetFont(string faceName) { return File.ReadAllBytes(m_Files[faceName]); }
    }
}
