using System;
using System.Collections.Generic;
using System.Linq;
using OBBEBEX.Sesam.SifApi.Core;

namespace OBBEBEX.Sesam.Sif.Graph
{
	/// <summary>
	/// Graph Methods that are very sparse
	/// </summary>
	public static class GraphAlgorithmsSparse
	{
		#region public --- outer boundary methods

		/// <summary>
		/// Constructs the chain of edges that make out the outer boundary.
		/// </summary>
		/// <param name="secondNode">The second node that the collection of elements will cover.</param>
		/// <param name="elementNodeConnectivity">The element node connectivity structure - a dictionary with element index
		/// as key and Vertex as value. Neighbours of vertex represent nodes.</param>
		/// <param name="nodeElementConnectivity">The node element connectivity structure - a dictionary with node index
		/// as key and Vertex as value. Neighbours of Vertex represent elements.</param>
		/// <param name="edgeChain">Out: The chain of edges.</param>
		/// <returns>True if a valid chain of edges that make out the outer boundary were found.</returns>
		public static bool ConstructOuterBoundary(int secondNode, Adjacency elementNodeConnectivity,
			Adjacency nodeElementConnectivity, out LinkedList<ISifIndex> edgeChain)
		{
			// This overload decides which edges lie on the boundary from node-to-element adjacency
			// rather than by counting how often each edge occurs.
			edgeChain = ConstructOuterBoundaryUnsorted(secondNode, elementNodeConnectivity, nodeElementConnectivity);
			if (edgeChain.Count == 0)
				return false;

			// Sorting must come after the unsorted build, because edges are collected in element
			// order, not in walking order.
			SortTheEdgeChain(edgeChain);

			// The boundary counts as closed only when, after sorting, the last edge ends at the
			// node where the first edge starts.
			return edgeChain.Last.Value.SecndIndex == edgeChain.First.Value.FirstIndex;
		}


		/// <summary>
		/// Constructs the chain of edges that make out the outer boundary.
		/// </summary>
		/// <param name="secondNode">The second node that the collection of elements will cover.</param>
		/// <param name="elementNodeConnectivity">The element node connectivity structure - a dictionary with element index
		/// as key and Vertex as value. Neighbours of vertex represent nodes.</param>
		/// <param name="edgeChain">Out: The chain of edges.</param>
		/// <returns>True if a valid chain of edges that make out the outer boundary were found.</returns>
		public static bool ConstructOuterBoundary(int secondNode, Adjacency elementNodeConnectivity, out LinkedList<ISifIndex> edgeChain)
		{
			// Edges used by exactly one element stay White; edges shared by two or more become
			// Black and are left out of the chain.
			SortedDictionary<ISifIndex, Colours> edgeColour = InitializeOuterBoundaryColours(elementNodeConnectivity);

			// Edges are kept in each element's own node order, so a closed chain needs the
			// elements to list their nodes with a consistent orientation.
			edgeChain = CreateOuterBoundaryChain(secondNode, elementNodeConnectivity, edgeColour);
			if (edgeChain.Count == 0)
				return false;

			SortTheEdgeChain(edgeChain);

			return edgeChain.Last.Value.SecndIndex == edgeChain.First.Value.FirstIndex;
		}

		/// <summary>
		/// Constructs the chain of edges that make out the outer boundary.
		/// </summary>
		/// <param name="elementNodeConnectivity">The element node connectivity structure - a dictionary with element index
		/// as key and Vertex as value. Neighbours of vertex represent nodes.</param>
		/// <param name="edgeChain">Out: The chain of edges.</param>
		/// <returns>True if a valid chain of edges that make out the outer boundary were found.</returns>
		public static bool ConstructOuterBoundary(Adjacency elementNodeConnectivity, out LinkedList<ISifIndex> edgeChain)
		{
			// Same as the overload above, but no node is pulled to the front of the chain; the
			// chain starts at the first White edge found.
			SortedDictionary<ISifIndex, Colours> edgeColour = InitializeOuterBoundaryColours(elementNodeConnectivity);

			edgeChain = CreateOuterBoundaryChain(elementNodeConnectivity, edgeColour);
			if (edgeChain.Count == 0)
				return false;

			SortTheEdgeChain(edgeChain);

			return edgeChain.Last.Value.SecndIndex == edgeChain.First.Value.FirstIndex;
		}

        #endregion

        #region private --- sub routines for constructing the outer boundary

        /// <summary>
        /// Sorts the edge chain.
        /// </summary>
        /// <param name="edgeChain">The edge chain.</param>
        private static void SortTheEdgeChain(LinkedList<ISifIndex> edgeChain)
        {
	        // An empty chain is left as it is; a single edge has no successor, so the loop stops
	        // after one pass.
	        LinkedListNode<ISifIndex> predecessor = edgeChain.First;
	        if (predecessor == null)
		        return;
	        LinkedListNode<ISifIndex> successor = predecessor.Next;
	        // Counts the nodes stepped over since the last edge was linked. A value above 1 means
	        // the matching edge was not directly after its predecessor and has to be moved.
	        int permutations = 0;
	        while (true)
	        {
		        ++permutations;
		        LinkedListNode<ISifIndex> remainder = successor;
		        // The successor links when its start node equals the predecessor's end node, e.g.
		        // (3,5) followed by (5,8).
		        if (remainder != null && predecessor.Value.SecndIndex == remainder.Value.FirstIndex) // end of chain
		        {
			        if (permutations > 1) // swap required
			        {
				        // Moving the matching edge to just after the predecessor grows the ordered
				        // prefix one edge at a time. The search then goes on from the node that
				        // was moved.
				        edgeChain.Remove(remainder);
				        edgeChain.AddAfter(predecessor, remainder);
			        }
			        predecessor = remainder;
			        permutations = 0;
		        }

		        if (remainder == null)
			        break;
		        // When no edge matches, the scan runs on to the end of the list and stops there.
		        // Edges after a break in the chain are left in their current place.
		        successor = remainder.Next; // predecessor == remainder
	        }
        }

