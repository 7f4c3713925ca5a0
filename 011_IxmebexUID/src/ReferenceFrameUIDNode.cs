/*
 * Tree node type that holds no data of its own; DeepCopy creates this concrete type when it gets
 * no target, and equality is just the base check.
 */
using System;

namespace Ixmebex.UID
{
    [Serializable]
    public class ReferenceFrameUIDNode : BaseUIDNode
    {
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            return base.CompletelyEquals(node);
        }

        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            if (newNode == null)
            {
                newNode = new ReferenceFrameUIDNode();
            }
            base.DeepCopy(ref newNode);
        }
    }
}
