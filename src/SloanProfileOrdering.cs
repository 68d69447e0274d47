/*
 * Produces a profile-reducing vertex numbering in the style of Sloan. ComputeASloanOrdering takes
 * the start vertex from a pseudo-diameter search, builds the rooted level structure from it and
 * passes both to SLN. SLN keeps a candidate set in an array, repeatedly numbers the candidate of
 * highest priority, and raises the priority of vertices near the one just numbered. The Ordering's
 * Permutation array stores the priorities, and InversePermutation stores status and finally
 * positions.
 */
using System;
using System.Collections.Generic;

namespace OBBEBEX.Sesam.Sif.Graph
{
    public static class SloanProfileOrdering
    {
        public static Ordering ComputeASloanOrdering(ref AdjacencyStructure aFullGraph)
        {
            // Only the first end of the pseudo-diameter is used; the other is discarded.
            GraphAlgorithms.FindAPseudoDiameterInAGraph(out var startNode, out _, ref aFullGraph);

            var rootedLevelStructure = aFullGraph.BuildRootedLevelStructure(startNode);

            return SLN(startNode, ref rootedLevelStructure, ref aFullGraph);
        }

        //// Profile and wavefront reduction algorithms of SLOAN

        public static Ordering SLN(Int32 aStartNode, 
                                   ref AdjacencyStructure aRootedLevelsStructure, 
                                   ref AdjacencyStructure aFullGraph)
        {
            // Until the final step, Permutation[v] holds v's priority and InversePermutation[v]
            // its status. Status -2 means not yet a candidate, -1 a candidate with no numbered
            // neighbour, 0 a candidate next to a numbered vertex, and a positive value its 1-based
            // position.
            var permOfLevelStruct = new Ordering(aFullGraph.NumberOfVertices);

            var lastPosition = 0;

            //// Note: If there are multiple nodes at a level, the node at the head of the queue will have priority!

            var candidates = new Int32[aFullGraph.NumberOfVertices + 1];

            candidates[0] = -1;

            ////------------------------------------------------------------------

            var levelBaseValue = aRootedLevelsStructure.GetNumberOfLevels();

            // The k-th level enumerated (counting from 1) gets base value GetNumberOfLevels() - k,
            // and each vertex starts at that base minus twice its degree. With four levels, a
            // degree-3 vertex in the second level starts at 4 - 2 - 6 = -4.
            foreach (KeyValuePair<int, List<int>> level in aRootedLevelsStructure)
            {
                --levelBaseValue;

                foreach (var thisVertex in level.Value)
                {
                    permOfLevelStruct.Permutation[thisVertex] = levelBaseValue - 2 * aFullGraph.GetDegreeOfNode(thisVertex);
                    permOfLevelStruct.InversePermutation[thisVertex] = -2;
                    candidates[thisVertex] = thisVertex;
                }
            }

            ////------------------------------------------------------------------

            var numberOfCandidates = 1;

            // The candidate set lives in candidates[1..numberOfCandidates] and starts with only the
            // start vertex. A vertex joins only when it leaves status -2, so the set never exceeds
            // NumberOfVertices entries.
            candidates[numberOfCandidates] = aStartNode;

            permOfLevelStruct.InversePermutation[aStartNode] = -1;

            //// machinery for adding to the priority queue
            //// takes highest priority node in the set and sort it list to find highest priority

            ////------------------------------------------------------------------

            while (numberOfCandidates > 0)
            {
                //// find node with max priority
                var maxPriorityIndex = 1;

                // Linear scan for the largest priority; the strict comparison keeps the earliest
                // slot on ties.
                var maxPriority = permOfLevelStruct.Permutation[candidates[1]];

                for (var i = 2; i < numberOfCandidates + 1; i++)
                {
                    var priority = permOfLevelStruct.Permutation[candidates[i]];

                    if (priority <= maxPriority) continue;

                    maxPriorityIndex = i;

                    maxPriority = priority;
                }

                var nodeAtMaxPriority = candidates[maxPriorityIndex];

                // The last candidate fills the chosen slot, so the set stays contiguous.
                candidates[maxPriorityIndex] = candidates[numberOfCandidates];

                //// Remove the highest priority node from the set and number it

                --numberOfCandidates;

                // A vertex picked while still -1 has no numbered neighbour yet. Each of its
                // neighbours gains 2, and any that are not yet candidates join the set.
                if (permOfLevelStruct.InversePermutation[nodeAtMaxPriority] == -1)  //// Preactive node
                {
                    foreach (var thisNeighbour in aFullGraph.GetListOfNeighbours(nodeAtMaxPriority))
                    {
                        permOfLevelStruct.Permutation[thisNeighbour] = permOfLevelStruct.Permutation[thisNeighbour] + 2;

                        if (permOfLevelStruct.InversePermutation[thisNeighbour] == -2)
                        {
                            //// Inactive node
                            ++numberOfCandidates;
                            candidates[numberOfCandidates] = thisNeighbour;
                            permOfLevelStruct.InversePermutation[thisNeighbour] = -1;  //// Active node
                        }
                    }
                }

                // Positions are handed out in selection order: 1, 2, 3 and so on.
                permOfLevelStruct.InversePermutation[nodeAtMaxPriority] = lastPosition = lastPosition + 1;

                //// Update the priority of the remaining set

                //// update the priority of the preactivated node and its adjacent nodes

                foreach (var node in aFullGraph.GetListOfNeighbours(nodeAtMaxPriority))
                {
                    // Each -1 neighbour of the numbered vertex gains 2 and becomes 0. Its own
                    // neighbours gain 2 as well, and those still at -2 join the set as -1.
                    if (permOfLevelStruct.InversePermutation[node] != -1) continue;
                    permOfLevelStruct.Permutation[node] = permOfLevelStruct.Permutation[node] + 2;
                    permOfLevelStruct.InversePermutation[node] = 0;  ////Preactive node

                    foreach (var secondNeighbour in aFullGraph.GetListOfNeighbours(node))
                    {
                        permOfLevelStruct.Permutation[secondNeighbour] = permOfLevelStruct.Permutation[secondNeighbour] + 2;

                        if (permOfLevelStruct.InversePermutation[secondNeighbour] != -2) continue;

                        ++numberOfCandidates;

                        candidates[numberOfCandidates] = secondNeighbour;

                        permOfLevelStruct.InversePermutation[secondNeighbour] = -1;  //// Active node
                    }
                }
            }

            // Turns the positions in InversePermutation into Permutation[position] = vertex,
            // overwriting the priorities. Every vertex must have a positive position, and the loop
            // assigns one only to vertices connected to the start vertex.
            permOfLevelStruct.ComputeThePermutation();

            return permOfLevelStruct;
        }
    }
}