        /// <summary>
        /// Initializes the outer boundary colours.
        /// </summary>
        /// <param name="elementNodeConnectivity">The element node connectivity.</param>
        private static SortedDictionary<ISifIndex, Colours> InitializeOuterBoundaryColours(Adjacency elementNodeConnectivity)
        {
	        SortedDictionary<ISifIndex, Colours> edgeColour = new SortedDictionary<ISifIndex, Colours>();
	        foreach (KeyValuePair<int, Vertex> vertex in elementNodeConnectivity)
			{
				// Elements with two nodes or fewer have no closed edge loop, so they add no edges.
				// Beam-like or point elements are skipped.
				if (vertex.Value.Neighbours.Count <= 2)
					continue;
				for (int i = 0; i < vertex.Value.Neighbours.Count; i++)
				{
					int secondNode = vertex.Value.Neighbours[i];
					// The last node wraps back to the first. A triangle 4,7,9 gives edges (4,7),
					// (7,9) and (9,4).
					int thirdNode = vertex.Value.Neighbours[0];
					if (i < vertex.Value.Neighbours.Count - 1)
						thirdNode = vertex.Value.Neighbours[i + 1];

					// The key is stored as (min, max) so that two elements walking the same edge
					// in opposite directions hit the same entry.
					ISifIndex edge = SifIndexFactory.Create(Math.Min(secondNode, thirdNode),
					                           Math.Max(secondNode, thirdNode));

					// A second sighting turns the edge Black for good; a third or later sighting
					// keeps it Black.
					if (!edgeColour.ContainsKey(edge))
						edgeColour[edge] = GraphAlgorithmsSparse.Colours.White;
					else
						edgeColour[edge] = GraphAlgorithmsSparse.Colours.Black;
				}
			}

			return edgeColour;
        }


        /// <summary>
        /// Constructs an unsorted list of the outer boundary.
        /// </summary>
        /// <param name="secondNode">The second node.</param>
        /// <param name="elementNodeConnectivity">The element node connectivity.</param>
        /// <param name="nodeElementConnectivity">The node element connectivity.</param>
        private static LinkedList<ISifIndex> ConstructOuterBoundaryUnsorted(int secondNode,
            Adjacency elementNodeConnectivity, Adjacency nodeElementConnectivity)
        {
	        LinkedList<ISifIndex> edgeChain = new LinkedList<ISifIndex>();
	        // Each colour is a one-element array so it can be changed in place through the
	        // reference returned by TryGetValue, without writing back into the dictionary.
	        SortedDictionary<ISifIndex, Colours[]> edgeColour = new SortedDictionary<ISifIndex, Colours[]>();
	        foreach (KeyValuePair<int, Vertex> element in elementNodeConnectivity)
	        {
		        if (element.Value.Neighbours.Count <= 2)
			        continue;
		        for (int i = 0; i < element.Value.Neighbours.Count; i++)
		        {
			        int firstNode = element.Value.Neighbours[i];
			        int secondNodeIndex = element.Value.Neighbours[0];
			        if (i < element.Value.Neighbours.Count - 1)
				        secondNodeIndex = element.Value.Neighbours[i + 1];

			        ISifIndex edge = SifIndexFactory.Create(Math.Min(firstNode, secondNodeIndex),
			                                   Math.Max(firstNode, secondNodeIndex));

			        Colours[] colours;
			        if (!edgeColour.TryGetValue(edge, out colours))
			        {
				        // Grey marks an edge whose boundary status is still undecided. The first
				        // element that reaches it decides it, and later visits skip it.
				        colours = new[] { Colours.Grey };
				        edgeColour.Add(edge, colours);
			        }

			        if (colours[0] == Colours.Grey)
			        {
				        // The edge is on the boundary when no element other than this one holds
				        // both of its end nodes.
				        if (UpdateList(edge, element.Key, nodeElementConnectivity))
				        {
					        // The chain keeps the element's own direction, not the sorted key, so
					        // that consecutive edges can link end to start.
					        ISifIndex edgeCoordinate = SifIndexFactory.Create(firstNode, secondNodeIndex);

					        LinkedListNode<ISifIndex> edgeNode = new LinkedListNode<ISifIndex>(edgeCoordinate);
					        // An edge that ends at secondNode goes to the front so that it starts
					        // the chain. If several edges end there, the last one found ends up
					        // first.
					        if (secondNodeIndex == secondNode)
						        edgeChain.AddFirst(edgeNode);
					        else
						        edgeChain.AddLast(edgeNode);
					        colours[0] = Colours.White;
				        }
				        else
				        {
					        colours[0] = Colours.Black;
				        }
			        }
		        }
	        }

	        return edgeChain;        
        }

        /// <summary>
        /// Updates the list of edges by the element number.
        /// </summary>
        /// <param name="edge">The edge.</param>
        /// <param name="elementNumber">The element number.</param>
        /// <param name="nodeElementConnectivity">The node element connectivity.</param>
        /// <exception cref="System.ApplicationException">GraphAlgorithmsSparse.InitializeOuterBoundaryColours -- inconsistent data</exception>
        private static bool UpdateList(ISifIndex edge, int elementNumber, Adjacency nodeElementConnectivity)
        {
	        // Both end nodes must be present in the node-to-element map; if either is missing, the
	        // two connectivity structures disagree and an exception is thrown.
	        if (nodeElementConnectivity.TryGetValue(edge.FirstIndex, out var edgeBegFeList) &&
	            nodeElementConnectivity.TryGetValue(edge.SecndIndex, out var edgeEndFeList))
	        {
		        // An end node with no elements cannot share an element with the other end, so the
		        // edge is treated as a boundary edge.
		        if (edgeBegFeList.Neighbours.Count > 0 && edgeEndFeList.Neighbours.Count > 0)
		        {
			        return UpdateColours(elementNumber, edgeBegFeList, edgeEndFeList);
		        }
		        else // this is really an outer edge (it can only belong to one element)
			        return true;

	        }
	        throw new ApplicationException("GraphAlgorithmsSparse.InitializeOuterBoundaryColours -- inconsistent data");
        }

