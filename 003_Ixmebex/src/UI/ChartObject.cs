/*
 * Holds what is needed to draw one object on a Direct2D chart: three position states in
 * m_ChartStates, a line brush, and display settings such as watch circles, error ellipse, course
 * made good and shapes. The constructor fills the three ChartObjectState slots with a history
 * depth chosen by object type and a render style and fill colour chosen by slot index.
 * CreateResources must then be given a render target before LineBrush is non-null, and
 * DestroyResources disposes and clears the brushes again. Primary members read and write slot 0,
 * while the Additional methods pick a slot by casting an AdditionalType to int. Most members catch
 * any exception, log it through WindowsEvent.Log and return a default instead of throwing.
 */
using System;

using System.Drawing;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace Ixmebex.UI
{
    internal class ChartObject
    {
        #region Member Variables

        /// <summary>
        /// Stays null until CreateResources runs and becomes null again after DestroyResources, so
        /// readers of LineBrush must allow for null.
        /// </summary>
        private SolidColorBrush m_LineBrush = null;
        /// <summary>
        /// Components are byte values divided by 255 to give the 0 to 1 floats ColorF uses.
        /// </summary>
        private ColorF m_LineColor = new ColorF(250.0f/255.0f, 128.0f/255.0f, 114.0f/255.0f);

        /// <summary>
        /// One state per slot, with index 0 as the primary; the loops below hard-code a bound of 3,
        /// so they must change together with this length.
        /// </summary>
        private ChartObjectState[] m_ChartStates = new ChartObjectState[3];

        #endregion

        public ChartObject(long uid, ObjectType type, string name, Point2D absPosMetres, long shapeUID = -1)
        {
            try
            {
                UID = uid;
                Name = name;
                NameVisible = true;
                ObjectType = type;
                ScalableShapeUID = shapeUID;

                CrpToCentreMetres = new Point2D(0, 0);

                // Slot i takes fillColours[i] as its first fill, so slot 0 starts Coral, slot 1
                // Yellow and slot 2 Cyan.
                Color[] fillColours = new Color[] {Color.Coral,
                                                   Color.Yellow,
                                                   Color.Cyan,
                                                   Color.LimeGreen};

                for (int i = 0; i < 3; i++)
                {
                    m_ChartStates[i] = new ChartObjectState();

                    // The four listed types keep up to 200 history points in every slot; any other
                    // type keeps 1.
                    if ((ObjectType == ObjectType.SurfaceVehicle) || (ObjectType == ObjectType.SubseaVehicle) ||
                        (ObjectType == ObjectType.CalibratingBeacon) || (ObjectType == ObjectType.MobileBeacon))
                    {
                        m_ChartStates[i].MaximumHistory = 200;
                    }
                    else
                    {
                        m_ChartStates[i].MaximumHistory = 1;
                    }

                    // The slot index is cast straight to HistoryStyle, so slot 0 gets the style
                    // whose value is 0, and so on; reordering slots changes their styles.
                    m_ChartStates[i].RenderStyle = (HistoryStyle)i;
                    m_ChartStates[i].FillColor = Utilities.ToColorF(fillColours[i]);
                }

                // Set after the loop because the setter reads slot 0; a fresh state with no
                // CurrentPosition gives a Z of 0.
                PrimaryPositionMetres = absPosMetres;
            }
            catch (Exception ex)
            {
                // An exception here is only logged, so the caller may get an object whose slots
                // are only partly set up.
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
        }

        public void CreateResources(RenderTarget renderTarget)
        {
            try
            {
                // Built from the current m_LineColor, so a LineColor set before this call takes
                // effect here.
                m_LineBrush = renderTarget.CreateSolidColorBrush(m_LineColor);

                for (int i = 0; i < 3; i++)
                {
                    m_ChartStates[i].CreateResources(renderTarget);
                }
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
        }

        public void DestroyResources()
        {
            try
            {
                // The null check lets DestroyResources run twice or before CreateResources without
                // failing.
                if (m_LineBrush != null)
                {
                    m_LineBrush.Dispose();
                    m_LineBrush = null;
                }

                for (int i = 0; i < 3; i++)
                {
                    m_ChartStates[i].DestroyResources();
                }
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
        }

        public void ResetPositionHistory()
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    m_ChartStates[i].ResetPositionHistory();
                }
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
        }

        public void SetBrightness(double amountBrighter)
        {
            try
            {
                // Passing the brush by ref lets the helper replace it; the stored m_LineColor is
                // handed in and is not changed by this method.
                Utilities.SetBrushBrightness(m_LineColor, ref m_LineBrush, amountBrighter);

                for (int i = 0; i < 3; i++)
                {
                    m_ChartStates[i].SetBrightness(amountBrighter);
                }
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
        }

        public ColorF LineColor
        {
            get { return m_LineColor; }
            set
            {
                try
                {
                    m_LineColor = value;

                    // Before CreateResources only the colour is stored; the brush is built from it
                    // later in CreateResources.
                    if (m_LineBrush != null)
                    {
                        Utilities.SetBrushColor(ref m_LineBrush, m_LineColor);
                    }
                }
                catch (Exception ex)
                {
                    Ixmebex.Helpers.WindowsEvent.Log(ex);
                }
            }
        }

        public SolidColorBrush LineBrush
        {
            get { return m_LineBrush; }
        }

#region Primary State

        public ColorF PrimaryFillColor
        {
            get { return m_ChartStates[0].FillColor; }
            set
            {
                try
                {
                    m_ChartStates[0].FillColor = value;
                }
                catch (Exception ex)
                {
                    Ixmebex.Helpers.WindowsEvent.Log(ex);
                }
            }
        }

        public SolidColorBrush PrimaryFillBrush
        {
            get { return m_ChartStates[0].FillBrush; }
        }

        /// <summary>
        /// Returns the internal array itself, so callers can change any slot directly without going
        /// through the members below.
        /// </summary>
        public ChartObjectState[] State
        {
            get { return m_ChartStates; }
        }

        /// <summary>
        /// The getter reports slot 0 only, while the setter writes all three; unlike most members,
        /// neither catches, so exceptions reach the caller.
        /// </summary>
        public int MaximumHistory
        {
            get { return m_ChartStates[0].MaximumHistory; }
            set
            {
                foreach (ChartObjectState state in m_ChartStates)
                {
                    state.MaximumHistory = value;
                }
            }
        }

        /// <summary>
        /// Calls Clear on each slot, whereas ResetPositionHistory calls ResetPositionHistory on
        /// each; what each does to a slot is decided by ChartObjectState.
        /// </summary>
        public void ClearPositionHistory()
        {
            try
            {
                foreach (ChartObjectState state in m_ChartStates)
                {
                    state.Clear();
                }
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
        }

        public long UID { get; set; }

        public long ScalableShapeUID { get; set; }

        public ObjectType ObjectType { get; set; }

        public string Name { get; set; }

        public bool NameVisible { get; set; }

        public Point2D CrpToCentreMetres { get; set; }

        public void SetPrimaryPositionMetres_WithoutHistoryUpdate(Point2D posMetres)
        {
            try
            {
                // Keeps the existing depth: with a current position of (10, 20, -35), passing (5,
                // 6) stores (5, 6, -35); with no current position Z becomes 0.
                Point3D currentPosition = m_ChartStates[0].CurrentPosition;
                double z = 0;

                if (currentPosition != null)
                {
                    z = currentPosition.Z;
                }

                Point3D new3DPosMetres = new Point3D(posMetres.X, posMetres.Y, z);
                // Unlike the PrimaryPositionMetres setter, which assigns CurrentPosition, this
                // goes through the slot's SetPositionMetres_WithoutHistoryUpdate.
                m_ChartStates[0].SetPositionMetres_WithoutHistoryUpdate(new3DPosMetres);
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
        }

        public Point2D PrimaryPositionMetres
        {
            get
            {
                Point3D absPosMetres = new Point3D(0, 0, 0);

                try
                {
                    absPosMetres = m_ChartStates[0].CurrentPosition;
                }
                catch (Exception ex)
                {
                    Ixmebex.Helpers.WindowsEvent.Log(ex);
                }

                // Z is dropped here; use PrimaryPosition3DMetres to read depth as well.
                return new Point2D(absPosMetres.X, absPosMetres.Y);
            }
            set
            {
                try
                {
                    // Like SetPrimaryPositionMetres_WithoutHistoryUpdate, this carries over the
                    // current Z, or 0 when slot 0 has no position yet.
                    Point3D currentPosition = m_ChartStates[0].CurrentPosition;
                    double z = 0;

                    if (currentPosition != null)
                    {
                        z = currentPosition.Z;
                    }

                    Point3D new3DPosMetres = new Point3D(value.X, value.Y, z);

                    m_ChartStates[0].CurrentPosition = new3DPosMetres;
                }
                catch (Exception ex)
                {
                    Ixmebex.Helpers.WindowsEvent.Log(ex);
                }
            }
        }

        public Point3D PrimaryPosition3DMetres
        {
            get
            {
                Point3D absPosMetres = new Point3D(0, 0, 0);

                try
                {
                    // Returns the slot's own Point3D, which is null when no position has been set;
                    // the (0, 0, 0) default is returned only if the read throws.
                    absPosMetres = m_ChartStates[0].CurrentPosition;
                }
                catch (Exception ex)
                {
                    Ixmebex.Helpers.WindowsEvent.Log(ex);
                }

                return absPosMetres;
            }
            set
            {
                try
                {
                    m_ChartStates[0].CurrentPosition = value;
                }
                catch (Exception ex)
                {
                    Ixmebex.Helpers.WindowsEvent.Log(ex);
                }
            }
        }

        public double PrimaryHeading
        {
            get
            {
                double heading = 0;

                try
                {
                    // Falls back to 0 when the read throws.
                    heading = m_ChartStates[0].Heading;
                }
                catch (Exception ex)
                {
                    Ixmebex.Helpers.WindowsEvent.Log(ex);
                }

                return heading;
            }
            set
            {
                try
                {
                    m_ChartStates[0].Heading = value;
                }
                catch (Exception ex)
                {
                    Ixmebex.Helpers.WindowsEvent.Log(ex);
                }
            }
        }

        public bool PrimaryHeadingValid
        {
            get
            {
                bool headingValid = false;

                try
                {
                    // A failed read yields false, so callers see the heading as not valid.
                    headingValid = m_ChartStates[0].HeadingValid;
                }
                catch (Exception ex)
                {
                    Ixmebex.Helpers.WindowsEvent.Log(ex);
                }

                return headingValid;
            }
            set
            {
                try
                {
                    m_ChartStates[0].HeadingValid = value;
                }
                catch (Exception ex)
                {
                    Ixmebex.Helpers.WindowsEvent.Log(ex);
                }
            }
        }

        public bool HeadingVisible { get; set; }

#endregion

        public bool MovableByMouse { get; set; }

        public double SingleWatchCircleRadiusMetres { get; set; }

        public bool SingleWatchCircleVisible { get; set; }

        public WatchStatus SingleWatchCircleStatus { get; set; }

        public double DoubleWatchCircleRadius1Metres { get; set; }

        public double DoubleWatchCircleRadius2Metres { get; set; }

        public bool DoubleWatchCircleVisible { get; set; }

        public WatchStatus DoubleWatchCircleInnerStatus { get; set; }

        public WatchStatus DoubleWatchCircleOuterStatus { get; set; }

        public double ErrorEllipseMajorMetres { get; set; }

        public double ErrorEllipseMinorMetres { get; set; }

        public double ErrorEllipseTheta { get; set; }

        public bool ErrorEllipseVisible { get; set; }

        public double CourseMadeGood { get; set; }

        public bool CourseMadeGoodValid { get; set; }

        public bool CourseMadeGoodVisible { get; set; }

        public Geometry ScalableShape { get; set; }

        public bool ScalableShapeVisible { get; set; }

        public RectF ScalableShapeBounds { get; set; }

        public SizeD ScalableShapeRequiredSizeMetres { get; set; }

        public D2DBitmap BitmapShape { get; set; }

        public bool BitmapShapeVisible { get; set; }

        public bool IsHit { get; set; }

        #region Additional State

        public SolidColorBrush GetAdditionalFillBrush(AdditionalType posType)
        {
            // No try block here, so a posType whose integer lies outside 0 to 2 throws to the
            // caller.
            return m_ChartStates[(int)posType].FillBrush;
        }

        public ColorF GetAdditionalColor(AdditionalType posType)
        {
            // Black is returned when the slot cannot be read.
            ColorF retVal = new ColorF(0.0f, 0.0f, 0.0f);

            try
            {
                retVal = m_ChartStates[(int)posType].FillColor;
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }

            return retVal;
        }
        
        public void SetAdditionalColor(AdditionalType posType, ColorF color)
        {
            try
            {
                m_ChartStates[(int)posType].FillColor = color;
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
        }

        public Point2D GetAdditionalPositionMetres(AdditionalType posType)
        {
            Point2D retVal = new Point2D(0, 0);

            try
            {
                Point3D posMetres3D = m_ChartStates[(int)posType].CurrentPosition;

                // Returns null when the slot holds no position, but (0, 0) when the read throws,
                // so callers must handle both.
                if (posMetres3D != null)
                {
                    retVal = new Point2D(posMetres3D.X, posMetres3D.Y);
                }
                else
                {
                    retVal = null; ;
                }
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }

            return retVal;
        }

        public void SetAdditionalPositionMetres(AdditionalType posType, Point2D posMetres)
        {
            try
            {
                // Z comes from slot 0, not from the target slot: if the primary is at depth -35,
                // setting slot 2 to (1, 2) stores (1, 2, -35).
                Point3D currentPosition = m_ChartStates[0].CurrentPosition;
                double z = 0;

                if (currentPosition != null)
                {
                    z = currentPosition.Z;
                }

                Point3D new3DPosMetres = new Point3D(posMetres.X, posMetres.Y, z);

                m_ChartStates[(int)posType].CurrentPosition = new3DPosMetres;
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
        }

        public Point3D GetAdditionalPosition3DMetres(AdditionalType posType)
        {
            Point3D absPosMetres = new Point3D(0, 0, 0);

            try
            {
                // As with the primary, the slot's Point3D is returned as is and may be null.
                absPosMetres = m_ChartStates[(int)posType].CurrentPosition;
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }

            return absPosMetres;
        }

        public void SetAdditionalPosition3DMetres(AdditionalType posType, Point3D posMetres)
        {
            try
            {
                m_ChartStates[(int)posType].CurrentPosition = posMetres;
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
        }

        public double GetAdditionalHeading(AdditionalType posType)
        {
            double heading = 0;

            try
            {
                // Falls back to 0 when posType is out of range or the read throws.
                heading = m_ChartStates[(int)posType].Heading;
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }

            return heading;
        }

        public void SetAdditionalHeading(AdditionalType posType, double value)
        {
            try
            {
                m_ChartStates[(int)posType].Heading = value;
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
        }

        public bool GetAdditionalHeadingValid(AdditionalType posType)
        {
            bool headingValid = false;

            try
            {
                // A failed read yields false, so callers see the heading as not valid.
                headingValid = m_ChartStates[(int)posType].HeadingValid;
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }

            return headingValid;
        }

        public void SetAdditionalHeadingValid(AdditionalType posType, bool value)
        {
            try
            {
                m_ChartStates[(int)posType].HeadingValid = value;
            }
            catch (Exception ex)
            {
                Ixmebex.Helpers.WindowsEvent.Log(ex);
            }
        }

        #endregion
    }
}
