using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Ixmebex.Dxf
{
    /// <summary>
    /// Reads an ASCII DXF drawing (group code / value line pairs) and hands each record to a new
    /// DxfModel through its Add callbacks, in file order. Layers come from the LAYER table entries,
    /// block definitions from BLOCK/ENDBLK, and the entities LINE, ARC, CIRCLE, ELLIPSE, POINT,
    /// POLYLINE/VERTEX/SEQEND, LWPOLYLINE, TEXT, MTEXT and INSERT are decoded; other records are
    /// skipped.
    /// </summary>
    public class DxfEngine
    {
        public static DxfModel DecodeFile(string fileName)
        {
            return DecodeString(File.ReadAllText(fileName));
        }

        public static DxfModel DecodeString(string content)
        {
            DxfModel model = new DxfModel();
            // Turning CRLF and bare CR into LF lets files from any platform split into one entry
            // per line. Bare CR endings would otherwise leave many entries on one line.
            string[] lines = content.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');

            string type = null;
            Dictionary<int, string> values = new Dictionary<int, string>();
            List<double> xs = new List<double>(), ys = new List<double>();

            // Entries are read as pairs, code then value. A final unpaired line is ignored. A code
            // that is not an integer throws with its 1-based line number.
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                int code;
                if (!int.TryParse(lines[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
                    throw new FormatException("DXF group code expected at line " + (i + 1));
                string value = lines[i + 1].Trim();

                // A record is complete only when the next code 0 arrives. It is dispatched before
                // the buffers are cleared, so a record with no later code 0 is never dispatched.
                if (code == 0)
                {
                    if (type != null)
                        Dispatch(model, type, values, xs, ys);
                    type = value.ToUpperInvariant();
                    values.Clear();
                    xs.Clear();
                    ys.Clear();
                    // Nothing after EOF is read.
                    if (type == "EOF")
                        break;
                }
                else if (code == 10)
                    xs.Add(Double(value));
                else if (code == 20)
                    ys.Add(Double(value));

                // MTEXT text longer than 250 characters comes in code 3 chunks ahead of code 1.
                if (code == 3 && values.ContainsKey(3))
                    values[3] += value;
                else if (code != 0)
                    values[code] = value;
            }

            return model;
        }

        /// <summary>
        /// The model's Attributes are replaced before every record, so each Add sees its own layer
        /// (code 8, default "0"), colour, weight and line type. A negative colour is taken as its
        /// absolute value.
        /// </summary>
        private static void Dispatch(DxfModel model, string type, Dictionary<int, string> v, List<double> xs, List<double> ys)
        {
            // Code 62 colour and 370 line weight default to BYLAYER, as does the line type.
            model.Attributes = new DL_Attributes(Text(v, 8, "0"), (uint)Math.Abs(Int(v, 62, (int)UI.ACI.ByLayer)),
                                                 Int(v, 370, (int)UI.Units.Width.ByLayer), Text(v, 6, "BYLAYER"));

            switch (type)
            {
                case "LAYER":
                    // A layer's own attributes carry its name; a negative colour only marks it off.
                    model.Attributes = new DL_Attributes(Text(v, 2, ""), (uint)Math.Abs(Int(v, 62, (int)UI.ACI.White)),
                                                         Int(v, 370, (int)UI.Units.Width.ByLayer), Text(v, 6, "CONTINUOUS"));
                    // Name and flags come from codes 2 and 70.
                    model.AddLayer(new DL_LayerData(Text(v, 2, ""), Int(v, 70, 0)));
                    break;
                case "BLOCK":
                    model.AddBlock(new DL_BlockData(Text(v, 2, ""), Int(v, 70, 0), Double(v, 10), Double(v, 20), Double(v, 30)));
                    break;
                case "ENDBLK":
                    model.EndBlock();
                    break;
                case "POINT":
                    model.AddPoint(new DL_PointData(Double(v, 10), Double(v, 20), Double(v, 30)));
                    break;
                case "LINE":
                    model.AddLine(new DL_LineData(Double(v, 10), Double(v, 20), Double(v, 30), Double(v, 11), Double(v, 21), Double(v, 31)));
                    break;
                case "ARC":
                    model.AddArc(new DL_ArcData(Double(v, 10), Double(v, 20), Double(v, 30), Double(v, 40), Double(v, 50), Double(v, 51)));
                    break;
                case "CIRCLE":
                    model.AddCircle(new DL_CircleData(Double(v, 10), Double(v, 20), Double(v, 30), Double(v, 40)));
                    break;
                case "ELLIPSE":
                    model.AddEllipse(new DL_EllipseData(Double(v, 10), Double(v, 20), Double(v, 30), Double(v, 11), Double(v, 21), Double(v, 31),
                                                        Double(v, 40, 1.0), Double(v, 41), Double(v, 42, 2 * Math.PI)));
                    break;
                case "POLYLINE":
                    // A POLYLINE's vertices arrive as separate VERTEX records, up to SEQEND.
                    model.AddPolyline(new DL_PolylineData(0, Int(v, 71, 0), Int(v, 72, 0), Int(v, 70, 0)));
                    break;
                case "VERTEX":
                    model.AddVertex(new DL_VertexData(Double(v, 10), Double(v, 20), Double(v, 30), Double(v, 42)));
                    break;
                case "SEQEND":
                    model.EndSequence();
                    break;
                case "LWPOLYLINE":
                    // An LWPOLYLINE repeats codes 10 and 20 within one record. They are gathered
                    // in xs and ys because values keeps only the last of each code. Pairs stop at
                    // the shorter list; Z and bulge are not read.
                    model.AddPolyline(new DL_PolylineData(Int(v, 90, xs.Count), 0, 0, Int(v, 70, 0)));
                    for (int i = 0; i < xs.Count && i < ys.Count; i++)
                        model.AddVertex(new DL_VertexData(xs[i], ys[i]));
                    model.EndSequence();
                    break;
                case "TEXT":
                    model.AddText(new DL_TextData(Double(v, 10), Double(v, 20), Double(v, 30), Double(v, 11), Double(v, 21), Double(v, 31),
                                                  Double(v, 40, 2.5), Double(v, 41, 1.0), Int(v, 71, 0), Int(v, 72, 0), Int(v, 73, 0),
                                                  Text(v, 1, ""), Text(v, 7, "STANDARD"), Double(v, 50)));
                    break;
                case "MTEXT":
                    model.AddMText(new DL_MTextData(Double(v, 10), Double(v, 20), Double(v, 30), Double(v, 40, 2.5), Double(v, 41, 100.0),
                                                    Int(v, 71, 1), Int(v, 72, 1), Text(v, 3, "") + Text(v, 1, ""), Text(v, 7, "STANDARD"), Double(v, 50)));
                    break;
                case "INSERT":
                    model.AddInsert(new DL_InsertData(Text(v, 2, ""), Double(v, 10), Double(v, 20), Double(v, 30),
                                                      Double(v, 41, 1.0), Double(v, 42, 1.0), Double(v, 43, 1.0), Double(v, 50),
                                                      Int(v, 70, 1), Int(v, 71, 1), Double(v, 44), Double(v, 45)));
                    break;
            }
        }

        private static string Text(Dictionary<int, string> v, int code, string def)
        {
            string s;
            return v.TryGetValue(code, out s) ? s : def;
        }

        private static int Int(Dictionary<int, string> v, int code, int def)
        {
            string s;
            // Present values go through int.Parse, so a malformed number throws. The default
            // applies only when the code is absent.
            return v.TryGetValue(code, out s) ? int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture) : def;
        }

        private static double Double(Dictionary<int, string> v, int code, double def = 0.0)
        {
            string s;
            return v.TryGetValue(code, out s) ? Double(s) : def;
        }

        private static double Double(string s)
        {
            return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
