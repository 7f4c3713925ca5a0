/*
 * Builds the Direct2D transforms and draws the chart's non-object layers: straight and curved path
 * segments with arrowheads, the DXF vector backdrop, the background bitmap hookup and the
 * position-history trails of moving objects. The three matrix builders share one pattern: turn the
 * chart about the pinned object's pixel position with the negative chart rotation, then shift that
 * object onto the pan point or the centre point. They differ only in what is applied to a shape
 * before that pattern. All of them read the same chart state: pinned object, panning flag, pan and
 * centre positions, pixels per metre and the quality flag. Each rendering method catches and logs
 * its own exceptions, so one failed element returns early without ending the caller's frame.
 */
using System;
using System.IO;

using System.Drawing;
using System.Windows.Forms;

using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;

using MatrixLibrary;

using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using Ixmebex.Dxf;
using Ixmebex.Helpers;
using ColorF = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.ColorF;
using Point = System.Drawing.Point;
using Point2F = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Point2F;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RectF;

namespace Ixmebex.UI
{
   public sealed partial class D2DChartCore : UserControl
   {
      #region Rotation and Panning Matrix Calculations

      /// <summary>
      /// Gives the whole-chart view transform. It moves the pinned object to the origin, rotates by
      /// the negative chart rotation, moves it back, then slides it onto the pan or centre point;
      /// Direct2D matrices use row vectors, so the product applies left to right. With no pinned
      /// object, or if any step throws, the identity is returned.
      /// </summary>
      private Matrix3x2F CalculateChartPinnedObjectRotationAndPanMatrix()
      {
         // Stays identity unless the final product is assigned, so a failure anywhere leaves the
         // chart untransformed rather than half transformed.
         Matrix3x2F matFinal = Matrix3x2F.Identity;

         try
         {
            ChartObject co = GetPinnedChartObject();
            if (co != null)
            {
               // Logical pixels without a Y flip, the same space used for the pan and centre
               // positions subtracted below.
               Point2F posPixels = ModelMetresToLogicalPixels_NoYFlip(co.PrimaryPositionMetres);

               // Calculate rotation
               Matrix3x2F matA = Matrix3x2F.Translation(-posPixels.X, -posPixels.Y);
               Matrix3x2F matB = CalculateChartNegativeRotationMatrix(co);
               Matrix3x2F matC = Matrix3x2F.Translation(posPixels.X, posPixels.Y);

               // Now calculate panning step by step
               Point2F diff;
               // With panning on, the pinned object follows the user's pan point; otherwise it is
               // held at the control's centre point.
               if (m_bAllowPanning)
               {
                  diff = m_PanPositionPixels - posPixels;
               }
               else
               {
                  diff = m_CentrePositionPixels - posPixels;
               }
               // Example: pinned object at (100, 50) px and centre at (400, 300) gives diff (300,
               // 250). The rotation about (100, 50) leaves that point fixed, so the object is
               // drawn at (400, 300).
               Matrix3x2F matD = Matrix3x2F.Translation(diff.X, diff.Y);

               // Concatenate them together
               matFinal = matA * matB * matC * matD;
            }
            else
            {
               matFinal = Matrix3x2F.Identity;
            }
         }
         catch(Exception e)
         {
            WindowsEvent.Log(e);
         }

         return matFinal;
      }


      /// <summary>
      /// Convenience overload that converts a model position in metres to unflipped pixels before
      /// building the same matrix.
      /// </summary>
      private Matrix3x2F CalculateRotationCorrectionMatrix(Point2D positionMetres)
      {
         Point2F posPixels = ModelMetresToLogicalPixels_NoYFlip(positionMetres);
         return CalculateRotationCorrectionMatrix(posPixels);
      }

