using System;

namespace Ixmebex.Dxf
{
    /// <summary>
    /// All group codes of DXF files. 
    /// </summary>
    public class DL_Codes
  {
    //
    // Mandatory codes are numbered without suffix (e.g. AC1009). 
    // ACXXXMAND are supported versions of the DXF mandatory codes.
    //
    public const version VER_R12 = version.AC1009;
    /// <summary>
    /// Several release names share one version value, so comparing versions cannot tell those
    /// releases apart.
    /// </summary>
    public const version VER_LT2 = version.AC1009;
    public const version VER_R13 = version.AC1012;
    public const version VER_LT95 = version.AC1012;
    public const version VER_R14 = version.AC1014;
    public const version VER_LT97 = version.AC1014;
    public const version VER_LT98 = version.AC1014;
    public const version VER_2000 = version.AC1015;
    public const version VER_2002 = version.AC1015;

    // Other codes are numbered with a functional hint (e.g. DL_BLOCK): 
    public const int DL_UNKNOWN = 0;
    /// <summary>
    /// These are internal record identifiers, not group codes. They must stay distinct from
    /// DL_SETTING (50) and from the entity identifiers starting at 100.
    /// </summary>
    public const int DL_LAYER = 0 + 10;
    public const int DL_BLOCK = 1 + 10;
    public const int DL_ENDBLK = 2 + 10;
    public const int DL_LINETYPE = 3 + 10;
    public const int DL_SETTING = 50;

    /// <summary>
    /// Entity identifiers run consecutively from 100 to 123, one per entity type.
    /// </summary>
    public const int DL_ENTITY_POINT = 100;
    public const int DL_ENTITY_LINE = 101;
    public const int DL_ENTITY_POLYLINE = 102;
    public const int DL_ENTITY_LWPOLYLINE = 103;
    public const int DL_ENTITY_VERTEX = 104;
    public const int DL_ENTITY_SPLINE = 105;
    public const int DL_ENTITY_KNOT = 106;
    public const int DL_ENTITY_CONTROLPOINT = 107;
    public const int DL_ENTITY_ARC = 108;
    public const int DL_ENTITY_CIRCLE = 109;
    public const int DL_ENTITY_ELLIPSE = 110;
    public const int DL_ENTITY_INSERT = 111;
    public const int DL_ENTITY_TEXT = 112;
    public const int DL_ENTITY_MTEXT = 113;
    public const int DL_ENTITY_DIMENSION = 114;
    public const int DL_ENTITY_LEADER = 115;
    public const int DL_ENTITY_HATCH = 116;
    public const int DL_ENTITY_ATTRIB = 117;
    public const int DL_ENTITY_IMAGE = 118;
    public const int DL_ENTITY_IMAGEDEF = 119;
    public const int DL_ENTITY_TRACE = 120;
    public const int DL_ENTITY_SOLID = 121;
    public const int DL_ENTITY_3DFACE = 122;
    public const int DL_ENTITY_SEQEND = 123;


    /// <summary>
    /// Colors.
    /// </summary>
    public enum color {
      /// <summary>
      /// Members are colour index values. bylayer (256) and byblock (0) match the COLOUR_CODE
      /// description.
      /// </summary>
      black = 250,
      green= 3,
      red = 1,
      brown = 15,
      yellow = 2,
      cyan = 4,
      magenta = 6,
      gray=8,
      blue=5,
      l_blue=163, 
      l_green=121,
      l_cyan=131,
      l_red=23,
      l_magenta=221,
      l_gray=252,
      white=7,
      bylayer=256,
      byblock=0
    };

    // Group code ranges used by valioua group code types. 
    public const int STRGRP_START = 0;
    /// <summary>
    /// Start and end values are inclusive. For example, code 40 lies in the real range 38..59 and
    /// code 70 in the short-integer range 60..79.
    /// </summary>
    public const int STRGRP_END = 9;
    public const int CRDGRP_START = 10;
    public const int CRDGRP_END = 19;
    public const int RLGRP_START = 38;
    public const int RLGRP_END = 59;
    public const int SHOGRP_START = 60;
    public const int SHOGRP_END = 79;
    public const int SUBCLASS = 100;
    public const int CRD2GRP_START = 210;
    public const int CRD2GRP_END = 239;
    public const int ESTRGRP_START = 1000;
    public const int ESTRGRP_END = 1009;
    public const int ERLGRP_START = 1010;
    public const int ERLGRP_END = 1059;
    

