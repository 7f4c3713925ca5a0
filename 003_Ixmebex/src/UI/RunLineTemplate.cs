/*
 * Builds and stores run-line patterns drawn around a centre chart object, as a list of line and
 * circle elements whose coordinates are relative to that object's position.
 * UpdateTemplateParameters regenerates the list from the centre position, the outer drag point,
 * the pattern type, the line spacing and the line count. The drag point sets the size, as its
 * distance from the centre, and the orientation, as the direction toward it. GetExtent adds the
 * centre position back to give a bounding box in chart metres. SaveXML writes the settings and the
 * generated elements, and LoadXML restores those elements as saved without regenerating them.
 */
namespace Ixmebex.UI
{
    using Ixmebex.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Base for one drawable piece of a template. GetExtent reports an axis-aligned box in the same
    /// centre-relative metres the element is stored in. New elements start active and not dotted.
    /// </summary>
    internal abstract class RunLineElement
    {
        public RunLineElement()
        {
            this.IsActive = true;
            this.IsDotted = false;
        }

        public bool IsActive { get; set; }
        public bool IsDotted { get; set; }
        public bool IsHit { get; set; }

        public abstract void GetExtent(out Point2D rleMin, out Point2D rleMax);
    }

    internal class Runline_LineElement : RunLineElement
    {
        public Runline_LineElement()
        {
        }

        public Runline_LineElement(Point2D from, Point2D to)
        {
            this.FromMetres = from;
            this.ToMetres = to;
        }

        public Point2D FromMetres { get; set; }
        public Point2D ToMetres { get; set; }

        public override void GetExtent(out Point2D rleMin, out Point2D rleMax)
        {
            // Box of the two endpoints: from (3,-2) to (-1,4) gives min (-1,-2) and max (3,4).
            double xmin = (FromMetres.X < ToMetres.X) ? FromMetres.X : ToMetres.X;
            double ymin = (FromMetres.Y < ToMetres.Y) ? FromMetres.Y : ToMetres.Y;
            double xmax = (FromMetres.X > ToMetres.X) ? FromMetres.X : ToMetres.X;
            double ymax = (FromMetres.Y > ToMetres.Y) ? FromMetres.Y : ToMetres.Y;
            rleMin = new Point2D(xmin, ymin);
            rleMax = new Point2D(xmax, ymax);
        }
    }

    internal class Runline_CircleElement : RunLineElement
    {
        public Runline_CircleElement()
        {
        }

        public Runline_CircleElement(Point2D ptCentre, double radius)
        {
            this.OffsetMetres = ptCentre;
            this.RadiusMetres = radius;
            this.UseFill = false;
        }

        /// <summary>
        /// Circle centre, relative to the template centre rather than absolute.
        /// </summary>
        public Point2D OffsetMetres { get; set; }
        public double RadiusMetres { get; set; }
        public bool UseFill { get; set; }

        public override void GetExtent(out Point2D rleMin, out Point2D rleMax)
        {
            // Square enclosing the circle: centre (2,0) with radius 5 gives min (-3,-5) and max
            // (7,5).
            double xmin = OffsetMetres.X - RadiusMetres;
            double ymin = OffsetMetres.Y - RadiusMetres;
            double xmax = OffsetMetres.X + RadiusMetres;
            double ymax = OffsetMetres.Y + RadiusMetres;
            rleMin = new Point2D(xmin, ymin);
            rleMax = new Point2D(xmax, ymax);
        }
    }

    internal class RunLineTemplate
    {
        private List<RunLineElement> m_Elements = new List<RunLineElement>();

        /// <summary>
        /// Distance between paired lines. It is 0 after the parameterless constructor, and
        /// LoadXML's fallback is 20.
        /// </summary>
        private double LineSpacingMetres;

        /// <summary>
        /// Number of lawnmower lines. It is 1 after the parameterless constructor, and LoadXML's
        /// fallback is 12.
        /// </summary>
        private int MowLineCount = 1;

        public RunLineTemplate()
        {
            this.CentreUID = -1;
            this.OuterDragPointUID = -1;
            this.OuterDragPointMetres = new Point2D(1.0, 1.0);
            this.IsHit = false;
            this.Type = RunLineType.None;
        }

        public RunLineTemplate(
            long centreUID,
            long outerDragUID,
            Point2D outerDragMetres,
            RunLineType type,
            double lineSpacingMetres,
            int mowlineCount)
        {
            this.CentreUID = centreUID;
            this.OuterDragPointUID = outerDragUID;
            this.OuterDragPointMetres = outerDragMetres;
            this.Type = type;
            this.IsHit = false;

            this.LineSpacingMetres = lineSpacingMetres;
            this.MowLineCount = mowlineCount;
        }