      /// <summary>
      /// Places a shape drawn about its own origin at positionPixels inside the rotated, panned
      /// chart. Unlike the grid variant, it first applies the positive chart rotation about the
      /// shape's local origin. So if the positive and negative rotation matrices are inverses, the
      /// shape keeps its screen orientation while its position still follows the chart.
      /// </summary>
      private Matrix3x2F CalculateRotationCorrectionMatrix(Point2F positionPixels)
      {
         Matrix3x2F matFinal = Matrix3x2F.Identity;

         try
         {
            // Matrix #1 is a translation taking us to the position we are interested in
            Matrix3x2F mat1 = Matrix3x2F.Translation(positionPixels.X, positionPixels.Y);

            // Matrix #2 is the object's "heading", ie the rotation matrix - expanded out to more individual atomic steps
            ChartObject co = GetPinnedChartObject();
            if (co != null)
            {
               Point2F posPixels = ModelMetresToLogicalPixels_NoYFlip(co.PrimaryPositionMetres);

               // Order matters: the positive rotation must come before the translation to the
               // position, so it turns the shape about its own origin and not about the chart
               // origin.
               Matrix3x2F matA = CalculateChartPositiveRotationMatrix(co);
               Matrix3x2F matB = Matrix3x2F.Translation(-posPixels.X, -posPixels.Y);
               Matrix3x2F matC = CalculateChartNegativeRotationMatrix(co);
               Matrix3x2F matD = Matrix3x2F.Translation(posPixels.X, posPixels.Y);

               // Now calculate panning step by step
               Point2F diff;
               if (m_bAllowPanning)
               {
                  diff = m_PanPositionPixels - posPixels;
               }
               else
               {
                  diff = m_CentrePositionPixels - posPixels;
               }

               // From here on the steps repeat the whole-chart transform, so the shape's position
               // lands exactly where chart content at that point is drawn.
               Matrix3x2F matE = Matrix3x2F.Translation(diff.X, diff.Y);

               // Concatenate step #1 & #2
               matFinal = matA * mat1 * matB * matC * matD * matE;
            }
            else
            {
               // With nothing pinned the chart is neither rotated nor panned this way, so only the
               // move to the position is needed.
               matFinal = mat1;
            }
         }
         catch(Exception e)
         {
            WindowsEvent.Log(e);
         }

         return matFinal;
      }

      private Matrix3x2F CalculateGridRotationCorrectionMatrix(Point2D positionMetres)
      {
         Point2F posPixels = ModelMetresToLogicalPixels_NoYFlip(positionMetres);
         return CalculateGridRotationCorrectionMatrix(posPixels);
      }

      /// <summary>
      /// Same as the rotation correction variant but without the leading positive rotation. A shape
      /// drawn about its origin is moved to the position and then turns with the chart, which suits
      /// grid elements that must stay aligned to the rotated model axes.
      /// </summary>
      private Matrix3x2F CalculateGridRotationCorrectionMatrix(Point2F positionPixels)
      {
         Matrix3x2F matFinal = Matrix3x2F.Identity;

         try
         {
            // Matrix #1 is a translation taking us to the position we are interested in
            Matrix3x2F mat1 = Matrix3x2F.Translation(positionPixels.X, positionPixels.Y);

            // Matrix #2 is the object's "heading", ie the rotation matrix - expanded out to more individual atomic steps
            ChartObject co = GetPinnedChartObject();
            if (co != null)
            {
               Point2F posPixels = ModelMetresToLogicalPixels_NoYFlip(co.PrimaryPositionMetres);

               Matrix3x2F matA = Matrix3x2F.Translation(-posPixels.X, -posPixels.Y);
               Matrix3x2F matB = CalculateChartNegativeRotationMatrix(co);
               Matrix3x2F matC = Matrix3x2F.Translation(posPixels.X, posPixels.Y);

               // Now calculate panning step by step
               Point2F diff;
               if (m_bAllowPanning)
               {
                  diff = m_PanPositionPixels - posPixels;
               }
               else
               {
                  diff = m_CentrePositionPixels - posPixels;
               }

               // Here mat1 is first in the product, so the chart rotation acts on the already
               // positioned shape.
               Matrix3x2F matD = Matrix3x2F.Translation(diff.X, diff.Y);

               // Concatenate step #1 & #2
               matFinal = mat1 * matA * matB * matC * matD;
            }
            else
            {
               matFinal = mat1;
            }
         }
         catch(Exception e)
         {
            WindowsEvent.Log(e);
         }
         return matFinal;
      }

      #endregion

      #region Rendering

