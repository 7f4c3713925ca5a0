/*
 * Keeps a single-rooted tree of BaseUIDNode objects keyed by tree UIDs, plus a list of orphans
 * whose parent has not been attached yet. AddNode checks and creates a node, puts it among the
 * orphans, and, unless BuildTreeAsNodesAreAdded is false, calls BuildTree to move each orphan
 * whose parent can now be found under Root. Lookups, name and type searches, sorting, cloaking and
 * expand-state copying all recurse through ChildUIDNodes, starting from Root. RemoveNode and
 * MergeSubTree edit the child lists in place, so nodes returned by the find methods stay shared
 * with the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixmebex.UID
{
    [Serializable]
    public class BaseUIDTree
    {
        /// <summary>
        /// The one node with a null parent UID; it stays null until a parentless node is attached
        /// or Root is assigned.
        /// </summary>
        BaseUIDNode m_RootNode = null;
        /// <summary>
        /// Nodes that were added but are not yet linked under a parent; BuildTree drains this list,
        /// and RemoveNode falls back to it when a node is not in the tree.
        /// </summary>
        List<BaseUIDNode> m_Orphans = new List<BaseUIDNode>();

        public BaseUIDNode Root
        {
            get { return m_RootNode; }
            set { m_RootNode = value; }
        }

        public List<BaseUIDNode> Orphans
        {
            get { return m_Orphans; }
            set { m_Orphans = value; }
        }

        /// <summary>
        /// When this is false, callers must call BuildTree themselves after adding nodes, or the
        /// new nodes stay orphans and the find methods will not see them.
        /// </summary>
        private bool m_bBuildTreeAsNodesAreAdded = true;
        public bool BuildTreeAsNodesAreAdded
        {
            get { return m_bBuildTreeAsNodesAreAdded; }
            set { m_bBuildTreeAsNodesAreAdded = value; }
        }

        /// <summary>
        /// Each outer pass scans the orphans, attaches at most one and then restarts, so the number
        /// of passes is capped at the starting orphan count. Example: orphans [C (parent B), B
        /// (parent A), A (parent null)] take three passes: A becomes Root, then B goes under A,
        /// then C goes under B. A second parentless node throws, and an orphan that has a parent
        /// UID is skipped while Root is still null.
        /// </summary>
        public void BuildTree()
        {
            for (int nLoopCount = m_Orphans.Count; nLoopCount > 0 && m_Orphans.Count > 0; nLoopCount--)  //NB : Loop guard in case of dangling parents.  We dont wanna be stuck in an infinite loop! 
            {
                bool bChildAttached = false;
                foreach (BaseUIDNode child in m_Orphans)
                {
                    if (child.ParentTreeNodeUID == null)
                    {
                        if (Root == null)
                        {
                            Root = child;
                        }
                        else
                        {
                            throw new Exception("BaseUIDTree.BuildTree() : More than one root node added (parent == null)");
                        }
                        bChildAttached = true;
                        m_Orphans.Remove(child);
                    }
                    else if (Root != null && child.ParentTreeNodeUID == Root.TreeNodeUID)
                    {
                        bChildAttached = AttachChildToParent(child, Root); //Add to root!!!
                        m_Orphans.Remove(child);
                    }
                    else if (Root != null)
                    {
                        // Find parent node here!!!
                        BaseUIDNode parent = FindNodeByTreeUID(Root.ChildUIDNodes, child.ParentTreeNodeUID);

                        // Only Root's descendants are searched here, because a parent equal to
                        // Root was handled above; if the parent is itself still an orphan, this
                        // child waits for a later pass.
                        if (parent != null)
                        {
                            bChildAttached = AttachChildToParent(child, parent);  // OK.  Found parent in tree..
                            m_Orphans.Remove(child);
                        }
                    }

                    if (bChildAttached)
                    {
                        break;  // The collection is modified while iterating it, so stop iterating once a node has been attached
                    }
                }
            }
        }

        /// <summary>
        /// Copies only Root, through BaseUIDNode.DeepCopy, into the target's root field; the
        /// orphans and BuildTreeAsNodesAreAdded are not copied, and Root must not be null. A null
        /// newTree comes back through the ref as a fresh BaseUIDTree.
        /// </summary>
        public virtual void DeepCopy(ref BaseUIDTree newTree)
        {
            if (newTree == null)
            {
                newTree = new BaseUIDTree();
            }

            Root.DeepCopy(ref newTree.m_RootNode);
        }

        public void Sort()
        {
            Sort(new DefaultBaseUIDNodeSorter());
        }

        public void Sort(IComparer<BaseUIDNode> comparer)
        {
            if (Root != null)
            {
                Sort(Root.ChildUIDNodes, comparer);
            }
        }

        /// <summary>
        /// Sorts each child list in place and then recurses into every child, so siblings are
        /// ordered at every depth while Root itself never moves.
        /// </summary>
        public void Sort(List<BaseUIDNode> nodeCollection, IComparer<BaseUIDNode> comparer)
        {
            nodeCollection.Sort(comparer);
            foreach (BaseUIDNode childNode in nodeCollection)
            {
                Sort(childNode.ChildUIDNodes, comparer);
            }
        }

        /// <summary>
        /// Drops the whole tree and all pending orphans but leaves BuildTreeAsNodesAreAdded
        /// unchanged.
        /// </summary>
        public void Clear()
        {
            m_Orphans.Clear();
            Root = null;
        }

        /// <summary>
        /// Throws an Exception for a node that is its own parent, for a UID already among the
        /// orphans or below Root, and for a type not derived from BaseUIDNode. The node is made
        /// with Activator.CreateInstance, so nodeType needs a public parameterless constructor.
        /// </summary>
        public BaseUIDNode AddNode(Type nodeType, BaseUID treeNodeUID, BaseUID parentTreeNodeUID, string name)
        {
            if (treeNodeUID == parentTreeNodeUID)
            {
                throw new Exception("UIDTree.AddNode() : Parent uid is same as node uid");
            }

            if (this.UIDExists(treeNodeUID) == true)
            {
                throw new Exception("UIDTree.AddNode() : node already exists with that uid");
            }

            if (typeof(BaseUIDNode).IsAssignableFrom(nodeType) == false)
            {
                throw new Exception("UIDTree.AddNode() : nodeType provided is not inherited from BaseUIDNode");
            }

            // If the uid is a new one then create a new uid node and place it in the collection
            BaseUIDNode newObjNode = Activator.CreateInstance(nodeType) as BaseUIDNode;
            newObjNode.TreeNodeUID = treeNodeUID;
            newObjNode.ParentTreeNodeUID = parentTreeNodeUID;
            newObjNode.Name = name;

            // Add to orphans as we wont know the parent exists until later (due to de-serialisation messing up reference ordering)
            m_Orphans.Add(newObjNode);

            if (m_bBuildTreeAsNodesAreAdded)  // Build tree after every add to get a constant tree. Can be switched off for performance reasons
            {
                BuildTree();
            }

            return newObjNode;
        }

        /// <summary>
        /// Links childNode under parentNode, sets the child's parent UID to match, and throws if a
        /// child with the same UID is already there. With a null parentNode the child becomes Root
        /// only when there is no Root yet, and the method returns false even then; a second root
        /// throws. The child is not taken off the orphans here, which BuildTree does itself.
        /// </summary>
        public bool AttachChildToParent(BaseUIDNode childNode, BaseUIDNode parentNode)
        {
            bool bAttached = false;

            if (parentNode != null)
            {
                if (parentNode.ChildUIDNodes.Find(child => child.TreeNodeUID == childNode.TreeNodeUID) == null)
                {
                    parentNode.ChildUIDNodes.Add(childNode);
                    childNode.ParentTreeNodeUID = parentNode.TreeNodeUID;
                    bAttached = true;
                }
                else
                {
                    throw new Exception("BaseUIDTree.AttachChildToParent() : Child already exists on parent");
                }
            }
            else if (Root == null)
            {
                Root = childNode;
                childNode.ParentTreeNodeUID = null;
            }
            else
            {
                throw new Exception("BaseUIDTree.AttachChildToParent() : Can not have more than one root node (parent == null)");
            }

            return bAttached;
        }

        /// <summary>
        /// Removing the root clears Root and with it every descendant, while any other node is cut
        /// from its parent's child list together with its own subtree. The orphans are searched
        /// only when nothing was removed from the tree.
        /// </summary>
        public bool RemoveNode(BaseUID treeNodeUID)
        {
            bool removed = false;

            BaseUIDNode node = FindNodeByTreeUID(treeNodeUID);

            if (node != null)  // Only if the UID exists..
            {
                // If the node to remove is the root..
                if (node.ParentTreeNodeUID == null)
                {
                    // Just make sure the root is the one we want to remove..
                    if (node == Root)
                    {
                        Root = null;  // Delete entire tree!!! LOL
                        removed = true;
                    }
                }
                else
                {
                    // Find the parent node..
                    BaseUIDNode parentNode = FindNodeByTreeUID(node.ParentTreeNodeUID);

                    if (parentNode != null)
                    {
                        // Remove the node from the parent node
                        parentNode.ChildUIDNodes.RemoveAll(child => child.TreeNodeUID == treeNodeUID);
                        removed = true;
                    }
                }
            }

            // If can not find node, or deleted node is somewhere else, or is not root, lets search the orphans
            if (removed == false)
            {
                if (m_Orphans.RemoveAll(child => child.TreeNodeUID == treeNodeUID) > 0)
                {
                    removed = true;
                }
            }

            return removed;
        }

        /// <summary>
        /// Checks Root first and then its descendants; it returns null for an empty tree or for a
        /// UID that is only among the orphans.
        /// </summary>
        public BaseUIDNode FindNodeByTreeUID(BaseUID treeNodeUID)
        {
            BaseUIDNode findNode = null;

            if (Root != null)
            {
                if (Root.TreeNodeUID == treeNodeUID)
                {
                    findNode = Root;
                }
                else
                {
                    findNode = FindNodeByTreeUID(Root.ChildUIDNodes, treeNodeUID);
                }
            }

            return findNode;
        }

        /// <summary>
        /// Searches depth first and returns the first match in list order; a null UID returns null
        /// without searching, and UIDs are compared with BaseUID's == operator.
        /// </summary>
        public BaseUIDNode FindNodeByTreeUID(List<BaseUIDNode> nodeCollection, BaseUID treeNodeUID)
        {
            BaseUIDNode findNode = null;

            if (treeNodeUID != null)
            {
                foreach (BaseUIDNode node in nodeCollection)
                {
                    if (node.TreeNodeUID == treeNodeUID)
                    {
                        findNode = node;
                        break;
                    }
                    else
                    {
                        BaseUIDNode tmpNode = FindNodeByTreeUID(node.ChildUIDNodes, treeNodeUID);
                        if (tmpNode != null)
                        {
                            findNode = tmpNode;
                            break;
                        }
                    }
                }
            }

            return findNode;
        }

        /// <summary>
        /// Root is tested on its own, and its children are searched whether or not Root matched.
        /// </summary>
        public List<BaseUIDNode> FindNodesByName(string name)
        {
            List<BaseUIDNode> nodes = new List<BaseUIDNode>();

            if (Root != null)
            {
                if (Root.Name == name)
                {
                    nodes.Add(Root);
                }

                List<BaseUIDNode> childNodes = FindNodesByName(Root.ChildUIDNodes, name);
                nodes.AddRange(childNodes);
            }

            return nodes;
        }

        /// <summary>
        /// Once a node matches, its children are not searched, so if A named "x" has a child B also
        /// named "x", only A is returned.
        /// </summary>
        public List<BaseUIDNode> FindNodesByName(List<BaseUIDNode> nodeCollection, string name)
        {
            List<BaseUIDNode> nodes = new List<BaseUIDNode>();

            foreach (BaseUIDNode node in nodeCollection)
            {
                if (node.Name == name)
                {
                    nodes.Add(node);
                }
                else
                {
                    List<BaseUIDNode> childNodes = FindNodesByName(node.ChildUIDNodes, name);
                    nodes.AddRange(childNodes);
                }
            }

            return nodes;
        }

        public List<BaseUIDNode> FindNodesByType(Type type)
        {
            List<BaseUIDNode> nodes = new List<BaseUIDNode>();

            if (Root != null)
            {
                if (Root.GetType() == type)
                {
                    nodes.Add(Root);
                }

                List<BaseUIDNode> childNodes = FindNodesByType(Root.ChildUIDNodes, type);
                nodes.AddRange(childNodes);
            }

            return nodes;
        }

        /// <summary>
        /// Compares the exact runtime type, so nodes of subclasses of type are not returned, and
        /// like the name search it does not descend below a matching node.
        /// </summary>
        public List<BaseUIDNode> FindNodesByType(List<BaseUIDNode> nodeCollection, Type type)
        {
            List<BaseUIDNode> nodes = new List<BaseUIDNode>();

            foreach (BaseUIDNode node in nodeCollection)
            {
                if (node.GetType() == type)
                {
                    nodes.Add(node);
                }
                else
                {
                    List<BaseUIDNode> childNodes = FindNodesByType(node.ChildUIDNodes, type);
                    nodes.AddRange(childNodes);
                }
            }

            return nodes;
        }

        public List<BaseUIDNode> FindNodesByTreeUIDType(Type type)
        {
            List<BaseUIDNode> nodes = new List<BaseUIDNode>();

            if (Root != null)
            {
                if (Root.TreeNodeUID.GetType() == type)
                {
                    nodes.Add(Root);
                }

                List<BaseUIDNode> childNodes = FindNodesByTreeUIDType(Root.ChildUIDNodes, type);
                nodes.AddRange(childNodes);
            }

            return nodes;
        }

        /// <summary>
        /// Compares the runtime type of each node's TreeNodeUID, which must not be null, and does
        /// not descend below a matching node.
        /// </summary>
        public List<BaseUIDNode> FindNodesByTreeUIDType(List<BaseUIDNode> nodeCollection, Type type)
        {
            List<BaseUIDNode> nodes = new List<BaseUIDNode>();

            foreach (BaseUIDNode node in nodeCollection)
            {
                if (node.TreeNodeUID.GetType() == type)
                {
                    nodes.Add(node);
                }
                else
                {
                    List<BaseUIDNode> childNodes = FindNodesByTreeUIDType(node.ChildUIDNodes, type);
                    nodes.AddRange(childNodes);
                }
            }

            return nodes;
        }

        /// <summary>
        /// With recursive false only node itself changes; with true every descendant gets the same
        /// state.
        /// </summary>
        public void SetCloakState(BaseUIDNode node, bool state, bool recursive)
        {
            node.Cloaked = state;
            if (recursive)
            {
                SetCloakState(node.ChildUIDNodes, state);
            }
        }

        public void SetCloakState(List<BaseUIDNode> nodeCollection, bool state)
        {
            foreach (BaseUIDNode node in nodeCollection)
            {
                node.Cloaked = state;
                SetCloakState(node.ChildUIDNodes, state);
            }
        }

        /// <summary>
        /// Copies this tree's Expanded flags onto the nodes of destinationTree that have the same
        /// UID; the two roots are paired directly without comparing UIDs, and both roots must be
        /// non-null.
        /// </summary>
        public void CopyOutExistingTreeNodeExpandStates(BaseUIDTree destinationTree)
        {
            if (destinationTree != null)
            {
                destinationTree.Root.Expanded = this.Root.Expanded;

                this.CopyOutExistingTreeNodeExpandStates(destinationTree.Root.ChildUIDNodes);
            }
        }

        public void CopyOutExistingTreeNodeExpandStates(List<BaseUIDNode> destinationChildUIDNodeCollection)
        {
            foreach (BaseUIDNode node in destinationChildUIDNodeCollection)
            {
                // Each destination node is looked up by UID in this tree, so nodes that exist only
                // in the destination keep their own Expanded value.
                BaseUIDNode findNode = FindNodeByTreeUID(node.TreeNodeUID);
                if (findNode != null)
                {
                    node.Expanded = findNode.Expanded;
                }
                CopyOutExistingTreeNodeExpandStates(node.ChildUIDNodes);
            }
        }

        /// <summary>
        /// When this tree is empty it takes over the subtree's root as it is. Otherwise
        /// subTree.Root itself is not merged: each of its direct children either replaces the node
        /// with the same UID at the same index in that node's parent, dropping the old node's
        /// subtree, or is appended under this Root. Expand states are first copied into the subtree
        /// so that replaced nodes keep this tree's Expanded values.
        /// </summary>
        public void MergeSubTree(BaseUIDTree subTree)
        {
            if (this.Root == null)
            {
                this.Root = subTree.Root;
            }
            else
            {
                //Backup/restore current expand states
                CopyOutExistingTreeNodeExpandStates(subTree);

                foreach (BaseUIDNode childNode in subTree.Root.ChildUIDNodes)
                {
                    BaseUIDNode foundNode = this.FindNodeByTreeUID(childNode.TreeNodeUID);
                    if (foundNode != null)
                    {
                        // Replace the existing node in place with the new one
                        BaseUIDNode foundParentNode = this.FindNodeByTreeUID(foundNode.ParentTreeNodeUID);
                        // Keeping the index preserves sibling order; the found node needs a parent
                        // in this tree, so it may not be Root.
                        int index = foundParentNode.ChildUIDNodes.IndexOf(foundNode);

                        foundParentNode.ChildUIDNodes.Remove(foundNode);
                        foundParentNode.ChildUIDNodes.Insert(index, childNode);

                        childNode.ParentTreeNodeUID = foundParentNode.TreeNodeUID;
                    }
                    else if (this.Root != null)
                    {
                        // Add node to root of main tree next..
                        this.Root.ChildUIDNodes.Add(childNode);
                    }
                    else
                    {
                        this.Root = subTree.Root;
                    }
                }
            }
        }

        /// <summary>
        /// Looks among the orphans and among Root's descendants; AddNode uses it to reject
        /// duplicate UIDs.
        /// </summary>
        private bool UIDExists(BaseUID treeNodeUID)
        {
            bool inOrphans = m_Orphans.Exists(node => node.TreeNodeUID == treeNodeUID);

            bool inTree = false;
            // Even if it is not in the orphans, it may already be in the tree, so check against the full tree as well
            if (Root != null)
            {
                if (FindNodeByTreeUID(Root.ChildUIDNodes, treeNodeUID) != null)
                {
                    inTree = true;
                }
            }

            return inTree || inOrphans;
        }

        /// <summary>
        /// Orders nodes by Name with string.Compare, which is culture-sensitive and puts a null
        /// name before any non-null one.
        /// </summary>
        private class DefaultBaseUIDNodeSorter : IComparer<BaseUIDNode>
        {
            public int Compare(BaseUIDNode nx, BaseUIDNode ny)
            {
                return string.Compare(nx.Name, ny.Name);
            }
        }
    }
}
