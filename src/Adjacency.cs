using System.Collections;
using System.Collections.Generic;

namespace OBBEBEX.Sesam.Sif.Graph
{
    /// <summary>
    /// Implements an adjacency list with vertex set as different node types.
    /// </summary>
    public class Adjacency : IEnumerable<KeyValuePair<int, Vertex>>
    {
        /// <summary>
        /// The adjacency list 
        /// </summary>
        private readonly SortedDictionary<int, Vertex> _adjacencyList;

        /// <summary>
        /// Set if the maximal degree of any vertex is computed
        /// </summary>
        private bool _isMaximalDegreeComputed;

        /// <summary>
        /// The store for the maximal degree vertex
        /// </summary>
        private IVerticesOfEqualDegree _maximalDegree;

        /// <summary>
        /// Gets the number of vertices.
        /// </summary>
        /// <returns>the number of vertices</returns>
        public int NumberOfVertices => _adjacencyList.Count;

        /// <summary>
        /// Gets the information of degree of a vertex with maximum degree.
        /// </summary>
        /// <returns>degree of maximum degree vertices</returns>
        public IVerticesOfEqualDegree MaximalDegree
        {
            // The result is cached after the first call and never reset, so vertices added through
            // Add afterwards are not reflected in it.
            get
            {
                if (_isMaximalDegreeComputed)
                {
                    return _maximalDegree; // max degree already computed before
                }

                // Starting at -1 means an empty list yields degree -1 with an empty vertex list
                // rather than failing.
                var maxDegree = -1;
                foreach (var element in _adjacencyList)
                {
                    if (element.Value.Degree > maxDegree)
                    {
                        maxDegree = element.Value.Degree;
                    }
                }

                // A second pass is needed because the maximum is only known once every vertex has
                // been seen; keys come out ascending since the store is a SortedDictionary.
                var sameDegreeVertices = new List<int>();
                foreach (var element in _adjacencyList)
                {
                    if (element.Value.Degree == maxDegree)
                    {
                        sameDegreeVertices.Add(element.Key);
                    }
                }

                _isMaximalDegreeComputed = true;
                _maximalDegree = VerticesOfEqualDegreeFactory.Create(maxDegree, sameDegreeVertices);
                return _maximalDegree;
            }
        }

        /// <summary>
        /// Initializes this Adjacency list.
        /// </summary>
        public Adjacency()
        {
            _adjacencyList = new SortedDictionary<int, Vertex>();
            _isMaximalDegreeComputed = false;
        }

        /// <summary>
        /// Initializes an adjacency list from its inverse Adjacency list with neighbour types.
        /// </summary>
        /// <param name="inverseAdjacencyList">inverse Adjacency list with neighbour types</param>
        public Adjacency(Adjacency inverseAdjacencyList)
        {
            _adjacencyList = new SortedDictionary<int, Vertex>();
            this._isMaximalDegreeComputed = false;
            BuildInverseAdjacencyList(inverseAdjacencyList); 
        }

        /// <summary>
        /// Adds the specified vertex to this adjacency list.
        /// </summary>
        /// <param name="key">the Id of the vertex</param>
        /// <param name="vertex">the vertex to be added</param>
        public void Add(int key, Vertex vertex)
        {
            // Throws if the key is already present; duplicates are not merged.
            _adjacencyList.Add(key, vertex);
        }

        /// <summary>
        /// Gets the vertex corresponding to the specified key.
        /// </summary>
        /// <param name="key">the Id of the vertex</param>
        /// <param name="vertex">store for the found vertex. Null if not found</param>
        /// <returns>true if the vertex exists</returns>
        public bool TryGetValue(int key, out Vertex vertex)
        {
            return _adjacencyList.TryGetValue(key, out vertex);
        }

        public IEnumerator<KeyValuePair<int, Vertex>> GetEnumerator()
        {
            return _adjacencyList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Updates this Adjacency list from its inverse Adjacency list with neighbour types.
        /// </summary>
        /// <param name="inverseAdjacencyList">inverse Adjacency list with neighbour types</param>
        private void BuildInverseAdjacencyList(Adjacency inverseAdjacencyList)
        {
            // Each source vertex lists its neighbours; every neighbour becomes a key here with the
            // source index added as its neighbour, so element-to-node input yields node-to-element
            // output.
            foreach (var source in inverseAdjacencyList._adjacencyList)
            {
                var neighbour = source.Value.Index;
                foreach (var vertex in source.Value.Neighbours)
                {
                    if (_adjacencyList.TryGetValue(vertex, out var entry))
                    {
                        // The vertex already exists from an earlier source, so the source is
                        // appended instead of creating a second entry, which Add would reject.
                        entry.SetNeighbour = neighbour;
                        // The neighbour types of the source are copied onto the target, so a
                        // target collects the types of every source that reaches it.
                        AddNeighbourType(entry, source.Value.NeighbourTypes);
                    }
                    else
                    {
                        // The first source to reach this vertex seeds it with that source as its
                        // first neighbour.
                        entry = new Vertex(vertex, neighbour);
                        AddNeighbourType(entry, source.Value.NeighbourTypes);
                        _adjacencyList.Add(vertex, entry);
                    }
                }
            }
        }

        private static void AddNeighbourType(Vertex vertex, IEnumerable<int> neighbourTypes)
        {
            foreach (var type in neighbourTypes)
            {
                vertex.SetNeighbourType = type;
            }
        }
    }
}
