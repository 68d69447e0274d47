/*
 * Checks the node orderings and the measures built on them. Small paths and grids decide the
 * pseudo-peripheral node and the pseudo-diameter by level depth and width. Reverse Cuthill-McKee
 * and Sloan must lower the profile of a shuffled grid, and one profile is counted by hand. Minimum
 * degree, the elimination tree and the factor counts are compared with Elimination.Eliminate, a
 * node-by-node elimination, and AssertIsAPermutation checks that an ordering and its inverse
 * match.
 */
using System.Linq;
using Xunit;

namespace OBBEBEX.Sesam.Sif.Graph.Tests
{
    public class OrderingTests
    {
        [Fact]
        public void PseudoPeripheralNodeTakesTheDeeperCandidate()
        {
            // A path 2..8 with node 1 hanging off node 5: from 1 there are 5 levels, from 2 seven.
            var graph = Meshes.Graph(Meshes.Elements(
                new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 5 }, new[] { 5, 6 }, new[] { 6, 7 }, new[] { 7, 8 }, new[] { 1, 5 }));

            Assert.Equal(2, GraphAlgorithms.FindAPseudoPheriphericalNode(ref graph));
        }

        [Fact]
        public void PseudoDiameterMovesToADeeperStartAndRecordsANarrowerEnd()
        {
            // Node 1 hangs off the middle of a path 3..7 that ends in triangles {2, 3, 9} and
            // {7, 8, 10}: from 1 the levels are 5, width 4; from 2 (or 9) 7, width 2; from 8 (or
            // 10) as deep and narrower than 4.
            var graph = Meshes.Graph(Meshes.Elements(
                new[] { 2, 3, 9 }, new[] { 3, 4 }, new[] { 4, 5 }, new[] { 5, 6 }, new[] { 6, 7 }, new[] { 7, 8, 10 }, new[] { 1, 5 }));

            GraphAlgorithms.FindAPseudoDiameterInAGraph(out var start, out var end, ref graph);

            Assert.Contains(start, new[] { 2, 9 });
            Assert.Contains(end, new[] { 8, 10 });

            // On a 3 x 3 grid the corner 1 stays; of the last level, corner 4 is as wide and node 8
            // (widest level 6 < 7, as deep) becomes the end.
            var grid = Meshes.Graph(Meshes.Quads(3, 3));

            GraphAlgorithms.FindAPseudoDiameterInAGraph(out start, out end, ref grid);

            Assert.Equal(1, start);
            Assert.Equal(8, end);

            // Node 1 hangs off the middle of a path 3, 4, 2, 5, 6: from 1 there are 4 levels of
            // width 2, from the last-level node 3 five levels, as wide, so 3 becomes the start.
            var path = Meshes.Graph(Meshes.Elements(new[] { 3, 4 }, new[] { 4, 2 }, new[] { 2, 5 }, new[] { 5, 6 }, new[] { 1, 2 }));

            GraphAlgorithms.FindAPseudoDiameterInAGraph(out start, out _, ref path);

            Assert.Equal(3, start);
        }

        [Fact]
        public void ReverseCuthillMcKeeLowersTheProfileOfAShuffledMesh()
        {
            // A 6 x 6 quad grid has 49 nodes; shuffling them with seed 7 gives a starting
            // numbering that the ordering must improve on.
            var graph = Meshes.Graph(Meshes.Shuffled(Meshes.Quads(6, 6), 49, 7));

            var ordering = CuthillMcKeeBandProfileOrdering.ComputeAReverseCuthillMcKeeOrdering(ref graph);

            AssertLowersTheProfile(graph, ordering);
        }

        [Fact]
        public void SloanLowersTheProfileOfAShuffledMesh()
        {
            var graph = Meshes.Graph(Meshes.Shuffled(Meshes.Quads(6, 6), 49, 7));

            var ordering = SloanProfileOrdering.ComputeASloanOrdering(ref graph);

            AssertLowersTheProfile(graph, ordering);
        }

        [Fact]
        public void ProfileCountsTheEnvelopeOfEachRow()
        {
            // Nodes 1, 2, 3 over 4, 5, 6; the ordering takes them column by column.
            var graph = Meshes.Graph(Meshes.Quads(2, 1));
            // Permutation maps position to node from index 1; index 0 is unused.
            var ordering = new Ordering(6) { Permutation = new[] { 0, 1, 4, 2, 5, 3, 6 } };

            GraphAlgorithms.ComputeProfile(out var newProfile, out var oldProfile, ref graph, ref ordering);

            Assert.Equal(1 + 2 + 2 + 4 + 5 + 5, oldProfile);
            // The terms run by node: node 3 sits at position 5 and its first neighbour, node 2, at
            // position 3, giving 3. The old terms count each row from its first neighbour's number
            // to its own, so node 4 gives 1 to 4, which is 4.
            Assert.Equal(1 + 3 + 3 + 2 + 4 + 4, newProfile);
        }

