using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace Ixmebex.UI
{
    /// <summary>
    /// The pieces raise the events declared in D2DChartCore.cs under other names; these join each
    /// name to the event it raises, so the host's handlers on the declared events are called.
    /// </summary>
    public sealed partial class D2DChartCore : UserControl
    {
        private PinnedObjectChangedDelegate ai { get { return PinnedObjectChangedEvent; } set { PinnedObjectChangedEvent = value; } }
        private UIInteractionCompleteDelegate aj { get { return UIInteractionCompleteEvent; } set { UIInteractionCompleteEvent = value; } }
        private UIInteractionCompleteDelegate InteractionModeChangedEvent { get { return UIInteractionCompleteEvent; } set { UIInteractionCompleteEvent = value; } }
        private RenderHandler ak { get { return m_BackgroundRenderHandler; } set { m_BackgroundRenderHandler = value; } }
        private ObjectMovedDelegate MovingObjectEvent { get { return ObjectMovedEvent; } set { ObjectMovedEvent = value; } }
        private ObjectFinishedMoveDelegate MovingObjectCompleteEvent { get { return ObjectFinishedMoveEvent; } set { ObjectFinishedMoveEvent = value; } }
        private ObjectCreatedDelegate AddWayPointEvent { get { return ObjectCreatedEvent; } set { ObjectCreatedEvent = value; } }
        private ZoomChangeDelegate ZoomPanEvent { get { return ZoomChangeEvent; } set { ZoomChangeEvent = value; } }
        private ZoomChangeDelegate OnChartObjectScalingChanged { get { return ZoomChangeEvent; } set { ZoomChangeEvent = value; } }

        // Released with the render resources and on detach.
        private IComparer<ChartObject> m_ChartObjectComparer;
        private RenderTarget m_RenderTarget;
    }
}
