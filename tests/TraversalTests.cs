/*
 * Checks the sparse graph routines on small meshes of quads and other elements. Each test builds
 * an element-to-node mesh with Meshes and an Adjacency from it, then compares the results with
 * sequences worked out by hand. The tests cover the outer boundary chain, breadth-first levels,
 * depth-first part counts and visiting order, and the absorption of nodes and elements. Edges
 * turns a boundary chain into tuples so it can be compared with Boundary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBBEBEX.Sesam.SifApi.Core;
using Xunit;

namespace OBBEBEX.Sesam.Sif.Graph.Tests
{
    public class TraversalTests
    {
        // Two quads side by side, nodes 1, 2, 3 over 4, 5, 6: the boundary walked from node 1.
        private static readonly (int, int)[] Boundary = { (1, 2), (2, 3), (3, 6), (6, 5), (5, 4), (4, 1) };

        [Fact]
        public void OuterBoundaryIsTheClosedChainOfBoundaryEdges()
        {
            var elementNode = Meshes.Quads(2, 1);
            var nodeElement = new Adjacency(elementNode);
            // Expected chain for the overloads given 5: Skip(3) then Take(3) rotates Boundary so
            // it starts at (6, 5) and wraps round to end at (3, 6).
            var fromSecondNode = Boundary.Skip(3).Concat(Boundary.Take(3));

            Assert.True(GraphAlgorithmsSparse.ConstructOuterBoundary(elementNode, out var chain));
            Assert.Equal(Boundary, Edges(chain));
            Assert.True(GraphAlgorithmsSparse.ConstructOuterBoundary(5, elementNode, out chain));
            Assert.Equal(fromSecondNode, Edges(chain));
            Assert.True(GraphAlgorithmsSparse.ConstructOuterBoundary(5, elementNode, nodeElement, out chain));
            Assert.Equal(fromSecondNode, Edges(chain));

            // An adjacency built from a one-quad mesh doesn't match elementNode, and the call is
            // expected to throw ApplicationException.
            var lacksNodes = new Adjacency(Meshes.Quads(1, 1));
            Assert.Throws<ApplicationException>(() =>
                GraphAlgorithmsSparse.ConstructOuterBoundary(5, elementNode, lacksNodes, out _));
        }

        [Fact]
        public void BreadthFirstSearchLevelsTheNodesBySharedElements()
        {
            var elementNode = Meshes.Quads(2, 1);
            var nodeElement = new Adjacency(elementNode);

            // Level 0 is the start node. Level 1 holds 2, 4 and 5, which share the left quad with
            // 1. Level 2 holds 3 and 6, reached through the right quad. OrderBy is used because
            // the order within a level isn't asserted.
            Assert.True(GraphAlgorithmsSparse.BreadthFirstSearch(1, elementNode, nodeElement, out var levels));
            Assert.Equal(new[] { 1 }, levels[0]);
            Assert.Equal(new[] { 2, 4, 5 }, levels[1].OrderBy(n => n));
            Assert.Equal(new[] { 3, 6 }, levels[2].OrderBy(n => n));

            // Node 5 starts Black and the rest White, so 5 drops out of level 1 while 3 and 6 are
            // still reached through node 2.
            var marker = nodeElement.ToDictionary(
                node => node.Key, node => node.Key == 5 ? GraphAlgorithmsSparse.Colours.Black : GraphAlgorithmsSparse.Colours.White);
            Assert.True(GraphAlgorithmsSparse.BreadthFirstSearch(
                new List<int> { 1 }, elementNode, nodeElement, new SortedDictionary<int, GraphAlgorithmsSparse.Colours>(marker), out levels));
            Assert.Equal(new[] { 2, 4 }, levels[1].OrderBy(n => n));
            Assert.Equal(new[] { 3, 6 }, levels[2].OrderBy(n => n));

            var twoParts = Meshes.Elements(new[] { 1, 2, 3, 4 }, new[] { 5, 6, 7, 8 });
            // The two quads share no node, so the search returns false, yet the levels it did
            // reach are still filled.
            Assert.False(GraphAlgorithmsSparse.BreadthFirstSearch(1, twoParts, new Adjacency(twoParts), out levels));
            Assert.Equal(new[] { 2, 3, 4 }, levels[1]);
        }

        [Fact]
        public void DepthFirstSearchCountsThePartsAndFinishesEveryNode()
        {
            var elementNode = Meshes.Quads(2, 1);
            var twoParts = Meshes.Elements(new[] { 1, 2, 3, 4 }, new[] { 5, 6, 7, 8 });

            // One connected mesh counts as one part; the disjoint pair counts as two.
            Assert.Equal(1, GraphAlgorithmsSparse.DepthFirstSearchImplicit(elementNode, new Adjacency(elementNode)));
            Assert.Equal(2, GraphAlgorithmsSparse.DepthFirstSearchImplicit(twoParts, new Adjacency(twoParts)));

            // From 1 the walk goes 2, 5, 4, then back at 5 on to 3 and 6.
            Assert.Equal(new[] { 0, -1, -2, -5, -4, -3, -6 },
                GraphAlgorithmsSparse.DepthFirstSearchClr(elementNode, new Adjacency(elementNode)));
        }

        [Fact]
        public void AbsorbNodesListsTheNodesOnTheSameElementsUnderOne()
        {
            var elementNode = Meshes.Quads(2, 1);

            var absorbed = Helpers.AbsorbNodes(elementNode, new Adjacency(elementNode));

            // Nodes 4, 5 and 6 lie on exactly the same elements as 1, 2 and 3, so each is listed
            // under the lower-numbered node.
            Assert.Equal(new[] { 1, 2, 3 }, absorbed.Keys);
            Assert.Equal(new[] { 4 }, absorbed[1]);
            Assert.Equal(new[] { 5 }, absorbed[2]);
            Assert.Equal(new[] { 6 }, absorbed[3]);
        }

        [Fact]
        public void AbsorbElementsPairsAnElementWhoseNodesAllLieOnAnother()
        {
            // Element 2 lies on an edge of quad 1; element 3 has node 5 of its own.
            var elementNode = Meshes.Elements(new[] { 1, 2, 3, 4 }, new[] { 2, 3 }, new[] { 4, 5 });

            var absorbed = Helpers.AbsorbElements(elementNode, new Adjacency(elementNode));

            // Only element 2 is absorbed, into element 1; element 3 is kept because node 5 lies on
            // no other element.
            Assert.Equal(new[] { new KeyValuePair<int, int>(2, 1) }, absorbed);
        }

        /// <summary>
        /// Projects each chain edge to a tuple so Assert.Equal can compare it with Boundary.
        /// </summary>
        private static IEnumerable<(int, int)> Edges(LinkedList<ISifIndex> chain)
        {
            return chain.Select(edge => (edge.FirstIndex, edge.SecndIndex));
        }
    }
}
