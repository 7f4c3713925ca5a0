namespace Ixmebex.Dxf
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base of every parsed DXF record. Attributes are the entity's own (resolved by
    /// DxfModel.SetFinalAttributes); Block is the block an insert refers to.
    /// </summary>
    [Serializable]
    public class DL_Entity
    {
        /// <summary>
        /// Every entity starts with its own empty attribute set, so Attributes is non-null unless a
        /// caller assigns null.
        /// </summary>
        public DL_Attributes Attributes { get; set; } = new DL_Attributes();
        /// <summary>
        /// No constructor in this file sets Block, so it stays null until assigned.
        /// </summary>
        public DL_BlockData Block { get; set; }
    }

    /// <summary>Entities in file order.</summary>
    [Serializable]
    public class DL_EntityContainer : List<DL_Entity>
    {
    }

    [Serializable]
    public class DL_LayerContainer : List<DL_LayerData>
    {
        /// <summary>Returns the layer of that name (case-insensitive, as in DXF), or null.</summary>
        public DL_LayerData Find(string name)
        {
            // This is List.Find, so with two names equal but for case the one added first is
            // returned. The case-insensitive compare uses the current culture.
            return Find(l => string.Compare(l.Name, name, true) == 0);
        }
    }

    [Serializable]
    public class DL_BlockContainer : List<DL_BlockData>
    {
        /// <summary>Returns the block of that name (case-insensitive, as in DXF), or null.</summary>
        public DL_BlockData Find(string name)
        {
            // As with layers, the first block added wins among names that differ only in case.
            return Find(b => string.Compare(b.Name, name, true) == 0);
        }
    }

    [Serializable]
    public class DL_LayerData : DL_Entity
    {
        public DL_LayerData(string lName, int lFlags)
        {
            Name = lName;
            Flags = lFlags;
        }

        public string Name { get; set; }
        public int Flags { get; set; }
    }

    [Serializable]
    public class DL_BlockData : DL_Entity
    {
        /// <summary>
        /// DxfEngine takes the base point from codes 10, 20 and 30 of the BLOCK record, defaulting
        /// each to 0.
        /// </summary>
        public DL_BlockData(string bName, int bFlags, double bbpx, double bbpy, double bbpz)
        {
            Name = bName;
            Flags = bFlags;
            BasePointX = bbpx;
            BasePointY = bbpy;
            BasePointZ = bbpz;
        }

        public string Name { get; set; }
        public int Flags { get; set; }
        public double BasePointX { get; set; }
        public double BasePointY { get; set; }
        public double BasePointZ { get; set; }
        /// <summary>
        /// Each block gets its own empty list, so blocks never share entities through a common
        /// instance.
        /// </summary>
        public DL_EntityContainer EntityContainer { get; set; } = new DL_EntityContainer();
    }

    [Serializable]
    public class DL_PointData : DL_Entity
    {
        public DL_PointData(double px = 0.0, double py = 0.0, double pz = 0.0)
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
    public class DL_LineData : DL_Entity
    {
        public DL_LineData(double lx1, double ly1, double lz1, double lx2, double ly2, double lz2)
        {
            X1 = lx1;
            Y1 = ly1;
            Z1 = lz1;
            X2 = lx2;
            Y2 = ly2;
            Z2 = lz2;
        }

        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double Z1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
        public double Z2 { get; set; }
    }

    [Serializable]
    public class DL_ArcData : DL_Entity
    {
        public DL_ArcData(double acx, double acy, double acz, double aRadius, double aAngle1, double aAngle2)
        {
            CentreX = acx;
            CentreY = acy;
            CentreZ = acz;
            Radius = aRadius;
            // Arc angles are in degrees (codes 50 and 51), unlike the ellipse, whose start and end
            // are in radians.
            StartAngleDegrees = aAngle1;
            EndAngleDegrees = aAngle2;
        }

        public double CentreX { get; set; }
        public double CentreY { get; set; }
        public double CentreZ { get; set; }
        public double Radius { get; set; }
        public double StartAngleDegrees { get; set; }
        public double EndAngleDegrees { get; set; }
    }

    [Serializable]
    public class DL_CircleData : DL_Entity
    {
        public DL_CircleData(double acx, double acy, double acz, double aRadius)
        {
            CentreX = acx;
            CentreY = acy;
            CentreZ = acz;
            Radius = aRadius;
        }

        public double CentreX { get; set; }
        public double CentreY { get; set; }
        public double CentreZ { get; set; }
        public double Radius { get; set; }
    }

    [Serializable]
    public class DL_EllipseData : DL_Entity
    {
        public DL_EllipseData(double ecx, double ecy, double ecz, double emx, double emy, double emz, double eRatio, double eAngle1, double eAngle2)
        {
            CentreX = ecx;
            CentreY = ecy;
            CentreZ = ecz;
            MajorAxisVectorX = emx;
            MajorAxisVectorY = emy;
            MajorAxisVectorZ = emz;
            // DxfEngine defaults the ratio to 1.0 and the end to 2π, so a record without codes 40
            // and 42 gives a whole ellipse with equal axes. In DXF the major axis vector runs from
            // the centre to the axis end.
            MinorToMajorRatio = eRatio;
            StartRadians = eAngle1;
            EndRadians = eAngle2;
        }

        public double CentreX { get; set; }
        public double CentreY { get; set; }
        public double CentreZ { get; set; }
        public double MajorAxisVectorX { get; set; }
        public double MajorAxisVectorY { get; set; }
        public double MajorAxisVectorZ { get; set; }
        public double MinorToMajorRatio { get; set; }
        public double StartRadians { get; set; }
        public double EndRadians { get; set; }
    }

    [Serializable]
    public class DL_PolylineData : DL_Entity
    {
        /// <summary>Bit 0 of Flags marks a closed polyline.</summary>
        public DL_PolylineData(int pNumber, int pMVerteces, int pNVerteces, int pFlags)
        {
            // Number is 0 for a POLYLINE record. For an LWPOLYLINE it is code 90, or the count of
            // X values if that code is absent.
            Number = pNumber;
            // M and N come from codes 71 and 72 of a POLYLINE. They are always 0 for an
            // LWPOLYLINE.
            M = pMVerteces;
            N = pNVerteces;
            Flags = pFlags;
        }

        public int Number { get; set; }
        public int M { get; set; }
        public int N { get; set; }
        public int Flags { get; set; }
        /// <summary>
        /// Starts empty per polyline, so vertices added to one never appear in another.
        /// </summary>
        public List<DL_VertexData> Vertices { get; set; } = new List<DL_VertexData>();
    }

    [Serializable]
    public class DL_VertexData : DL_Entity
    {
        public DL_VertexData(double px = 0.0, double py = 0.0, double pz = 0.0, double pBulge = 0.0)
        {
            X = px;
            Y = py;
            Z = pz;
            // In DXF the bulge is the tangent of a quarter of the segment's included angle. 0 is a
            // straight segment and 1 a semicircle. LWPOLYLINE vertices always get 0 here.
            Bulge = pBulge;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double Bulge { get; set; }
    }

    [Serializable]
    public class DL_InsertData : DL_Entity
    {
        public DL_InsertData(string iName, double iipx, double iipy, double iipz, double isx, double isy, double isz,
                             double iAngle, int iCols, int iRows, double iColSp, double iRowSp)
        {
            ReferredBlockName = iName;
            InsertLocationX = iipx;
            InsertLocationY = iipy;
            InsertLocationZ = iipz;
            ScaleX = isx;
            ScaleY = isy;
            ScaleZ = isz;
            // DxfEngine defaults scales to 1, columns and rows to 1 and spacings to 0, so an
            // INSERT without those codes is one unscaled copy.
            AngleDegrees = iAngle;
            NumberOfColumns = iCols;
            NumberOfRows = iRows;
            ColumnSpacing = iColSp;
            RowSpacing = iRowSp;
        }

        public string ReferredBlockName { get; set; }
        public double InsertLocationX { get; set; }
        public double InsertLocationY { get; set; }
        public double InsertLocationZ { get; set; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public double ScaleZ { get; set; }
        public double AngleDegrees { get; set; }
        public int NumberOfColumns { get; set; }
        public int NumberOfRows { get; set; }
        public double ColumnSpacing { get; set; }
        public double RowSpacing { get; set; }
    }

    [Serializable]
    public class DL_TextData : DL_Entity
    {
        public DL_TextData(double tipx, double tipy, double tipz, double tapx, double tapy, double tapz, double tHeight,
                           double tXScaleFactor, int tTextGenerationFlags, int tHJustification, int tVJustification,
                           string tText, string tStyle, double tAngle)
        {
            InsertionPointX = tipx;
            InsertionPointY = tipy;
            InsertionPointZ = tipz;
            AlignmentPointX = tapx;
            AlignmentPointY = tapy;
            AlignmentPointZ = tapz;
            // DxfEngine defaults the height to 2.5 and the X scale to 1.0 when codes 40 and 41 are
            // absent.
            Height = tHeight;
            XScaleFactor = tXScaleFactor;
            TextGenerationFlags = tTextGenerationFlags;
            HJustification = tHJustification;
            VJustification = tVJustification;
            Text = tText;
            Style = tStyle;
            Angle = tAngle;
        }

        public double InsertionPointX { get; set; }
        public double InsertionPointY { get; set; }
        public double InsertionPointZ { get; set; }
        public double AlignmentPointX { get; set; }
        public double AlignmentPointY { get; set; }
        public double AlignmentPointZ { get; set; }
        public double Height { get; set; }
        public double XScaleFactor { get; set; }
        public int TextGenerationFlags { get; set; }
        public int HJustification { get; set; }
        public int VJustification { get; set; }
        public string Text { get; set; }
        public string Style { get; set; }
        public double Angle { get; set; }
    }

    [Serializable]
    public class DL_MTextData : DL_Entity
    {
        public DL_MTextData(double tipx, double tipy, double tipz, double tHeight, double tWidth, int tAttachmentPoint,
                            int tDrawingDirection, string tText, string tStyle, double tAngle)
        {
            InsertionPointX = tipx;
            InsertionPointY = tipy;
            InsertionPointZ = tipz;
            Height = tHeight;
            Width = tWidth;
            AttachmentPoint = tAttachmentPoint;
            DrawingDirection = tDrawingDirection;
            // Holds the code 3 chunks followed by code 1, so the whole string is here even when it
            // was split.
            Text = tText;
            Style = tStyle;
            Angle = tAngle;
        }

        public double InsertionPointX { get; set; }
        public double InsertionPointY { get; set; }
        public double InsertionPointZ { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public int AttachmentPoint { get; set; }
        public int DrawingDirection { get; set; }
        public string Text { get; set; }
        public string Style { get; set; }
        public double Angle { get; set; }
    }

    /// <summary>Splines are not drawn; the model ignores them.</summary>
    [Serializable]
    public class DL_SplineData : DL_Entity
    {
    }

    [Serializable]
    public class DL_ControlPointData : DL_Entity
    {
    }

    [Serializable]
    public class DL_KnotData : DL_Entity
    {
    }
}
