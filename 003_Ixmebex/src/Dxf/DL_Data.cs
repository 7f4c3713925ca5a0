/*
 * Serializable data holders for DXF leader, hatch and image records, each derived from DL_Entity
 * and holding only public auto-properties that the constructors copy their arguments into. A hatch
 * is described in layers. DL_HatchData gives a loop count, each DL_HatchLoopData gives an edge
 * count, and each DL_HatchEdgeData is either a line or an arc, told apart by EdgeType.
 * DL_LeaderData likewise carries a vertex count alongside separate DL_LeaderVertexData points. The
 * counts are only stored, so nothing here checks that the loops, edges or vertices actually
 * supplied match them, and no constructor validates its arguments.
 */
namespace Ixmebex.Dxf
{
    using System;

    /// <summary>
    /// Has no parameterless constructor, so every flag and size must be supplied when it is built;
    /// the last argument, lNumber, becomes NumberVertices.
    /// </summary>
    [Serializable]
    public class DL_LeaderData : DL_Entity 
    {
        public DL_LeaderData(int lArrowHeadFlag,
                       int lLeaderPathType,
                       int lLeaderCreationFlag,
                       int lHooklineDirectionFlag,
                       int lHooklineFlag,
                       double lTextAnnotationHeight,
                       double lTextAnnotationWidth,
                       int lNumber)
        {
            ArrowHeadFlag = lArrowHeadFlag;
            LeaderPathType = lLeaderPathType;
            LeaderCreationFlag = lLeaderCreationFlag;
            HooklineDirectionFlag = lHooklineDirectionFlag;
            HooklineFlag = lHooklineFlag;
            TextAnnotationHeight = lTextAnnotationHeight;
            TextAnnotationWidth = lTextAnnotationWidth;
            NumberVertices = lNumber;
        }

        public int ArrowHeadFlag { get; set; }
        public int LeaderPathType { get; set; }
        public int LeaderCreationFlag { get; set; }
        public int HooklineDirectionFlag { get; set; }
        public int HooklineFlag { get; set; }
        public double TextAnnotationHeight { get; set; }
        public double TextAnnotationWidth { get; set; }
        public int NumberVertices { get; set; }
    }

