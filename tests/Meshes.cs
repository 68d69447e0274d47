using System;
using System.Collections.Generic;
using System.Linq;

namespace OBBEBEX.Sesam.Sif.Graph.Tests
{
    /// <summary>
    /// Builds small meshes as element-to-node connectivity, elements and nodes numbered from 1.
    /// </summary>
    internal static class Meshes
    {
        /// <summary>
        /// A grid of columns x rows quads; nodes are numbered row by row, columns + 1 to a row, and
        /// every quad lists its nodes counterclockwise.
        /// </summary>
        public static Adjacency Quads(int columns, int rows)
        {
            var elements = new List<int[]>();
            for (var row = 0; row < rows; row++)
            {
                for (var column = 0; column < columns; column++)
                {
                    var first = row * (columns + 1) + column + 1;
                    elements.Add(new[] { first, first + 1, first + columns + 2, first + columns + 1 });
                }
            }

            return Elements(elements.ToArray());
        }

        /// <summary>
        /// Element k + 1 holds the nodes of the k-th list.
        /// </summary>
        public static Adjacency Elements(params int[][] nodesOfElements)
        {
            var elementNode = new Adjacency();
            for (var element = 1; element <= nodesOfElements.Length; element++)
            {
                elementNode.Add(element, new Vertex(element, nodesOfElements[element - 1]));
            }

            return elementNode;
        }

        /// <summary>
        /// The same mesh with its nodes 1..numberOfNodes renumbered by a seeded shuffle.
        /// </summary>
        public static Adjacency Shuffled(Adjacency elementNode, int numberOfNodes, int seed)
        {
            var random = new Random(seed);
            var newNumbers = Enumerable.Range(1, numberOfNodes).OrderBy(node => random.Next()).ToArray();
            var shuffled = new Adjacency();
            foreach (var element in elementNode)
            {
                shuffled.Add(element.Key, new Vertex(element.Key, element.Value.Neighbours.Select(node => newNumbers[node - 1])));
            }

            return shuffled;
        }

        /// <summary>
        /// The node graph of a mesh, joined as a caller joins it.
        /// </summary>
        public static AdjacencyStructure Graph(Adjacency elementNode, bool storeDiag = true)
        {
            return new AdjacencyStructure(new Adjacency(elementNode), elementNode, storeDiag);
        }
    }
}