        /// <summary>
        /// Updates the colour of the edges
        /// </summary>
        /// <param name="elementNumber">The element number.</param>
        /// <param name="edgeBegFeList">The edge beg fe list.</param>
        /// <param name="edgeEndFeList">The edge end fe list.</param>
        private static bool UpdateColours(int elementNumber, Vertex edgeBegFeList, Vertex edgeEndFeList)
        {
	        // The element being examined is skipped. Any other element that shows up in both end
	        // nodes' lists shares the edge, which makes it interior.
	        foreach (int bFeCandidate in edgeBegFeList.Neighbours)
	        {
		        if (elementNumber == bFeCandidate)
			        continue;
		        foreach (int fECandidate in edgeEndFeList.Neighbours)
		        {
			        if (bFeCandidate == fECandidate)
				        return false;
		        }
	        }

	        return true;
        }



        /// <summary>
        /// Constructs the sorted outer boundary chain, given a second edge node.
        /// </summary>
        /// <param name="secondNode">The second node.</param>
        /// <param name="elementNodeConnectivity">The element node connectivity.</param>
        /// <param name="edgeColour">Colour of the edge.</param>
        private static LinkedList<ISifIndex> CreateOuterBoundaryChain(int secondNode,
	        Adjacency elementNodeConnectivity, SortedDictionary<ISifIndex, Colours> edgeColour)
        {
	        LinkedList<ISifIndex> edgeList = new LinkedList<ISifIndex>();
	        // Holds the edge added most recently. New edges are inserted right after it, so the
	        // list keeps the order in which edges were found.
	        LinkedListNode<ISifIndex> lastEdgeNode = null;
	        foreach (KeyValuePair<int, Vertex> element in elementNodeConnectivity)
	        {
		        if (element.Value.Neighbours.Count <= 2)
			        continue;
		        for (int i = 0; i < element.Value.Neighbours.Count; i++)
		        {
			        int firstNode = element.Value.Neighbours[i];
			        int secondNodeIndex = element.Value.Neighbours[0];
			        if (i < element.Value.Neighbours.Count - 1)
				        secondNodeIndex = element.Value.Neighbours[i + 1];

			        ISifIndex edge = SifIndexFactory.Create(Math.Min(firstNode, secondNodeIndex),
			                                   Math.Max(firstNode, secondNodeIndex));

			        // The indexer throws if the edge is missing. The colour map must have been
			        // built from the same connectivity.
			        if (edgeColour[edge] != Colours.White)
				        continue;

			        ISifIndex edgeCoordinate = SifIndexFactory.Create(firstNode, secondNodeIndex);

			        if (lastEdgeNode == null) // add first end node
			        {
				        lastEdgeNode = new LinkedListNode<ISifIndex>(edgeCoordinate);
				        edgeList.AddFirst(lastEdgeNode);
			        }
			        else
			        {
				        LinkedListNode<ISifIndex> edgeNode = new LinkedListNode<ISifIndex>(edgeCoordinate);

				        // An edge that ends at secondNode is moved to the head. Insertion still
				        // goes on after it, because lastEdgeNode now points at it.
				        if (edgeNode.Value.SecndIndex == secondNode)
					        edgeList.AddFirst(edgeNode);
				        else
					        edgeList.AddAfter(lastEdgeNode, edgeNode);

				        lastEdgeNode = edgeNode;
			        }
		        }
	        }

	        return edgeList;
        }

        /// <summary>
        /// Constructs the sorted outer boundary chain.
        /// </summary>
        /// <param name="elementNodeConnectivity">The element node connectivity.</param>
        /// <param name="edgeColour">Colour of the edge.</param>
        private static LinkedList<ISifIndex> CreateOuterBoundaryChain(Adjacency elementNodeConnectivity,
	        SortedDictionary<ISifIndex, Colours> edgeColour)
        {
	        LinkedList<ISifIndex> edgeList = new LinkedList<ISifIndex>();
	        LinkedListNode<ISifIndex> lastEdgeNode = null;
	        foreach (KeyValuePair<int, Vertex> element in elementNodeConnectivity)
	        {
		        if (element.Value.Neighbours.Count <= 2)
			        continue;
		        for (int i = 0; i < element.Value.Neighbours.Count; i++)
		        {
			        int firstNode = element.Value.Neighbours[i];
			        int secondNode = element.Value.Neighbours[0];
			        if (i < element.Value.Neighbours.Count - 1)
				        secondNode = element.Value.Neighbours[i + 1];

			        ISifIndex edge = SifIndexFactory.Create(Math.Min(firstNode, secondNode),
			                                   Math.Max(firstNode, secondNode));

			        // Only edges seen in exactly one element take part.
			        if (edgeColour[edge] != Colours.White)
				        continue;

			        ISifIndex edgeCoordinate = SifIndexFactory.Create(firstNode, secondNode);

			        if (lastEdgeNode == null) // add first end node
			        {
				        lastEdgeNode = new LinkedListNode<ISifIndex>(edgeCoordinate);
				        edgeList.AddFirst(lastEdgeNode);
			        }
			        else
			        {
				        LinkedListNode<ISifIndex> edgeNode = new LinkedListNode<ISifIndex>(edgeCoordinate);
				        edgeList.AddAfter(lastEdgeNode, edgeNode);

				        lastEdgeNode = edgeNode;
			        }
		        }
	        }
	        return edgeList;
        }

