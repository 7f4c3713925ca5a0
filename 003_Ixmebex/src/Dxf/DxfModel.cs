/*
 * Collects the callbacks of a DXF read into layer, block and entity containers. The Attributes
 * property holds the current attributes, and each Add method stores a clone of them on the item.
 * SetFinalAttributes then resolves BYLAYER and BYBLOCK values against the layer container and the
 * entity's block. While a block is open, entities go into that block's container, otherwise into
 * the top-level container, and nested blocks are tracked on a stack. A polyline stays current from
 * AddPolyline until EndSequence, so the vertices in between are appended to it.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Ixmebex.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Ixmebex.Dxf
{
    public class DxfModel
    {
        public Ixmebex.UI.Unit Units
        {
            get { return m_Units; }
            set { m_Units = value; }
        }

        private Ixmebex.UI.Unit m_Units;

        /// <summary>
        /// Polyline that receives vertices; while it is null, AddVertex drops the vertex.
        /// </summary>
        DL_PolylineData m_CurrentPolyLine;
        /// <summary>
        /// Block whose container receives new entities; null means entities go to the top-level
        /// container.
        /// </summary>
        DL_BlockData m_CurrentBlock;

        public DL_EntityContainer EntityContainer
        {
            get { return m_EntityContainer; }
            set { m_EntityContainer = value; }
        }

        public DL_LayerContainer LayerContainer
        {
            get { return m_LayerContainer; }
            set { m_LayerContainer = value; }
        }

        public DL_BlockContainer BlockContainer
        {
            get { return m_BlockContainer; }
            set { m_BlockContainer = value; }
        }

        public DL_Attributes Attributes
        {
            get { return m_Attributes; }
            // Stores a clone, so later changes to the caller's object do not reach the model; a
            // null value throws.
            set { m_Attributes = value.Clone(); }
        }

        private DL_EntityContainer m_EntityContainer = new DL_EntityContainer();
        private DL_LayerContainer m_LayerContainer = new DL_LayerContainer();
        private DL_BlockContainer m_BlockContainer = new DL_BlockContainer();
        private DL_Attributes m_Attributes = new DL_Attributes();

        /// <summary>
        /// Opening block A and then block B leaves A here and B current; the first EndBlock makes A
        /// current again, and the second leaves no current block.
        /// </summary>
        private Stack<DL_BlockData> m_BlockStack = new Stack<DL_BlockData>();
        public DxfModel()
        {

        }

        public void AddLayer(DL_LayerData data)
        {
            // The layer keeps a copy of the current attributes; its color, width and line type are
            // what BYLAYER values resolve to later.
            data.Attributes = Attributes.Clone();
            this.LayerContainer.Add(data);
        }

        public void AddBlock(DL_BlockData data)
        {
            try
            {
                data.Attributes = Attributes.Clone();
                // Every block goes into the one flat block container whatever its nesting, which
                // is where AddInsert looks blocks up by name.
                this.BlockContainer.Add(data);
                if (m_CurrentBlock != null)
                {
                    m_BlockStack.Push(m_CurrentBlock);
                }
                m_CurrentBlock = data;
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void EndBlock()
        {
            try
            {
                // With no enclosing block left the current block becomes null, so an EndBlock
                // without a matching AddBlock only returns to the top level.
                if (m_BlockStack.Count > 0)
                {
                    m_CurrentBlock = m_BlockStack.Pop();
                }
                else
                {
                    m_CurrentBlock = null;
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }
        public void AddInsert(DL_InsertData data)
        {
            try
            {
                data.Attributes = Attributes.Clone();
                // The block is looked up by name when the insert is added, and SetFinalAttributes
                // reads this Block for BYBLOCK values.
                data.Block = BlockContainer.Find(data.ReferredBlockName);

                if (m_CurrentBlock != null)
                {
                    m_CurrentBlock.EntityContainer.Add(data);
                }
                else
                {
                    EntityContainer.Add(data);
                }

                // Runs after the entity is stored and overwrites its cloned attributes with
                // resolved values.
                SetFinalAttributes(data);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void AddPoint(DL_PointData data)
        {
            try
            {
                data.Attributes = Attributes.Clone();

                if (m_CurrentBlock != null)
                {
                    m_CurrentBlock.EntityContainer.Add(data);
                }
                else
                {
                    EntityContainer.Add(data);
                }
                SetFinalAttributes(data);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void AddLine(DL_LineData data)
        {
            try
            {
                data.Attributes = Attributes.Clone();

                if (m_CurrentBlock != null)
                {
                    m_CurrentBlock.EntityContainer.Add(data);
                }
                else
                {
                    EntityContainer.Add(data);
                }
                SetFinalAttributes(data);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void AddArc(DL_ArcData data)
        {
            try
            {
                data.Attributes = Attributes.Clone();

                if (m_CurrentBlock != null)
                {
                    m_CurrentBlock.EntityContainer.Add(data);
                }
                else
                {
                    EntityContainer.Add(data);
                }
                SetFinalAttributes(data);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void AddCircle(DL_CircleData data)
        {
            try
            {
                data.Attributes = Attributes.Clone();

                if (m_CurrentBlock != null)
                {
                    m_CurrentBlock.EntityContainer.Add(data);
                }
                else
                {
                    EntityContainer.Add(data);
                }
                SetFinalAttributes(data);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void AddEllipse(DL_EllipseData data)
        {
            try
            {
                data.Attributes = Attributes.Clone();

                if (m_CurrentBlock != null)
                {
                    m_CurrentBlock.EntityContainer.Add(data);
                }
                else
                {
                    EntityContainer.Add(data);
                }
                SetFinalAttributes(data);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void AddPolyline(DL_PolylineData data)
        {
            try
            {
                data.Attributes = Attributes.Clone();

                // Becomes current before it is stored, so the vertices that follow are appended to
                // it.
                m_CurrentPolyLine = data;

                if (m_CurrentBlock != null)
                {
                    m_CurrentBlock.EntityContainer.Add(data);
                }
                else
                {
                    EntityContainer.Add(data);
                }
                SetFinalAttributes(data);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void AddVertex(DL_VertexData data)
        {
            try
            {
                if (m_CurrentPolyLine != null)
                {
                    // Vertices get no attributes of their own and are kept only in the polyline's
                    // vertex list, not in any entity container.
                    m_CurrentPolyLine.Vertices.Add(data);
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void EndEntity()
        {

        }

        public void EndSequence()
        {
            // After this, vertices are dropped until the next polyline is added.
            m_CurrentPolyLine = null;
        }

        public void AddText(DL_TextData data)
        {
            try
            {
                data.Attributes = Attributes.Clone();
                if (m_CurrentBlock != null)
                {
                    m_CurrentBlock.EntityContainer.Add(data);
                }
                else
                {
                    EntityContainer.Add(data);
                }
                SetFinalAttributes(data);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void AddMText(DL_MTextData data)
        {
            try
            {
                data.Attributes = Attributes.Clone();
                if (m_CurrentBlock != null)
                {
                    m_CurrentBlock.EntityContainer.Add(data);
                }
                else
                {
                    EntityContainer.Add(data);
                }
                SetFinalAttributes(data);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        public void AddMTextChunk(string data)
        {

        }

        public void AddSpline(DL_SplineData data)
        {

        }

        public void AddControlPoint(DL_ControlPointData data)
        {

        }

        public void AddKnot(DL_KnotData data)
        {

        }

        /// <summary>
        /// Resolves from the model's current Attributes rather than the entity's, so it must run
        /// while they still describe this entity. Results are written to the entity's own clone,
        /// and the model's Attributes stay unchanged.
        /// </summary>
        public void SetFinalAttributes(DL_Entity entity)
        {
            int width = Attributes.Width;
            string lineType = Attributes.LineType;

            uint color = Attributes.Color;

            // Looked up once by the current layer name and reused for color, width and line type;
            // null when no layer of that name was added.
            DL_LayerData layerData = LayerContainer.Find(Attributes.Layer);

            // BYBLOCK takes the color of the entity's block and BYLAYER that of the layer. With no
            // block or layer the color falls back to white, and any other number is kept.
            if (color == (uint)UI.ACI.ByBlock)
            {
                if (entity.Block != null)
                {
                    color = entity.Block.Attributes.Color;
                }
                else
                {
                    color = (uint)UI.ACI.White;
                }
            }
            else if (color == (uint)UI.ACI.ByLayer)
            {
                if (layerData != null)
                {
                    color = layerData.Attributes.Color;
                }
                else
                {
                    color = (uint)UI.ACI.White;
                }
            }

            // Width follows the same pattern: ByLayer and ByBlock read the layer or block width,
            // and Default or a missing layer or block gives 1.
            if (Attributes.Width == (int)UI.Units.Width.ByLayer)
            {
                if (layerData != null)
                {
                    width = layerData.Attributes.Width;
                }
                else
                {
                    width = 1;
                }
            }
            else if (Attributes.Width == (int)UI.Units.Width.ByBlock)
            {
                if (entity.Block != null)
                {
                    width = entity.Block.Attributes.Width;
                }
                else
                {
                    width = 1;
                }
            }
            else if (Attributes.Width == (int)UI.Units.Width.Default)
            {
                width = 1;
            }
            else
            {
                width = m_Attributes.Width;
            }

            // A width still equal to ByLayer after the lookup, as when the layer's own width is
            // ByLayer, becomes 1.
            if (width == (int)UI.Units.Width.ByLayer)
            {
                width = 1;
            }

            string lineTypeValue = Attributes.LineType;

            // Compared without case. Because the LineType getter turns an empty value into
            // BYLAYER, an unset line type also resolves through the layer, and a missing layer or
            // block gives CONTINUOUS.
            if (string.Compare(lineTypeValue, "BYLAYER", true) == 0)
            {
                if (layerData != null)
                {
                    lineType = layerData.Attributes.LineType;
                }
                else
                {
                    lineType = "CONTINUOUS";
                }
            }
            else if (string.Compare(lineTypeValue, "BYBLOCK", true) == 0)
            {
                if (entity.Block != null)
                {
                    lineType = entity.Block.Attributes.LineType;
                }
                else
                {
                    lineType = "CONTINUOUS";
                }
            }
            else
            {
                lineType = Attributes.LineType;
            }

            entity.Attributes.Color = color;
            entity.Attributes.Width = width;
            entity.Attributes.LineType = lineType;
        }
    }
}
