/*
 * Builds Direct2D shapes for chart symbols and computes heading-based rotation matrices. The
 * shapes are a reference beacon, a mobile beacon, a crosshair, a north arrow with its letter, and
 * generic triangles, lines, polylines and curves. All of them are made through the shared
 * m_D2DFactory from fixed coordinates. Composite symbols are assembled from the small primitive
 * helpers and merged into geometry groups. Each method catches any exception, logs it through
 * WindowsEvent.Log and returns whatever it holds at that point, so callers must handle a null
 * result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Colour = System.Drawing.Color;
using U = Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Ixmebex.Helpers;

namespace Ixmebex.UI
{
	public sealed partial class D2DChartCore : UserControl
	{
		//-----
		// Create Geometries
		//-----
		private Geometry CreateReferenceBeaconGeometry()
		{
			// Starts as null so that a failure in CreatePathGeometry results in null being
			// returned after the exception is logged.
			PathGeometry geometry = null;
			try
			{
				// The outline is a single closed figure centred on the origin. It follows arcs of
				// radius about 8.3 and arcs of radius about 7.2, joined by short runs along the
				// axes. With Winding fill these paths give a ring-like beacon.
				var firstPoint = new Point2F(-8.3f, 0.0f);
				var points = new List<Point2F>()
				{
					new Point2F(-8.3f, 0.0f),
					new Point2F(-8.2f, 0.8f),
					new Point2F(-8.1f, 1.6f),
					new Point2F(-7.9f, 2.4f),
					new Point2F(-7.7f, 3.0f),
					new Point2F(-7.3f, 3.8f),
					new Point2F(-6.9f, 4.5f),
					new Point2F(-6.4f, 5.2f),
					new Point2F(-5.7f, 5.9f),
					new Point2F(-5.2f, 6.4f),
					new Point2F(-4.3f, 7.0f),
					new Point2F(-3.4f, 7.5f),
					new Point2F(-2.4f, 7.9f),
					new Point2F(-1.4f, 8.1f),
					new Point2F(-0.3f, 8.3f),

					new Point2F(0.0f, 8.3f),
					new Point2F(0.0f, 7.2f),
					new Point2F(0.0f, 0.2f),
					new Point2F(-0.1f, 0.0f),
					new Point2F(-7.2f, 0.0f),

					new Point2F(-7.2f, -0.7f),
					new Point2F(-7.1f, -1.5f),
					new Point2F(-6.8f, -2.3f),
					new Point2F(-6.4f, -3.2f),
					new Point2F(-5.9f, -4.1f),
					new Point2F(-5.2f, -5.0f),
					new Point2F(-4.5f, -5.6f),
					new Point2F(-3.5f, -6.3f),
					new Point2F(-2.6f, -6.7f),
					new Point2F(-1.7f, -7.0f),
					new Point2F(-0.7f, -7.2f),

					new Point2F(0.0f, -7.2f),
					new Point2F(0.0f, -0.2f),
					new Point2F(0.1f, 0.0f),
					new Point2F(7.2f, 0.0f),
					new Point2F(7.2f, 0.9f),
					new Point2F(6.9f, 1.9f),
					new Point2F(6.6f, 2.8f),
					new Point2F(6.0f, 3.9f),
					new Point2F(5.4f, 4.8f),
					new Point2F(4.8f, 5.4f),
					new Point2F(4.0f, 6.0f),
					new Point2F(3.2f, 6.5f),
					new Point2F(2.3f, 6.8f),
					new Point2F(1.5f, 7.1f),
					new Point2F(0.7f, 7.2f),

					new Point2F(0.0f, 7.2f),
					new Point2F(0.0f, 8.3f),
					new Point2F(1.3f, 8.1f),
					new Point2F(2.3f, 7.9f),
					new Point2F(3.2f, 7.6f),
					new Point2F(4.2f, 7.1f),
					new Point2F(5.0f, 6.5f),
					new Point2F(5.8f, 5.9f),
					new Point2F(6.6f, 5.0f),
					new Point2F(7.1f, 4.1f),
					new Point2F(7.7f, 3.1f),
					new Point2F(8.0f, 2.0f),
					new Point2F(8.2f, 1.0f),
					new Point2F(8.3f, 0.2f),
					new Point2F(8.2f, -0.9f),
					new Point2F(7.9f, -2.2f),
					new Point2F(7.6f, -3.2f),
					new Point2F(7.1f, -4.1f),
					new Point2F(6.6f, -4.9f),
					new Point2F(6.1f, -5.5f),
					new Point2F(5.4f, -6.2f),
					new Point2F(4.7f, -6.8f),
					new Point2F(3.9f, -7.2f),
					new Point2F(3.2f, -7.6f),
					new Point2F(2.4f, -7.9f),
					new Point2F(1.7f, -8.1f),
					new Point2F(0.9f, -8.2f),
					new Point2F(0.0f, -8.3f),

					new Point2F(-1.0f, -8.2f),
					new Point2F(-2.0f, -8.0f),
					new Point2F(-2.8f, -7.8f),
					new Point2F(-3.7f, -7.4f),
					new Point2F(-4.5f, -6.9f),
					new Point2F(-5.1f, -6.5f),
					new Point2F(-5.7f, -5.9f),
					new Point2F(-6.3f, -5.3f),
					new Point2F(-6.8f, -4.7f),
					new Point2F(-7.3f, -3.9f),
					new Point2F(-7.6f, -3.2f),
					new Point2F(-7.9f, -2.4f),
					new Point2F(-8.1f, -1.8f),
					new Point2F(-8.2f, -1.1f),
				};
				// A path geometry must be opened for a sink, filled, and closed before Direct2D
				// can draw it. The using block disposes the sink after Close.
				geometry = m_D2DFactory.CreatePathGeometry();
				using (var g = geometry.Open())
				{
					// FigureBegin.Filled lets the figure be filled as well as stroked.
					g.BeginFigure(firstPoint, FigureBegin.Filled);
					g.AddLines(points);
					// FigureEnd.Closed adds the final edge from the last point (-8.2, -1.1) back
					// to the start (-8.3, 0.0).
					g.EndFigure(FigureEnd.Closed);
					g.Close();
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}

			return geometry;
		}// private Geometry CreateReferenceBeaconGeometry() 

		/// <summary>
		/// Draws a four-armed arrow cross centred on the origin. Each shaft is 3 units wide (±1.5)
		/// and each arrowhead tip sits 14 units out on an axis.
		/// </summary>
		private Geometry CreateMobileBeaconGeometry()
		{
			PathGeometry geometry = null;
			try
			{
				// The path starts at the inner corner (1.5, 1.5) and runs round the right, lower,
				// left and upper arms in turn, 24 vertices in all. It ends at (1.5, 8), and
				// closing the figure returns it to the start.
				var firstPoint = new Point2F(1.5f, 1.5f);
				var points = new List<Point2F>()
				{
					new Point2F(8.0f, 1.5f),
					new Point2F(8.0f, 4.5f),
					new Point2F(14.0f, 0f),
					new Point2F(8.0f, -4.5f),
					new Point2F(8.0f, -1.5f),
					new Point2F(1.5f, -1.5f),
					new Point2F(1.5f, -8.0f),
					new Point2F(4.5f, -8.0f),
					new Point2F(0.0f, -14.0f),
					new Point2F(-4.5f, -8.0f),
					new Point2F(-1.5f, -8.0f),
					new Point2F(-1.5f, -1.5f),
					new Point2F(-8.0f, -1.5f),
					new Point2F(-8.0f, -4.5f),
					new Point2F(-14.0f, 0),
					new Point2F(-8.0f, 4.5f),
					new Point2F(-8.0f, 1.5f),
					new Point2F(-1.5f, 1.5f),
					new Point2F(-1.5f, 8),
					new Point2F(-4.5f, 8),
					new Point2F(0, 14),
					new Point2F(4.5f, 8),
					new Point2F(1.5f, 8),
				};
				geometry = m_D2DFactory.CreatePathGeometry();
				using (var g = geometry.Open())
				{
					g.BeginFigure(firstPoint, FigureBegin.Filled);
					g.AddLines(points);
					g.EndFigure(FigureEnd.Closed);
					g.Close();
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}

			return geometry;
		}// private PathGeometry CreateMobileBeaconGeometry()

		/// <summary>
		/// Returns a filled, closed triangle. The order of p1, p2 and p3 sets the winding
		/// direction, which matters when triangles are combined in a Winding group.
		/// </summary>
		private Geometry CreateTriangleGeometry(Point2F p1, Point2F p2, Point2F p3)
		{
			PathGeometry geometry = null;
			try
			{
				// Only two lines are added because EndFigure(Closed) supplies the third side from
				// p3 back to p1.
				var firstPoint = p1;
				var points = new List<Point2F>();
				points.Add(p2);
				points.Add(p3);

				geometry = m_D2DFactory.CreatePathGeometry();
				using (var g = geometry.Open())
				{
					g.BeginFigure(firstPoint, FigureBegin.Filled);
					g.AddLines(points);
					g.EndFigure(FigureEnd.Closed);
					g.Close();
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}

			return geometry;
		}// private Geometry CreateTriangleGeometry(Point2F p1, Point2F p2, Point2F p3)

		/// <summary>
		/// Makes an open three-segment path through the four points in order, meant for stroking.
		/// It is used by CreateNorthNGeometryOutline to trace a letter shape.
		/// </summary>
		private Geometry Create4PointPolyline(Point2F pt1, Point2F pt2, Point2F pt3, Point2F pt4)
		{
			PathGeometry geometry = null;
			try
			{
				var firstPoint = pt1;
				var points = new List<Point2F>();
				points.Add(pt2);
				points.Add(pt3);
				points.Add(pt4);

				geometry = m_D2DFactory.CreatePathGeometry();
				using (var g = geometry.Open())
				{
					g.BeginFigure(firstPoint, FigureBegin.Filled);
					g.AddLines(points);
					// FigureEnd.Open leaves the path unconnected from pt4 back to pt1, unlike the
					// triangle helper.
					g.EndFigure(FigureEnd.Open);
					g.Close();
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}

			return geometry;
		}// private Geometry Create4PointPolyline(Point2F pt1, Point2F pt2, Point2F pt3, Point2F pt4)

		/// <summary>
		/// Makes a single cubic Bézier curve from pt1 to pt4. pt2 and pt3 are the control points;
		/// the curve is pulled toward them but usually does not pass through them.
		/// </summary>
		private Geometry CreateBezierSegment(Point2F pt1, Point2F pt2, Point2F pt3, Point2F pt4)
		{
			PathGeometry geometry = null;
			try
			{
				var firstPoint = pt1;

				geometry = m_D2DFactory.CreatePathGeometry();
				using (var g = geometry.Open())
				{
					g.BeginFigure(firstPoint, FigureBegin.Filled);
					var segment = new BezierSegment(pt2, pt3, pt4);
					g.AddBezier(segment);

					// The figure is left open, so only the curve itself is stroked, with no chord
					// back to pt1.
					g.EndFigure(FigureEnd.Open);
					g.Close();
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}

			return geometry;
		}//private Geometry CreateBezierSegment(Point2F pt1, Point2F pt2, Point2F pt3, Point2F pt4)

		private Geometry CreateCrossHairGeometry()
		{
			Geometry geometry = null;
			try
			{
				var geometries = new List<Geometry>();

				//Draw the centre of the cross
				var crossCentre = CreateCircle(new Point2F(0f, 0f), 8);

				var verticalLine = CreateLine(new Point2F(0f, -8f), new Point2F(0f, 8f));
				var horizontalLine = CreateLine(new Point2F(-8f, 0f), new Point2F(8f, 0f));

				geometries.Add(crossCentre);
				geometries.Add(verticalLine);
				geometries.Add(horizontalLine);

				// Winding fill mode decides how overlapping children of the group are filled. The
				// lines have no area, so only the circle contributes fill.
				geometry = m_D2DFactory.CreateGeometryGroup(FillMode.Winding, geometries);

				// The child geometries are disposed once the group exists, relying on the Direct2D
				// group keeping its own references to them.
				crossCentre.Dispose();
				verticalLine.Dispose();
				horizontalLine.Dispose();
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}

			return geometry;

		}// private Geometry CreateCrossHairGeometry()

		private Geometry CreateCircle(Point2F centre, float radius)
		{
			Geometry circleGeometry = null;
			try
			{
				// The Ellipse takes the same value for both radii, so the result is a circle.
				circleGeometry = m_D2DFactory.CreateEllipseGeometry(new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Ellipse(centre, radius, radius));
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}

			return circleGeometry;

		}// private Geometry CreateCircle(Point2F centre, float radius)

		/// <summary>
		/// Produces a single straight segment. The list holds only the end point because the start
		/// point is supplied by BeginFigure.
		/// </summary>
		private Geometry CreateLine(Point2F startPoint, Point2F endPoint)
		{
			Geometry lineGeometry = null;
			try
			{
				var points = new List<Point2F>();
				points.Add(endPoint);

				lineGeometry = m_D2DFactory.CreatePathGeometry();
				using (var g = ((PathGeometry)lineGeometry).Open())
				{
					g.BeginFigure(startPoint, FigureBegin.Filled);
					g.AddLines(points);
					// The segment is left open, since closing a two-point figure would only
					// retrace it.
					g.EndFigure(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureEnd.Open);
					g.Close();
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}

			return lineGeometry;
		}

		/// <summary>
		/// Builds two mirrored triangles that share the edge from (0, 250) to (0, 90). Their outer
		/// corners are at x = ±80 (360 / 4.5) and y = 20, and the two together form the arrow
		/// outline.
		/// </summary>
		private Geometry CreateNorthSymbolGeometryOutline()
		{
			Geometry geometry = null;
			try
			{
				var symbolWidth = 250f;

				var symbolGeometry = CreateTriangleGeometry(new Point2F(0f, symbolWidth), new Point2F(-(360f / 4.5f), 20f), new Point2F(0, (360f / 4f)));
				var symbolGeometry2 = CreateTriangleGeometry(new Point2F(0f, symbolWidth), new Point2F((360f / 4.5f), 20f), new Point2F(0, (360f / 4f)));

				List<Geometry> geometryList = new List<Geometry>();
				geometryList.Add(symbolGeometry);
				geometryList.Add(symbolGeometry2);

				// Both triangles go into one group so the outline can be drawn with a single call.
				geometry = m_D2DFactory.CreateGeometryGroup(FillMode.Winding, geometryList);

				symbolGeometry.Dispose();
				symbolGeometry2.Dispose();
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}

			return geometry;
		}// private Geometry CreateNorthSymbolGeometryOutline()

		private Geometry CreateNorthNGeometryOutline()
		{
			// The path runs up the left stroke from (-25, -38) to (-25, 35), crosses diagonally to
			// (25, -35), then runs up to (25, 38). Together these form the letter N.
			Geometry geometry = Create4PointPolyline(new Point2F(-25.0f, -38f), new Point2F(-25f, 35f), new Point2F(25f, -35f), new Point2F(25f, 38f));

			return geometry;
		}// private Geometry CreateNorthNGeometryOutline()

		/// <summary>
		/// Builds only the right-hand triangle from CreateNorthSymbolGeometryOutline, with the same
		/// coordinates. Filling it shades one half of the arrow while the outline covers both
		/// halves.
		/// </summary>
		private Geometry CreateNorthSymbolGeometryFill()
		{
			var symbolWidth = 250f;

			var symbolGeometry2 = CreateTriangleGeometry(new Point2F(0f, symbolWidth), new Point2F((360f / 4.5f), 20f), new Point2F(0, (360f / 4f)));

			Geometry geometry = symbolGeometry2;

			return geometry;
		}//private U.Geometry CreateNorthSymbolGeometryFill()

		//Checks the chart orientation and returns a rotation matrix that is either
		//pointing to the top of the screen in BowUp or
		//pointing to the bottom of the screen in SternUp
		private U.Matrix3x2F CalculateChartPositiveRotationMatrix(ChartObject pinnedObject)
		{
			// Identity is the fallback when the orientation is neither BowUp nor SternUp, or when
			// reading the heading throws.
			var rotationMatrix = Matrix3x2F.Identity;
			try
			{
				if (this.ChartOrientation == ChartOrientation.BowUp)
				{
					// Rotation takes degrees. For a heading of 90, BowUp rotates by 270, which is
					// the same as turning 90 the opposite way.
					rotationMatrix = Matrix3x2F.Rotation(360f - (float)GetChartHeading());
				}
				else if (this.ChartOrientation == ChartOrientation.SternUp)
				{
					// SternUp adds a half turn. For a heading of 90 this is 180 + 270 = 450,
					// equivalent to 90.
					rotationMatrix = Matrix3x2F.Rotation(180f + (360f - (float)GetChartHeading()));
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}

			return rotationMatrix;
		}// private Matrix3x2F CalculateChartPositiveRotationMatrix(ChartObject pinnedObject)

		/// <summary>
		/// Gives the opposite-sense rotation to CalculateChartPositiveRotationMatrix. It can bring
		/// items back upright on a chart that has been rotated by the positive matrix.
		/// </summary>
		private U.Matrix3x2F CalculateChartNegativeRotationMatrix(ChartObject pinnedObject)
		{
			var rotationMatrix = Matrix3x2F.Identity;
			try
			{
				if (this.ChartOrientation == ChartOrientation.BowUp)
				{
					// For a heading of 90, BowUp gives -(360 - 90) = -270, the exact negation of
					// the positive matrix's 270.
					rotationMatrix = Matrix3x2F.Rotation(-(360f - (float)GetChartHeading()));
				}
				else if (this.ChartOrientation == ChartOrientation.SternUp)
				{
					// For a heading of 90, SternUp gives 180 - 270 = -90. This differs from the
					// positive SternUp angle of 450 (equal to 90) by a half turn plus the
					// negation.
					rotationMatrix = Matrix3x2F.Rotation(180f - (360f - (float)GetChartHeading()));
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}

			return rotationMatrix;
		}// private Matrix3x2F CalculateChartNegativeRotationMatrix(ChartObject pinnedObject)
	}
}