        #endregion
        #region public --- BreadthFirstSearch methods
        /// <summary>
		/// Uses a Breadth-First-Search algorithm with Colours = {White, Grey, Black} to build a levelized structure.
		/// </summary>
		/// <param name="startNodes">The start nodes.</param>
		/// <param name="elementNodeConnectivity">The element node connectivity.</param>
		/// <param name="nodeElementConnectivity">The node element connectivity.</param>
		/// <param name="marker">The marker that decides which objects should be omitted from the search</param>
		/// <param name="levels">Out: The levelized structure.</param>
		/// <returns>True if all nodes are visited</returns>
		public static bool BreadthFirstSearch(List<int> startNodes, Adjacency elementNodeConnectivity,
			Adjacency nodeElementConnectivity, SortedDictionary<int, Colours> marker,
			out SortedDictionary<int, List<int>> levels)
		{
			// Colour and level are looked up with the indexer. Every node reached from an element
			// must also be a key of nodeElementConnectivity, or KeyNotFoundException is thrown.
			SortedDictionary<int, Colours> colour = new SortedDictionary<int, Colours>();
			SortedDictionary<int, int> level = new SortedDictionary<int, int>();
			levels = new SortedDictionary<int, List<int>>();

			int numberOfVisited = 0;

			// initialize nodes
			foreach (KeyValuePair<int, Vertex> vertex in nodeElementConnectivity)
			{
				// marker must hold an entry for every node. A node that is not White is excluded
				// from the search but still counts as visited in the final total.
				if (marker[vertex.Key] == Colours.White)
				{
					colour[vertex.Key] = Colours.White;
					level[vertex.Key] = 0;
				}
				else
				{
					colour[vertex.Key] = Colours.Black;
					numberOfVisited++;
				}
			}

			Queue<int> queue = new Queue<int>();

			// find start nodes
			foreach (int aStartNode in startNodes)
			{
				// Start nodes that are excluded or listed twice are not queued again. Only the
				// first occurrence is counted.
				if (colour[aStartNode] == Colours.White)
				{
					colour[aStartNode] = Colours.Grey;
					level[aStartNode] = 0;
					queue.Enqueue(aStartNode);
					numberOfVisited++;
				}
			}

			// Level 0 is the caller's list itself, not a copy, and it includes any start nodes
			// that were skipped above.
			levels.Add(0, startNodes);

			while (queue.Count > 0)
			{
				// The node is peeked rather than dequeued. It stays at the head while its
				// neighbours are enqueued behind it, and it is removed only after that.
				int u = queue.Peek();
				if (nodeElementConnectivity.TryGetValue(u, out var nodeElementConnectivityVertexU))
				{
					int expectedLevel = level[u] + 1;
					// The next level's list is created before any neighbours are found, so the
					// deepest level can be an empty list.
					if (!levels.TryGetValue(expectedLevel, out var lev))
					{
						lev = new List<int>();
						levels.Add(expectedLevel, lev);
					}

					foreach (int elementNumber in nodeElementConnectivityVertexU.Neighbours)
					{
						if (elementNodeConnectivity.TryGetValue(elementNumber, out var elementNodeConnectivityVertexUNeighbours))
						{
							// Neighbours are the nodes that share an element with u. Each element
							// is treated as a clique of its nodes.
							foreach (int v in elementNodeConnectivityVertexUNeighbours.Neighbours)
							{
								if (colour[v] != Colours.White) continue;
								colour[v] = Colours.Grey;
								level[v] = expectedLevel;
								lev.Add(v);
								queue.Enqueue(v);
								numberOfVisited++;
							}
						}
					}

					int popU = queue.Dequeue();
					if (u != popU)
						throw new ApplicationException("GraphAlgorithmsSparse.BreadthFirstSearch - inconsistent queue");
					colour[u] = Colours.Black;
				}
			}

			// True only when every node, including the excluded ones, was reached from the start
			// nodes. A mesh in several parts returns false.
			return numberOfVisited == nodeElementConnectivity.NumberOfVertices;
		}

		/// <summary>
		/// Uses a Breadth-First-Search algorithm with Colours = {White, Grey, Black} to build a levelized structure.
		/// </summary>
		/// <param name="startNode">The start node.</param>
		/// <param name="elementNodeConnectivity">The element node connectivity.</param>
		/// <param name="nodeElementConnectivity">The node element connectivity.</param>
		/// <param name="levels">Out: The levelized structure.</param>
		/// <returns>True if all nodes are visited</returns>
		public static bool BreadthFirstSearch(int startNode, Adjacency elementNodeConnectivity,
			Adjacency nodeElementConnectivity, out SortedDictionary<int, List<int>> levels)
		{
			SortedDictionary<int, Colours> colour = new SortedDictionary<int, Colours>();
			SortedDictionary<int, int> level = new SortedDictionary<int, int>();
			levels = new SortedDictionary<int, List<int>>();

			// initialize nodes
			foreach (KeyValuePair<int, Vertex> vertex in nodeElementConnectivity)
			{
				colour[vertex.Key] = Colours.White;
				level[vertex.Key] = 0;
			}

			// The start node counts as visited before the loop. An unknown startNode makes the
			// level lookups throw inside the loop.
			int numberOfVisited = 1;

			colour[startNode] = Colours.Grey;
			level[startNode] = 0;

			levels.Add(0, new List<int> {startNode});

			Queue<int> queue = new Queue<int>();
			queue.Enqueue(startNode);

			while (queue.Count > 0)
			{
				int u = queue.Peek();
				if (nodeElementConnectivity.TryGetValue(u, out var nodeElementConnectivityVertexU))
				{
					int expectedLevel = level[u] + 1;
					if (!levels.TryGetValue(expectedLevel, out var lev))
					{
						lev = new List<int>();
						levels.Add(expectedLevel, lev);
					}

					foreach (int elementNumber in nodeElementConnectivityVertexU.Neighbours)
					{
						if (elementNodeConnectivity.TryGetValue(elementNumber, out var elementNodeConnectivityVertexUNeighbours))
						{
							foreach (int v in elementNodeConnectivityVertexUNeighbours.Neighbours)
							{
								if (colour[v] != Colours.White) continue;
								colour[v] = Colours.Grey;
								level[v] = expectedLevel;
								lev.Add(v);
								queue.Enqueue(v);
								numberOfVisited++;
							}
						}
					}

					int popU = queue.Dequeue();
					if (u != popU)
						throw new ApplicationException("GraphAlgorithmsSparse.BreadthFirstSearch - inconsistent queue");
					colour[u] = Colours.Black;
				}
			}

			return numberOfVisited == nodeElementConnectivity.NumberOfVertices;
		}
		#endregion

