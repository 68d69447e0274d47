using System;
using System.Collections.Generic;

namespace OBBEBEX.Sesam.Sif.Graph
{
    /// <summary>
    /// Represents a custom pair that has comparison operations.
    /// Each of the elements of the comparable pair can be compared with the default comparer of generated
    /// from <see cref="Comparer{T}.Default"/>. Therefore the underlying class T should either implement
    /// <code>Comparable{T}</code> or <code>Comparable</code> interfaces.
    /// The comparison is lexicographic.
    /// </summary>
    /// <typeparam name="T">generic type over which the comparable pair can be generated. The type should implement comparable</typeparam>
    /// <remarks>
    /// The C# pair type is equipped with a read only pair, which we do not use.
    /// </remarks>
    public struct ComparablePair<T> : IComparable<ComparablePair<T>>
    {
        /// <summary>
        /// The first element of the pair
        /// </summary>
        private T _x;

        /// <summary>
        /// The second element of the pair
        /// </summary>
        private T _y;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComparablePair{T}"/> struct.
        /// </summary>
        /// <param name="x">The first element of the comparable pair.</param>
        /// <param name="y">The second element of the comparable pair.</param>
        public ComparablePair(T x, T y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>
        /// Gets or sets the first element of this comparable pair.
        /// </summary>
        /// <value>The first element of the pair.</value>
        public T X
        {
            get => _x;
            set => _x = value;
        }

        /// <summary>
        /// Gets or sets the second element of this comparable pair.
        /// </summary>
        /// <value>The second element of the pair.</value>
        public T Y
        {
            get => _y;
            set => _y = value;
        }

        /// <summary>
        /// Equality uses Comparer&lt;T&gt;.Default on both parts, not Equals, so it agrees with
        /// CompareTo.
        /// </summary>
        public static bool operator ==(ComparablePair<T> p1, ComparablePair<T> p2)
        {
            var isEqual = false;
            var comparison1 = Comparer<T>.Default.Compare(p1.X, p2.X);
            var comparison2 = Comparer<T>.Default.Compare(p1.Y, p2.Y);

            if (comparison1 == 0 && comparison2 == 0)
            {
                isEqual = true;
            }

            return isEqual;
        }

        /// <summary>
        /// Lexicographic: X decides, and Y only when X compares equal; for example (1,5) &gt; (1,3)
        /// but (1,5) is not greater than (2,0).
        /// </summary>
        public static bool operator >(ComparablePair<T> p1, ComparablePair<T> p2)
        {
            var isGreater = false;
            var comparison = Comparer<T>.Default.Compare(p1.X, p2.X);
            if (comparison == 0)
            {
                var secondComparison = Comparer<T>.Default.Compare(p1.Y, p2.Y);
                if (secondComparison > 0)
                {
                    isGreater = true;
                }
            }
            else if (comparison > 0)
            {
                isGreater = true;
            }

            return isGreater;
        }

        /// <summary>
        /// Defined as the negation of &lt;, so it stays consistent with the strict order.
        /// </summary>
        public static bool operator >=(ComparablePair<T> p1, ComparablePair<T> p2)
        {
            var isGreatEquals = true;
            if (p1 < p2)
            {
                isGreatEquals = false;
            }

            return isGreatEquals;
        }

        public static bool operator !=(ComparablePair<T> p1, ComparablePair<T> p2)
        {
            var isNotEqual = true;
            var comparison1 = Comparer<T>.Default.Compare(p1.X, p2.X);
            var comparison2 = Comparer<T>.Default.Compare(p1.Y, p2.Y);
            if (comparison1 == 0 && comparison2 == 0)
            {
                isNotEqual = false;
            }

            return isNotEqual;
        }

        public static bool operator <(ComparablePair<T> p1, ComparablePair<T> p2)
        {
            var isLess = false;
            var comparison = Comparer<T>.Default.Compare(p1.X, p2.X);
            if (comparison == 0)
            {
                var secondComparison = Comparer<T>.Default.Compare(p1.Y, p2.Y);
                if (secondComparison < 0)
                {
                    isLess = true;
                }
            }
            else if (comparison < 0)
            {
                isLess = true;
            }

            return isLess;
        }

        /// <summary>
        /// Defined as the negation of &gt;, so it stays consistent with the strict order.
        /// </summary>
        public static bool operator <=(ComparablePair<T> p1, ComparablePair<T> p2)
        {
            var isLessEquals = true;
            if (p1 > p2)
            {
                isLessEquals = false;
            }

            return isLessEquals;
        }

        /// <summary>
        /// Normalises the result to -1, 0 or 1 whatever magnitude Comparer&lt;T&gt; returns.
        /// </summary>
        public int CompareTo(ComparablePair<T> other)
        {
            var firstComparison = Comparer<T>.Default.Compare(_x, other.X);
            var result = 0;

            if (firstComparison == 0)
            {
                var secondComparison = Comparer<T>.Default.Compare(_y, other.Y);
                if (secondComparison < 0)
                {
                    result = -1;
                }
                else if (secondComparison > 0)
                {
                    result = 1;
                }
            }
            else if (firstComparison < 0)
            {
                result = -1;
            }
            else if (firstComparison > 0)
            {
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // Equality here and the hash below defer to ValueType behaviour, not to the
            // Comparer-based == operator.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        int IComparable<ComparablePair<T>>.CompareTo(ComparablePair<T> other)
        {
            return CompareTo(other);
        }
    }
}