        public long CentreUID { get; set; }
        public long OuterDragPointUID { get; set; }
        /// <summary>
        /// Its distance from the centre sets the pattern radius and its direction sets the
        /// orientation. SaveXML does not write it.
        /// </summary>
        public Point2D OuterDragPointMetres { get; set; }
        public bool IsHit { get; set; }

        public RunLineType Type { get; set; }

        public List<RunLineElement> Elements
        {
            get { return this.m_Elements; }
        }

        public void GetExtent(D2DChartCore chartCore, out Point2D ptMin, out Point2D ptMax)
        {
            // Starts from an inverted box, with min at Double.MaxValue and max at Double.MinValue,
            // so the first element replaces every bound. If the centre object is missing or there
            // are no elements, the inverted box is returned as is, with min above max.
            ptMin = new Point2D(Double.MaxValue, Double.MaxValue);
            ptMax = new Point2D(Double.MinValue, Double.MinValue);
            try
            {
                ChartObject centreObj = chartCore.GetChartObject(CentreUID);
                if (centreObj != null)
                {
                    Point2D ptMetres = centreObj.PrimaryPositionMetres;
                    foreach (RunLineElement rle in m_Elements)
                    {
                        Point2D rleMin, rleMax;
                        rle.GetExtent(out rleMin, out rleMax);
                        // Elements are stored relative to the centre, so adding its position moves
                        // each box into chart metres: a box (-5,-5)..(5,5) around a centre at
                        // (100,200) becomes (95,195)..(105,205).
                        rleMin = ptMetres + rleMin;
                        rleMax = ptMetres + rleMax;
                        if (rleMin.X < ptMin.X)
                        {
                            ptMin.X = rleMin.X;
                        }
                        if (rleMin.Y < ptMin.Y)
                        {
                            ptMin.Y = rleMin.Y;
                        }
                        if (rleMax.X > ptMax.X)
                        {
                            ptMax.X = rleMax.X;
                        }
                        if (rleMax.Y > ptMax.Y)
                        {
                            ptMax.Y = rleMax.Y;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void UpdateTemplateParameters(D2DChartCore chartCore)
        {
            try
            {
                // The list is cleared before anything else, so when the centre object is missing
                // the null position read throws, the exception is logged, and the list stays
                // empty. A Type without a case, such as None, also leaves it empty.
                this.m_Elements.Clear();
                ChartObject centreObj = chartCore.GetChartObject(CentreUID);
                Point2D centrePos = centreObj.PrimaryPositionMetres;
                // Vector from the centre to the drag point. Its length is the radius, and in the
                // line cases its direction is the local x axis.
                Point2D positionFromCentreMetres = OuterDragPointMetres - centrePos;
                double radiusMetres = positionFromCentreMetres.Length;
                switch (this.Type)
                {
                    case RunLineType.Circle:
                        {
                            // The outer circle sits at the drag distance and the inner circle half
                            // a spacing inside it, floored at 4 and 1. With radius 10 and spacing
                            // 20 the inner radius 0 is raised to 1; with radius 3 the outer one
                            // becomes 4.
                            double radius1 = radiusMetres;
                            double radius2 = radiusMetres - (this.LineSpacingMetres / 2.0);
                            if (radius1 < 4.0)
                            {
                                radius1 = 4.0;
                            }
                            if (radius2 < 1.0)
                            {
                                radius2 = 1.0;
                            }
                            Runline_CircleElement circle1 = new Runline_CircleElement(new Point2D(0.0, 0.0), radius1);
                            Runline_CircleElement circle2 = new Runline_CircleElement(new Point2D(0.0, 0.0), radius2);
                            m_Elements.Add(circle1);
                            m_Elements.Add(circle2);
                        }
                        break;
                    case RunLineType.TramLines:
                        {
                            Point2D unitXDirection = positionFromCentreMetres / radiusMetres;
                            // unitYDirection is unitXDirection turned a quarter turn
                            // anticlockwise, forming a local frame: for drag direction (1,0) it is
                            // (0,1).
                            Point2D unitYDirection = new Point2D(-unitXDirection.Y, unitXDirection.X);
                            double halfLineSpacingMetres = 0.5 * this.LineSpacingMetres;
                            // Two lines span the full diameter along the local x axis, offset half
                            // a spacing to each side. With the drag point at (10,0) from the
                            // centre and spacing 4, they run (-10,2) to (10,2) and (-10,-2) to
                            // (10,-2).
                            Point2D vehLinePoint1 = new Point2D(0.0, 0.0) + unitXDirection * radiusMetres;
                            Point2D vehLinePoint2 = new Point2D(0.0, 0.0) - unitXDirection * radiusMetres;
                            Point2D vehLineTo1 = vehLinePoint1 + unitYDirection * halfLineSpacingMetres;
                            Point2D vehLineFrom1 = vehLinePoint1 - unitYDirection * halfLineSpacingMetres;
                            Point2D vehLineTo2 = vehLinePoint2 + unitYDirection * halfLineSpacingMetres;
                            Point2D vehLineFrom2 = vehLinePoint2 - unitYDirection * halfLineSpacingMetres;
                            Runline_LineElement line1 = new Runline_LineElement(vehLineTo2, vehLineTo1);
                            Runline_LineElement line2 = new Runline_LineElement(vehLineFrom2, vehLineFrom1);
                            m_Elements.Add(line1);
                            m_Elements.Add(line2);
                            // The same pair turned onto the local y axis, running (2,-10) to
                            // (2,10) and (-2,-10) to (-2,10) for those numbers, so the two pairs
                            // cross.
                            Point2D transLinePoint1 = new Point2D(0.0, 0.0) + unitYDirection * radiusMetres;
                            Point2D transLinePoint2 = new Point2D(0.0, 0.0) - unitYDirection * radiusMetres;
                            Point2D transLineTo1 = transLinePoint1 + unitXDirection * halfLineSpacingMetres;
                            Point2D transLineFrom1 = transLinePoint1 - unitXDirection * halfLineSpacingMetres;
                            Point2D transLineTo2 = transLinePoint2 + unitXDirection * halfLineSpacingMetres;
                            Point2D transLineFrom2 = transLinePoint2 - unitXDirection * halfLineSpacingMetres;
                            Runline_LineElement line3 = new Runline_LineElement(transLineTo2, transLineTo1);
                            Runline_LineElement line4 = new Runline_LineElement(transLineFrom2, transLineFrom1);
                            m_Elements.Add(line3);
                            m_Elements.Add(line4);
                        }
                        break;
                    case RunLineType.LawnMower:
                        {
                            Point2D unitXDirection = positionFromCentreMetres / radiusMetres;
                            Point2D unitYDirection = new Point2D(-unitXDirection.Y, unitXDirection.X);
                            double lineSpacing = this.LineSpacingMetres;
                            double halfLineSpacing = 0.50 * lineSpacing;
                            // An odd count puts a line on the centre axis and spaces the rest a
                            // full spacing apart. An even count has no centre line and starts half
                            // a spacing out.
                            int halfCount = this.MowLineCount / 2;
                            bool isOdd = (((this.MowLineCount & 1) != 0) ? true : false);

                            Point2D xPoint1 = new Point2D(0.0, 0.0) + unitXDirection * radiusMetres;
                            Point2D xPoint2 = new Point2D(0.0, 0.0) - unitXDirection * radiusMetres;

                            if (isOdd)
                            {
                                // Each pass adds one full-diameter line at +i spacings and one at
                                // -i spacings; at i = 0 both fall on the centre axis. For count 3,
                                // halfCount is 1, so passes 0 and 1 give offsets 0, 0, +s and -s,
                                // and xline adds the centre line again: five elements over three
                                // positions.
                                for (int i = 0; i <= halfCount; ++i)
                                {
                                    Point2D xto = xPoint1 + unitYDirection * (i * lineSpacing);
                                    Point2D xfrom = xPoint2 - unitYDirection * (i * lineSpacing);
                                    Point2D xto2 = xPoint2 + unitYDirection * (i * lineSpacing);
                                    Point2D xfrom2 = xPoint1 - unitYDirection * (i * lineSpacing);

                                    Runline_LineElement linetemp1 = new Runline_LineElement(xto2, xto);
                                    Runline_LineElement linetemp2 = new Runline_LineElement(xfrom, xfrom2);
                                    m_Elements.Add(linetemp1);
                                    m_Elements.Add(linetemp2);
                                }
                                Runline_LineElement xline = new Runline_LineElement(xPoint1, xPoint2);
                                m_Elements.Add(xline);
                            }
                            else
                            {
                                // Offsets are ±(s/2 + i·s): count 4 with spacing 10 gives lines at
                                // ±5 and ±15, four elements in all, while a count of 0 adds none.
                                for (int i = 0; i < halfCount; ++i)
                                {
                                    Point2D xto = xPoint1 + unitYDirection * (halfLineSpacing + i * lineSpacing);
                                    Point2D xfrom = xPoint2 - unitYDirection * (halfLineSpacing + i * lineSpacing);
                                    Point2D xto2 = xPoint2 + unitYDirection * (halfLineSpacing + i * lineSpacing);
                                    Point2D xfrom2 = xPoint1 - unitYDirection * (halfLineSpacing + i * lineSpacing);

                                    Runline_LineElement linetemp1 = new Runline_LineElement(xto2, xto);
                                    Runline_LineElement linetemp2 = new Runline_LineElement(xfrom, xfrom2);
                                    m_Elements.Add(linetemp1);
                                    m_Elements.Add(linetemp2);
                                }
                            }
                        }
                        break;
                    case RunLineType.Cardinal:
                        {
                            Point2D unitXDirection = positionFromCentreMetres / radiusMetres;
                            Point2D unitYDirection = new Point2D(-unitXDirection.Y, unitXDirection.X);
                            // The diameters along both local axes and the circle through their
                            // ends are dotted. A solid circle of half the spacing marks each of
                            // the four ends.
                            Point2D xPoint1 = new Point2D(0.0, 0.0) + unitXDirection * radiusMetres;
                            Point2D xPoint2 = new Point2D(0.0, 0.0) - unitXDirection * radiusMetres;
                            Runline_LineElement xline = new Runline_LineElement(xPoint1, xPoint2);
                            xline.IsDotted = true;
                            m_Elements.Add(xline);
                            Point2D yPoint1 = new Point2D(0.0, 0.0) + unitYDirection * radiusMetres;
                            Point2D yPoint2 = new Point2D(0.0, 0.0) - unitYDirection * radiusMetres;
                            Runline_LineElement yline = new Runline_LineElement(yPoint1, yPoint2);
                            yline.IsDotted = true;
                            m_Elements.Add(yline);
                            Runline_CircleElement circleExtent = new Runline_CircleElement(new Point2D(0.0, 0.0), radiusMetres);
                            circleExtent.IsDotted = true;
                            circleExtent.UseFill = false;
                            m_Elements.Add(circleExtent);

                            // With spacing 20, each end marker has radius 10.
                            Runline_CircleElement circle0 = new Runline_CircleElement(xPoint1, LineSpacingMetres / 2.0);
                            circle0.IsDotted = false;
                            circle0.UseFill = false;
                            m_Elements.Add(circle0);

                            Runline_CircleElement circle1 = new Runline_CircleElement(xPoint2, LineSpacingMetres / 2.0);
                            circle1.IsDotted = false;
                            circle1.UseFill = false;
                            m_Elements.Add(circle1);

                            Runline_CircleElement circle2 = new Runline_CircleElement(yPoint1, LineSpacingMetres / 2.0);
                            circle2.IsDotted = false;
                            circle2.UseFill = false;
                            m_Elements.Add(circle2);

                            Runline_CircleElement circle3 = new Runline_CircleElement(yPoint2, LineSpacingMetres / 2.0);
                            circle3.IsDotted = false;
                            circle3.UseFill = false;
                            m_Elements.Add(circle3);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void SaveXML(ref XmlDocument doc, ref XmlElement e, String sName)
        {
            // Writes Type, CentreUID, spacing and count as attributes and each element as a Circle
            // or Line child. OuterDragPointUID, OuterDragPointMetres and IsHit are not written,
            // and elements of any other subclass are skipped. The parent is appended to e only
            // after everything is written.
            XmlElement parentElement = doc.CreateElement(sName);
            try
            {

                XMLHelper.SaveEnumAttribute<RunLineType>(ref doc, ref parentElement, "Type", this.Type);
                XMLHelper.SaveAttribute(ref doc, ref parentElement, "CentreUID", this.CentreUID);
                XMLHelper.SaveAttribute(ref doc, ref parentElement, "LineSpacingMetres", this.LineSpacingMetres);
                XMLHelper.SaveAttribute(ref doc, ref parentElement, "MowLineCount", this.MowLineCount);
                foreach (RunLineElement rle in this.m_Elements)
                {
                    // Both casts are tried; as yields null for the other subclass, so at most one
                    // branch runs per element.
                    Runline_CircleElement circleElement = rle as Runline_CircleElement;
                    Runline_LineElement lineElement = rle as Runline_LineElement;
                    if (circleElement != null)
                    {
                        XmlElement circleChild = doc.CreateElement("Circle");
                        parentElement.AppendChild(circleChild);
                        XMLHelper.SaveAttribute(ref doc, ref circleChild, "IsActive", circleElement.IsActive);
                        XMLHelper.SaveAttribute(ref doc, ref circleChild, "IsDotted", circleElement.IsDotted);
                        XMLHelper.SavePoint2D(ref doc, ref circleChild, "OffsetMetres", circleElement.OffsetMetres);
                        XMLHelper.SaveAttribute(ref doc, ref circleChild, "RadiusMetres", circleElement.RadiusMetres);
                        XMLHelper.SaveAttribute(ref doc, ref circleChild, "UseFill", circleElement.UseFill);
                    }
                    else if (lineElement != null)
                    {
                        XmlElement lineChild = doc.CreateElement("Line");
                        parentElement.AppendChild(lineChild);
                        XMLHelper.SaveAttribute(ref doc, ref lineChild, "IsActive", lineElement.IsActive);
                        XMLHelper.SaveAttribute(ref doc, ref lineChild, "IsDotted", lineElement.IsDotted);
                        XMLHelper.SavePoint2D(ref doc, ref lineChild, "FromMetres", lineElement.FromMetres);
                        XMLHelper.SavePoint2D(ref doc, ref lineChild, "ToMetres", lineElement.ToMetres);
                    }
                }
                e.AppendChild(parentElement);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void LoadXML(XmlElement child, bool logEventIfNotPresent)
        {
            try
            {
                if (child != null)
                {
                    // Missing attributes fall back to None, -1, 20 and 12.
                    this.Type = XMLHelper.LoadEnumAttribute<RunLineType>(child, "Type", RunLineType.None, logEventIfNotPresent);
                    this.CentreUID = XMLHelper.LoadAttribute(child, "CentreUID", -1L, logEventIfNotPresent);
                    this.LineSpacingMetres = XMLHelper.LoadAttribute(child, "LineSpacingMetres", 20.0, logEventIfNotPresent);
                    this.MowLineCount = XMLHelper.LoadAttribute(child, "MowLineCount", 12, logEventIfNotPresent);
                    // Elements are read back exactly as saved rather than regenerated, so they
                    // show the stored shapes until UpdateTemplateParameters is next called. Child
                    // names other than Circle and Line are ignored.
                    this.m_Elements.Clear();
                    foreach (XmlElement soqChild in child.ChildNodes)
                    {
                        if (soqChild.Name == "Circle")
                        {
                            Runline_CircleElement circleElement = new Runline_CircleElement();
                            // A missing IsActive reads as false here, while newly constructed
                            // elements start as true.
                            circleElement.IsActive = XMLHelper.LoadAttribute(soqChild, "IsActive", false, logEventIfNotPresent);
                            circleElement.IsDotted = XMLHelper.LoadAttribute(soqChild, "IsDotted", false, logEventIfNotPresent);
                            circleElement.OffsetMetres = XMLHelper.LoadPoint2D(soqChild, "OffsetMetres", new Point2D(0.0, 0.0), logEventIfNotPresent);
                            circleElement.RadiusMetres = XMLHelper.LoadAttribute(soqChild, "RadiusMetres", 1.0, logEventIfNotPresent);
                            circleElement.UseFill = XMLHelper.LoadAttribute(soqChild, "UseFill", false, logEventIfNotPresent);
                            this.m_Elements.Add(circleElement);
                        }
                        else if (soqChild.Name == "Line")
                        {
                            Runline_LineElement lineElement = new Runline_LineElement();
                            lineElement.IsActive = XMLHelper.LoadAttribute(soqChild, "IsActive", false, logEventIfNotPresent);
                            lineElement.IsDotted = XMLHelper.LoadAttribute(soqChild, "IsDotted", false, logEventIfNotPresent);
                            lineElement.FromMetres = XMLHelper.LoadPoint2D(soqChild, "FromMetres", new Point2D(0.0, 0.0), logEventIfNotPresent);
                            // A missing end point falls back to (1,1), so a line with neither
                            // point saved runs from (0,0) to (1,1).
                            lineElement.ToMetres = XMLHelper.LoadPoint2D(soqChild, "ToMetres", new Point2D(1.0, 1.0), logEventIfNotPresent);
                            this.m_Elements.Add(lineElement);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }
    }
}
