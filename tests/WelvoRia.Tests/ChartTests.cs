/*
 * Tests cover separate parts of the chart library: the licence refusal of D2DChartCore and its
 * event log entry, DXF decoding and the geometry bounds built from it, round trips of typed XML
 * attributes, display-unit conversion, colour-space conversion, and matrix arithmetic. The only
 * state that crosses tests is the PUBLIC environment variable, which the licence test sets and
 * then clears.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Ixmebex.Dxf;
using Ixmebex.UI;
using MatrixLibrary;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Xunit;
using SizeF = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF;

namespace WelvoRia.Tests
{
    public class ChartTests
    {
        [Fact]
        public void ChartIsRefusedByItsLicenceCheck()
        {
            // No valid licence exists for the chart type when these tests run.
            Assert.False(LicenseManager.IsValid(typeof(D2DChartCore)));
            // 003's event log folder goes under the public folder
            string pub = Path.Combine(Path.GetTempPath(), "pub" + Guid.NewGuid().ToString("N"));
            // This is set before the chart is built and cleared right after, so no other test sees
            // the redirected folder.
            Environment.SetEnvironmentVariable("PUBLIC", pub);
            using (D2DChartCore chart = new D2DChartCore())
            {
                // The private m_Lc field is read by reflection; null means no licence object was
                // granted.
                object licence = typeof(D2DChartCore).GetField("m_Lc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart);
                Assert.Null(licence);
            }
            Environment.SetEnvironmentVariable("PUBLIC", null);
            // The refusal is written to the event log
            Assert.Contains("LicenseException", File.ReadAllText(Directory.GetFiles(pub, "log1.del", SearchOption.AllDirectories).Single()));
        }

        /// <summary>
        /// DXF text as alternating group-code and value lines: layer HULL has colour 3 and line
        /// type DASHED, block MAST holds one line from (0,0) to (1,1), and the ENTITIES section
        /// holds six entities in order.
        /// </summary>
        private const string Dxf =
            "0\nSECTION\n2\nTABLES\n0\nTABLE\n2\nLAYER\n0\nLAYER\n2\nHULL\n70\n0\n62\n3\n6\nDASHED\n0\nENDTAB\n0\nENDSEC\n" +
            "0\nSECTION\n2\nBLOCKS\n0\nBLOCK\n8\nHULL\n2\nMAST\n70\n0\n10\n0\n20\n0\n0\nLINE\n8\nHULL\n10\n0\n20\n0\n11\n1\n21\n1\n0\nENDBLK\n0\nENDSEC\n" +
            "0\nSECTION\n2\nENTITIES\n" +
            "0\nLINE\n8\nHULL\n10\n0\n20\n0\n11\n10\n21\n0\n" +
            "0\nARC\n8\nHULL\n62\n1\n10\n0\n20\n0\n40\n2\n50\n0\n51\n90\n" +
            "0\nCIRCLE\n8\nHULL\n10\n20\n20\n5\n40\n5\n" +
            "0\nLWPOLYLINE\n8\nHULL\n90\n3\n70\n1\n10\n0\n20\n0\n10\n0\n20\n12\n10\n-3\n20\n12\n" +
            "0\nTEXT\n8\nHULL\n10\n1\n20\n1\n40\n2.5\n1\nBOW\n" +
            "0\nINSERT\n8\nHULL\n2\nMAST\n10\n30\n20\n30\n41\n2\n42\n2\n" +
            "0\nENDSEC\n0\nEOF\n";

        [Fact]
        public void DxfFileDecodesIntoModelAndGeometry()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Dxf);
            // The model is decoded fully before the temp file is deleted, so the later assertions
            // do not need the file.
            DxfModel model = DxfEngine.DecodeFile(file);
            File.Delete(file);

            Assert.Equal("HULL", model.LayerContainer.Single().Name);
            // Entity order follows their order in the ENTITIES section.
            Assert.Equal(new[] { typeof(DL_LineData), typeof(DL_ArcData), typeof(DL_CircleData), typeof(DL_PolylineData), typeof(DL_TextData), typeof(DL_InsertData) },
                         model.EntityContainer.Select(en => en.GetType()));
            // BYLAYER colour and line type come from the layer; an explicit colour stays.
            Assert.Equal(3u, model.EntityContainer[0].Attributes.Color);
            Assert.Equal("DASHED", model.EntityContainer[0].Attributes.LineType);
            // The arc's own group 62 value of 1 overrides the layer colour of 3.
            Assert.Equal(1u, model.EntityContainer[1].Attributes.Color);
            Assert.Equal(3, ((DL_PolylineData)model.EntityContainer[3]).Vertices.Count);
            Assert.Equal("BOW", ((DL_TextData)model.EntityContainer[4]).Text);
            DL_InsertData insert = (DL_InsertData)model.EntityContainer[5];
            // Assert.Same shows the insert refers to the block object held in BlockContainer.
            Assert.Same(model.BlockContainer.Find("MAST"), insert.Block);
            Assert.IsType<DL_LineData>(insert.Block.EntityContainer.Single());

            RectF bounds = new DxfRender().CreateGeometry(D2DFactory.CreateFactory(D2DFactoryType.MultiThreaded), model).GetBounds();
            // Traced from the entities: the polyline vertex at x = -3 gives Left, the line at y =
            // 0 gives Top, and the insert at (30,30) scaled by 2 maps the block line's end (1,1)
            // to (32,32), giving Right and Bottom; the circle only spans 15..25 and 0..10.
            Assert.Equal(new[] { -3f, 0f, 32f, 32f }, new[] { bounds.Left, bounds.Top, bounds.Right, bounds.Bottom });
        }

        /// <summary>
        /// Private enum for the enum save and load round trip.
        /// </summary>
        private enum Kind { First, Second }

        [Fact]
        public void XmlHelperSavesAndLoadsEachAttributeKind()
        {
            XmlDocument doc = new XmlDocument();
            // The element is never added to the document; the helpers write onto the element they
            // are given.
            XmlElement e = doc.CreateElement("Chart");
            DateTime when = new DateTime(2020, 5, 6, 7, 8, 9);
            XMLHelper.SaveAttribute(ref doc, ref e, "D", 1.25);
            XMLHelper.SaveAttribute(ref doc, ref e, "B", true);
            XMLHelper.SaveAttribute(ref doc, ref e, "S", "text");
            XMLHelper.SaveAttribute(ref doc, ref e, "U16", (ushort)7);
            XMLHelper.SaveAttribute(ref doc, ref e, "U32", 8u);
            XMLHelper.SaveAttribute(ref doc, ref e, "I", -9);
            XMLHelper.SaveAttribute(ref doc, ref e, "L", 1L << 40);
            XMLHelper.SaveAttribute(ref doc, ref e, "T", when);
            XMLHelper.SaveEnumAttribute(ref doc, ref e, "E", Kind.Second);
            XMLHelper.SaveSizeF(ref doc, ref e, "Size", new SizeF(3, 4));
            XMLHelper.SavePoint2F(ref doc, ref e, "P2F", new Point2F(5, 6));
            XMLHelper.SavePoint2D(ref doc, ref e, "P2D", new Point2D(7.5, 8.5));
            XMLHelper.SaveRectF(ref doc, ref e, "R", new RectF(1, 2, 3, 4));
            XMLHelper.SaveColor(ref doc, ref e, "C", Color.FromArgb(10, 20, 30, 40));

            // Each load is typed by its default argument, which selects the overload and therefore
            // the parse used.
            Assert.Equal(1.25, XMLHelper.LoadAttribute(e, "D", 0.0));
            Assert.True(XMLHelper.LoadAttribute(e, "B", false));
            Assert.Equal("text", XMLHelper.LoadAttribute(e, "S", ""));
            Assert.Equal((ushort)7, XMLHelper.LoadAttribute(e, "U16", (ushort)0));
            Assert.Equal(8u, XMLHelper.LoadAttribute(e, "U32", 0u));
            Assert.Equal(-9, XMLHelper.LoadAttribute(e, "I", 0));
            Assert.Equal(1L << 40, XMLHelper.LoadAttribute(e, "L", 0L));
            Assert.Equal(when, XMLHelper.LoadAttribute(e, "T", DateTime.MinValue));
            Assert.Equal(Kind.Second, XMLHelper.LoadEnumAttribute(e, "E", Kind.First));
            Assert.Equal(4f, XMLHelper.LoadSizeF(e, "Size", new SizeF(), false).Height);
            Assert.Equal(6f, XMLHelper.LoadPoint2F(e, "P2F", new Point2F(), false).Y);
            Assert.Equal(8.5, XMLHelper.LoadPoint2D(e, "P2D", null, false).Y);
            Assert.Equal(4f, XMLHelper.LoadRectF(e, "R", new RectF(), false).Bottom);
            // Colours are compared as ARGB integers, because Color equality also compares naming
            // state, not just the channel values.
            Assert.Equal(Color.FromArgb(10, 20, 30, 40).ToArgb(), XMLHelper.LoadColor(e, "C", Color.Empty, false).ToArgb());
            // Missing or unreadable values give the default.
            Assert.Equal(-1, XMLHelper.LoadAttribute(e, "Missing", -1, false));
            // "S" holds "text", which is not a Kind member, so the default comes back.
            Assert.Equal(Kind.First, XMLHelper.LoadEnumAttribute(e, "S", Kind.First, false));
        }

        [Fact]
        public void ChartUnitsConvertAndName()
        {
            // The internal unit is metres: 2 / 0.3048 = 6.56168 ft, compared to 4 places as
            // 6.5617.
            Assert.Equal(6.5617, ChartUnits.ConvertInternalToDisplayValue(Unit.DistanceInternationalFeet, 2), 4);
            // 2 m is 2000 mm.
            Assert.Equal(2000, ChartUnits.ConvertInternalToDisplayValue(Unit.DistanceMilliMetres, 2));
            // A US survey foot is exactly 1200/3937 m, so one displayed foot converts to that
            // value, checked to 12 places.
            Assert.Equal(1200.0 / 3937.0, ChartUnits.ConvertDisplayToInternalValue(Unit.DistanceUSSurveyFeet, 1), 12);
            // LatLong values pass through unchanged in both directions.
            Assert.Equal(5, ChartUnits.ConvertDisplayToInternalValue(Unit.LatLong, 5));
            Assert.Equal("mm", ChartUnits.GetSpecificDisplayUnitAsString(Unit.DistanceMilliMetres));
        }

        [Fact]
        public void ColourSpacesConvert()
        {
            // Pure red has hue 0, full saturation and luminance 0.5.
            HSL hsl = ColorSpace.RGBtoHSL(Color.FromArgb(255, 0, 0));
            Assert.Equal(new HSL(0, 1, 0.5), hsl);
            // Converting (0,128,255) to HSL and back must return the same integer channels.
            Assert.Equal(new RGB(0, 128, 255), ColorSpace.HSLtoRGB(ColorSpace.RGBtoHSL(Color.FromArgb(0, 128, 255))));
            // White gives luma 1.0, so Y is on a 0..1 scale.
            Assert.Equal(1.0, ColorSpace.RGBtoYUV(Color.White).Y, 6);
            // Brightening raises the HSL luminance and keeps alpha.
            Assert.Equal(Color.FromArgb(128, 255, 128, 128).ToArgb(), Utilities.GetBrightenedColor(Color.FromArgb(128, 255, 0, 0), 0.25).ToArgb());
        }

        [Fact]
        public void MatrixMultipliesAndInverts()
        {
            // The determinant is 2·1 - 1·1 = 1, so the inverse is [[1,-1],[-1,2]] and inv[0,1] is
            // -1.
            Matrix m = new Matrix(new double[,] { { 2, 1 }, { 1, 1 } });
            Matrix inv = Matrix.Inverse(m);
            // m times its inverse should be the identity; one diagonal and one off-diagonal entry
            // are checked to 12 places.
            Matrix product = Matrix.Multiply(m, inv);
            Assert.Equal(1.0, product[0, 0], 12);
            Assert.Equal(0.0, product[0, 1], 12);
            Assert.Equal(-1.0, inv[0, 1], 12);
            // The rows are proportional, so the determinant is 0 and inversion throws an
            // ApplicationException or a subtype of it.
            Assert.ThrowsAny<ApplicationException>(() => Matrix.Inverse(new Matrix(new double[,] { { 1, 2 }, { 2, 4 } })));
            // A 2x3 matrix times a 2x3 matrix has inner sizes 3 and 2, which do not match.
            Assert.ThrowsAny<ApplicationException>(() => Matrix.Multiply(new Matrix(2, 3), new Matrix(2, 3)));
        }
    }
}
