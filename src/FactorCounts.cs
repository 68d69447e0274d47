// ReSharper disable once CheckNamespace
namespace OBBEBEX.Sesam.Sif.Graph
{
    /// <summary>
    /// Represents the factorization related statistics for a <see cref="AdjacencyStructure"/>. This class contains public fields
    /// indicating the various counts related to factorization.
    /// </summary>
    public class FactorCounts
    {
        /// <summary>
        /// Gets the number of vertices.
        /// </summary>
        /// <returns>the number of vertices</returns>
        public int NumberOfVertices { get; private set; }

        /// <summary>
        /// The array of column counts
        /// </summary>
        public int[] columnCounts;

        /// <summary>
        /// The array of row counts
        /// </summary>
        public int[] rowCounts;

        /// <summary>
        /// Gets the size of the factor.
        /// </summary>
        /// <value>size of the factor</value>
        public long FactorSize { get; set; }

        /// <summary>
        /// Initializes an instance of FactorCounts
        /// </summary>
        /// <param name="numberOfVertices">the number of vertices in the graph</param>
        public FactorCounts(int numberOfVertices)
        {
            // Both arrays are sized one past the vertex count so they can be indexed from 1.
            NumberOfVertices = numberOfVertices;
            columnCounts = new int[numberOfVertices + 1];
            rowCounts = new int[numberOfVertices + 1];
        }
    }
}