    [Serializable]
    public class DL_LeaderVertexData : DL_Entity 
    {
        /// <summary>
        /// All three coordinates default to 0.0, so a call with no arguments gives the origin and a
        /// call with two gives a point whose Z is zero.
        /// </summary>
        public DL_LeaderVertexData(double px = 0.0, double py = 0.0, double pz = 0.0)
        {
            X = px;
            Y = py;
            Z = pz;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    [Serializable]
    public class DL_HatchData : DL_Entity
    {
        /// <summary>
        /// Leaves every property at its type default: NumLoops and Scale are zero, Solid is false
        /// and Pattern is null.
        /// </summary>
        public DL_HatchData()
        {
        }
 
        /// <summary>
        /// The angle is stored unchanged in AngleDegrees and the scale in Scale; no unit conversion
        /// or range check is done.
        /// </summary>
        public DL_HatchData(int hNumLoops, bool hSolid, double hScale, double hAngle,
                    string hPattern)
        {
            NumLoops = hNumLoops;
            Solid = hSolid;
            Scale = hScale;
            AngleDegrees = hAngle;
            Pattern = hPattern;
        }

        public int NumLoops { get; set; }
        public bool Solid { get; set; }
        public double Scale { get; set; }
        public double AngleDegrees { get; set; }
        public string Pattern { get; set; }
    }

    [Serializable]
    public class DL_HatchLoopData : DL_Entity
    {
        /// <summary>
        /// Leaves NumEdges at zero.
        /// </summary>
        public DL_HatchLoopData()
        {
        }
        public DL_HatchLoopData(int hNumEdges)
        {
            NumEdges = hNumEdges;
        }

        public int NumEdges { get; set; }
    }

    [Serializable]
    public class DL_HatchEdgeData : DL_Entity
    {
        /// <summary>
        /// A default edge has EdgeType 0 and FullyDefinedEdge false, so it is marked as neither a
        /// line nor an arc edge, and every coordinate stays zero.
        /// </summary>
        public DL_HatchEdgeData()
        {
            FullyDefinedEdge = false;
        }
        /// <summary>
        /// Line edge: sets EdgeType 1 and FullyDefinedEdge true, while the arc properties (centre,
        /// radius, angles, CCW) stay at zero and false.
        /// </summary>
        public DL_HatchEdgeData(/* Line Edge */
                     double lx1, double ly1,
                     double lx2, double ly2)
        {
            X1 = lx1;
            Y1 = ly1;
            X2 = lx2;
            Y2 = ly2;
            EdgeType = 1;
            FullyDefinedEdge = true;
        }

        /// <summary>
        /// Arc edge: sets EdgeType 2 and FullyDefinedEdge true and stores the angles as given
        /// together with the CCW flag, while X1 to Y2 stay zero.
        /// </summary>
        public DL_HatchEdgeData(/* Arc Edge */
                     double acx, double acy,
                     double aRadius,
                     double aAngle1, double aAngle2, bool aCcw)
        {
            CentreX = acx;
            CentreY = acy;
            Radius = aRadius;
            Angle1Degrees = aAngle1;
            Angle2Degrees = aAngle2;
            CCW = aCcw;
            EdgeType = 2;
            FullyDefinedEdge = true;
        }

        /// <summary>
        /// Readers should check EdgeType before using a group of fields, because the line and arc
        /// properties share one object and the unused group is simply left at zero.
        /// </summary>
        public int EdgeType { get; set; }
        public bool FullyDefinedEdge { get; set; }
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
        public double CentreX { get; set; }
        public double CentreY { get; set; }
        public double Radius { get; set; }
        public double Angle1Degrees { get; set; }
        public double Angle2Degrees { get; set; }
        public bool CCW { get; set; }
    }

    [Serializable]
    public class DL_ImageData : DL_Entity
    {
        /// <summary>
        /// Copies every argument as is. The insertion point and the U and V vectors are kept as
        /// separate X, Y and Z components, and Width, Height, Brightness, Contrast and Fade are
        /// kept as integers.
        /// </summary>
        public DL_ImageData(string iref,
                  double iipx, double iipy, double iipz,
                  double iux, double iuy, double iuz,
                  double ivx, double ivy, double ivz,
                  int iwidth, int iheight,
                  int ibrightness, int icontrast, int ifade)
        {
            ImageFileReference = iref;
            InsertPointX = iipx;
            InsertPointY = iipy;
            InsertPointZ = iipz;
            UVectorX = iux;
            UVectorY = iuy;
            UVectorZ = iuz;
            VVectorX = ivx;
            VVectorY = ivy;
            VVectorZ = ivz;
            Width = iwidth;
            Height = iheight;
            Brightness = ibrightness;
            Contrast = icontrast;
            Fade = ifade;
        }

        public string ImageFileReference { get; set; }
        public double InsertPointX { get; set; }
        public double InsertPointY { get; set; }
        public double InsertPointZ { get; set; }
        public double UVectorX { get; set; }
        public double UVectorY { get; set; }
        public double UVectorZ { get; set; }
        public double VVectorX { get; set; }
        public double VVectorY { get; set; }
        public double VVectorZ { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Brightness { get; set; }
        public int Contrast { get; set; }
        public int Fade { get; set; }
    }

    [Serializable]
    public class DL_ImageDefData : DL_Entity
    {
        /// <summary>
        /// Pairs an ImageFileReference with an ImageFile string; neither value is checked or
        /// altered.
        /// </summary>
        public DL_ImageDefData(string iref, string ifile)
        {
            ImageFileReference = iref;
            ImageFile = ifile;
        }
        public string ImageFileReference { get; set; }
        public string ImageFile { get; set; }
    }
}
