using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace OBBEBEX.Sesam.Sif.Graph
{
    /// <summary>
    /// Graph algorithms.
    /// </summary>
    public static class GraphAlgorithms
    {
        /// <summary>
        /// Finds a pseudo pheripherical node in the graph.
        /// This is the Gibbs-Poole-Stockmeyer
        /// strategy for finding pheripherical nodes. This is the slow version of the algorithm. Mark that this
        /// does not provide the diameter, only pheripherical node, for which only the width of the level structure matters
        /// and all level structures are of the same length ensuring pheripherical nodes can
        /// be found in a fast manner.
        /// </summary>
        /// <param name="aFullGraph">a full graph</param>
        /// <returns>the pheripherical node.</returns>
        public static int FindAPseudoPheriphericalNode(ref AdjacencyStructure aFullGraph)
        {
            // start from node with minimum degree
            var firstCandidateNode = aFullGraph.FindANodeOfMinimumDegree();

            // Levels are measured from the minimum-degree node as the first candidate.
            var rootedLevelStructure = aFullGraph.BuildRootedLevelStructure(firstCandidateNode);
            var oldNumberOfLevels = rootedLevelStructure.GetNumberOfLevels();

            while (true)
            {
                // A minimum-degree node of the deepest level is tried as the next root.
                var secondCandidateNode = aFullGraph.GetAMinimumDegreeNodeFromList(rootedLevelStructure.GetLastLevel());

                rootedLevelStructure = aFullGraph.BuildRootedLevelStructure(secondCandidateNode);
                var newNumberOfLevels = rootedLevelStructure.GetNumberOfLevels();
                // Both branches leave the loop, so at most one candidate is tried after the first.
                if (newNumberOfLevels > oldNumberOfLevels)
                {
                    firstCandidateNode = secondCandidateNode;
                    oldNumberOfLevels = newNumberOfLevels;
                    break;
                }

                break;
            }

            return firstCandidateNode;
        }

        /// <summary>
        /// Finds the pheripherical nodes in the graph. Precisely this is the pseudo diameter algorithm.
        /// There are many levels to manage here in this experimental port.
        /// </summary>
        /// <param name="aStartNode">The index of the start node.</param>
        /// <param name="anEndNode">The index of the end node.</param>
        /// <param name="aFullGraph">a full graph</param>
        /// <remarks>Source code from Aster-meshtool</remarks>
        public static void FindAPseudoDiameterInAGraph(
            out int aStartNode, out int anEndNode, ref AdjacencyStructure aFullGraph)
        {
            // The search starts from a minimum-degree node, which the caller then uses as the RCM
            // or bisection root.
            aStartNode = aFullGraph.FindANodeOfMinimumDegree();
            anEndNode = -1; // null

            // initialize with some values and keep track of the iteration marker by setting a boolean
            var rootedLevelStructure = aFullGraph.BuildRootedLevelStructure(aStartNode);
            var oldNumberOfLevels = rootedLevelStructure.GetNumberOfLevels();
            var oldWidth = rootedLevelStructure.MaximalWidthOfLevelStructure;
            var aStartEndNodeVisitedStatus = true;

            while (aStartEndNodeVisitedStatus)
            {
                var noDeeperStartFound = true;
                // loop through last level (until both start and end node are recognized)
                var allLastLevelNodes = rootedLevelStructure.GetLastLevel();

                // stores the nodes in the last level of the rooted level structure, arranged in the low degree order,
                // as a result of which the first node considered is the node with lowest degree in the set.
                var lastLevelNodesInLowDegreeOrder =
                    new SortedDictionary<int, int>();

                // process that level to check the degree
                foreach (var node in allLastLevelNodes)
                {
                    var degreeOfTheNode = aFullGraph.GetDegreeOfNode(node);
                    // Only the first node of each degree is kept, so at most one candidate is
                    // tried per degree, in increasing degree order.
                    if (!lastLevelNodesInLowDegreeOrder.ContainsKey(degreeOfTheNode))
                    {
                        lastLevelNodesInLowDegreeOrder.Add(degreeOfTheNode, node);
                    }
                }

                // loop over the lastLevel nodes while in low degree order
                foreach (var vertex in lastLevelNodesInLowDegreeOrder)
                {
                    var secondaryCandidateNode = vertex.Value;

                    rootedLevelStructure = aFullGraph.BuildRootedLevelStructure(secondaryCandidateNode);
                    var newWidth = rootedLevelStructure.MaximalWidthOfLevelStructure;
                    var newNumberOfLevels = rootedLevelStructure.GetNumberOfLevels();
                    // Candidates that are neither deeper nor strictly narrower are discarded.
                    if (newWidth >= oldWidth && newNumberOfLevels <= oldNumberOfLevels)
                    {
                        continue;
                    }

                    // A deeper structure replaces the start node and restarts the scan
                    // from its last level.
                    if (oldNumberOfLevels < newNumberOfLevels)
                    {
                        oldNumberOfLevels = newNumberOfLevels;
                        aStartNode = secondaryCandidateNode;

                        noDeeperStartFound = false;
                        break;
                    }

                    // A narrower but not deeper structure keeps the start node, records the end
                    // node and tightens the width bound.
                    anEndNode = secondaryCandidateNode;
                    oldWidth = newWidth;
                }

                // no further nodes were found at the inner most loop
                if (noDeeperStartFound)
                {
                    aStartEndNodeVisitedStatus = false;
                }
            }
        }

        /// <summary>
        /// Computes the old and new profile from the graph.
        /// </summary>
        /// <param name="NewProfile">new profile</param>
        /// <param name="OldProfile">old profile</param>
        /// <param name="aGraph">a wavefront graph</param>
        /// <param name="anOrdering">a certain ordering</param>
        public static void ComputeProfile(
            out long NewProfile, out long OldProfile, ref AdjacencyStructure aGraph, ref Ordering anOrdering)
        {
            NewProfile = 0;
            OldProfile = 0;

            // InversePermutation must be current before the positions below are read.
            anOrdering.ComputeTheInversePermutation();

            var counterNewVertexPosition = 0;
            foreach (KeyValuePair<int, List<int>> aRow in aGraph)
            {
                // Rows are taken in ascending key order and numbered from 1, so the n-th row
                // stands for node n.
                var NewVertexNumber = counterNewVertexPosition += 1; // increment to start with index 1
                var NewVertexPosition = anOrdering.InversePermutation[NewVertexNumber];

                var OldVertexNumber = NewVertexNumber;
                var OldVertexPosition = NewVertexPosition;

                foreach (var vertex in aRow.Value)
                {
                    // The profile of a row is the distance to its furthest neighbour on the left
                    // plus one; for node 5 with neighbours {2, 5} this adds 5 - 2 + 1 = 4.
                    OldVertexNumber = Math.Min(OldVertexNumber, vertex);
                    OldVertexPosition = Math.Min(
                        OldVertexPosition, anOrdering.InversePermutation[vertex]);
                }

                // The old profile uses the row numbers, the new one the positions from the
                // ordering.
                OldProfile += NewVertexNumber - OldVertexNumber + 1;
                NewProfile += NewVertexPosition - OldVertexPosition + 1;
            }
        }
    }
}
