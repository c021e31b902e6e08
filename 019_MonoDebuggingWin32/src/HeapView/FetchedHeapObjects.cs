/*
 * Indexes heap objects collected from a process by address and by exact type. It also builds a
 * type hierarchy graph, so instances can be queried by type, by open generic definition, or
 * together with all derived types and implementers. Process must be called for each entry before
 * querying: it records the entry, then reuses or creates one node per type full name and adds
 * edges from each base type and interface down to the type beneath it. Queries read the maps and
 * walk the graph's outgoing edges downward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Graph;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Win32.HeapView
{
    internal class FetchedHeapObjects
    {
        private readonly Dictionary<ulong, HeapObjectEntry> myAddressToEntryMap = new Dictionary<ulong, HeapObjectEntry>();
        private readonly Dictionary<string, HeapObjectNode> myNameToNodeMap = new Dictionary<string, HeapObjectNode>();
        private readonly Dictionary<string, HashSet<HeapObjectNode>> myGenericNameToNodes = new Dictionary<string, HashSet<HeapObjectNode>>();
        private readonly DirectedGraph<HeapObjectNode> myGraph = new DirectedGraph<HeapObjectNode>();

        public void Process(HeapObjectEntry heapObjectEntry)
        {
            // A later entry at the same address replaces the earlier one in the address map,
            // though both are still added to their type nodes.
            myAddressToEntryMap[heapObjectEntry.Object.address] = heapObjectEntry;
            TraverseHierarchy(heapObjectEntry.MetadataType)
               .Add(heapObjectEntry);
        }

        [CanBeNull]
        public HeapObjectEntry? GetAtAddress(ulong address)
        {
            return myAddressToEntryMap.TryGetValue(address);
        }

        [NotNull]
        [Pure]
        public IEnumerable<HeapObjectNode> GetAllObjects()
        {
            // Interface nodes are left out; nodes created only as base classes are still returned,
            // with no entries of their own.
            return myNameToNodeMap.Values.Where(x => !x.MetadataType.IsInterface);
        }

        [NotNull]
        [Pure]
        public IList<HeapObjectEntry> GetInstancesOf([NotNull] IMetadataTypeLite metadataType)
        {
            // An open generic definition matches every closed construction recorded under its full
            // name; for example, List<> yields the entries of List<int> and List<string>.
            if (metadataType.IsGenericTypeDefinition)
                return GetNodesForOpenGenericType(metadataType).SelectMany(x => x.GetEntries()).ToList();

            return GetNodeForClosedGenericTypeOrNonGenericType(metadataType)?.GetEntries() ?? EmptyList<HeapObjectEntry>.Instance;
        }

        [NotNull]
        [Pure]
        public IList<HeapObjectEntry> GetInstancesAndDescendantsOf([NotNull] IMetadataTypeLite metadataType)
        {
            var container = new List<HeapObjectEntry>();
            var visited = new HashSet<HeapObjectNode>();

            if (metadataType.IsGenericTypeDefinition)
            {
                foreach (var openGenericTypeNode in GetNodesForOpenGenericType(metadataType))
                    GetAllChildrenEntriesAndSelf(openGenericTypeNode, container, visited);
                return container;
            }

            var closedGenericTypeOrNonGenericTypeNode = GetNodeForClosedGenericTypeOrNonGenericType(metadataType);
            if (closedGenericTypeOrNonGenericTypeNode == null)
                return EmptyList<HeapObjectEntry>.Instance;

            GetAllChildrenEntriesAndSelf(closedGenericTypeOrNonGenericTypeNode, container, visited);
            return container;
        }

        private void GetAllChildrenEntriesAndSelf([NotNull] HeapObjectNode node, [NotNull] List<HeapObjectEntry> container, [NotNull] HashSet<HeapObjectNode> visited)
        {
            // The visited set stops a type reached both through its base class and through an
            // interface from being counted twice.
            if (!visited.Add(node))
                return;

            container.AddRange(node.GetEntries());
            foreach (var outgoing in myGraph.TryGetOutgoing(node))
                GetAllChildrenEntriesAndSelf(outgoing, container, visited);
        }

        [NotNull]
        private HeapObjectNode TraverseHierarchy([NotNull] IMetadataTypeLite metadataType)
        {
            // Nodes are memoized by full name, so each type gets one node, and the node is stored
            // before recursing so that shared ancestors are reused.
            if (myNameToNodeMap.TryGetValue(metadataType.FullName, out var result))
                return result;

            result = CreateAndAddNode(metadataType);

            if (metadataType.BaseType != null)
                myGraph.AddDependency(TraverseHierarchy(metadataType.BaseType), result);

            foreach (var implementedInterface in metadataType.ImplementedInterfaces)
                myGraph.AddDependency(TraverseHierarchy(implementedInterface), result);

            return result;
        }

        [NotNull]
        private HeapObjectNode CreateAndAddNode([NotNull] IMetadataTypeLite metadataType)
        {
            var result = new HeapObjectNode(metadataType);
            myNameToNodeMap.Add(metadataType.FullName, result);

            // Closed generic types are also indexed under their definition's full name, which the
            // open generic queries rely on.
            if (metadataType.IsGenericType)
                myGenericNameToNodes.GetOrCreateValue(
                    metadataType.GetGenericTypeDefinition().FullName,
                    () => new HashSet<HeapObjectNode>())
                    .Add(result);

            return result;
        }

        [NotNull]
        private ICollection<HeapObjectNode> GetNodesForOpenGenericType([NotNull] IMetadataTypeLite metadataType)
            => (ICollection<HeapObjectNode>) myGenericNameToNodes.TryGetValue(metadataType.FullName) ?? Array.Empty<HeapObjectNode>();

        [CanBeNull]
        private HeapObjectNode GetNodeForClosedGenericTypeOrNonGenericType([NotNull] IMetadataTypeLite metadataType)
            => myNameToNodeMap.TryGetValue(metadataType.FullName);
    }
}
