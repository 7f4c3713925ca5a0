using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// A node of a BaseUIDTree: its own UID, its parent's UID (null for the root), a display name,
	/// view states and its children. Subclasses add their fields and extend CompletelyEquals and
	/// DeepCopy.
	/// </summary>
	[Serializable]
	public class BaseUIDNode
	{
		private List<BaseUIDNode> m_ChildUIDNodes = new List<BaseUIDNode>();

		public BaseUID TreeNodeUID { get; set; }
		public BaseUID ParentTreeNodeUID { get; set; }
		public string Name { get; set; }
		public bool Cloaked { get; set; }
		public bool Expanded { get; set; }

		public List<BaseUIDNode> ChildUIDNodes
		{
			get { return m_ChildUIDNodes; }
			set { m_ChildUIDNodes = value; }
		}

		public BaseUIDNode()
		{
		}

		/// <summary>
		/// Compares the shared fields and, in order, the whole subtree. The node type is not
		/// compared.
		/// </summary>
		public virtual bool CompletelyEquals(BaseUIDNode node)
		{
			if (node == null || TreeNodeUID != node.TreeNodeUID || ParentTreeNodeUID != node.ParentTreeNodeUID
				|| Name != node.Name || Cloaked != node.Cloaked || Expanded != node.Expanded
				|| ChildUIDNodes.Count != node.ChildUIDNodes.Count)
			{
				return false;
			}
			for (int i = 0; i < ChildUIDNodes.Count; i++)
			{
				if (!ChildUIDNodes[i].CompletelyEquals(node.ChildUIDNodes[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Copies the shared fields into newNode and gives it copies of all children, each made by
		/// the child's own DeepCopy. The UIDs themselves are shared, not cloned.
		/// </summary>
		public virtual void DeepCopy(ref BaseUIDNode newNode)
		{
			if (newNode == null)
			{
				newNode = new BaseUIDNode();
			}
			newNode.TreeNodeUID = TreeNodeUID;
			newNode.ParentTreeNodeUID = ParentTreeNodeUID;
			newNode.Name = Name;
			newNode.Cloaked = Cloaked;
			newNode.Expanded = Expanded;
			newNode.ChildUIDNodes = new List<BaseUIDNode>();
			foreach (BaseUIDNode child in ChildUIDNodes)
			{
				BaseUIDNode newChild = null;
				child.DeepCopy(ref newChild);
				newNode.ChildUIDNodes.Add(newChild);
			}
		}
	}
}
