/*
 * Static helpers for splitting a mesh graph, taking element-to-node and node-to-element
 * adjacencies and a part-label array. The helpers share no state. Each call builds its own scratch
 * arrays of vertex count plus one, because vertex ids are used directly as indexes starting at 1.
 * AbsorbNodes groups nodes that touch the same elements, AbsorbElements folds elements into a
 * neighbour that holds all their nodes, and the rest count, permute or score a split.
 */
using System.Collections.Generic;
using System.IO;

namespace OBBEBEX.Sesam.Sif.Graph
{
    public static class Helpers
    {
        /// <summary>
        /// Absorbs the elements associated with distinct nodes into a supernodes
        /// which it then uses to create a new graph representation.
        /// </summary>
        /// <param name="elementNodeConnectivity"></param>
        /// <param name="nodeElementConnectivity"></param>
        /// <returns>List of SN nodes each containing the element numbers.</returns>
        /// <remarks>
        /// The algorithm for merging nodes, yields adjacencies of different lengths.
        /// Each SN entry contains the list of elements which are to be merged and
        /// can be discarded or combined.
        /// The objective of lumping elements is to reduce the number elements to be considered
        /// at a later stage and to obtain a better initial separator.
        /// </remarks>
        public static SortedDictionary<int, List<int>> AbsorbNodes(Adjacency elementNodeConnectivity,
            Adjacency nodeElementConnectivity)
        {
            SortedDictionary<int, List<int>> snList = new SortedDictionary<int, List<int>>();

            // Sized one past the vertex count so ids index from 1. snMap is 0 for unvisited and
            // positive once settled. While a node is scanned, a negative entry links to the next
            // candidate as minus its id.
            int[] snMap = new int[nodeElementConnectivity.NumberOfVertices + 1];
            // Holds each representative's group size, and becomes minus the representative once a
            // node is absorbed.
            int[] snCount = new int[nodeElementConnectivity.NumberOfVertices + 1]; 
            // Counts how many of the current node's elements contain a candidate node.
            int[] snDegree = new int[nodeElementConnectivity.NumberOfVertices + 1]; 
            int[] snMapList = new int[nodeElementConnectivity.NumberOfVertices + 1];

            int count = 0;
            // Slots are filled in enumeration order from 1, so slot k pairs with the k-th
            // enumerated node; snMapList keeps that node's element count.
            foreach (var kvp in nodeElementConnectivity)
            {
                snCount[++count] = 1;
                snMapList[count] = kvp.Value.Degree;
            }

            int cliqueCount = 0;
            foreach (var kvp in elementNodeConnectivity)
            {
                foreach (var node in kvp.Value.Neighbours)
                {
                    // Each still-unvisited node acts as a representative; nodes already merged
                    // carry a positive entry and are skipped.
                    if (snMap[node] == 0)
                    {
                        snMap[node] = node;
                        // The chain ends at the node itself, because its own entry is positive.
                        int linkedListEntry = -node;

                        // For every element of the node
                        if (nodeElementConnectivity.TryGetValue(node, out Vertex vertexNode))
                        {
                            foreach (var element in vertexNode.Neighbours)
                            {
                                if (elementNodeConnectivity.TryGetValue(element, out Vertex vertexElement))
                                {
                                    foreach (var n in vertexElement.Neighbours)
                                    {
                                        // A first sighting starts the candidate's count at one and
                                        // pushes it onto the chain. A later sighting only adds
                                        // one. The node itself and settled nodes have positive
                                        // entries, so both tests ignore them.
                                        if (snMap[n] == 0)
                                        {
                                            snDegree[n] = 1;
                                            snMap[n] = linkedListEntry;
                                            linkedListEntry = -n;
                                        }
                                        else if (snMap[n] < 0) // compute the degree
                                            snDegree[n]++;
                                    }
                                }
                            }

                            int nodeElementCount = snMapList[node];
                            int j = -linkedListEntry;
                            // Walks the chain until it reaches the positive entry of the
                            // representative.
                            while (snMap[j] < 0)
                            {
                                linkedListEntry = snMap[j];
                                int candidateElementCount = snMapList[j];
                                // A candidate survives only if every one of its elements was met
                                // through the node's elements and it has the same element count,
                                // so both touch exactly the same elements. For example, nodes 3
                                // and 7 each on elements 10 and 12 give degree 2 and count 2, and
                                // node 7 is merged into 3.
                                if (snDegree[j] < candidateElementCount || !(nodeElementCount == candidateElementCount))
                                {
                                    // Resetting to 0 lets j be scanned again later, either as a
                                    // representative or as a candidate.
                                    snMap[j] = 0; // not indistinguishable
                                }
                                else
                                {
                                    snCount[node] += snCount[j];
                                    // Marks j as absorbed into node, and the positive snMap entry
                                    // keeps j from ever becoming a representative.
                                    snCount[j] = -node;
                                    cliqueCount++;
                                    snMap[j] = j;
                                }
                                j = -linkedListEntry;
                            }
                        }
                    }
                }
            }

            // Create list of SN
            if (cliqueCount > 0)
            {
                // The result is keyed by representative. Each list holds only the absorbed nodes
                // and never the representative itself, and the map stays empty when nothing
                // merged.
                for (var i = 1; i <= nodeElementConnectivity.NumberOfVertices; i++)
                {
                    if (snCount[i] < 0)
                    {
                        if (snList.TryGetValue(-snCount[i], out List<int> slist))
                        {
                            slist.Add(i);
                        }
                        else
                        {
                            slist = new List<int> { i };
                            snList.Add(-snCount[i], slist);
                        }
                    }
                }
            }
            

            return snList;
        }

