/*
 * Stand-in for the outside library's index type, which no registry serves: an ordered pair of
 * node numbers, written from what GraphAlgorithmsSparse uses. Two indexes order by the first
 * number, then by the second, and compare equal for equal pairs, so they can key a sorted
 * dictionary of edges.
 */
using System;

namespace OBBEBEX.Sesam.SifApi.Core
{
    /// <summary>
    /// An ordered pair of indexes.
    /// </summary>
    public interface ISifIndex : IComparable<ISifIndex>
    {
        /// <summary>
        /// Gets the first index of the pair.
        /// </summary>
        int FirstIndex { get; }

        /// <summary>
        /// Gets the second index of the pair.
        /// </summary>
        int SecndIndex { get; }
    }

    /// <summary>
    /// Creates index pairs.
    /// </summary>
    public static class SifIndexFactory
    {
        /// <summary>
        /// Creates the index pair (first, second).
        /// </summary>
        /// <param name="first">the first index</param>
        /// <param name="second">the second index</param>
        /// <returns>the index pair</returns>
        public static ISifIndex Create(int first, int second)
        {
            return new SifIndex(first, second);
        }

        /// <summary>
        /// A pair of indexes; as a struct it equals any pair with the same two indexes.
        /// </summary>
        private struct SifIndex : ISifIndex
        {
            public SifIndex(int first, int second)
            {
                FirstIndex = first;
                SecndIndex = second;
            }

            public int FirstIndex { get; }

            public int SecndIndex { get; }

            public int CompareTo(ISifIndex other)
            {
                var comparison = FirstIndex.CompareTo(other.FirstIndex);
                return comparison != 0 ? comparison : SecndIndex.CompareTo(other.SecndIndex);
            }
        }
    }
}