        [Fact]
        public void MinimumDegreeOrdersEveryNodeWithLessFillThanTheBandOrderings()
        {
            var empty = new AdjacencyStructure();
            // A graph with no nodes gives a null ordering.
            Assert.Null(MultipleMinimumDegreeOrdering.ComputeAMinimumDegreeOrdering(ref empty));

            var graph = Meshes.Graph(Meshes.Quads(10, 10));
            var minimumDegree = MultipleMinimumDegreeOrdering.ComputeAMinimumDegreeOrdering(ref graph);
            AssertIsAPermutation(minimumDegree);
            var reverseCuthillMcKee = CuthillMcKeeBandProfileOrdering.ComputeAReverseCuthillMcKeeOrdering(ref graph);
            var sloan = SloanProfileOrdering.ComputeASloanOrdering(ref graph);

            Elimination.Eliminate(graph, minimumDegree, out _, out var minimumDegreeCounts);
            Elimination.Eliminate(graph, reverseCuthillMcKee, out _, out var reverseCuthillMcKeeCounts);
            Elimination.Eliminate(graph, sloan, out _, out var sloanCounts);
            // Each count includes the diagonal, so the sums are factor sizes; on the 121-node 10 x
            // 10 grid, minimum degree must yield strictly fewer nonzeros than both band orderings.
            Assert.True(minimumDegreeCounts.Sum() < reverseCuthillMcKeeCounts.Sum());
            Assert.True(minimumDegreeCounts.Sum() < sloanCounts.Sum());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EliminationTreeParentIsTheFirstLaterRowOfTheColumn(bool makePostorder)
        {
            // A 5 x 4 grid and a triangle apart from it, so the tree has two roots.
            var elementNode = Meshes.Quads(5, 4);
            // The 5 x 4 grid uses nodes 1 to 30, so nodes 31 to 33 touch nothing else.
            elementNode.Add(21, new Vertex(21, new[] { 31, 32, 33 }));
            var graph = Meshes.Graph(elementNode);
            var ordering = MultipleMinimumDegreeOrdering.ComputeAMinimumDegreeOrdering(ref graph);

            // The checks run after the call on the ordering as it then stands, so they hold
            // whether or not the call reorders it.
            GraphAlgorithmsSparse.ComputeTheEliminationTree(ref ordering, ref graph, makePostorder);

            AssertIsAPermutation(ordering);
            Elimination.Eliminate(graph, ordering, out var parent, out _);
            Assert.Equal(parent.Skip(1), ordering.Parent.Skip(1));
        }

        [Fact]
        public void FactorCountsMatchTheEliminationForEveryOrdering()
        {
            var graph = Meshes.Graph(Meshes.Quads(10, 10));
            var orderings = new[]
            {
                MultipleMinimumDegreeOrdering.ComputeAMinimumDegreeOrdering(ref graph),
                CuthillMcKeeBandProfileOrdering.ComputeAReverseCuthillMcKeeOrdering(ref graph),
                SloanProfileOrdering.ComputeASloanOrdering(ref graph)
            };

            foreach (var ordering in orderings)
            {
                // A foreach iteration variable cannot be passed by ref, so each ordering is copied
                // to a local first.
                var anOrdering = ordering;
                GraphAlgorithmsSparse.ComputeTheEliminationTree(ref anOrdering, ref graph);

                var counts = GraphAlgorithmsSparse.ComputeFactorCounts(ref anOrdering, ref graph);

                Elimination.Eliminate(graph, anOrdering, out _, out var rowCounts);
                // Row counts are compared by position from index 1, and their sum, diagonals
                // included, must equal FactorSize.
                Assert.Equal(rowCounts.Skip(1), counts.rowCounts.Skip(1));
                Assert.Equal(rowCounts.Sum(), counts.FactorSize);
            }
        }

        /// <summary>
        /// The permutation is checked first; then the profile must drop strictly below that of the
        /// input numbering.
        /// </summary>
        private static void AssertLowersTheProfile(AdjacencyStructure graph, Ordering ordering)
        {
            AssertIsAPermutation(ordering);
            GraphAlgorithms.ComputeProfile(out var newProfile, out var oldProfile, ref graph, ref ordering);
            Assert.True(newProfile < oldProfile, $"new profile {newProfile}, old {oldProfile}");
        }

        private static void AssertIsAPermutation(Ordering ordering)
        {
            // This call fills InversePermutation before it is read below; each position must map
            // to a node and back.
            ordering.ComputeTheInversePermutation();
            var n = ordering.NumberOfVertices;
            Assert.Equal(Enumerable.Range(1, n), ordering.Permutation.Skip(1).OrderBy(node => node));
            for (var position = 1; position <= n; position++)
            {
                Assert.Equal(position, ordering.InversePermutation[ordering.Permutation[position]]);
            }
        }
    }
}