    //
    // Some specific codes 
    //
    public const int Y8_COORD_CODE = 28;
    public const int Z0_COORD_CODE = 30;
    public const int Z8_COORD_CODE = 38;
    //--Entities---
    //All
    public const int POINT_COORD_CODE = 10;
    public const int INSERT_COORD_CODE = 10;
    public const int THICKNESS = 39;
    /// <summary>
    /// The first and last real codes give the inclusive span 39..59.
    /// </summary>
    public const int FIRST_REAL_CODE = 39;
    public const int LAST_REAL_CODE = 59;
    public const int FIRST_INT_CODE = 60;
    public const int ATTFLAGS_CODE = 70;
    /// <summary>
    /// Several constants share code 70; its meaning depends on the entity or table record being
    /// read.
    /// </summary>
    public const int PLINE_FLAGS_CODE = 70;
    public const int LAYER_FLAGS_CODE = 70;
    public const int FLD_LEN_CODE = 73;
    public const int LAST_INT_CODE = 79;
    public const int X_EXTRU_CODE = 210;
    public const int Y_EXTRU_CODE = 220;
    public const int Z_EXTRU_CODE = 230;
    //Specific
    public const int COMMENT_CODE = 999;
    //Line
    public const int LINE_START_CODE = 10;
    public const int LINE_END_CODE = 11;
    //Block
    public const int BLOCK_FLAGS_CODE = 70;
    public const int BLOCK_BASE_CODE = 10;
    /// <summary>
    /// Block flags are bit values. For example, 16 + 64 = 80 marks an xref-dependent block that is
    /// referenced in the file.
    /// </summary>
    public const int XREF_DEPENDENT = 16;   //16 = This is an xref-dependent block
    public const int XREF_RESOLVED = 32;    //32 = This block is an xref and the xref 
                                            //     has been already resolved
    public const int REFERENCED = 64;   //64 = This block is "Referenced" in the 
                                        //     file.
    //--Insert--
    public const int XSCALE_CODE = 41;
    /// <summary>
    /// Code 42 is the Y scale for an insert but the bulge for a polyline vertex, so the entity type
    /// decides the meaning.
    /// </summary>
    public const int YSCALE_CODE = 42;
    public const int ANGLE_CODE = 50;
    public const int INS_POINT_CODE = 10;
    public const int NAME2_CODE = 3;    //Used for attributs
    //--Arc--
    public const int CENTER_CODE = 10;
    public const int RADIUS_CODE = 40;
    //--3D Face--
    public const int COND_OP_CODE = -4;
    //---
    
    /// <summary>
    /// 0 | General | Entity type (e.g. "LINE", "TEXT"). 
    /// </summary>
    public const int ENTITY_TYPE_CODE = 0;


    /// <summary>
    /// 0 | Section | "SEC". (table tag dropped since AC1012) 
    /// </summary>
    public const int SES_CODE = 0;

    /// <summary>
    /// 0 | General | End of file.  First and last row of dxf file: 0/EOF or 0/SECTION. 
    /// </summary>
    public const int FILE_SEP_CODE = 0;

    /// <summary>
    /// 0/2 |General | Start of table. (table tag dropped since AC1012)
    /// </summary>
    public const int SOT_CODE = 0;


    /// <summary>
    /// 1 | Text value | An simplified version of MText. 
    /// "\P" = new line, "{...}" groups, "\S" fraction. 
    /// </summary>
    public const int TEXTVAL_CODE = 1;


    /// <summary>
    /// 2 | General | Name. 
    /// </summary>
    public const int NAME_CODE = 2;


    /// <summary>
    /// 2 | Block name (in paper space). (table tag dropped since AC1012) 
    /// </summary>
    public const int BLOCK_NAME_CODE = 2;


    /// <summary>
    /// 2 | Section name. (no tags since AC1012) 
    /// </summary>
    public const int SECTION_NAME_CODE = 2;


