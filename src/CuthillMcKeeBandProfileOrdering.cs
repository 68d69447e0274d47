using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace OBBEBEX.Sesam.Sif.Graph
{
    /// <summary>
    /// This class provides the reverse Cuthill McKee ordering algorithm.
    /// </summary>
    public static class CuthillMcKeeBandProfileOrdering
    {
        /// <summary>
        /// Computes the reverse Cuthill McKee ordering.
        /// </summary>
        /// <param name="aFullGraph">a full graph description</param>
        /// <returns>reverse Cuthill McKee ordering</returns>
        public static Ordering ComputeAReverseCuthillMcKeeOrdering(
            ref AdjacencyStructure aFullGraph)
        {
            // this RCM should work only with a connected full graph
            // the generally adopted Cuthill-McKee starts usually from a pheripherical node
            // here we choose a startNode from the Gibbs algorithm as the starting node
            GraphAlgorithms.FindAPseudoDiameterInAGraph(out var startNode, out var _, ref aFullGraph);

            // The level structure is rooted at the start node chosen by the pseudo-diameter
            // search, which assumes a connected graph.
            var rootedLevelStructure = aFullGraph.BuildRootedLevelStructure(startNode);

            return Rcm(rootedLevelStructure, aFullGraph);
        }

        /// <summary>
        /// This computes the reverse Cuthill McKee Ordering.
        /// </summary>
        /// <param name="aRootedLevelsStructure">rooted level structure</param>
        /// <param name="aFullGraph">the adjacency structure of the graph</param>
        /// <returns>
        /// the reverse Cuthill McKee Ordering. See source based on Aster code
        /// </returns>
        public static Ordering Rcm(AdjacencyStructure aRootedLevelsStructure, AdjacencyStructure aFullGraph)
        {
            // numbered is indexed by node number from 1, so it needs one slot beyond
            // NumberOfVertices; slot 0 is unused and set to -1.
            var numbered = new int[aFullGraph.NumberOfVertices + 1];
            numbered[0] = - 1;

            var ordering = new Ordering(aFullGraph.NumberOfVertices);

            var newNumber = 0;
            foreach (KeyValuePair<int, List<int>> aLevel in aRootedLevelsStructure)
            {
                // Within a level, vertices are taken in the key order of OrderedLexicon, keyed by
                // degree, so lower-degree vertices are numbered first.
                var levelSet = new OrderedLexicon<int, int>();
                foreach (var vertex in aLevel.Value)
                {
                    // A vertex already seen in an earlier level keeps its first number and is not
                    // added again.
                    if (numbered[vertex] != 0)
                    {
                        continue;
                    }

                    var degreeOfVertex = aFullGraph.GetDegreeOfNode(vertex);
                    levelSet.Add(degreeOfVertex, vertex);
                    numbered[vertex] = 1;
                }

                foreach (var vertex in levelSet)
                {
                    newNumber += 1;
                    var node = vertex.Value;
                    ordering.InversePermutation[newNumber] = node;
                }
            }

            // Reversing the Cuthill–McKee sequence: new position k maps to the node that had
            // position n + 1 - k. Example with n = 3 and sequence [a, b, c]: Permutation[3] = a,
            // Permutation[2] = b, Permutation[1] = c.
            var reverseCount = aFullGraph.NumberOfVertices + 1;
            for (var nodeNumber = 1; nodeNumber < aFullGraph.NumberOfVertices + 1; nodeNumber++)
            {
                ordering.Permutation[reverseCount -= 1] = ordering.InversePermutation[nodeNumber];
            }

            return ordering;
        }
    }
}
