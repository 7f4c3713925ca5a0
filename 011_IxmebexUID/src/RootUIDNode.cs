/*
 * Tree node type with no data of its own; DeepCopy creates this concrete type when no target is
 * given, and equality is only the base check.
 */
using System;

namespace Ixmebex.UID
{
    [Serializable]
    public class RootUIDNode : BaseUIDNode
    {
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            return base.CompletelyEquals(node);
        }

        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            if (newNode == null)
            {
                newNode = new RootUIDNode();
            }
            base.DeepCopy(ref newNode);
        }
    }
}