    /// <summary>
    /// 5 | General | Entity handle. A unique hex value used 
    /// to cross-ref objects. Watch out for 0. 
    /// </summary>
    public const int ENT_HAND_CODE = 5;


    /// <summary>
    /// 7 | Text style name (table tag dropped since AC1012). 
    /// </summary>
    public const int TXT_STYLE_CODE = 7;


    /// <summary>
    /// 8 | Layer name (foreign key). All entities need this attribute. 
    /// </summary>
    public const int LAYER_NAME_CODE = 8;


    /// <summary>
    /// 10/20/30 a.k.a C1||C2||C3 | General | X/Y/Z coordinate of the first point. 
    /// C1 for some entities like insert, text... is the insertion coordinate too. 
    /// </summary>
    public const int FIRST_XCOORD_CODE = 10;

    /// <summary>
    /// 10/20/30 a.k.a C1||C2||C3 | General | X/Y/Z coordinate of the first point. 
    /// C1 for some entities like insert, text... is the insertion coordinate too. 
    /// </summary>
    public const int FIRST_YCOORD_CODE = 20;

    /// <summary>
    /// 10/20/30 a.k.a C1||C2||C3 | General | X/Y/Z coordinate of the first point. 
    /// C1 for some entities like insert, text... is the insertion coordinate too. 
    /// </summary>
    public const int FIRST_ZCOORD_CODE = 30;


    /// <summary>
    /// 10/20/30 | Line | X/Y/Z coordinate of the start point of a line entity. 
    /// </summary>
    public const int L_START_CODE = 10;


    /// <summary>
    /// 11/21/31 | Line | X/Y/Z coordinate of the end point of a line entity. 
    /// </summary>
    public const int L_END_CODE = 11;


    /// <summary>
    /// 40 | Text | Text height given.  
    /// </summary>
    public const int TXTHI_CODE = 40;


    /// <summary>
    /// 41 | Insert | X scale factor of a block (+/-). Default is 1. 
    /// </summary>
    public const int SCALE_X_CODE = 41;

    /// <summary>
    /// 42 | Insert | Y scale factor of a block (+/-). Default is 1. 
    /// </summary>
    public const int SCALE_Y_CODE = 42;

    /// <summary>
    /// 43 | Insert | Z scale factor of a block (+/-). Default is 1. 
    /// </summary>
    public const int SCALE_Z_CODE = 43;

    /// <summary>
    /// 42 | Polyline | Bulge factor of last vertex
    ///   (0=straight, 1/-1=semicircle, non-zero=arc). 
    /// </summary>
    public const int BULGE_CODE = 42;


    /// <summary>
    /// 50 | Insert | Rotation angle in degrees for a block. Default is 0. 
    /// </summary>
    public const int ROTATION_CODE = 50;


    /// <summary>
    /// 62 | General | Colour code, defaults to BYLAYER, 
    /// 0 indicates BYBLOCK and 256 reverts to layer. 
    /// </summary>
    public const int COLOUR_CODE = 62;


    /// <summary>
    /// 6 | General | Entity linetype. 
    /// </summary>
    public const int LTYPE_CODE = 6;


    /// <summary>
    /// 66 | General | 0 = attribs follow, 1 = last attrib. 
    /// </summary>
    public const int ATTS_FOLLOW_CODE = 66;


    /// <summary>
    /// 2 | Attributes | Attribute tag (fieldname). 
    /// </summary>
    public const int ATT_TAG_CODE = 2;


    /// <summary>
    /// 1 | Attributes | Value (content value). 
    /// </summary>
    public const int ATT_VAL_CODE = 1;


    /// <summary>
    /// 70 | Attributes | Integer value, to be checked for INVISIBLE or CONSTANT. 
    /// </summary>
    public const int ATT_FLAGS_CODE = 70;

    //Attribute flags
    public const int ATT_INVIS_FLAG = 1;
    /// <summary>
    /// Attribute flags are bit values that combine. For example, 3 means invisible and constant.
    /// </summary>
    public const int ATT_CONST_FLAG = 2;
    public const int ATT_VERIFY_FLAG = 4;
    public const int ATT_PRESET_FLAG = 8;