        #region public --- DepthFirstSearch methods
        public static void TopologicalSearch()
        {
        }

        public static int DepthFirstSearchImplicit(Adjacency elementNodeConnectivity, Adjacency nodeElementConnectivity)
        {
	        int numberOfNodes = nodeElementConnectivity.NumberOfVertices;
	        SortedDictionary<int, int> colour = new SortedDictionary<int, int>();
	        SortedDictionary<int, int> count = new SortedDictionary<int, int>();

	        foreach (KeyValuePair<int, Vertex> eleConnectedVertex in elementNodeConnectivity)
	        {
		        // Each element's count is the number of its nodes not yet visited. Once it reaches
		        // zero, the element cannot lead to new nodes and is skipped.
		        count[eleConnectedVertex.Key] = eleConnectedVertex.Value.Degree;
	        }

	        foreach (var vertex in nodeElementConnectivity)
	        {
		        colour[vertex.Key] = 0;
	        }

	        int numberOfVisitedVertices = 0;

	        Stack<Vertex> aStack = new Stack<Vertex>();

	        int numberOfConnectedComponents = 0;

	        // loop over nodes
	        foreach (KeyValuePair<int, Vertex> nodeConnectedVertex in nodeElementConnectivity)
	        {
		        if (colour[nodeConnectedVertex.Key] == 0) // visit nodeConnectedVertex
		        {
			        // A positive colour is the discovery number, starting at 1. Zero means not
			        // visited.
			        colour[nodeConnectedVertex.Key] = ++numberOfVisitedVertices; // mark nodeConnectedVertex as visited node

			        // for each neighbouring element
			        foreach (int aNeighbour in nodeConnectedVertex.Value.Neighbours)
			        {
				        // Visiting a node lowers the count of every element that holds it.
				        count[aNeighbour] = count[aNeighbour] - 1; // decrement count
			        }

			        // Every new start node that has not been visited begins a new connected part.
			        // The visit empties the stack before returning.
			        aStack.Push(nodeConnectedVertex.Value);  // push the first vertex onto the stack (aStack.Count is now 1 for each initial node)
			        DepthFirstSearchVisitImplicit(ref numberOfVisitedVertices, aStack, elementNodeConnectivity, nodeElementConnectivity, count, colour);
			        numberOfConnectedComponents++;
		        }
		        // Stops early once all nodes are numbered, because no further parts can exist.
		        if (numberOfVisitedVertices >= numberOfNodes)
			        break;
	        }
	        return numberOfConnectedComponents;
        }

        private static void DepthFirstSearchVisitImplicit(ref int numberOfVisitedVertices, Stack<Vertex> aStack,
	        Adjacency elementNodeConnectivity, Adjacency nodeElementConnectivity,
	        SortedDictionary<int, int> count, SortedDictionary<int, int> colour)
        {
	        while (aStack.Count > 0)
	        {
		        Vertex u = aStack.Pop();  // u = pop(stack)
		        bool visitedNext = false;

		        foreach (int aNeighbour in u.Neighbours)
		        {
			        if (count[aNeighbour] > 0)
			        {
				        // u is pushed back before descending so that, once the child's branch is
				        // finished, u is looked at again for further open elements.
				        aStack.Push(u);
				        if (elementNodeConnectivity.TryGetValue(aNeighbour, out var neighbourUConnectedVertex))
				        {
					        foreach (int aLinkedNode in neighbourUConnectedVertex.Neighbours)
					        {
						        if (colour[aLinkedNode] == 0) // The next vertex v is not visited
						        {
							        colour[aLinkedNode] = ++numberOfVisitedVertices;

							        if (nodeElementConnectivity.TryGetValue(aLinkedNode, out var linkedNodeConnectedVertex))
							        {
								        foreach (int aLinkedNodeLink in linkedNodeConnectedVertex.Neighbours)
								        {
									        count[aLinkedNodeLink] = count[aLinkedNodeLink] - 1;
								        }
								        // Only the first unvisited node found is followed (depth
								        // first). The rest are found when u comes off the stack
								        // again.
								        aStack.Push(linkedNodeConnectedVertex);
							        }

							        visitedNext = true;
							        break;
						        }
					        }
				        }
			        }

			        if (visitedNext)
				        break;
		        }

		        if (visitedNext)
			        continue;

		        // Negating the discovery number marks the node as finished while keeping its
		        // order. For example, 3 becomes -3.
		        colour[u.Index] = -colour[u.Index];  // colour black
	        }
        }

        public static int[] DepthFirstSearchClr(Adjacency elementNodeConnectivity, Adjacency nodeElementConnectivity)
        {
		    // The main idea:
		    // In the depth-first search we also need to check whether an adjacency structure has been explored yet.
		    // The edges belonging to the branches that are already explored may be omitted from the traversal.
		    // So how do we know whether an element has been explored or not? We use a colouring scheme.

		    int numberOfNodes = nodeElementConnectivity.NumberOfVertices;
	        
	        // The arrays are indexed by node key, so node keys must run from 1 to
	        // NumberOfVertices. Index 0 is unused.
	        int[] colour = new int[numberOfNodes + 1];
	        int[] parent = new int[numberOfNodes + 1];

	        int numberOfVisitedVertices = 0;

			// loop over nodes
	        foreach (KeyValuePair<int, Vertex> nodeConnectedVertex in nodeElementConnectivity)
	        {
		        // A node left at zero after earlier searches starts a new depth-first tree.
		        if (colour[nodeConnectedVertex.Key] != 0)
			        continue;

		        DepthFirstSearchVisitClr(nodeConnectedVertex.Value, ref numberOfVisitedVertices, elementNodeConnectivity, nodeElementConnectivity, colour, parent);

		        if (numberOfVisitedVertices >= numberOfNodes)
			        break;
	        }

	        // When the search is done, every entry of a visited node is negative, and its absolute
	        // value is the discovery order. The parent array stays local.
	        return colour;
        }