      /// <summary>
      /// Draws a straight path from source toward destination, shortened when animation is on, with
      /// an optional arrowhead that always sits midway along the drawn part.
      /// </summary>
      private void RenderLineSegment(RenderTarget renderTarget, Point2F sourcePixels, Point2F destinationPixels, int percentAnimated, SolidColorBrush brush, float lineWidth, bool bShowArrow)
      {
         try
         {
            Point2F diff = destinationPixels - sourcePixels;
            // The arrow heading is the unit vector of the full segment. The length is not checked,
            // so equal source and destination points give a zero divisor.
            Point2F unitDirection = diff / Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);

            Point2F posPixels = destinationPixels;
            if (m_bShowAnimatedAcousticPaths)
            {
               // Only the upper end is clamped; a value of 100 or more draws the full segment.
               if (percentAnimated > 100)
               {
                  percentAnimated = 100;
               }

               // Linear interpolation: source (0, 0), destination (200, 100) and 25 percent give
               // an end point of (50, 25).
               posPixels = sourcePixels + (((destinationPixels - sourcePixels) * ((double)percentAnimated)) / 100.0);
            }

            renderTarget.DrawLine(sourcePixels, posPixels, brush, lineWidth);

            // Show Arrow - always in the middle of the acoustic path
            if (bShowArrow)
            {
               // The midpoint of the drawn portion, so during animation the arrow travels with the
               // growing line.
               Point2F arrowPosPixels = sourcePixels + ((posPixels - sourcePixels) * 0.5);

               // CreateArrowHead takes the heading as a 2x1 column matrix of the unit direction.
               MatrixLibrary.Matrix matHeading = new MatrixLibrary.Matrix(2, 1);
               matHeading[0, 0] = unitDirection.X;
               matHeading[1, 0] = unitDirection.Y;

               using(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry geom = CreateArrowHead(renderTarget, matHeading, arrowPosPixels, 14.0f, 50.0f))
               {
                  renderTarget.FillGeometry(geom, brush);
               }
            }
         }
         catch(Exception e)
         {
            WindowsEvent.Log(e);
         }
      }

