using System.Collections;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace OBBEBEX.Sesam.Sif.Graph
{
    /// <summary>
    /// Represents an Adjacency structure as a special ADJ vector.
    /// This uses a special lexicon container class, that orders the keys.
    /// </summary>
    public class AdjacencyStructure : IEnumerable
    {
        /// <summary>
        /// The special lexicon for storing Adjacency list
        /// </summary>
        private readonly SortedDictionary<int, List<int>> _adjacencyStructureList;

        /// <summary>
        /// Gets the number of vertices.
        /// </summary>
        /// <value>number of vertices</value>
        public int NumberOfVertices => _adjacencyStructureList.Count;

        /// <summary>
        /// Gets or sets the number of entries excluding the storage of number of entries.
        /// It is basically 2* the number of edges.
        /// </summary>
        /// <value>number of entries</value>
        public int NumberOfEntries { get; private set; }

        /// <summary>
        /// Gets or sets the maximal width of level structure.
        /// </summary>
        /// <value>maximal width of level structure</value>
        public int MaximalWidthOfLevelStructure { get; private set; }

        /// <summary>
        /// Gets a value indicating whether store has to be kept for the node itself.
        /// </summary>
        /// <value><c>true</c> if store has to be kept for the node itself; otherwise, <c>false</c>.</value>
        public bool StoreDiag { get; }

        /// <summary>
        /// Initializes the adjacency structure for an empty graph.
        /// </summary>
        public AdjacencyStructure()
        {
            StoreDiag = true;
            _adjacencyStructureList = new SortedDictionary<int, List<int>>();
        }

        /// <summary>
        /// Initializes the adjacency structure.
        /// </summary>
        /// <remarks>
        /// Set the Diag field to true if we want to store the nodes also among the neighbours, otherwise set it to false.
        /// </remarks>
        /// <param name="nodeElementConnectivity">input node element description</param>
        /// <param name="elementNodeConnectivity">output element Node description</param>
        /// <param name="storeDiag"> flag for storing the nodes as their own neighbours</param>
        public AdjacencyStructure(
            Adjacency nodeElementConnectivity,
            Adjacency elementNodeConnectivity,
            bool storeDiag = true)
        {
            StoreDiag = storeDiag;
            _adjacencyStructureList = new SortedDictionary<int, List<int>>();
            BuildTheAdjacencyStructure(nodeElementConnectivity, elementNodeConnectivity);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public IEnumerator GetEnumerator()
        {
            return _adjacencyStructureList.GetEnumerator();
        }

        /// <summary>
        /// Lists the of neighbours of the specified node.
        /// </summary>
        /// <param name="node">a specified node</param>
        /// <returns>list of neighbours</returns>
        public List<int> GetListOfNeighbours(int node)
        {
            // Nodes are numbered from one while the keys here are read with a shift of one, so a
            // lookup for node n reads key n - 1.
            return _adjacencyStructureList[node - 1]; // start with one
        }

        /// <summary>
        /// Gets the number of levels.
        /// </summary>
        /// <returns>number of levels</returns>
        public int GetNumberOfLevels()
        {
            return _adjacencyStructureList.Count;
        }

        /// <summary>
        /// Gets the last level of the graph if it is viewed as a rooted level structure.
        /// </summary>
        /// <returns>the last level as a list</returns>
        public List<int> GetLastLevel()
        {
            // With keys 0 to Count - 1 the last key is Count - 1; this read assumes keys are
            // contiguous from zero.
            return _adjacencyStructureList[_adjacencyStructureList.Count - 1];
        }

        /// <summary>
        /// Gets a minimum degree node from a list.
        /// </summary>
        /// <param name="aList">the specified list</param>
        /// <returns>the node with minimum degree</returns>
        public int GetAMinimumDegreeNodeFromList(List<int> aList)
        {
            // NumberOfVertices + 1 exceeds any possible degree, so the first node examined always
            // becomes the candidate.
            var minimumDegree = NumberOfVertices + 1;
            var minimumDegreeNode = -1;
            foreach (var node in aList)
            {
                // The strict comparison keeps the earliest node in list order when several share
                // the minimum degree; an empty list returns -1.
                if (_adjacencyStructureList[node - 1].Count >= minimumDegree)
                {
                    continue;
                }

                minimumDegreeNode = node;
                minimumDegree = _adjacencyStructureList[node - 1].Count;
            }

            return minimumDegreeNode;
        }

        /// <summary>
        /// Finds a node of minimum degree in the graph.
        /// </summary>
        /// <returns>node index of the minimum degree node</returns>
        public int FindANodeOfMinimumDegree()
        {
            // Same sentinel as above, one above any possible degree.
            var minimumDegree = NumberOfVertices + 1;
            var minimumDegreeNode = -1;
            var index = 0;
            foreach (var element in _adjacencyStructureList)
            {
                // The position is counted from one over ascending keys, so the returned value is
                // the one-based position of the entry, not its key.
                index++;
                if (element.Value.Count >= minimumDegree)
                {
                    continue;
                }

                minimumDegree = element.Value.Count;
                minimumDegreeNode = index;
            }

            return minimumDegreeNode;
        }

        /// <summary>
        /// Computes the degree of all the nodes starting from one use null at 0 position.
        /// Important: This implementation is slow and should be more thoroughly implemented.
        /// </summary>
        /// <returns>degree of all the nodes</returns>
        public List<int> DegreesOfNodes()
        {
            // Index 0 holds -1 as a placeholder so that entry n is the degree of the n-th stored
            // vertex.
            var degreeOfAllNodes = new List<int>(NumberOfVertices + 1) { -1 };
            degreeOfAllNodes.AddRange(_adjacencyStructureList.Select(adjaList => adjaList.Value.Count));

            return degreeOfAllNodes;
        }

        /// <summary>
        /// Gets the the degree of a node.
        /// </summary>
        /// <param name="node">the node under consideration.</param>
        /// <returns>number representing the degree</returns>
        public int GetDegreeOfNode(int node)
        {
            return _adjacencyStructureList[node - 1].Count;
        }

        /// <summary>
        /// Builds the rooted level structure of the graph: level k, stored under key k, holds the
        /// nodes first reached at distance k from the root, so level 0 is the root alone. Only the
        /// root's connected part is reached.
        /// </summary>
        /// <param name="root">the root node</param>
        /// <returns>the rooted level structure</returns>
        public AdjacencyStructure BuildRootedLevelStructure(int root)
        {
            var rootedLevelStructure = new AdjacencyStructure();
            var isReached = new HashSet<int> { root };
            var level = new List<int> { root };
            while (level.Count > 0)
            {
                rootedLevelStructure._adjacencyStructureList.Add(rootedLevelStructure.NumberOfVertices, level);
                if (level.Count > rootedLevelStructure.MaximalWidthOfLevelStructure)
                {
                    rootedLevelStructure.MaximalWidthOfLevelStructure = level.Count;
                }

                // The next level holds the neighbours of this level that no earlier level reached.
                var nextLevel = new List<int>();
                foreach (var node in level)
                {
                    foreach (var neighbour in GetListOfNeighbours(node))
                    {
                        if (isReached.Add(neighbour))
                        {
                            nextLevel.Add(neighbour);
                        }
                    }
                }

                level = nextLevel;
            }

            return rootedLevelStructure;
        }

        /// <summary>
        /// Builds the adjacency structure from the node element connectivity description together
        /// with the element node connectivity. This is the way to construct an undirected graph.
        /// </summary>
        /// <param name="nodeElementConnectivity">node element connectivity input description</param>
        /// <param name="elementNodeConnectivity">element node connectivity output description</param>
        private void BuildTheAdjacencyStructure(Adjacency nodeElementConnectivity, Adjacency elementNodeConnectivity)
        {
            var nNzA = 0; // to keep track of the number of entries of the Adjacency list
            // isLocked[n] holds the key of the node currently being processed when n was last
            // added, so a node is skipped if already listed for the current node without clearing
            // the array between nodes.
            var isLocked = new SortedDictionary<int, int>();
            foreach (var nodeElementPair in nodeElementConnectivity)
            {
                // Every node key must be present before the main loop, because the lookup below
                // throws for a node absent from nodeElementConnectivity.
                isLocked[nodeElementPair.Key] = 0;
            }

            foreach (var nodeElementPair in nodeElementConnectivity)
            {
                var neighboursOfNode = new List<int>();

                // With StoreDiag the node counts itself, so each degree is one higher than the
                // number of distinct other neighbours.
                if (StoreDiag) // store yourself in your own neighbours
                {
                    neighboursOfNode.Add(nodeElementPair.Key);
                }

                // avoid a node to store itself as its own neighbour
                isLocked[nodeElementPair.Key] = nodeElementPair.Key; // duplicate store after adding

                // Neighbours of a node are all nodes sharing any element with it; elements missing
                // from elementNodeConnectivity are skipped.
                foreach (var element in nodeElementPair.Value.Neighbours)
                {
                    if (!elementNodeConnectivity.TryGetValue(element, out var elements))
                    {
                        continue;
                    }

                    // store the other neighbours of the neighbour node
                    foreach (var nodeAgain in elements.Neighbours)
                    {
                        if (isLocked[nodeAgain] == nodeElementPair.Key)
                        {
                            continue; // we do not count the node itself or the same neighbours twice
                        }

                        neighboursOfNode.Add(nodeAgain);
                        isLocked[nodeAgain] = nodeElementPair.Key; // duplicate store after adding
                    }
                }

                // Sorting gives each neighbour list ascending node order regardless of element
                // order.
                neighboursOfNode.Sort();

                // store the neighbours of the node n under key n - 1, where the readers look
                nNzA += neighboursOfNode.Count;
                _adjacencyStructureList.Add(nodeElementPair.Key - 1, neighboursOfNode);
            }

            // The sum of all list lengths, including self entries when StoreDiag is set.
            NumberOfEntries = nNzA;
        }
    }
}