        /// <summary>
        /// Colours a node as grey, then visits all nodes of its elements by calling DFS_VISIT_ELEMENT for each element
        /// colours the node black.
        /// </summary>
        /// <param name="vertex">The node.</param>
        /// <param name="numberOfVisitedVertices">The number of visited nodes.</param>
        /// <param name="elementNodeConnectivity">The element node connectivity.</param>
        /// <param name="nodeElementConnectivity">The node element connectivity.</param>
        /// <param name="colour">Colour of the nodes.</param>
        /// <param name="parent">Parent nodes for the element node connectivity structure.</param>
        private static void DepthFirstSearchVisitClr(Vertex vertex, ref int numberOfVisitedVertices,
	        Adjacency elementNodeConnectivity, Adjacency nodeElementConnectivity,
	        int[] colour, int[] parent)
        {
	        // Colour is set before the recursion, so a node reached again through another element
	        // is skipped.
	        colour[vertex.Index] = ++numberOfVisitedVertices; // mark nodeConnectedVertex as visited node

	        // for each neighbouring element
	        foreach (int aNeighbour in vertex.Neighbours)
	        {
		        if (!elementNodeConnectivity.TryGetValue(aNeighbour, out var neighbourUConnectedVertex))
			        continue;

		        foreach (int u in neighbourUConnectedVertex.Neighbours)
		        {
			        if (colour[u] != 0)
				        continue;

			        parent[u] = vertex.Index;
			        if (nodeElementConnectivity.TryGetValue(u, out var uConnectedVertex))
			        {
				        // The recursion goes as deep as the longest path, so very large meshes can
				        // use a lot of stack.
				        DepthFirstSearchVisitClr(uConnectedVertex, ref numberOfVisitedVertices, elementNodeConnectivity, nodeElementConnectivity, colour, parent);
			        }
		        }
	        }

	        // colour black
	        colour[vertex.Index] = -colour[vertex.Index];

        }

        #endregion

        #region public --- symbolic factorization methods
        /// <summary>
        /// Computes the row counts.
        /// </summary>
        /// <param name="anOrdering">An ordering.</param>
        /// <param name="aFullGraph">A graph.</param>
        /// <returns>FactorCounts</returns>
        public static FactorCounts ComputeFactorCounts(ref Ordering anOrdering, ref AdjacencyStructure aFullGraph)
        {
	        //
	        // Taken from Berry's algorithm
	        //
	        FactorCounts factorCounts = new FactorCounts(anOrdering.NumberOfVertices);

	        // All arrays are 1-based. Index 0 catches writes for the root, whose parent is 0.
	        int[] fchild = new int[anOrdering.NumberOfVertices + 1];          // the most recent child of the node
	        int[] prevnbr = new int[anOrdering.NumberOfVertices + 1];         // traversing neighborsets
	        int[] setParent = new int[anOrdering.NumberOfVertices + 1];       // set representatives used for path compression
	        int[] level = new int[anOrdering.NumberOfVertices + 1];           // level in the elimination tree
	        int[] nchild = new int[anOrdering.NumberOfVertices + 1];          // number of children a node has
	        int[] firstd = new int[anOrdering.NumberOfVertices + 1];          // the first descendent a node has.

	        // initialization
	        int numberOfNodes = anOrdering.NumberOfVertices;
	        // The loop runs downward so that a parent's level is known before its children's. This
	        // relies on Parent[node] > node or 0, as in a post-ordered elimination tree. A root
	        // gets level 1.
	        for (int node = numberOfNodes; node > 0; node--)
	        {
		        // The diagonal entry counts 1 in every row.
		        factorCounts.rowCounts[node] = 1;            // all pivots need one (for itself)
		        setParent[node] = node;                // needed for traversing reaches
		        level[node] = level[anOrdering.Parent[node]] + 1; // is needed to optimize symbfct
		        firstd[node] = node;                 // needed for augmenting reaches
	        }

	        // increment firstd and nchildren
	        for (int node = 1; node < numberOfNodes + 1; node++)
	        {
		        int p = anOrdering.Parent[node];
		        nchild[p]++;
		        int fd = firstd[node];
		        // firstd[p] becomes the lowest-numbered descendant in p's subtree. With a
		        // postorder, this subtree is the range firstd[p]..p.
		        if (fd < firstd[p])
			        firstd[p] = fd;
	        }

	        // symbolic factorization - add contribution of each row to factor counts.
	        // "Count" contribution of row "node" in "The Computer Solution of Sparse Linear
	        // Systems of Equations", by J.R. Gilbert, C. Moler, and R. Schreiber, SIAM
	        // J. Matrix Anal. Appl., to appear, as Chapter 5.
	        int representative = 0;
	        for (int node = 1; node < numberOfNodes + 1; node++)
	        {
		        int root = 0;
		        int f = firstd[node];
		        int perm = anOrdering.Permutation[node];
		        List<int> neighbours = aFullGraph.GetListOfNeighbours(perm);
		        if (neighbours.Count > 1)
		        {
			        // for each element except itself j in the perm list k -> j
			        foreach (int visitedNode in neighbours)
			        {
				        if (visitedNode == perm)
					        continue;

				        // Only neighbours eliminated later than node add entries to their own row
				        // of the factor.
				        int permVisitedNode = anOrdering.InversePermutation[visitedNode];
				        if (permVisitedNode <= node)
					        continue;

				        // node opens a new subtree of the row of permVisitedNode when node's first
				        // descendant comes after the last node that was recorded for that row.
				        if (f > fchild[permVisitedNode])
				        {
					        // This is a new subtree, increment factor count by entire
					        // size of edge uperm...lperm, because this represents fill nonzeros.
					        int pnbr = prevnbr[permVisitedNode];
					        if (pnbr == 0)
					        {
						        // On the first contact, the row picks up the whole tree path from
						        // node up to that row's column. For example, levels 5 and 2 add 3
						        // entries.
						        factorCounts.rowCounts[permVisitedNode] += level[node] - level[permVisitedNode];
					        }
					        else
					        {
						        // This may not be a new subtree, represent
						        // "reach(uperm,lperm) intersect path(parent(lperm),root)."
						        // Instead of finding/intersecting these sets, we
						        // augment path(parent(lperm),root).
						        int p1 = pnbr, p2 = setParent[p1], gg = setParent[p2];
						        // Finds the set representative by path halving. Each step points
						        // p1 at its grandparent until the representative points to itself.
						        while (gg != p2)
						        {
							        setParent[p1] = gg;
							        p1 = gg;
							        p2 = setParent[p1];
							        gg = setParent[p2];
						        }
						        // Only the part of the path above the representative gg is new, so
						        // just level[node] - level[gg] is added.
						        factorCounts.rowCounts[permVisitedNode] += level[node] - level[gg];
					        }

					        // Hang subtree at parent vertex.
					        root = 1;
					        prevnbr[permVisitedNode] = node;
				        }

				        // Records node as the latest descendant seen for this row; the next visit
				        // compares against it.
				        fchild[permVisitedNode] = node;
			        }
		        }
		        else
		        {
			        root = 1;
		        }

		        int pp = anOrdering.Parent[node];
		        // A node becomes the representative when it opened a new subtree or has two or
		        // more children. Otherwise the last representative, that of node's one child in a
		        // postorder, stays, and node joins its set.
		        if (root == 1 || nchild[node] >= 2)
		        {
			        representative = node;
		        }

		        // Links node's set to its parent for later path halving.
		        setParent[representative] = pp;
	        }

	        // The total is the sum of all row counts, diagonal entries included.
	        factorCounts.FactorSize = 0;
	        for (int node = 1; node < numberOfNodes + 1; node++)
	        {
		        factorCounts.FactorSize += factorCounts.rowCounts[node];
	        }

	        return factorCounts;
        }
        #endregion