    /// <summary>
    /// 70 | Polyline | Flags: 0 = open, 1 = closed. 128 = POLYLINE3D. 
    /// 
    /// "3D polyline flag (bit-coded); default is 0
    ///  1 This is a closed polyline (or a polygon mesh closed in the M direction) 
    ///  2 Curve-fit vertices have been added 
    ///  4 Spline-fit vertices have been added 
    ///  8 This is a 3D polyline 
    /// 16 This is a 3D polygon mesh 
    /// 32 The polygon mesh is closed in the N direction 
    /// 64 The polyline is a polyface mesh 
    /// 128 The linetype pattern is generated continuously around the vertices 
    ///     of this polyline"
    /// </summary>
    public const int OPEN_PLINE = 0;

    /// <summary>
    /// 70 | Polyline | 1
    /// </summary>
    public const int CLOSED_PLINE = 1;

    /// <summary>
    /// 70 | Polyline | 128
    /// </summary>
    public const int POLYLINE3D = 128;

    /// <summary>
    /// 70 | Polyline | 64
    /// </summary>
    public const int PFACE_MESH = 64;

    /// <summary>
    /// 70 | Polyline | 16
    /// </summary>
    public const int PGON_MESH = 16;


    /// <summary>
    /// 66 | Vertex | Forbidden to changed. 
    ///   0=no vertices follow, 1=vertices follow. 
    /// </summary>
    public const int VERTS_FOLLOW_CODE = 66;


    /// <summary>
    /// 10/20/30 | Vertex | X/Y/Z coordinates of the vertex. 
    /// </summary>
    public const int VERTEX_COORD_CODE = 10;

    

    /// <summary>
    /// Layer is frozen.
    /// </summary>
    public const int FROZEN = 1;
    /// <summary>
    /// Layer is frozen by default in new viewports.
    /// </summary>
    public const int FROZEN_BY_DEF = 2;
    /// <summary>
    /// Layer is locked.
    /// </summary>
    public const int LOCKED = 4;
    /// <summary>
    /// Layer flags are bit values. For example, 5 means frozen and locked.
    /// </summary>
    public const int OBJECT_USED = 64;


    // Layout codes
    public const int BLOCK_EN_CODE = -2;
    /// <summary>
    /// Negative group codes do not fall into any of the ranges above.
    /// </summary>
    public const int E_NAME = -1;
    public const int EXTD_SENTINEL = -3;
    public const int EXTD_STR = 1000;
    public const int EXTD_APP_NAME = 1001;
    public const int EXTD_CTL_STR = 1002; // Control String
    public const int EXTD_LYR_STR = 1003;
    public const int EXTD_CHUNK = 1004;
    public const int EXTD_HANDLE = 1005;
    public const int EXTD_POINT = 1010;
    public const int EXTD_POS = 1011;
    public const int EXTD_DISP = 1012;
    public const int EXTD_DIR = 1013;
    public const int EXTD_FLOAT = 1040;
    public const int EXTD_DIST = 1041;
    public const int EXTD_SCALE = 1042;
    public const int EXTD_INT16 = 1070;
    /// <summary>
    /// Extended data codes lie in the 1000..1071 band, inside the limit DL_DXF_MAXGROUPCODE (1100).
    /// </summary>
    public const int EXTD_INT32 = 1071;

    // UCS codes
    public const int WCS_TRANS_CODE = 0;
    /// <summary>
    /// Coordinate system selectors run from 0 to 3.
    /// </summary>
    public const int UCS_TRANS_CODE = 1;
    public const int DCS_TRANS_CODE = 2;
    public const int PCS_TRANS_CODE = 3;

    // Library linbits
    public const int DL_DXF_MAXLINE = 1024;
    /// <summary>
    /// Upper bounds for a single input line length and a group code value.
    /// </summary>
    public const int DL_DXF_MAXGROUPCODE = 1100;


    /// <summary>
    /// Supporyed versions of AutoCAD.
    /// </summary>
    public enum version
    {
      /// <summary>
      /// Declared in ascending release order, so relational comparisons between versions follow
      /// release order only while new members are added in that order.
      /// </summary>
      AC1009,
      AC1012,
      AC1014,
      AC1015
    };
        
  }
}
