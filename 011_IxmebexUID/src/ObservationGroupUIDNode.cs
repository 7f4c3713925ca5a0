/*
 * Tree node that adds an observation type to BaseUIDNode, defaulting to Unknown, and includes it
 * in full equality checks and deep copies.
 */
using System;

namespace Ixmebex.UID
{
    [Serializable]
    public class ObservationGroupUIDNode : BaseUIDNode
    {
        public EObservationType ObservationType { get; set; }

        public ObservationGroupUIDNode()
        {
            ObservationType = EObservationType.Unknown;
        }

        /// <summary>
        /// The base comparison runs first, and the cast node's ObservationType is read only when
        /// that comparison succeeded.
        /// </summary>
        public override bool CompletelyEquals(BaseUIDNode node)
        {
            bool bEquals = base.CompletelyEquals(node);

            ObservationGroupUIDNode groupNode = node as ObservationGroupUIDNode;

            if (bEquals)
            {
                if (this.ObservationType == groupNode.ObservationType)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets ObservationType before base.DeepCopy copies the shared fields, and skips it when
        /// the target passed in is another node type.
        /// </summary>
        public override void DeepCopy(ref BaseUIDNode newNode)
        {
            if (newNode == null)
            {
                newNode = new ObservationGroupUIDNode();
            }

            if (newNode is ObservationGroupUIDNode)
            {
                (newNode as ObservationGroupUIDNode).ObservationType = ObservationType;
            }

            base.DeepCopy(ref newNode);
        }
    }
}