        #region private --- elimination tree & post-ordering methods
        /// <summary>
        /// Updates the ordering given a post order.
        /// </summary>
        /// <param name="anOrdering">An ordering.</param>
        /// <param name="inversePostorder">The inverse of a post order.</param>
        private static void UpdateOrderingWithPostOrder(ref Ordering anOrdering, ref int[] inversePostorder)
        {
	        for (int i = 1; i < anOrdering.NumberOfVertices + 1; i++)
	        {
		        // Composes the two maps: each node's old position is sent through the postorder to
		        // get its new position.
		        anOrdering.InversePermutation[i] = inversePostorder[anOrdering.InversePermutation[i]];
	        }

	        // Permutation is rebuilt as the exact inverse of the new InversePermutation, so the
	        // two stay consistent.
	        anOrdering.ComputeThePermutation();
        }

        /// <summary>
        /// Computes postorder of a given ordering and its parent nodes on basis of binary representation of the elimination tree.
        /// </summary>
        /// <param name="numberOfNodes">number of nodes</param>
        /// <param name="aBinaryRepresentation">the binary representation of the elimination tree</param>
        /// <param name="inversePostorder">Out: inverse permutation of post ordered pivoting sequence: inversePostorder[pivotNo] -> original pivotNo</param>
        /// <param name="parent">Parent nodes sequence indexed by original ordering of pivots: parent[pivotNo] -> parentPivotNo</param>
        private static void PostOrderTheEliminationTree(int numberOfNodes, ref Ordering aBinaryRepresentation,
            ref int[] inversePostorder, ref int[] parent)
        {
	        //
	        // post-order the elimination tree.
	        //
			// Computes postorder and parent nodes on basis of binary representation of the elimination tree.
			// Going from left branch of the tree.
	        int node = numberOfNodes;
	        // The explicit stack replaces recursion. In the binary form, Permutation[n] is the
	        // first son of n and InversePermutation[n] is the next sibling; 0 means none.
	        Stack<int> st = new Stack<int>();
	        int ninv = 0;

	        do
	        {
		        // Go from the left branch of a node, stacking nodes as you go
		        // until you go to root node
		        while (node > 0)
		        {
			        st.Push(node);
			        // Descends along first sons until a leaf is reached.
			        node = aBinaryRepresentation.Permutation[node];
		        }

		        // Go from right branch of node to root of its left branch
		        do
		        {
			        node = st.Pop();
			        // A node is numbered after all of its sons, which is what makes the order a
			        // postorder.
			        inversePostorder[node] = ++ninv;
			        // Moves to the next sibling. If there is none, the father is taken off the
			        // stack and numbered next; the roots are siblings, so the next tree follows.
			        node = aBinaryRepresentation.InversePermutation[node];
		        } while (node < 1 && st.Count >= 1);
	        } while (ninv < numberOfNodes);

	        // InversePermutation is reused here to store the parents under the new numbering. The
	        // parent of a root stays 0.
	        for (int i = 1; i <= ninv; i++)
	        {
		        node = inversePostorder[i];
		        int phantomParent = parent[i];
				if (phantomParent > 0)
					phantomParent = inversePostorder[phantomParent];
				aBinaryRepresentation.InversePermutation[node] = phantomParent;
	        }

	        for (int i = 1; i <= ninv; i++)
	        {
		        // The caller's parent array is overwritten with parents in postorder numbering.
		        parent[i] = aBinaryRepresentation.InversePermutation[i];
	        }
        }

        /// <summary>
        /// Computes the binary representation of the elimination tree given an ordering and parent nodes.
        /// </summary>
        /// <param name="numberOfNodes">Number of nodes.</param>
        /// <param name="parent">The parent nodes.</param>
        /// <returns>binary representation of the elimination tree</returns>
        private static Ordering ComputeABinaryRepresentationOfTheEliminationTree(int numberOfNodes, ref int[] parent)
        {
	        //
	        // Create binary elimination tree representation of sibling and son list.
	        //

	        Ordering binaryElimination = new Ordering(numberOfNodes);
	        // The roots are linked as siblings. The first root found is written at index
	        // numberOfNodes, which serves as a virtual head, and each later root hangs off the one
	        // before it.
	        int nextSon = numberOfNodes;

	        // Nodes are handled from high to low. Prepending each child means siblings end up in
	        // ascending order.
	        for (int i = numberOfNodes; i > 0; i--)
	        {

		        int parentNode = parent[i]; // index of parents (who has i as a son)

		        // A parent below 1, or a node that is its own parent, marks a root.
		        if (parentNode < 1 || parentNode == i)
		        {
			        // no father; root of elimination tree; left son - the inversePermutation would be the lowest index of the column.
			        // Is it a new root or was this visited earlier by setting parent?
			        binaryElimination.InversePermutation[nextSon] = i;
			        nextSon = i;
		        }
		        else // add to permutation
		        {
			        // There is a father..., add the child to the end of the list of children
			        binaryElimination.InversePermutation[i] = binaryElimination.Permutation[parentNode];
			        // The child becomes the father's new first son, and the previous first son
			        // becomes its next sibling.
			        binaryElimination.Permutation[parentNode] = i;
		        }
	        }

	        return binaryElimination;
        }

