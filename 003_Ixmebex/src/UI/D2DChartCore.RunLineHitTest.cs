/*
 * Hit-tests the run-line overlay against a click and provides the drawing geometry it relies on.
 * HitTestRunLineTemplate turns each template's elements from metre offsets around a centre chart
 * object into pixels, measures the click's distance to each line segment (DistanceFromPointToLine)
 * or circle outline, and flags the chosen element and its template through IsHit. CreateArrowHead
 * builds a triangular Direct2D geometry from a tip, a unit direction and an opening angle. The two
 * beacon methods build fixed closed polygons from hard-coded point lists through m_D2DFactory.
 * Each method catches and logs its own exceptions instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ixmebex.Helpers;
using MatrixLibrary;

namespace Ixmebex.UI
{
    public sealed partial class D2DChartCore : UserControl
    {
		/// <summary>
		/// Returns the first template, in m_RunLineTemplates order, that has any element within 12
		/// pixels of the click, or null. Within that template the closest element wins, and both
		/// get IsHit set. Later templates are not examined once one hits, even if they hold a
		/// closer element. When m_bShowRunLines is false nothing is tested, no IsHit flag is
		/// cleared, and null is returned.
		/// </summary>
		private RunLineTemplate HitTestRunLineTemplate(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F clickPointPixels)
		{
			// Both results start null; an exception anywhere is logged, and whatever template has
			// been found by then is returned.
			RunLineTemplate HitRunLineTemplate = null;
			RunLineElement HitRunLineElement = null;
			try
			{
				if (m_bShowRunLines)
				{
					// Clear every IsHit flag first, so that after this call at most one template
					// and one of its elements remain flagged.
					foreach (RunLineTemplate RunLineTemplate in m_RunLineTemplates)
					{
						RunLineTemplate.IsHit = false;
						foreach (RunLineElement LLE in RunLineTemplate.Elements)
						{
							LLE.IsHit = false;
						}
					}

					//Test run line templates (line and circle elements) ---------- single click
					{
						// Best distance so far across all elements. It starts at Double.MaxValue,
						// so the first element under 12 pixels always takes it.
						double dHTRunLine = Double.MaxValue;
						foreach (RunLineTemplate RLT in m_RunLineTemplates)
						{
							// Element positions are offsets from this centre object; a template
							// whose centre UID resolves to no chart object is skipped.
							ChartObject COCentre = GetChartObject(RLT.CentreUID);
							if (COCentre != null)
							{
								Point2D vCentreDataMetres = COCentre.PrimaryPositionMetres;
								foreach (RunLineElement RLE in RLT.Elements)
								{
									if (RLE is Runline_LineElement)
									{
										Runline_LineElement RLLE = RLE as Runline_LineElement;
										// Both ends are offsets added to the centre's position in
										// metres, then mapped to pixels with the same transform,
										// so the test runs entirely in screen pixels.
										Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F vLLePt1Pixels
											= ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(vCentreDataMetres + RLLE.FromMetres);
										Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F vLLePt2Pixels
											= ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(vCentreDataMetres + RLLE.ToMetres);
										// Example: segment (0,0)-(10,0) and click (5,3) give 3
										// pixels, which is under 12 and counts as a hit.
										double dDistPixels = DistanceFromPointToLine(clickPointPixels, vLLePt1Pixels, vLLePt2Pixels);
										if (dDistPixels < 12.0 && dDistPixels < dHTRunLine)
										{
											dHTRunLine = dDistPixels;
											HitRunLineElement = RLE;
										}
									}
									else if (RLE is Runline_CircleElement)
									{
										// A circle counts as hit when the click lies near its
										// outline, not when it lies inside it.
										Runline_CircleElement RCE = RLE as Runline_CircleElement;
										Point2D vElementCentreOffsetPixels
											= ModelMetresToLogicalPixels_WithPinnedObjectTransform_NoYFlip(vCentreDataMetres + RCE.OffsetMetres);
										// The radius is scaled by m_PixelsPerMetre alone, while
										// the centre goes through the full pinned-object
										// transform.
										double CircleRadius = RCE.RadiusMetres * m_PixelsPerMetre;
										// The nearest outline point lies along the ray from the
										// circle centre through the click, at one radius. Example:
										// centre (100,100), radius 2 m at 10 px/m = 20 px, click
										// (100,130); the direction is (0,30) with length 30, the
										// outline point is (100,120), and the distance is 10,
										// which counts as a hit.
										Point2D VdirCircleToClickPix = clickPointPixels - vElementCentreOffsetPixels;
										Point2D HitPointOnCircle = vElementCentreOffsetPixels + VdirCircleToClickPix
											/ VdirCircleToClickPix.Length * CircleRadius;
										double HitToClickMag = (clickPointPixels - HitPointOnCircle).Length;
										if (HitToClickMag < 12.0 && HitToClickMag < dHTRunLine)
										{
											dHTRunLine = HitToClickMag;
											HitRunLineElement = RLE;
										}
									}
								}
								// HitRunLineElement only becomes non-null inside the current
								// template's loop, because the break below ends the search at the
								// first hit. So a non-null value here always belongs to RLT.
								if (HitRunLineElement != null)
								{
									HitRunLineTemplate = RLT;
									HitRunLineElement.IsHit = true;
									HitRunLineTemplate.IsHit = true;

									break;
								}
							}
						}
					}//------------------------------------------------------------- single click
				}
			}
			catch (Exception Ex)
			{
				WindowsEvent.Log(Ex);
			}

			return HitRunLineTemplate;
		}

		/// <summary>
		/// Returns distance from the point to a point ON the line segment; the line can have zero length
		/// </summary>
		/// <remarks>2021-05-27</remarks>
		private double DistanceFromPointToLine(Point2D testPoint, Point2D linePtA, Point2D linePtB)
		{
			// Whatever dHitMetres holds when an exception is logged is returned, which is 0 unless
			// a branch has already assigned it.
			double dHitMetres = 0;
			try
			{
				// vDist2C runs from A to B and vDist2P from A to the test point; dC and dP are
				// their lengths.
				Point2D vDist2C = linePtB - linePtA;
				double dC = vDist2C.Length;
				Point2D vDist2P = testPoint - linePtA;
				double dP = vDist2P.Length;

				// A segment shorter than 1E-6 is treated as the single point A, so the answer is
				// just the distance to A.
				if (dC < 1E-6)//it's a dot
				{
					dHitMetres = dP;
				}
				else if (dP < 1E-6)//it's at the node
				{
					// A test point within 1E-6 of A is reported as exactly 0, and no projection is
					// needed.
					dHitMetres = 0.0;
				}
				else
				{
					// Here * between two Point2D values gives a dot product. So (P·C)/(C·C) is the
					// fraction of the way from A to B where the foot of the perpendicular lies,
					// and multiplying that by C gives the projected vector. Example: A=(0,0),
					// B=(10,0), P=(5,3) gives 50/100 = 0.5, so vPonC=(5,0).
					Point2D vPonC = vDist2P * vDist2C / (vDist2C * vDist2C) * vDist2C;//2020-03-12 Finds the weights
					// The sign of this dot product shows whether the projection points toward B or
					// away from it.
					double dPonC = vPonC * vDist2C;
					// A projection at or behind A means A is the nearest point of the segment.
					// Example: P=(-2,1) gives a dot of -20, so the result is |(-2,1)| ≈ 2.24.
					if (dPonC <= 0)//no hit
					{
						return dP;
					}

					double dR = vPonC.Length;
					// A projection shorter than the segment lands between A and B, so the
					// perpendicular from the point to that foot is the distance; for (5,3) it is
					// (0,3), length 3.
					if (dR < dC)//then way line
					{
						Point2D vPerpToLine = vDist2P - vPonC;
						dHitMetres = vPerpToLine.Length;
					}
					else//linewise (final but not previous lines)
					{
						// A projection reaching B or past it makes B the nearest point. Example:
						// P=(15,3) projects to (15,0), and 15 ≥ 10, so the result is
						// |(10,0)-(15,3)| ≈ 5.83.
						Point2D vDist2B = linePtB - testPoint;
						dHitMetres = vDist2B.Length;
					}
				}
			}
			catch (Exception Ex)
			{
				WindowsEvent.Log(Ex);
			}

			return dHitMetres;
		}

		/// <summary>
		/// Creates an open triangle point pointing in the given direction with a point defined by width and length
		/// </summary>
		/// <remarks>2019-11-20</remarks>
		private Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry CreateArrowHead(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget renderTarget,
			MatrixLibrary.Matrix directionUnitVector, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F arrowPointPixels, float arrowLengthPixels, float arrowSharpnessDegrees)
		{
			// Stays null if anything below throws; the exception is logged and null is returned.
			Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry OutGeo = null;
			try
			{
				// Matrix3x2F.Rotation takes degrees, so each side of the arrow is turned half the
				// sharpness angle from the shaft, one side each way. Example: 40 degrees gives ±20
				// degrees, so the back corners sit 40 degrees apart as seen from the tip. Only the
				// 2x2 rotation part from ConvertTo2x2 is used.
				MatrixLibrary.Matrix RotM270i = ConvertTo2x2(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Matrix3x2F.Rotation(arrowSharpnessDegrees / 2f));//Rotation = to the right by degrees
				MatrixLibrary.Matrix RotP270i = ConvertTo2x2(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Matrix3x2F.Rotation(-arrowSharpnessDegrees / 2f));//Rotation = to the right by degrees

				// directionUnitVector is used as a 2x1 column, read back through [0,0] and [1,0].
				// Multiplying it by each rotation gives the two side directions.
				MatrixLibrary.Matrix iRm270i = MatrixLibrary.Matrix.Multiply(RotM270i, directionUnitVector);//transform i- 90
				MatrixLibrary.Matrix iRp270i = MatrixLibrary.Matrix.Multiply(RotP270i, directionUnitVector);//transform i+ 90

				// Each corner steps back from the tip, against a rotated direction, by
				// arrowLengthPixels. So the tip points along directionUnitVector, and each side of
				// the arrow is as long as arrowLengthPixels when the input has unit length.
				Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F vPt1 = arrowPointPixels - new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(
					(float)iRm270i[0, 0], (float)iRm270i[1, 0]) * arrowLengthPixels;
				Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F vPt2 = arrowPointPixels - new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(
					(float)iRp270i[0, 0], (float)iRp270i[1, 0]) * arrowLengthPixels;
				// The two back corners and the tip go to CreateTriangleGeometry, whose result is
				// returned unchanged.
				OutGeo = CreateTriangleGeometry(vPt1, vPt2, arrowPointPixels);
			}
			catch (Exception Ex)
			{
				WindowsEvent.Log(Ex);
			}

			return OutGeo;
		}
		/// <summary>
		/// Original 8.3 beacon symbol
		/// </summary>
		/// <remarks>2019-11-26</remarks>
		private Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry CreateCalibrating_00_BeaconGeometry()
		{
			// The points are in a local frame around the origin, with no scaling or placement
			// applied here; position and size come from whatever transform this geometry is drawn
			// with.
			Microsoft.WindowsAPICodePack.DirectX.Direct2D1.PathGeometry pGeo = null;
			try
			{
				// The start point is passed to BeginFigure, not put in lPoints, so the list
				// continues the outline from here.
				Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F vstart = new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-8.3f, 0.0f);//start TL
				var lPoints = new List<Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F> {//clockwise TL
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-8.2f , 0.8f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-8.1f , 1.6f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.9f ,2.4f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.7f ,3.0f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.3f ,3.8f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.9f ,4.5f ),
				new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.4f ,5.2f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.7f ,5.9f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.2f ,6.4f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-4.3f , 7.0f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-3.4f  ,7.5f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-2.4f , 7.9f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-1.4f , 8.1f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-0.3f , 8.3f ),//TC
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.0f ,8.3f),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.0f ,7.2f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.0f , 0.2f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-0.1f  , 0.0f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.2f , 0.0f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.2f , -0.7f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.1f , -1.5f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.8f , -2.3f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.4f , -3.2f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.9f , -4.1f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.2f , -5.0f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-4.5f ,-5.6f),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-3.5f ,-6.3f),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-2.6f ,-6.7f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-1.7f , -7.0f),
				new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-0.7f , -7.2f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F( 0.0f ,-7.2f),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.0f , -0.2f),
				new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.1f , 0.0f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.2f , 0.0f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.2f , 0.9f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.9f , 1.9f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.6f , 2.8f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.0f , 3.9f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(5.4f , 4.8f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(4.8f , 5.4f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(4.0f , 6.0f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(3.2f , 6.5f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(2.3f , 6.8f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(1.5f , 7.1f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.7f , 7.2f),//BC
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.0f , 7.2f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.0f , 8.3f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(1.3f , 8.1f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(2.3f , 7.9f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(3.2f , 7.6f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(4.2f , 7.1f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(5.0f , 6.5f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(5.8f , 5.9f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.6f , 5.0f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.1f , 4.1f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.7f , 3.1f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(8.0f , 2.0f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(8.2f , 1.0f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(8.3f , 0.2f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(8.2f , -0.9f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.9f , -2.2f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.6f , -3.2f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.1f , -4.1f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.6f , -4.9f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.1f , -5.5f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(5.4f , -6.2f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(4.7f , -6.8f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(3.9f , -7.2f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(3.2f , -7.6f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(2.4f , -7.9f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(1.7f , -8.1f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.9f , -8.2f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.0f , -8.3f),//BC
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-1.0f ,-8.2f),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-2.0f ,-8.0f),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-2.8f ,-7.8f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-3.7f ,-7.4f),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-4.5f ,-6.9f),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.1f ,-6.5f),
				new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.7f ,-5.9f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.3f ,-5.3f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.8f ,-4.7f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.3f , -3.9f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.6f  ,-3.2f),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.9f , -2.4f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-8.1f , -1.8f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-8.2f  , -1.1f)};//TL

				// The path is created from m_D2DFactory, so it belongs to that factory's
				// resources.
				pGeo = m_D2DFactory.CreatePathGeometry();
				// The sink must be used in this order: BeginFigure, AddLines, EndFigure and then
				// Close. The using block disposes the sink once the path has been written.
				using (var sink = pGeo.Open())
				{
					// Filled makes the enclosed area paintable with FillGeometry as well as
					// outlinable.
					sink.BeginFigure(vstart, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureBegin.Filled);
					sink.AddLines(lPoints);
					// Closed adds the closing segment from the last listed point back to vstart,
					// so the list does not repeat the start point.
					sink.EndFigure(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureEnd.Closed);
					sink.Close();
				}
			}
			catch (Exception Ex)
			{
				// On an exception pGeo is returned as it stands: null if creation failed,
				// otherwise a path whose sink may not have been closed.
				WindowsEvent.Log(Ex);
			}
			return pGeo;
		}

		/// <summary>
		/// Fat circle 15.2 m beacon symbol
		/// </summary>
		/// <remarks>2019-12-08</remarks>
		private Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry CreateCalibrating_45_BeaconGeometry()
		{
			// Built the same way as the other beacon shape: a fixed outline around the origin,
			// returned as a filled closed path, or null or unfinished if an exception is logged.
			Microsoft.WindowsAPICodePack.DirectX.Direct2D1.PathGeometry pGeo = null;
			try
			{
				// The outline starts here and is closed back to this point by EndFigure, so the
				// last list entry is joined to it.
				Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F vstart = new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.8f, 5.8f);//start TL
				var lPoints = new List<Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F> {//clockwise TL from -45 deg to 45 deg (lower), to 135
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.2f , 6.4f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-4.6f , 6.9f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-3.9f , 7.3f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-3.3f , 7.6f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-2.5f , 7.9f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-1.7f , 8.1f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-0.8f , 8.2f  ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.1f , 8.2f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.9f , 8.2f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(1.9f , 8.0f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(3.0f , 7.7f ),
				new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(3.9f , 7.3f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(4.8f , 6.7f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(5.6f , 6.1f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(5.8f , 5.8f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(5.1f , 5.1f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.1f , 0.1f ),//TC
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-0.1f , 0.1f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.1f, 5.1f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.6f , 4.6f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.0f , 4.0f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.5f , 3.2f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.8f , 2.3f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.1f , 1.3f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.2f , 0.1f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.2f , -0.8f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.9f , -1.9f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.6f , -3.0f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.1f , -3.8f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.6f , -4.5f),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.1f , -5.1f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-0.1f , -0.1f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.1f , -0.1f),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(5.1f, -5.1f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(5.7f , -4.5f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.3f , -3.6f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.7f, -2.7f),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.0f , -1.5f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.2f , -0.4f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.2f , 0.4f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.1f , 1.4f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.8f , 2.3f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.5f , 3.2f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.0f , 3.9f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(5.6f , 4.5f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(5.1f , 5.1f ),//BC
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(5.8f, 5.8f),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.7f , 4.8f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.2f , 4.0f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.7f , 3.1f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(8.0f , 2.1f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(8.2f , 1.0f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(8.2f , 0.0f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(8.2f , -1.2f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(8.0f , -2.1f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.6f , -3.3f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(7.1f , -4.3f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.5f , -5.1f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(6.0f , -5.7f ),
				new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(5.2f , -6.4f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(4.1f , -7.2f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(3.1f , -7.6f ), 
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(2.1f , -8.0f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(1.2f , -8.2f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(0.4f , -8.2f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-0.5f , -8.2f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-1.5f, -8.1f),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-2.3f , -7.9f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-3.1f , -7.7f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-3.8f , -7.3f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-4.5f , -6.9f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.2f , -6.4f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-5.8f , -5.8f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.5f , -5.1f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.1f, -4.3f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.5f , -3.5f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.8f , -2.6f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-8.1f , -1.7f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-8.2f , -0.9f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-8.2f , -0.1f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-8.2f , 0.7f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-8.1f , 1.4f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.9f , 2.4f ),
					new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.6f, 3.1f), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.3f , 3.9f ), new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-7.0f , 4.4f ),new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F(-6.5f , 5.0f )};

				// A fresh path geometry is made on every call; nothing here caches it.
				pGeo = m_D2DFactory.CreatePathGeometry();
				using (var sink = pGeo.Open())
				{
					// The figure is opened as filled, like the other beacon outline, so it can be
					// painted solid.
					sink.BeginFigure(vstart, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureBegin.Filled);
					sink.AddLines(lPoints);
					sink.EndFigure(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.FigureEnd.Closed);
					// Close has to run before the geometry is drawn; the using block then disposes
					// the sink.
					sink.Close();
				}
			}
			catch (Exception Ex)
			{
				// The error is only logged; callers get pGeo as it stands and must allow for null.
				WindowsEvent.Log(Ex);
			}
			return pGeo;
		}
	}
}
