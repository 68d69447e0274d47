/*
 * Checks the element bisection and its helpers on quad meshes from Meshes. The theory requires
 * every element to get side 1 or 2, with both sides used. The facts pin the random bisection of a
 * 3 x 1 strip, node separators of hand-made labellings, and the count, imbalance and shuffle
 * helpers.
 */
using System;
using System.Linq;
using Xunit;

namespace OBBEBEX.Sesam.Sif.Graph.Tests
{
    public class BisectionTests
    {
        [Theory]
        [InlineData(3, 20, false)]
        [InlineData(6, 6, false)]
        [InlineData(2, 9, true)]
        public void ElementBisectionPutsEveryElementOnOneOfTwoSides(int columns, int rows, bool shuffled)
        {
            // Shuffled, the strip leaves nodes beyond the first B level that no subtree reached.
            var elementNode = Meshes.Quads(columns, rows);
            if (shuffled)
            {
                // A grid has (columns + 1) x (rows + 1) nodes, 30 for the 2 x 9 case, and all of
                // them are renumbered with seed 1.
                elementNode = Meshes.Shuffled(elementNode, (columns + 1) * (rows + 1), 1);
            }

            var sides = new ElementBisection().ComputeAnElementBisectionRandom(ref elementNode);

            // Index 0 holds the element count, 60 for 3 x 20; later indices hold each element's
            // side.
            Assert.Equal(columns * rows, sides[0]);
            Assert.All(sides.Skip(1), side => Assert.InRange(side, 1, 2));
            Assert.Contains(1, sides.Skip(1));
            Assert.Contains(2, sides.Skip(1));
        }

        [Fact]
        public void RandomBisectionMovesHalfTheElementsAndCountsTheNodesOnBothSides()
        {
            // Nodes 1..4 over 5..8; the middle element shares two edges, an end element one.
            var elementNode = Meshes.Quads(3, 1);

            var separator = new ElementBisectionRandom().ComputeAnElementBisectionRandom(8, elementNode, out var movedElements, out var where);

            Assert.Equal(1, movedElements);
            Assert.Equal(new[] { 1, 1, 2 }, where.Skip(1).OrderBy(side => side));
            // If the middle element 2 is the lone side-2 element, all four of its nodes 2, 3, 6
            // and 7 touch side 1, so the separator is 4; an end element shares only two nodes with
            // the rest.
            Assert.Equal(where[2] == 2 ? 4 : 2, separator);
        }

        [Fact]
        public void NodeSeparatorHoldsTheNodesWhoseElementsLieOnBothSides()
        {
            var nodeElement = new Adjacency(Meshes.Quads(3, 1));

            // Label -1 counts as side A, a label other than 1 or 2 for neither.
            Assert.Equal(4, Helpers.ComputeNodeSeparator(new[] { 0, 1, 2, -1 }, nodeElement, out var separator));
            // Element 2 on side 2 sits between element 1 on side 1 and element 3 on side -1, so
            // all its nodes 2, 3, 6 and 7 separate, listed in ascending order.
            Assert.Equal(new[] { 2, 3, 6, 7 }, separator);
            Assert.Equal(4, Helpers.ComputeNodeSeparator(new[] { 0, 1, 2, -1 }, nodeElement));
            // Element 3 now counts for neither side, so only nodes 2 and 6, shared by elements 1
            // and 2, remain.
            Assert.Equal(2, Helpers.ComputeNodeSeparator(new[] { 0, 1, 2, 3 }, nodeElement, out separator));
            Assert.Equal(new[] { 2, 6 }, separator);
            Assert.Equal(2, Helpers.ComputeNodeSeparator(new[] { 0, 1, 2, 3 }, nodeElement));
        }

        [Fact]
        public void PartitionHelpersCountShuffleAndScoreASplit()
        {
            Assert.Equal(3, Helpers.ComputeNumberOfNodesInA(new[] { 1, 1, -1, 2, 1, 0 }));
            Assert.Equal(1.2, Helpers.ComputePartitionImbalance(10, 3), 10);
            Assert.Equal(1.0, Helpers.ComputePartitionImbalance(11, 5), 10);

            var permutation = new int[11];
            Helpers.RandomPermute(new Random(3), 10, permutation, 1);
            Assert.Equal(0, permutation[0]);
            Assert.Equal(Enumerable.Range(1, 10), permutation.Skip(1).OrderBy(i => i));
            var reshuffled = (int[])permutation.Clone();
            Helpers.RandomPermute(new Random(4), 10, reshuffled);
            Assert.Equal(Enumerable.Range(1, 10), reshuffled.Skip(1).OrderBy(i => i));
        }
    }
}