        /// <summary>
        /// Computes basic elimination tree.
        /// The ancestor array keeps track of the active block of ancestors of node i being examined in the innermost loop, using path compression
        /// </summary>
        /// <param name="anOrdering">An ordering.</param>
        /// <param name="aFullGraph">The adjacency structure for the graph G.</param>
        /// <param name="ancstr">A path compression list used temporarily in the computations so as to record ancestors of nodes..</param>
        private static void ComputeBasicEliminationTree(ref Ordering anOrdering, ref AdjacencyStructure aFullGraph, ref int[] ancstr)
        {
	        //
	        // Compute basic elimination tree
	        //
	        anOrdering.ComputeTheInversePermutation();

	        // Create the parent nodes list used to describe the elimination tree
	        anOrdering.AllocateParent();

	        // The outer loops
	        for (int node = 1; node <= anOrdering.NumberOfVertices; node++)
	        {
		        // The parent starts at 0, meaning no parent, until a lower neighbour connects this
		        // node to a subtree.
		        anOrdering.Parent[node] = 0;
		        ancstr[node] = 0;  // Special code for no ancestors

		        int permutedNode = anOrdering.Permutation[node];  // Take pivot from list
		        List<int> neighbours = aFullGraph.GetListOfNeighbours(permutedNode);

		        // For all nodes adjacent to node (pivot), pointers "jj" -> "ip1" -> ... -> "indpiv[node]"
		        foreach (int iNode in neighbours)
		        {
			        // Only neighbours eliminated earlier (lower position) take part; the others
			        // are handled when their own turn comes.
			        int permutej = anOrdering.InversePermutation[iNode];
			        // Not updated columns are allowed in order to handle e.g. symmetric graphs on asymmetric structures
			        if (permutej >= node) // permuted form of neighbour is higher than the
				        continue;        // Check all lower numbered adjacent vertices

			        // For all already visited neighbours j (adjacent to node and permutation[node] > permutation[j])
			        // Parent is the unvisited node in the list ancestors[j] whose permutation is as small as possible
			        // -- this node gets node as its parent
			        bool notProcessed = true;
			        // Climbs the ancestor links from the neighbour to the current root of its
			        // subtree. Each link passed is pointed at node, so later climbs are shorter.
			        while (ancstr[permutej] > 0)
			        {
				        // The subtree was already attached to node through another neighbour, so
				        // nothing changes.
				        if (ancstr[permutej] == node)
				        {
					        notProcessed = false;
					        break;
				        }
				        if (ancstr[permutej] > 0) // replace node with ancestor of j -- path compression
				        {
					        int ip = ancstr[permutej];
					        ancstr[permutej] = node;
					        permutej = ip;
				        }
			        }
			        if (!notProcessed) continue;

			        // Found a new root
			        anOrdering.Parent[permutej] = node;
			        // The root of the subtree becomes a child of node in the elimination tree. For
			        // example, neighbours 2 and 3 whose roots are both 3 give one edge, 3 to node.
			        ancstr[permutej] = node;
		        }
	        }
        }


        /// <summary>
        /// Computes the elimination tree. The pivot sequence [node] is given by the ordering argument. If makePostorder
        /// is flagged, then the elimination tree is first computed and post-ordered.
        /// </summary>
        /// <param name="anOrdering">Representation of elimination tree</param>
        /// <param name="aFullGraph">General graph</param>
        /// <param name="makePostorder">if true then post order otherwise not</param>
        public static void ComputeTheEliminationTree(ref Ordering anOrdering, ref AdjacencyStructure aFullGraph, bool makePostorder = true)
        {
	        // Trivial case
	        if (anOrdering.NumberOfVertices <= 1)
		        return;

	        // Initialize an ancstr (ancestors found) object
	        int[] ancestorsFound = new int[anOrdering.NumberOfVertices + 1];
	        // ancestorsFound is only scratch space here. It is reused below to hold the inverse
	        // postorder.
	        ComputeBasicEliminationTree(ref anOrdering, ref aFullGraph, ref ancestorsFound);

	        // Optionally, post-order the elimination tree
	        if (makePostorder)
	        {
		        // The binary sibling/son form is built from the parent array before that array is
		        // renumbered.
		        Ordering elimTree =
			        ComputeABinaryRepresentationOfTheEliminationTree(anOrdering.NumberOfVertices, ref anOrdering.Parent);
				// Post ordering of elimination tree. "elimTree" is overwritten.
		        PostOrderTheEliminationTree(anOrdering.NumberOfVertices, ref elimTree, ref ancestorsFound, ref anOrdering.Parent);
		        // Parent is already in postorder numbering at this point, so the permutations are
		        // brought in line with it.
		        UpdateOrderingWithPostOrder(ref anOrdering, ref ancestorsFound);
	        }
        }
        #endregion

        #region definition of enums
        /// <summary>
        /// Colours = {White, Grey, Black}
        /// </summary>
        public enum Colours
		{
			/// <summary>
			/// The white colour intended for visiting nodes
			/// </summary>
			White,
			/// <summary>
			/// The grey colour when visiting the nodes
			/// </summary>
			Grey,
			/// <summary>
			///  The black colour after visiting the nodes
			/// </summary>
			Black
		}

        #endregion
    }
}
