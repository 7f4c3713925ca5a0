/*
 * Keeps an editable polygon as an ordered list of points, each with a dragging flag, and builds
 * Direct2D path geometry from it for drawing. Add appends points and UpdateLastDragPoint moves the
 * one being dragged. CreateGeometry then builds a closed, filled figure and discards any
 * translated copy, so CreateGeometryWithGlobalOffsetRemoved must run again after it. InsidePolygon
 * and CalculateMinMaxExtent work on the raw points, not on the geometry. SaveXML and LoadXML
 * persist the name and points, and loading rebuilds the base geometry.
 */
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Ixmebex.Helpers;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Ixmebex.UI
{
    public class PolyPoint
    {
        public PolyPoint()
        {
            this.Point = new Point2D(0.0, 0.0);
            this.IsBeingDragged = false;
        }

        public PolyPoint(Point2D pt, bool bDragged)
        {
            this.Point = pt;
            this.IsBeingDragged = bDragged;
        }

        public Point2D Point { get; set; }
        public bool IsBeingDragged { get; set; }
    }

    public class PolyRegion
    {
        /// <summary>
        /// Points in drawing order; the last one joins back to the first.
        /// </summary>
        List<PolyPoint> m_Region = new List<PolyPoint>();
        Geometry m_Geometry;
        /// <summary>
        /// Copy of m_Geometry moved by minus the global offset. It is null until
        /// CreateGeometryWithGlobalOffsetRemoved runs, and it is cleared whenever RemoveGeometries
        /// runs.
        /// </summary>
        Geometry m_GeometryWithGlobalOffsetRemoved;

        public PolyRegion(D2DFactory d2DFactory)
        {
            this.m_D2DFactory = d2DFactory;
            this.IsHit = false;
            this.IsClosed = false;
        }

        public Geometry GeometryWithGlobalOffsetRemoved
        {
            get
            {
                return this.m_GeometryWithGlobalOffsetRemoved;
            }
        }

        /// <summary>
        /// This is the live list, so direct edits reach the geometry only after CreateGeometry runs
        /// again.
        /// </summary>
        public List<PolyPoint> Region
        {
            get { return this.m_Region; }
        }

        public bool IsHit { get; set; }
        public bool IsClosed { get; set; }
        public string Name { get; set; }

        public void Add(Point2D pt, bool bIsBeingDragged)
        {
            this.Region.Add(new PolyPoint(pt, bIsBeingDragged));
        }

        /// <summary>
        /// Searches from the end, so the latest dragged point is the one moved. Passing false ends
        /// the drag, and if no point is flagged nothing changes.
        /// </summary>
        public void UpdateLastDragPoint(Point2D pt, bool bIsBeingDragged)
        {
            for (int idx = m_Region.Count - 1; idx >= 0; --idx)
            {
                PolyPoint pp = m_Region[idx];
                if (pp.IsBeingDragged)
                {
                    pp.Point = pt;
                    pp.IsBeingDragged = bIsBeingDragged;
                    return;
                }
            }
        }

        public void CreateGeometry()
        {
            // Needs a factory and at least three points; otherwise the previous geometry and
            // IsClosed stay as they were.
            if (this.m_D2DFactory != null)
            {
                if (this.Region.Count >= 3)
                {
                    try
                    {
                        // Values narrow from double to float; the first point opens the figure and
                        // FigureEnd.Closed joins the last point back to it.
                        Point2F pt1 = new Point2F((float)this.Region[0].Point.X, (float)this.Region[0].Point.Y);
                        List<Point2F> pts = new List<Point2F>();
                        for (int idx = 1; idx < this.Region.Count; ++idx)
                        {
                            Point2F pt = new Point2F((float)this.Region[idx].Point.X, (float)this.Region[idx].Point.Y);
                            pts.Add(pt);
                        }
                        PathGeometry pathGeometry = this.m_D2DFactory.CreatePathGeometry();
                        using (var sink = pathGeometry.Open())
                        {
                            sink.BeginFigure(pt1, FigureBegin.Filled);
                            sink.AddLines(pts);
                            sink.EndFigure(FigureEnd.Closed);
                            sink.Close();
                        }
                        // Old geometries are disposed only once the new path is complete, so a
                        // failure keeps the previous ones.
                        RemoveGeometries();
                        this.m_Geometry = pathGeometry;
                        this.IsClosed = true;
                    }
                    catch (Exception ex)
                    {
                        WindowsEvent.Log(ex);
                    }
                }
            }
        }

        public void CreateGeometryWithGlobalOffsetRemoved(Point2D globalOffsetMetres)
        {
            try
            {
                if (this.m_D2DFactory != null)
                {
                    if (this.m_Geometry != null)
                    {
                        if (this.m_GeometryWithGlobalOffsetRemoved != null)
                        {
                            this.m_GeometryWithGlobalOffsetRemoved.Dispose();
                            this.m_GeometryWithGlobalOffsetRemoved = null;
                        }
                        // With offset (100, 50), a point at (120, 60) lands at (20, 10). This
                        // needs m_Geometry, so it does nothing before CreateGeometry succeeds.
                        Matrix3x2F matOffsetTranslate = Matrix3x2F.Translation((float)(-globalOffsetMetres.X), (float)(-globalOffsetMetres.Y));
                        TransformedGeometry geomNewBase = this.m_D2DFactory.CreateTransformedGeometry(m_Geometry, matOffsetTranslate);
                        this.m_GeometryWithGlobalOffsetRemoved = geomNewBase;
                    }
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void RemoveGeometries()
        {
            if (this.m_Geometry != null)
            {
                this.m_Geometry.Dispose();
                this.m_Geometry = null;
            }
            if (this.m_GeometryWithGlobalOffsetRemoved != null)
            {
                this.m_GeometryWithGlobalOffsetRemoved.Dispose();
                this.m_GeometryWithGlobalOffsetRemoved = null;
            }
        }

        public void CalculateMinMaxExtent(ref Point2D min, ref Point2D max)
        {
            // Only widens the box passed in, so several regions can share one running extent. The
            // caller seeds min high and max low, and an empty region leaves both as given.
            foreach (PolyPoint pp in this.m_Region)
            {
                if (pp.Point.X < min.X)
                {
                    min.X = pp.Point.X;
                }
                if (pp.Point.Y < min.Y)
                {
                    min.Y = pp.Point.Y;
                }
                if (pp.Point.X > max.X)
                {
                    max.X = pp.Point.X;
                }
                if (pp.Point.Y > max.Y)
                {
                    max.Y = pp.Point.Y;
                }
            }
        }

        public bool InsidePolygon(Point2D testPointMetres)
        {
            // Sums the signed angle each edge turns through as seen from the test point: about ±2π
            // when the point is enclosed and about 0 outside, so π is the cut-off. For the square
            // (0,0),(10,0),(10,10),(0,10), point (5,5) gets four π/2 turns totalling 2π, so the
            // result is true; point (20,5) totals 0, so it is false. Fewer than three points gives
            // false.
            double anglebetweenpoints = 0.0;
            int vertexcount = this.Region.Count;
            if (vertexcount > 2)
            {
                for (int i = 0; i < vertexcount; i++)
                {
                    Point2D p1 = this.Region[i].Point;
                    Point2D p2 = this.Region[((i + 1) % vertexcount)].Point;
                    double dx1 = p1.X - testPointMetres.X;
                    double dy1 = p1.Y - testPointMetres.Y;
                    double dx2 = p2.X - testPointMetres.X;
                    double dy2 = p2.Y - testPointMetres.Y;
                    anglebetweenpoints += Angle2D(dx1, dy1, dx2, dy2);
                }
                if (Math.Abs(anglebetweenpoints) < Math.PI)
                {
                    return (false);
                }
                else
                {
                    return (true);
                }
            }
            else
            {
                return (false);
            }
        }

        /// <summary>
        /// Calculate the angle of two vectors joined at the origin.
        /// </summary>
        private double Angle2D(double x1, double y1, double x2, double y2)
        {
            // The loops fold the heading difference into -π..π, so 170° to -170° counts as +20°,
            // not -340°.
            double theta1 = Math.Atan2(y1, x1);
            double theta2 = Math.Atan2(y2, x2);
            double dtheta = theta2 - theta1;
            while (dtheta > Math.PI) dtheta -= (2.0 * Math.PI);
            while (dtheta < -Math.PI) dtheta += (2.0 * Math.PI);
            return (dtheta);
        }

        public void SaveXML(ref XmlDocument doc, ref XmlElement e, String sName)
        {
            // Points are keyed by index 0, 1, 2 and so on. The element is appended to e only after
            // every write succeeds; otherwise the failure is logged and e is unchanged.
            XmlElement parentElement = doc.CreateElement(sName);
            try
            {
                XMLHelper.SaveAttribute(ref doc, ref parentElement, "Name", this.Name);
                int idx = 0;
                foreach (PolyPoint pp in this.Region)
                {
                    XMLHelper.SavePoint2D(ref doc, ref parentElement, idx.ToString(), pp.Point);
                    ++idx;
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
                    // Clearing first means a failure part way through leaves a partial region, not
                    // the old one.
                    this.RemoveGeometries();
                    this.m_Region.Clear();

                    this.Name = XMLHelper.LoadAttribute(child, "Name", "", logEventIfNotPresent);
                    int idx = 0;
                    foreach (XmlElement polyChild in child.ChildNodes)
                    {
                        PolyPoint pp = new PolyPoint();
                        // Each child is read with its position as key, matching SaveXML's index
                        // keys; a missing point becomes (0,0).
                        pp.Point = XMLHelper.LoadPoint2D(polyChild, idx.ToString(), new Point2D(0.0, 0.0), logEventIfNotPresent);
                        pp.IsBeingDragged = false;
                        this.m_Region.Add(pp);
                        ++idx;
                    }
                    // The region is marked closed even when fewer than three points leave
                    // CreateGeometry with nothing to build. The offset copy needs its own call
                    // afterwards.
                    IsClosed = true;
                    CreateGeometry();
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        private D2DFactory m_D2DFactory = null;
    }
}
