using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace OBBEBEX.Sesam.Sif.Graph
{
    /// <summary>
    /// Represents the structure of the element bisection PORT subroutine that has been deprecated after translation e to C#.
    /// Computes bisecting such that number of nodes in each partition is nearly equal and that angles between
    /// the interface is large as possible, disregarding the interface nodes.
    /// </summary>
    public class ElementBisection
    {
        /// <summary>
        /// Gets or sets the number of edges between side A and side B.
        /// </summary>
        /// <value>number of edges between A and B</value>
        private int NumberOfEdgesBetweenAB { get; set; }

        /// <summary>
        /// Gets or sets the number of nodes.
        /// </summary>
        /// <value>number of nodes</value>
        private int NumberOfNodes { get; set; }

        /// <summary>
        /// Gets or sets the number of nodes A currently in the reach set R.
        /// </summary>
        /// <value>number of nodes in A in R</value>
        private int NumberOfNodesInA { get; set; }

        /// <summary>
        /// Gets or sets the number of un assigned nodes in A in the reach set R.
        /// </summary>
        /// <value>un assigned nodes in A in R</value>
        private int NumberOfUnAssignedNodesInAInReachSetR { get; set; }

        /// <summary>
        /// Gets or sets the number of un assigned nodes in B in the reach set R.
        /// </summary>
        /// <value>un assigned nodes in B in R</value>
        private int NumberOfUnAssignedNodesInBInReachSetR { get; set; }

        /// <summary>
        /// Computes the element bisection.
        /// </summary>
        /// <param name="ElementNodeConnectivity">The element node connectivity.</param>
        /// <returns>
        /// International output description of element bisection. Sides A, B and Interface (denoted as 2(when it contains attached nodes). Only elements have bisection structure.
        /// See src code.
        /// </returns>
        public int[] ComputeAnElementBisectionRandom(ref Adjacency ElementNodeConnectivity)
        {
            // Node-to-node graph with self entries, built from the element connectivity.
            var G = BuildTheFullGraph(ref ElementNodeConnectivity);

            NumberOfNodes = G.NumberOfVertices;

            ConstructAnInitialRSetPartition(
                ref G,
                out var marker,
                out var RSubTrees,
                out var RSubTreeSizes);

            // construct the A and B set partition
            var sideOfNode = new int[NumberOfNodes + 1];

            // Only subtrees whose root is marked -1 or -2 are assigned to a side; the root and all
            // nodes in its subtree receive the same side.
            foreach (var RSubTreesElement in RSubTrees)
            {
                // -1 means the marker did not identify a side and the subtree is left unassigned
                // in sideOfNode.
                int side = -1;
                // check which side it marks and therefore record for storing the nodes by the markers
                if (marker[RSubTreesElement.Key] == Partition.rootInA)
                {
                    side = Partition.nodeInA;
                }
                else if (marker[RSubTreesElement.Key] == Partition.rootInB)
                {
                    side = Partition.nodeInB;
                }

                if (side > -1) // only if side is A or B
                {
                    // keeping track of the A and B sides
                    sideOfNode[RSubTreesElement.Key] = side;
                    foreach (var connectiveNodes in RSubTreesElement.Value)
                    {
                        sideOfNode[connectiveNodes] = side;
                    }
                }
            }

            // interfaceSetMarker is indexed by element number from 1; slot 0 is overwritten with
            // the element count at the end.
            var originalNumberOfElements = ElementNodeConnectivity.NumberOfVertices;
            var interfaceSetMarker = new int[originalNumberOfElements + 1];
            // Node is in set A, or B or else by default it is in interface. here we have no interface yet
            // start from 1 and use 0 at 0th position for denoting total number of elements
            foreach (var pair in ElementNodeConnectivity)
            {
                // An element goes to side B as soon as any one of its nodes is on side B, and to
                // side A otherwise, so there are no interface elements in this output.
                var isA = true;
                foreach (var neighboursOfANode in pair.Value.Neighbours)
                {
                    if (sideOfNode[neighboursOfANode] == Partition.nodeInB) // if one of the neighbours of vertex is in B interface
                    {
                        isA = false;
                        break;
                    }
                }

                if (isA)
                {
                    interfaceSetMarker[pair.Key] = Partition.nodeInA;
                }
                else
                {
                    interfaceSetMarker[pair.Key] = Partition.nodeInB;
                }
            }

            // Slot 0 carries the element count so callers can size loops without a separate value.
            interfaceSetMarker[0] = originalNumberOfElements;
            return interfaceSetMarker;
        }

        /// <summary>
        /// Builds the graph from the ELEMENT_NODE connectivity information. We propagate from the root node
        /// until we find the level with the largest width and call it as the level to start adding the nodes
        /// to set R (reach set). In this fashion we can divide the whole domain into two subdomains.
        /// </summary>
        /// <param name="ElementNodeConnectivity">The ELEMENT_NODE connectivity.</param>
        /// <returns>the full graph in compressed sparse row format</returns>
        private AdjacencyStructure BuildTheFullGraph(ref Adjacency ElementNodeConnectivity)
        {
            // the node element connectivity is the inverse of the element node connectivity
            var nodeElementConnectivity = new Adjacency(ElementNodeConnectivity);

            // storeDiag is true, so every node appears in its own neighbour list and degrees
            // include the node itself.
            return new AdjacencyStructure(nodeElementConnectivity, ElementNodeConnectivity, storeDiag: true);
        }

        /// <summary>
        /// The interface of the partitioning. We start with level 2 (2 below the pheripherical
        /// node) and go up the root thus adding nodes to set A. We then go down the root to add nodes
        /// to set B. Finally we assign randomly till we do not see any unassigned nodes in the Reach set R.
        /// </summary>
        /// <param name="G">AdjacencyStructure of a graph</param>
        /// <param name="marker">the marker for assigning two sets</param>
        /// <param name="RSubTrees">the subtrees corresponding to NodeIndex as keys in the SortedDictionary</param>
        /// <param name="RSubTreeSizes">the sets sorted in lexicographic order of sizes</param>
        private void ConstructAnInitialRSetPartition(
            ref AdjacencyStructure G, out int[] marker,
            out SortedDictionary<int, List<int>> RSubTrees, out SortedLexicon<int, int> RSubTreeSizes)
        {
            // initial Reach set R partition
            // 1. construct pheripherical nodes
            // 2. construct rooted level structure with the pheripherical node as root
            // 3. do a level propagation to add to R a reached set
            GraphAlgorithms.FindAPseudoDiameterInAGraph(out var startNode, out var _, ref G);

            // The level structure is rooted at the start node of the pseudo diameter.
            var rootedLevelStruc = G.BuildRootedLevelStructure(startNode);
            // the middle level - take half the number of levels
            var middleLevel = rootedLevelStruc.GetNumberOfLevels() / 2 + 1;
            // With L levels the chosen level is L / 2 + 1 by integer division; for L = 5 it is
            // level 3, and level 4 is marked as B.
            marker = ComputeTheInitialRSet(ref middleLevel, ref rootedLevelStruc);

            // keeps the trees of the A & B side
            RSubTrees = new SortedDictionary<int, List<int>>();

            // A partition, add nodes to A set
            ConstructSetAInitialPartition(ref G, ref RSubTrees, ref middleLevel, ref rootedLevelStruc, ref marker);

            // B partition, add nodes to B set - follow the same prescription
            ConstructSetBInitialPartition(ref G, ref RSubTrees, ref middleLevel, ref rootedLevelStruc, ref marker);

            //find the sizes of the sets A and B
            IComparer<int> descendingOrder = Comparer<int>.Create((i, j) => j.CompareTo(i));
            IComparer<int> ascendingOrder = Comparer<int>.Create((i, j) => i.CompareTo(j));

            // Sizes are ordered descending, with roots ascending among equal sizes, so the largest
            // subtree comes first.
            RSubTreeSizes = new SortedLexicon<int, int>(descendingOrder, ascendingOrder);

            foreach (var pair in RSubTrees)
            {
                RSubTreeSizes.Add(pair.Value.Count, pair.Key);
            }

            // compute neighbouring edges across A and B sides
            NumberOfEdgesBetweenAB = ComputeNumberOfEdgesBetweenAB(
                ref G, rootedLevelStruc.GetListOfNeighbours(middleLevel), ref marker);
        }

        /// <summary>
        /// Compute the number of edges between the two A and B partitions. Take the nodes from the neighbourhood of A and B sets
        /// which consists B as markers.
        /// </summary>
        /// <param name="G">Adjacency structure of graph</param>
        /// <param name="SetABorder">The set AB border nodes</param>
        /// <param name="marker">The marker -- 1 - interface  -1 (A)   -2(B)</param>
        /// <returns>The number of edges between A and B</returns>
        private int ComputeNumberOfEdgesBetweenAB(
            ref AdjacencyStructure G, List<int> SetABorder, ref int[] marker)
        {
            // Counts, for each node of the chosen level, its neighbours marked -2, so an edge is
            // counted once per node of the chosen level.
            int edgesBetweenAB = 0;
            foreach (var node in SetABorder)
            {
                foreach (var neighbourOfTheNode in G.GetListOfNeighbours(node))
                {
                    if (marker[neighbourOfTheNode] == Partition.rootInB)
                    {
                        edgesBetweenAB++;
                    }
                }
            }

            return edgesBetweenAB;
        }

        /// <summary>
        /// Construct the initial the A side partition.
        /// </summary>
        /// <param name="G">Adjacency structure of graph</param>
        /// <param name="RSubTrees">Keys represent node Ids and the values the adjacency neighbourhood</param>
        /// <param name="choosenLevel">The level at which we stop our construction</param>
        /// <param name="RootedLevelStructure">Rooted level structure</param>
        /// <param name="marker">marker</param>
        private void ConstructSetAInitialPartition(
            ref AdjacencyStructure G, ref SortedDictionary<int, List<int>> RSubTrees,
            ref int choosenLevel, ref AdjacencyStructure RootedLevelStructure, ref int[] marker)
        {
            // Walks from the chosen level toward the root; level 0 is never visited.
            for (var startLevel = choosenLevel; startLevel > 0; startLevel--)
            {
                // upto level below the choosen level we construct the A set portion
                foreach (var node in RootedLevelStructure.GetListOfNeighbours(startLevel))
                {
                    // Stops taking nodes once the unassigned A count from ComputeTheInitialRSet
                    // reaches zero.
                    if (NumberOfUnAssignedNodesInAInReachSetR > 0)
                    {
                        List<int> aSetNodes = null;
                        var subTreeRoot = 0;

                        // only at the choosenLevel a new subtree is started
                        if (startLevel == choosenLevel)
                        {
                            aSetNodes = new List<int>();
                            // Nodes of the chosen level start their own subtree and are its root.
                            subTreeRoot = node;
                        }
                        else
                        {
                            // On deeper levels the subtree is found through the marker, which
                            // holds the subtree root for nodes added earlier; a node that no
                            // subtree reached stays 0, belongs to no subtree and is skipped.
                            subTreeRoot = marker[node];
                            if (!RSubTrees.TryGetValue(subTreeRoot, out aSetNodes))
                            {
                                continue;
                            }
                        }

                        // At most one unassigned neighbour is taken per node per pass, because of
                        // the break below, so subtrees grow evenly.
                        foreach (var connectiveNodes in G.GetListOfNeighbours(node))
                        {
                            if (marker[connectiveNodes] != Partition.notAssigned)
                            {
                                continue;
                            }

                            aSetNodes.Add(connectiveNodes);
                            // The marker now records the subtree root, which also makes the node
                            // count as assigned.
                            marker[connectiveNodes] = subTreeRoot;
                            NumberOfUnAssignedNodesInAInReachSetR -= 1;

                            break;
                        }

                        // The subtree is registered only after its first member is added, so later
                        // levels can find it by its root.
                        if (startLevel == choosenLevel)
                        {
                            RSubTrees.Add(subTreeRoot, aSetNodes);
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                if (NumberOfUnAssignedNodesInAInReachSetR <= 0)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Construct the initial the B side partition.
        /// </summary>
        /// <param name="G">Adjacency structure of graph</param>
        /// <param name="RSubTrees">Keys represent node Ids and the values the adjacency neighbourhood</param>
        /// <param name="choosenLevel">The level at which we stop our construction</param>
        /// <param name="RootedLevelStructure">Rooted level structure</param>
        /// <param name="marker">marker</param>
        private void ConstructSetBInitialPartition(
            ref AdjacencyStructure G, ref SortedDictionary<int, List<int>> RSubTrees,
            ref int choosenLevel, ref AdjacencyStructure RootedLevelStructure, ref int[] marker)
        {
            // at first all these nodes are unassigned
            NumberOfUnAssignedNodesInBInReachSetR = NumberOfNodes - NumberOfNodesInA;

            // BSetPartitioning
            for (var startLevel = choosenLevel + 1;
                startLevel < RootedLevelStructure.GetNumberOfLevels() + 1;
                startLevel++)
            {
                foreach (var node in RootedLevelStructure.GetListOfNeighbours(startLevel))
                {
                    if (NumberOfUnAssignedNodesInBInReachSetR > 0)
                    {
                        List<int> bSetNodes = null;
                        var subTreeRoot = 0;

                        // check if it is the first level for B side so that we can start with a list
                        if (startLevel == choosenLevel + 1)
                        {
                            bSetNodes = new List<int>();
                            subTreeRoot = node;
                            // A root at the first B level is itself counted as assigned to B.
                            NumberOfUnAssignedNodesInBInReachSetR -= 1;
                        }
                        else
                        {
                            // Deeper B nodes find their subtree through the root stored in their
                            // marker.
                            subTreeRoot = marker[node];
                            if (!RSubTrees.TryGetValue(subTreeRoot, out bSetNodes))
                            {
                                continue;
                            }
                        }

                        // for each neighbour node of node trying to add them
                        foreach (var nodeIndex in G.GetListOfNeighbours(node))
                        {
                            if (marker[nodeIndex] != Partition.notAssigned)
                            {
                                continue;
                            }

                            bSetNodes.Add(nodeIndex);
                            marker[nodeIndex] = subTreeRoot;
                            NumberOfUnAssignedNodesInBInReachSetR -= 1;

                            break;
                        }

                        if (startLevel == choosenLevel + 1)
                        {
                            RSubTrees.Add(subTreeRoot, bSetNodes);
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                if (NumberOfUnAssignedNodesInBInReachSetR <= 0)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Computes the initial R set portion and sets the number of unassigned nodes in the sides A and B.
        /// </summary>
        /// <param name="choosenLevel">The choosen level.</param>
        /// <param name="RootedLevelStructure">The rooted level structure.</param>
        /// <returns>
        /// initial reach set with default throughout including the pheripheral nodes.
        /// </returns>
        private int[] ComputeTheInitialRSet(ref int choosenLevel, ref AdjacencyStructure RootedLevelStructure)
        {
            // Indexed by node number from 1; 0 means unassigned, -1 side A seed, -2 side B seed,
            // positive values a subtree root.
            var marker = new int[NumberOfNodes + 1];

            // A NODES IN THE LEVEL BELOW THE LEVEL IN CONSIDERATION (CHOOSENLEVEL)
            NumberOfNodesInA = RootedLevelStructure.GetListOfNeighbours(choosenLevel).Count;

            foreach (var ASideNodes in RootedLevelStructure.GetListOfNeighbours(choosenLevel))
            {
                // the choosen nodes at the level below the middle level
                marker[ASideNodes] = Partition.rootInA;
            }

            foreach (var BSideNodes in RootedLevelStructure.GetListOfNeighbours(choosenLevel + 1))
            {
                // the middle level nodes
                marker[BSideNodes] = Partition.rootInB;
            }

            // the nodes of the levels below the choosen level are unassigned A nodes
            NumberOfUnAssignedNodesInAInReachSetR = 0;
            for (var level = choosenLevel - 1; level > 0; level--)
            {
                NumberOfUnAssignedNodesInAInReachSetR += RootedLevelStructure.GetListOfNeighbours(level).Count;
            }

            // assign all the nodes from the level below + the level above (termed as A nodes throughtout)
            NumberOfNodesInA += NumberOfUnAssignedNodesInAInReachSetR;

            return marker;
        }
    }
}