        /// <summary>
        /// Returns pairs of (absorbed element, absorbing element). An element is absorbed when
        /// every one of its nodes also lies on the absorbing element, and an absorbed element never
        /// absorbs others.
        /// </summary>
        public static List<KeyValuePair<int, int>> AbsorbElements(Adjacency elementNodeConnectivity,
            Adjacency nodeElementConnectivity)
        {
            List<KeyValuePair<int, int>> absorptions = new List<KeyValuePair<int, int>>();

            // snlexp records which absorber scan last met an element. snlist starts as each
            // element's node count and turns into minus the absorber once the element is absorbed.
            int[] snlexp = new int[elementNodeConnectivity.NumberOfVertices + 1];
            int[] snlist = new int[elementNodeConnectivity.NumberOfVertices + 1];
            var descending = Comparer<int>.Create((a, b) => b.CompareTo(a));
            var ascending = Comparer<int>.Create((a, b) => a.CompareTo(b));
            // Keyed by node count through the reversed comparer, with element ids ordered by the
            // ascending one.
            SortedLexicon<int, int> elementsByNodeCount = new SortedLexicon<int, int>(descending, ascending);

            foreach (var item in elementNodeConnectivity) //range-checked
            {
                snlist[item.Key] = item.Value.Degree;

                elementsByNodeCount.Add(item.Value.Degree, item.Key);
            }

            foreach (var kvp in elementsByNodeCount)
            {
                int absorber = kvp.Value;
                // Skips elements already absorbed, and also elements with no nodes.
                if (snlist[absorber] <= 0) continue;

                // Marking itself stops the element from appearing among its own candidates.
                snlexp[absorber] = absorber;
                if (!elementNodeConnectivity.TryGetValue(absorber, out Vertex vertex)) continue;
                // A one-slot array lets the remaining count be decremented in place through the
                // dictionary.
                var candidates = new Dictionary<int, int[]>();
                foreach (var node in vertex.Neighbours)
                {
                    if (!nodeElementConnectivity.TryGetValue(node, out Vertex vertexN)) continue;
                    foreach (var element in vertexN.Neighbours)
                    {
                        if (snlist[element] <= 0) continue;
                        if (snlexp[element] != absorber)
                        {
                            snlexp[element] = absorber;

                            // The first sighting already accounts for one shared node, hence the
                            // minus one.
                            int[] nodesLeft = new int[1];
                            nodesLeft[0] = snlist[element] - 1;

                            candidates.Add(element, nodesLeft);
                        }
                        else if (snlexp[element] == absorber && element != absorber)
                        {
                            // Each further sighting through another node of absorber accounts for
                            // one more shared node.
                            if (candidates.TryGetValue(element, out int[] nodesLeft))
                                nodesLeft[0]--;
                        }
                    }
                }

                foreach (var it in candidates)
                {
                    // A count still above zero means the candidate has nodes outside absorber. For
                    // example, element 8 on nodes 2 and 3 met from element 5 on nodes 1 to 4 drops
                    // 1 then 0 and is absorbed.
                    if (it.Value[0] > 0)
                        continue;
                        
                    // The negative mark excludes the element from later scans, both as absorber
                    // and as candidate.
                    snlist[it.Key] = -absorber;

                    absorptions.Add(new KeyValuePair<int, int>(it.Key, absorber));
                }
            }

            return absorptions;
        }

