using System.Collections.Generic;
using System.Linq;

namespace OBBEBEX.Sesam.Sif.Graph.Tests
{
    /// <summary>
    /// Eliminates a graph by hand in the order of an ordering, as the tests' independent count.
    /// </summary>
    internal static class Elimination
    {
        /// <summary>
        /// Eliminates the nodes in the order Permutation gives (position to node); each eliminated
        /// node joins its remaining neighbours into a clique. By position: parent is the first
        /// later position among the remaining neighbours (0 for none), rowCounts the nonzeros of
        /// the factor's row, the diagonal included.
        /// </summary>
        public static void Eliminate(AdjacencyStructure graph, Ordering ordering, out int[] parent, out int[] rowCounts)
        {
            var n = ordering.NumberOfVertices;
            var position = new int[n + 1];
            for (var k = 1; k <= n; k++)
            {
                position[ordering.Permutation[k]] = k;
            }

            var later = new HashSet<int>[n + 1];
            for (var node = 1; node <= n; node++)
            {
                later[position[node]] = new HashSet<int>(
                    graph.GetListOfNeighbours(node).Select(v => position[v]).Where(p => p > position[node]));
            }

            parent = new int[n + 1];
            rowCounts = Enumerable.Repeat(1, n + 1).ToArray();
            rowCounts[0] = 0;
            for (var k = 1; k <= n; k++)
            {
                foreach (var row in later[k])
                {
                    rowCounts[row]++;
                    later[row].UnionWith(later[k].Where(p => p > row));
                }

                parent[k] = later[k].Count == 0 ? 0 : later[k].Min();
            }
        }
    }
}
