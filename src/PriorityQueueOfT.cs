/*
 * Binary min-heap over a List<T>: the item at index i has children at 2i + 1 and 2i + 2 and never
 * compares greater than them, so the smallest item sits at index 0. Enqueue appends and sifts up.
 * Dequeue moves the last item to the root and sifts down. IsConsistent rechecks the heap rule for
 * every parent.
 */
using System;
using System.Collections.Generic;

namespace OBBEBEX.Sesam.Sif.Graph
{
    public class PriorityQueue<T> where T : IComparable<T>
    {
        public PriorityQueue()
        {
            data = new List<T>();
        }

        public void Enqueue(T item)
        {

            data.Add(item);

            //// bubble up

            var childIndex = data.Count - 1;

            while (childIndex > 0)
            {
                // Example: enqueueing 1 into [2, 5, 3] puts it at index 3. It swaps with its
                // parent 5 at index 1, then with 2 at index 0, giving [1, 2, 3, 5]. Equal items
                // stop the climb, so an earlier item keeps its place above a later equal one.
                var parentIndex = (childIndex - 1) / 2;

                //// did we stop making violations

                //// if same priority, choose first one in list

                if (data[childIndex].CompareTo(data[parentIndex]) >= 0) return;
                var tmp = data[childIndex];
                data[childIndex] = data[parentIndex];
                data[parentIndex] = tmp;
                childIndex = parentIndex;
            }

        }

        public T Dequeue()
        {
            // On an empty queue, data[0] throws ArgumentOutOfRangeException. With one item, the
            // root is overwritten by itself and removed, and the loop ends at once because
            // lastIndex becomes -1.
            var lastIndex = data.Count - 1;

            var frontItem = data[0];

            data[0] = data[lastIndex];

            data.RemoveAt(lastIndex);

            --lastIndex;

            var parentIndex = 0;

            while (true)
            {
                var childIndex = parentIndex * 2 + 1;      //// left child index of parent

                if (childIndex > lastIndex)
                {
                    break;  //// no children so done
                }

                // Picks the smaller child so that after a swap the parent is not greater than
                // either child; on equal children the left one is kept.
                var rightChild = childIndex + 1;

                //// at least one child

                if (rightChild <= lastIndex && data[rightChild].CompareTo(data[childIndex]) < 0)
                {
                    childIndex = rightChild;
                }                                      //// make right child

                // Stops as soon as the parent is not greater than the smaller child.
                if (!(data[parentIndex].CompareTo(data[childIndex]) > 0))
                {
                    break;  //// no violation because good order
                }

                var tmp = data[parentIndex];

                data[parentIndex] = data[childIndex];

                data[childIndex] = tmp;
                parentIndex = childIndex;  //// move down the heap to continue
            }

            return frontItem;

        }

        /// <summary>
        /// Reads the root without removing it; like Dequeue, it throws on an empty queue.
        /// </summary>
        public T Peek()
        {
            return data[0];
        }

        public Int32 Count() => data.Count;

        public override string ToString()
        {
            var s = "";

            for (var i = 0; i < data.Count; ++i)
            {
                s += $"{data[i].ToString()} ";
            }

            s += $"count = {data.Count.ToString()}";

            return s;
        }

        public Boolean IsConsistent()
        {
            var n = data.Count;

            if (n == 0) return true;  //// empty pq

            var lastIndex = data.Count - 1;

            // Compares every parent with both children, skipping indices past lastIndex.
            for (var parentIndex = 0; parentIndex < data.Count; parentIndex++)
            {
                var leftChild = 2 * parentIndex + 1;

                var rightChild = 2 * parentIndex + 2;

                if (leftChild <= lastIndex && data[parentIndex].CompareTo(data[leftChild]) > 0) return false;  //// if child/parent break, return false

                if (rightChild <= lastIndex && data[parentIndex].CompareTo(data[rightChild]) > 0) return false;  //// if child/parent break, return false

            }

            return true;  //// if no broken, then return true
        }

        #region Fields

        private readonly List<T> data;

        #endregion
    }
}
