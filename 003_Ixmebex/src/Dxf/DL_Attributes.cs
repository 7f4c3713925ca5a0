/*
 * Holds the layer name, color number, width and line type that DxfModel copies onto layers, blocks
 * and entities and then resolves.
 */
namespace Ixmebex.Dxf
{
    /// <summary>
    /// Attributes for all entities and layers.
    /// </summary>
    public class DL_Attributes
    {
        public DL_Attributes()
        {
            Layer = string.Empty;
            Color = 0;
            Width = 0;
            LineType = "BYLAYER";
        }

        public DL_Attributes(string layer, uint color, int width, string lineType)
        {
            Layer = layer;
            Color = color;
            Width = width;
            LineType = lineType;
        }

        public string Layer
        {
            get { return m_Layer; }
            set { m_Layer = value; }
        }

        public uint Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public int Width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public string LineType
        {
            // An empty stored value reads back as BYLAYER, so an unset line type is later resolved
            // from the layer.
            get { if (m_LineType.Length == 0) return "BYLAYER"; else return m_LineType; }
            set { m_LineType = value; }
        }

        public DL_Attributes Clone()
        {
            // Copies the backing fields, so an empty line type stays empty in the copy yet still
            // reads as BYLAYER; the copy is a separate object, so changing it leaves this one
            // unchanged.
            DL_Attributes d = new DL_Attributes(m_Layer, m_Color, m_Width, m_LineType);

            return d;
        }

        private string m_Layer;
        private uint m_Color;
        private int m_Width;
        private string m_LineType;
    }
}
