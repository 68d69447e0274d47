/*
 * Example: reads a mesh file, one element a line given by its node numbers separated by spaces
 * (elements numbered by line from 1), and prints the orderings, profiles, factor sizes, element
 * bisection and outer boundary that the library finds for it.
 */
using System;
using System.IO;
using System.Linq;

namespace OBBEBEX.Sesam.Sif.Graph.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: dotnet run --project example -- <mesh file, one element a line: its node numbers>");
                return 1;
            }

            var elementNode = new Adjacency();
            var element = 0;
            foreach (var line in File.ReadLines(args[0]))
            {
                element++;
                var nodes = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);
                elementNode.Add(element, new Vertex(element, nodes));
            }

            var nodeElement = new Adjacency(elementNode);
            var graph = new AdjacencyStructure(nodeElement, elementNode);
            Console.WriteLine($"nodes {nodeElement.NumberOfVertices}, elements {elementNode.NumberOfVertices}");

            PrintOrdering("reverse Cuthill-McKee", CuthillMcKeeBandProfileOrdering.ComputeAReverseCuthillMcKeeOrdering(ref graph), graph);
            PrintOrdering("Sloan", SloanProfileOrdering.ComputeASloanOrdering(ref graph), graph);
            PrintOrdering("multiple minimum degree", MultipleMinimumDegreeOrdering.ComputeAMinimumDegreeOrdering(ref graph), graph);

            var sides = new ElementBisection().ComputeAnElementBisectionRandom(ref elementNode);
            Console.WriteLine($"element bisection, side of elements 1..{sides[0]}: {string.Join(" ", sides.Skip(1))}");

            var isClosed = GraphAlgorithmsSparse.ConstructOuterBoundary(elementNode, out var boundary);
            var edges = boundary.Select(edge => $"{edge.FirstIndex}-{edge.SecndIndex}");
            Console.WriteLine($"outer boundary ({(isClosed ? "closed" : "open")}): {string.Join(" ", edges)}");
            return 0;
        }

        /// <summary>
        /// Prints the permutation, the new and old profile and the factor size of an ordering.
        /// </summary>
        private static void PrintOrdering(string name, Ordering ordering, AdjacencyStructure graph)
        {
            Console.WriteLine($"{name}: permutation {string.Join(" ", ordering.Permutation.Skip(1))}");
            GraphAlgorithms.ComputeProfile(out var newProfile, out var oldProfile, ref graph, ref ordering);
            GraphAlgorithmsSparse.ComputeTheEliminationTree(ref ordering, ref graph);
            var factorSize = GraphAlgorithmsSparse.ComputeFactorCounts(ref ordering, ref graph).FactorSize;
            Console.WriteLine($"  profile new {newProfile}, old {oldProfile}; factor size {factorSize}");
        }
    }
}