        /// <summary>
        /// Computes the number of nodes in Part A beginning from index 1
        /// </summary>
        /// <param name="where"></param>
        /// <returns>number of nodes in Part A</returns>
        public static int ComputeNumberOfNodesInA(int[] where)
        {
            int a = 0;
            // Index 0 is skipped, and the sign is ignored, so labels 1 and -1 both count as Part
            // A.
            for (int i = 1; i < where.Length; i++)
            {
                if (System.Math.Abs(where[i]) == Partition.nodeInA)
                    a++;
            }

            return a;
        }

        /// <summary>
        /// Returns the number of nodes that have neighbours both in Part A
        /// and in Part B, and collects them as separator S
        /// </summary>
        /// <param name="where"></param>
        /// <param name="nodeElementConnectivity"></param>
        /// <param name="separator">Nodes with neighbours in both Part A and Part B = separator S</param>
        /// <returns>Number of seperator nodes</returns>
        public static double ComputeNodeSeparator(int[] where, Adjacency nodeElementConnectivity, out List<int> separator)
        {
            separator = new List<int>();

            // Find node separator by looking at the nodes
            int separatorCount = 0;
            // where is indexed by the ids in each neighbour list, so it must reach the largest
            // such id. Labels whose magnitude is neither 1 nor 2 count for neither part.
            foreach (var node in nodeElementConnectivity) // range-checked
            {
                int amatch = 0;
                int bmatch = 0;
                foreach (var neighbourNode in node.Value.Neighbours)
                {
                    if (System.Math.Abs(where[neighbourNode]) == Partition.nodeInA)
                        amatch++;
                    else if (System.Math.Abs(where[neighbourNode]) == Partition.nodeInB)
                        bmatch++;
                }
                if (amatch > 0 && bmatch > 0)
                {
                    separatorCount++;
                    separator.Add(node.Key);
                }
            }

            // Returned as a double although it is a whole count; separator lists keys in
            // enumeration order.
            return separatorCount;
        }

        /// <summary>
        /// Returns the number of nodes that have neighbours both in Part A
        /// and in Part B
        /// </summary>
        /// <param name="where"></param>
        /// <param name="nodeElementConnectivity"></param>
        /// <returns>Number of seperator nodes</returns>
        public static double ComputeNodeSeparator(int[] where, Adjacency nodeElementConnectivity)
        {
            // Find node separator by looking at the nodes
            int separatorCount = 0;
            // Uses the same test as the overload above but collects no separator list.
            foreach (var node in nodeElementConnectivity) // range-checked
            {
                int amatch = 0;
                int bmatch = 0;
                foreach (var neighbourNode in node.Value.Neighbours)// range-checked
                {
                    if (System.Math.Abs(where[neighbourNode]) == Partition.nodeInA)
                        amatch++;
                    else if (System.Math.Abs(where[neighbourNode]) == Partition.nodeInB)
                        bmatch++;
                }
                if (amatch > 0 && bmatch > 0)
                    separatorCount++;
            }

            return separatorCount;
        }

        /// <summary>
        /// With flag 1, arr must hold at least n+1 entries and is first reset to the identity;
        /// otherwise its current contents are shuffled.
        /// </summary>
        public static void RandomPermute(System.Random random, int n, int[] arr, int flag = 0)
        {
            // initialise the permutation array to an identity mapping
            if (flag == 1)
            {
                for (int i = 0; i <= n; i++)
                    arr[i] = i;
            }

            // For n of 1 or less no swap happens.
            for (int position = n; position > 1; position--)
            {
                //RNG is used to permute the identity mapping
                int randomPosition = random.Next(1, position + 1);
                int swap = arr[randomPosition];
                arr[randomPosition] = arr[position];
                arr[position] = swap;
            }

        }

        /// <summary>
        /// Calculates initial imbalance based on the fraction of the
        /// deviation from the ideal bisection W/2 (number of element divided by 2)
        /// </summary>
        /// <param name="numberOfElements"></param>
        /// <param name="numberOfNodesInA"></param>
        /// <returns></returns>
        public static double ComputePartitionImbalance( int numberOfElements, int numberOfNodesInA)
        {
            // Integer halving rounds down, so 11 elements give a target of 5. For example, 10
            // elements with 3 in A give a difference of 2 and a result of 1.2.
            int difference = System.Math.Abs(numberOfElements / 2 - numberOfNodesInA);
            // The result is 1.0 for a perfect split. Zero elements give double division by zero,
            // which yields NaN or infinity rather than an exception.
            return 1.0 + System.Convert.ToDouble(difference) / numberOfElements;
        }
    }
}
