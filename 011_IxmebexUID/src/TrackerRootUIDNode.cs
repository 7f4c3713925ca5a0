/*
 * Tree node type that holds no data of its own; DeepCopy creates this concrete type when given no
 * target, and equality is the base check.
 */
using System;

namespace Ixmebex.UID
{
    [Serializable]
    public class TrackerRootUIDNode : BaseUIDNode
    {
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            return base.CompletelyEquals(node);
        }

        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            if (newNode == null)
            {
                newNode = new TrackerRootUIDNode();
            }
            base.DeepCopy(ref newNode);
        }
    }
}
