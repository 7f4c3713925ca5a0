/*
 * Exercises BaseUID conversion, XML persistence and type lookup, then the BaseUIDTree built from
 * such IDs. The XML tests save through a helper that wraps each ID in a Job element and load it
 * back by name. The tree tests share a builder that adds a child before its parent, so the tree
 * must hold the child as an orphan and attach it later. The tree is then searched, deep-copied,
 * pruned, fed bad nodes and merged with a subtree.
 */
using System;
using System.Linq;
using System.Xml;
using Ixmebex.UID;
using Xunit;

namespace WelvoRia.Tests
{
    public class UIDTests
    {
        /// <summary>
        /// Returns the Job root so callers can load from it by the same name.
        /// </summary>
        static XmlElement Save(string name, BaseUID uid)
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Job");
            doc.AppendChild(root);
            BaseUID.SaveUIDToXML(ref doc, ref root, name, uid);
            return root;
        }

        [Fact]
        public void UidSurvivesBase64AndXmlRoundTrip()
        {
            var uid = new NavControllerDeviceUID(UIDType.Generate);
            // The Base64 text must parse back to the same Int64 value.
            Assert.True(BaseUID.TryParse_Base64StringToInt64(uid.ValueAsBase64String(), out long n64));
            Assert.Equal(uid.Value, n64);

            XmlElement root = Save("Controller", uid);
            BaseUID loaded = BaseUID.LoadUIDFromXML(root, "Controller");
            Assert.IsType<NavControllerDeviceUID>(loaded);
            // The loaded object is new, so this relies on == comparing values.
            Assert.True(loaded == uid);
            // The saved element is root's first child, and generating straight from it also yields
            // the derived type.
            Assert.IsType<NavControllerDeviceUID>(BaseUID.GenerateUIDFromXML((XmlElement)root.FirstChild));
        }

        [Fact]
        public void XmlLoadErrorPaths()
        {
            // A null ID saved under a name loads back as null rather than throwing.
            Assert.Null(BaseUID.LoadUIDFromXML(Save("Null", null), "Null"));
            // A name that was never saved also gives null.
            Assert.Null(BaseUID.LoadUIDFromXML(Save("Other", new RigReferenceFrameUID()), "Missing"));
            Assert.Equal(42, BaseUID.GenerateUIDFromNameValuePair(typeof(DepthDeviceUID).ToString(), "42").Value);
            // Assert.Throws needs ApplicationException exactly, both for an unparsable value and
            // for an unknown type name.
            Assert.Throws<ApplicationException>(() => BaseUID.GenerateUIDFromNameValuePair(typeof(DepthDeviceUID).ToString(), "not a number"));
            Assert.Throws<ApplicationException>(() => BaseUID.GenerateUIDFromNameValuePair("Ixmebex.UID.NoSuchUID", 5));
        }

        [Fact]
        public void DerivedTypesListEveryUidClassOnce()
        {
            var listed = BaseUID.GetDerivedTypes();
            // BaseUID counts as assignable to itself, so the base type must be listed too.
            var all = typeof(BaseUID).Assembly.GetTypes().Where(t => typeof(BaseUID).IsAssignableFrom(t));
            Assert.Equal(listed.Count, listed.Distinct().Count());
            // An empty difference means each such type appears in the list.
            Assert.Empty(all.Except(listed));
        }

        /// <summary>
        /// Builds Root → Ship → Heading, adding Heading first so it starts as an orphan of the
        /// not-yet-added Ship frame.
        /// </summary>
        static BaseUIDTree Tree(out BaseUID root, out BaseUID frame, out BaseUID obs)
        {
            var tree = new BaseUIDTree();
            root = new PerProcessUID(); frame = new ShipReferenceFrameUID(); obs = new HeadingObsUID();
            tree.AddNode(typeof(ObservationUIDNode), obs, frame, "Heading");   // parent not there yet: orphan
            tree.AddNode(typeof(RootUIDNode), root, null, "Root");
            tree.AddNode(typeof(ReferenceFrameUIDNode), frame, root, "Ship");
            return tree;
        }

