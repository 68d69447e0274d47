using System.Collections;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace OBBEBEX.Sesam.Sif.Graph
{
    /// <summary>
    /// Represents a sorted set of (key, value) pairs, ordered by the key comparer and then by the
    /// value comparer. Several values may share a key; a pair that is already present is not added
    /// twice.
    /// </summary>
    /// <typeparam name="TKey">type of the keys</typeparam>
    /// <typeparam name="TValue">type of the values</typeparam>
    public class SortedLexicon<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        /// <summary>
        /// The pairs in lexicographic order
        /// </summary>
        private readonly SortedSet<KeyValuePair<TKey, TValue>> _pairs;

        /// <summary>
        /// Gets the number of pairs.
        /// </summary>
        /// <value>number of pairs</value>
        public int Count => _pairs.Count;

        /// <summary>
        /// Initializes an empty lexicon.
        /// </summary>
        /// <param name="keyComparer">the comparer that orders the keys</param>
        /// <param name="valueComparer">the comparer that orders the values of equal keys</param>
        public SortedLexicon(IComparer<TKey> keyComparer, IComparer<TValue> valueComparer)
        {
            _pairs = new SortedSet<KeyValuePair<TKey, TValue>>(
                Comparer<KeyValuePair<TKey, TValue>>.Create((a, b) =>
                {
                    var comparison = keyComparer.Compare(a.Key, b.Key);
                    return comparison != 0 ? comparison : valueComparer.Compare(a.Value, b.Value);
                }));
        }

        /// <summary>
        /// Adds the pair (key, value).
        /// </summary>
        /// <param name="key">the key</param>
        /// <param name="value">the value</param>
        public void Add(TKey key, TValue value)
        {
            _pairs.Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        /// <summary>
        /// Removes the specified pair.
        /// </summary>
        /// <param name="pair">the pair to remove</param>
        /// <returns>true if the pair was present</returns>
        public bool Remove(KeyValuePair<TKey, TValue> pair)
        {
            return _pairs.Remove(pair);
        }

        /// <summary>
        /// Removes the pair (key, value).
        /// </summary>
        /// <param name="key">the key</param>
        /// <param name="value">the value</param>
        /// <returns>true if the pair was present</returns>
        public bool Remove(TKey key, TValue value)
        {
            return Remove(new KeyValuePair<TKey, TValue>(key, value));
        }

        /// <summary>
        /// Returns an enumerator that goes through the pairs in order.
        /// </summary>
        /// <returns>an enumerator over the pairs</returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _pairs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
