/*
 * Checks the node-side structures built from quad meshes. It covers inverting element-to-node into
 * node-to-element with neighbour types and maximal degree, and the node graph that joins nodes
 * sharing an element, with and without the diagonal. It also covers the graph's degree queries and
 * breadth-first level structures, one of them over a mesh in two pieces.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace OBBEBEX.Sesam.Sif.Graph.Tests
{
    public class NodeGraphTests
    {
        [Fact]
        public void NodeToElementListsTheElementsOfEachNodeWithTheirTypes()
        {
            var elementNode = Meshes.Quads(2, 2);
            foreach (var element in elementNode)
            {
                // Element 4 alone gets type 1, so node 5, in all four elements, lists types 2, 2,
                // 2, 1, and node 6, in elements 2 and 4, lists 2, 1.
                element.Value.SetNeighbourType = element.Key == 4 ? 1 : 2;
            }

            var nodeElement = new Adjacency(elementNode);

            Assert.Equal(9, nodeElement.NumberOfVertices);
            Assert.True(nodeElement.TryGetValue(5, out var centre));
            Assert.Equal(new[] { 1, 2, 3, 4 }, centre.Neighbours);
            Assert.Equal(new[] { 2, 2, 2, 1 }, centre.NeighbourTypes);
            Assert.True(nodeElement.TryGetValue(6, out var side));
            Assert.Equal(new[] { 2, 4 }, side.Neighbours);
            Assert.Equal(new[] { 2, 1 }, side.NeighbourTypes);
            Assert.Equal(4, nodeElement.MaximalDegree.Degree);
            Assert.Equal(new[] { 5 }, nodeElement.MaximalDegree.Vertices);
        }

        [Fact]
        public void NodeGraphJoinsTheNodesThatShareAnElement()
        {
            var elementNode = Meshes.Quads(3, 3);
            var graph = Meshes.Graph(elementNode);
            var withoutDiag = Meshes.Graph(elementNode, storeDiag: false);

            Assert.Equal(new[] { 1, 2, 5, 6 }, graph.GetListOfNeighbours(1));
            Assert.Equal(new[] { 2, 5, 6 }, withoutDiag.GetListOfNeighbours(1));
            Assert.Equal(new[] { 1, 2, 3, 5, 7, 9, 10, 11 }, withoutDiag.GetListOfNeighbours(6));
            // Interior node 6 has eight neighbours plus itself, edge node 2 has six and corner 16
            // has four, the diagonal included.
            Assert.Equal(9, graph.GetDegreeOfNode(6));
            Assert.Equal(6, graph.GetDegreeOfNode(2));
            Assert.Equal(4, graph.GetDegreeOfNode(16));
            var degrees = graph.DegreesOfNodes();
            Assert.Equal(17, degrees.Count);
            // Index 0 holds -1, so the 16 nodes give 17 entries.
            Assert.Equal(new[] { -1, 4, 6, 6, 4 }, degrees.Take(5));
            Assert.Equal(1, graph.FindANodeOfMinimumDegree());
            // The degrees here are 9, 6, 4 and 4; of the tied nodes 16 and 13, node 16 comes first
            // in the list.
            Assert.Equal(16, graph.GetAMinimumDegreeNodeFromList(new List<int> { 6, 5, 16, 13 }));
            // With the diagonal: 4 corners x 4 + 8 edge nodes x 6 + 4 interior nodes x 9 = 100;
            // without it there are 16 fewer.
            Assert.Equal(100, graph.NumberOfEntries);
            Assert.Equal(84, withoutDiag.NumberOfEntries);
        }

        [Fact]
        public void RootedLevelStructureHoldsTheBreadthFirstDistances()
        {
            var graph = Meshes.Graph(Meshes.Quads(3, 3));

            var levels = graph.BuildRootedLevelStructure(1);

            Assert.Equal(4, levels.GetNumberOfLevels());
            Assert.Equal(new[] { 1 }, levels.GetListOfNeighbours(1));
            Assert.Equal(new[] { 2, 5, 6 }, levels.GetListOfNeighbours(2).OrderBy(n => n));
            Assert.Equal(new[] { 3, 7, 9, 10, 11 }, levels.GetListOfNeighbours(3).OrderBy(n => n));
            Assert.Equal(new[] { 4, 8, 12, 13, 14, 15, 16 }, levels.GetLastLevel().OrderBy(n => n));
            Assert.Equal(7, levels.MaximalWidthOfLevelStructure);

            var twoParts = Meshes.Graph(Meshes.Elements(new[] { 1, 2, 3 }, new[] { 4, 5, 6 }, new[] { 5, 6, 7 }));
            // Nodes 1 to 3 form their own element, so rooting at 7 reaches only 7, then 5 and 6,
            // then 4.
            var partLevels = twoParts.BuildRootedLevelStructure(7);

            Assert.Equal(3, partLevels.GetNumberOfLevels());
            Assert.Equal(new[] { 5, 6 }, partLevels.GetListOfNeighbours(2).OrderBy(n => n));
            Assert.Equal(new[] { 4 }, partLevels.GetLastLevel());
            Assert.Equal(2, partLevels.MaximalWidthOfLevelStructure);
        }
    }
}