        [Fact]
        public void TreeAttachesOrphansAndFindsNodes()
        {
            BaseUIDTree tree = Tree(out BaseUID root, out BaseUID frame, out BaseUID obs);
            // Heading left the orphan list once its parent Ship was added.
            Assert.Empty(tree.Orphans);
            // A lookup by ID returns the same instance as walking Root's single child, then that
            // child's single child.
            Assert.Same(tree.FindNodeByTreeUID(obs), tree.Root.ChildUIDNodes.Single().ChildUIDNodes.Single());
            Assert.Equal("Heading", tree.FindNodesByTreeUIDType(typeof(HeadingObsUID)).Single().Name);
            Assert.Single(tree.FindNodesByType(typeof(ReferenceFrameUIDNode)));

            BaseUIDTree copy = null;
            tree.DeepCopy(ref copy);
            Assert.True(copy.Root.CompletelyEquals(tree.Root));
            copy.FindNodeByTreeUID(obs).Name = "Changed";
            // Renaming a node in the copy breaks equality, so the copy shares no nodes with the
            // original and CompletelyEquals compares names.
            Assert.False(copy.Root.CompletelyEquals(tree.Root));

            Assert.True(tree.RemoveNode(frame));
            // Removing Ship also drops its child Heading.
            Assert.Null(tree.FindNodeByTreeUID(obs));
        }

        [Fact]
        public void TreeRejectsBadNodesAndKeepsDanglingOrphans()
        {
            BaseUIDTree tree = Tree(out BaseUID root, out BaseUID frame, out BaseUID obs);
            // Rejected in turn: a node that is its own parent, an ID already in the tree, and a
            // node type that is not a node class.
            Assert.Throws<Exception>(() => tree.AddNode(typeof(RootUIDNode), root, root, "Self"));
            Assert.Throws<Exception>(() => tree.AddNode(typeof(ReferenceFrameUIDNode), frame, root, "Again"));
            Assert.Throws<Exception>(() => tree.AddNode(typeof(string), new RigReferenceFrameUID(), root, "Type"));

            var dangling = new DiverReferenceFrameUID();
            // The World frame is never added, so this node stays orphaned and is the last entry in
            // Orphans.
            tree.AddNode(typeof(ReferenceFrameUIDNode), dangling, new WorldReferenceFrameUID(), "Lost");
            Assert.Equal(dangling, tree.Orphans.Last().TreeNodeUID);
            // RemoveNode also removes orphans.
            Assert.True(tree.RemoveNode(dangling));
            // A second root is rejected.
            Assert.Throws<Exception>(() => tree.AddNode(typeof(RootUIDNode), new PerProcessUID(), null, "Root2"));
        }

        [Fact]
        public void MergeReplacesInPlaceAndAppendsNew()
        {
            BaseUIDTree tree = Tree(out BaseUID root, out BaseUID frame, out BaseUID obs);
            // Set before the merge, to check that the node's state survives being replaced.
            tree.FindNodeByTreeUID(frame).Expanded = true;

            var sub = new BaseUIDTree();
            var rov = new ROVReferenceFrameUID();
            sub.AddNode(typeof(RootUIDNode), root, null, "Root");
            sub.AddNode(typeof(ReferenceFrameUIDNode), frame, root, "Ship renamed");
            sub.AddNode(typeof(ReferenceFrameUIDNode), rov, root, "ROV");
            // Ship's existing node keeps its place and its Expanded flag but takes the new name,
            // and the new ROV node is appended after it.
            tree.MergeSubTree(sub);

            Assert.Equal(new[] { "Ship renamed", "ROV" }, tree.Root.ChildUIDNodes.Select(n => n.Name));
            Assert.True(tree.FindNodeByTreeUID(frame).Expanded);
        }
    }
}