      /// <summary>
      /// Draws a cubic Bezier from source to destination that bows sideways by a pixel amount, with
      /// an optional arrowhead at the curve's midpoint.
      /// </summary>
      private void RenderBezierSegment(RenderTarget renderTarget, Point2F sourcePixels, Point2F destinationPixels, float deviationFromLinePixels, SolidColorBrush brush, float lineWidth, bool bShowArrow)
      {
         try
         {
            Point2F diff = destinationPixels - sourcePixels;
            Point2F unitDirection = diff / Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);

            // Perpendicular to the chord, 90 degrees from the direction; a negative deviation bows
            // the curve to the other side.
            Point2F unitNormal = new Point2F(-unitDirection.Y, unitDirection.X);

            // Points one third and two thirds along the straight chord; offset along the normal,
            // they become the two control points.
            Point2F pointA = sourcePixels + 1.0 * diff / 3;
            Point2F pointB = sourcePixels + 2.0 * diff / 3;

            Point2F pointC = pointA + deviationFromLinePixels * unitNormal;
            Point2F pointD = pointB + deviationFromLinePixels * unitNormal;

            using(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry curve = CreateBezierSegment(sourcePixels, pointC, pointD, destinationPixels))
            {
               renderTarget.DrawGeometry(curve, brush, lineWidth);
            }

            // Show Arrow - always in the middle of the curved acoustic path
            if (bShowArrow)
            {
               // This is de Casteljau's construction at t = 0.5, simplified: A + B equals source +
               // destination, so the result is (source + 3C + 3D + destination) / 8. Example: a
               // deviation of 40 px puts the arrow 30 px off the chord midpoint.
               Point2F mid1 = (pointA + pointC) / 2;
               Point2F mid2 = (pointB + pointD) / 2;
               Point2F mid3 = (pointC + pointD) / 2;
               Point2F mid13 = (mid1 + mid3) / 2;
               Point2F mid23 = (mid2 + mid3) / 2;
               Point2F arrowPos = (mid13 + mid23) / 2;

               // Because the control points are offset equally, the curve's tangent at t = 0.5 is
               // parallel to the chord, so the chord direction is the true arrow heading there.
               MatrixLibrary.Matrix matHeading = new MatrixLibrary.Matrix(2, 1);
               matHeading[0, 0] = unitDirection.X;
               matHeading[1, 0] = unitDirection.Y;

               using(Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry geom = CreateArrowHead(renderTarget, matHeading, arrowPos, 14.0f, 50.0f))
               {
                  renderTarget.FillGeometry(geom, brush);
               }
            }
         }
         catch(Exception e)
         {
            WindowsEvent.Log(e);
         }
      }


      /// <summary>
      /// Draws the DXF backdrop geometry panned and zoomed to the current view. Rotation is not
      /// part of this transform. Nothing is drawn unless the renderer and geometry both exist and
      /// the stored bounds have non-zero width and height.
      /// </summary>
      private void RenderBackdrop(RenderTarget renderTarget)
      {
         try
         {
            if((m_DxfRender != null) && (m_BackdropGeometryWithGlobalOffsetRemoved != null))
            {
               if ((m_BackdropGeometryBoundsMetres.Width != 0) && (m_BackdropGeometryBoundsMetres.Height != 0))
               {
                  // Transform supports panning and zooming of the vector extents but doesn't do rotation of the vector extents
                  Matrix3x2F panAndZoom;

                  // Panning
                  Matrix3x2F mat1 = Matrix3x2F.Translation((float)(m_UserDefinedBackdropOffsetMetres.X - m_ClientOriginRelMetres.X), (float)(m_UserDefinedBackdropOffsetMetres.Y - m_ClientOriginRelMetres.Y));
                  // Zooming
                  Matrix3x2F mat2 = Matrix3x2F.Scale(m_PixelsPerMetre, m_PixelsPerMetre);

                  // The translation in metres is applied first, then the scale, so a point p maps
                  // to (p + userOffset - clientOrigin) * pixelsPerMetre. Example: offset (0, 0),
                  // origin (10, 5) and 2 px/m map (12, 5) to (4, 0).
                  panAndZoom = mat1 * mat2;

                  // A new transformed geometry is built each call and disposed right after
                  // drawing, while the source geometry is kept for reuse.
                  using(TransformedGeometry transformedGeom = m_D2DFactory.CreateTransformedGeometry(m_BackdropGeometryWithGlobalOffsetRemoved, panAndZoom))
                  {
                     // Per-primitive antialiasing in high-quality mode; otherwise aliased for
                     // speed.
                     AntiAliasMode aliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;
                     m_DxfRender.Render(m_D2DFactory, renderTarget, transformedGeom, m_BackdropGeometryBrush, m_BackdropGeometryLineWidth, aliasMode);
                  }
               }
            }
         }
         catch(Exception e)
         {
            WindowsEvent.Log(e);
         }
      }

      private void RenderBackgroundBitmap(RenderTarget renderTarget)
      {
         try
         {
            if (m_BackgroundBitmap != null)
            {
               Point2F p0 = new Point2F(m_BackgroundBitmapBounds.Left, m_BackgroundBitmapBounds.Top);
               Point2F posPixels0 = ModelMetresToLogicalPixels_NoYFlip((Point2D)p0);

               Point2F p1 = new Point2F(m_BackgroundBitmapBounds.Right, m_BackgroundBitmapBounds.Bottom);
               Point2F posPixels1 = ModelMetresToLogicalPixels_NoYFlip((Point2D)p1);
            }
         }
         catch(Exception e)
         {
            WindowsEvent.Log(e);
         }
      }

      /// <summary>
      /// Load a background image bitmap, with bounds specified in meters
      /// </summary>
      /// <param name="stream">Stream holding the image data</param>
      /// <param name="boundsMeters">Bounds of the image in meters</param>
      public void SetBackgroundBitmap(Stream stream, RectangleF boundsMeters)
      {
         // The previous bitmap is released before loading, so its resources are not held while the
         // new one is created.
         if (m_BackgroundBitmap != null)
         {
            m_BackgroundBitmap.Dispose();
            m_BackgroundBitmap = null;
         }

         m_BackgroundBitmapBounds = boundsMeters;
         // No exception is caught here. If loading throws, the caller sees it, the field stays
         // null and the new bounds are already stored.
         m_BackgroundBitmap = Utilities.LoadBitmapFromStream(RenderTarget, m_ImagingFactory, stream);

         RefreshAll();
      }


      /// <summary>
      /// Draws up to three trails of past positions for moving object types, fading each one from
      /// full opacity at index 0, the latest point, down by a fixed step per point.
      /// </summary>
      private void RenderHistory(RenderTarget renderTarget, ChartObject co)
      {
         try
         {
            // Other object types have no trails and nothing is drawn for them.
            if ((co.ObjectType == ObjectType.SurfaceVehicle) || (co.ObjectType == ObjectType.SubseaVehicle) || (co.ObjectType == ObjectType.MobileBeacon))
            {
               // Each index selects one history in co.State and is cast to AdditionalType to tell
               // which kind it is.
               for (int objectHistoryType = 0; objectHistoryType < 3; objectHistoryType++)
               {
                  // Kind 1 holds the raw acoustic positions and is drawn only when that option is
                  // on.
                  if (objectHistoryType == 1)
                  {
                     if (!m_bShowRawAcousticPositions)
                     {
                        // Don't show the Raw X/Y positions on chart
                        continue;
                     }
                  }

                  AdditionalType addType = (AdditionalType)objectHistoryType;
                  ChartObjectState addState = co.State[objectHistoryType];

                  // Example: a Length of 4 gives step 0.25 and alphas 1, 0.75, 0.5 and 0.25. An
                  // empty state keeps step 1 and draws nothing.
                  float fadFactor = 1.0f;
                  float fadStep = 1.0f;
                  if (addState.Length > 0)
                  {
                     fadStep = 1.0f / addState.Length;
                  }

                  // Set on the render target itself, so the mode persists for whatever is drawn
                  // after this method.
                  renderTarget.AntiAliasMode = m_bHighQualityRendering ? AntiAliasMode.PerPrimitive : AntiAliasMode.Aliased;

                  // For Joined-dots joined-lines
                  Point2F prev = new Point2F(0, 0);
                  // Lets the JoinedLines style skip the segment for the first drawn point, which
                  // has no predecessor.
                  bool bFirst = true;

                  for (int i = 0; i < addState.History.Count; i++)
                  {
                     Point2D objectHistoryPositionMetres = new Point2D(addState.History[i].X, addState.History[i].Y);
                     // The state's shared brush is changed in place for each point, so every shape
                     // below uses the faded alpha.
                     ColorF fadedColor = addState.FillBrush.Color;
                     fadedColor.Alpha = fadFactor;
                     addState.FillBrush.Color = fadedColor;

                     Point2F posPixels = ModelMetresToLogicalPixels_NoYFlip(objectHistoryPositionMetres);

                     int dotRadius = 4;

                     // Index 0 is drawn larger, with the radius doubled to 8 and an outline ring.
                     if (i == 0) // Highlight co latest position
                     {
                        // Skips the whole latest point for this kind, not just its ring. The fade
                        // is not stepped, so index 1 is drawn at full alpha and also starts any
                        // joined line.
                        if (addType == AdditionalType.LonLat)
                        {
                           // Don't draw the highlight circle around the primary position, it is already shown by the pinned position marker
                           continue;
                        }

                        dotRadius += 4;

                        // Draw outline for highlight
                        renderTarget.DrawEllipse(new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Ellipse(posPixels, dotRadius, dotRadius), addState.FillBrush, 1);
                     }

                     switch (addState.RenderStyle)
                     {
                        case HistoryStyle.Circle: // Render the dots in this additional object history
                        {
                           // Integer division gives a filled radius of 2 px for ordinary points
                           // and 4 px for the latest one.
                           renderTarget.FillEllipse(new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Ellipse(posPixels, dotRadius / 2, dotRadius / 2), addState.FillBrush);
                        }
                        break;

                        case HistoryStyle.Plus:
                        {
                           renderTarget.DrawLine(posPixels + new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF(-dotRadius, 0), posPixels + new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF(+dotRadius, 0), addState.FillBrush, 1);
                           renderTarget.DrawLine(posPixels + new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF(0, -dotRadius), posPixels + new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF(0, +dotRadius), addState.FillBrush, 1);
                        }
                        break;


                        case HistoryStyle.Cross:
                        {
                           renderTarget.DrawLine(posPixels + new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF(-dotRadius, -dotRadius), posPixels + new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF(+dotRadius, +dotRadius), addState.FillBrush, 1);
                           renderTarget.DrawLine(posPixels + new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF(+dotRadius, -dotRadius), posPixels + new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.SizeF(-dotRadius, +dotRadius), addState.FillBrush, 1);
                        }
                        break;

                        case HistoryStyle.Square:
                        {
                           // RectF takes left, top, right and bottom, so the square spans 2 *
                           // dotRadius on each side, centred on the point.
                           renderTarget.FillRectangle(new RectangleF(posPixels.X - dotRadius, posPixels.Y - dotRadius, posPixels.X + dotRadius, posPixels.Y + dotRadius), addState.FillBrush);
                        }
                        break;

                        case HistoryStyle.JoinedLines:
                        {
                           // Segments run from each point to the one before it, joining points in
                           // history order.
                           if (bFirst)
                           {
                              bFirst = false;
                           }
                           else
                           {
                              renderTarget.DrawLine(posPixels, prev, addState.FillBrush, 1);
                           }
                        }
                        prev = posPixels;
                        break;
                     }

                     // Stepped only for points that reach this line; skipped points do not use up
                     // a fade level.
                     fadFactor -= fadStep;
                  }

                  // Puts the brush back to full alpha so later drawing with it is not left faded
                  // by the last trail point.
                  ColorF c = addState.FillBrush.Color; // Restore full alpha
                  c.Alpha = 1.0f;
                  addState.FillBrush.Color = c;
               }
            }
         }
         catch(Exception e)
         {
            WindowsEvent.Log(e);
         }
      }

      #endregion
   }
}
