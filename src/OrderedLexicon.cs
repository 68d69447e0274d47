using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace OBBEBEX.Sesam.Sif.Graph
{
    /// <summary>
    /// Represents a <see cref="SortedLexicon{TKey, TValue}"/> ordered by the default comparers of
    /// its keys and values.
    /// </summary>
    /// <typeparam name="TKey">type of the keys</typeparam>
    /// <typeparam name="TValue">type of the values</typeparam>
    public class OrderedLexicon<TKey, TValue> : SortedLexicon<TKey, TValue>
    {
        /// <summary>
        /// Initializes an empty lexicon in ascending order of keys, then of values.
        /// </summary>
        public OrderedLexicon()
            : base(Comparer<TKey>.Default, Comparer<TValue>.Default)
        {
        }
    }
}
