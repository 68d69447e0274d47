/*
 * Checks the pair priority queue, the generic binary min-heap, and the ordering and operators of
 * ComparablePair.
 */
using System.Collections.Generic;
using Xunit;

namespace OBBEBEX.Sesam.Sif.Graph.Tests
{
    public class PriorityQueueTests
    {
        [Fact]
        public void PairQueueGivesTheLargestFirstKeyThenTheSmallestSecondKey()
        {
            // This queue gives the largest first key first and, on equal first keys, the smaller
            // second key; Remove takes (3, 4) out before any dequeue.
            var queue = new PriorityQueue();
            queue.Enqueue(new ComparablePair<int>(5, 2));
            queue.Enqueue(new ComparablePair<int>(5, 1));
            queue.Enqueue(new ComparablePair<int>(7, 9));
            queue.Enqueue(new ComparablePair<int>(3, 4));
            queue.Remove(new ComparablePair<int>(3, 4));

            Assert.Equal(3, queue.Count);
            Assert.True(queue.Dequeue() == new ComparablePair<int>(7, 9));
            Assert.True(queue.Dequeue() == new ComparablePair<int>(5, 1));
            Assert.True(queue.Dequeue() == new ComparablePair<int>(5, 2));
            Assert.Equal(0, queue.Count);
        }

        [Fact]
        public void HeapGivesItsItemsInAscendingOrder()
        {
            var heap = new PriorityQueue<int>();
            // The duplicate 2 tests equal items, and the heap rule is rechecked after every
            // enqueue and dequeue.
            foreach (var item in new[] { 5, 2, 8, 2, 9, 1, 7 })
            {
                heap.Enqueue(item);
                Assert.True(heap.IsConsistent());
            }

            Assert.Equal(1, heap.Peek());
            Assert.Equal(7, heap.Count());
            var items = new List<int>();
            while (heap.Count() > 0)
            {
                items.Add(heap.Dequeue());
                Assert.True(heap.IsConsistent());
            }

            // Dequeuing until the heap is empty yields the items sorted, both 2s included.
            Assert.Equal(new[] { 1, 2, 2, 5, 7, 8, 9 }, items);
        }

        [Fact]
        public void ComparablePairOrdersLexicographically()
        {
            var pair = new ComparablePair<int>(1, 5);
            var sameFirst = new ComparablePair<int>(1, 3);
            var larger = new ComparablePair<int>(2, 0);
            var equal = new ComparablePair<int>(1, 5);

            // (1, 5) beats (1, 3) on the second number because the first numbers tie, and loses to
            // (2, 0) on the first number.
            Assert.True(pair > sameFirst && pair < larger && sameFirst < larger);
            // No strict relation holds between equal pairs.
            Assert.False(pair > larger || pair < sameFirst || pair < equal || pair > equal);
            Assert.True(pair >= equal && pair <= equal && pair >= sameFirst && pair <= larger);
            Assert.False(pair >= larger || pair <= sameFirst);
            Assert.True(pair == equal && pair != sameFirst && pair != larger);
            Assert.False(pair != equal || pair == sameFirst);
            Assert.Equal(0, pair.CompareTo(equal));
            // CompareTo returns exactly 1 or -1 here, not just any positive or negative number.
            Assert.Equal(1, pair.CompareTo(sameFirst));
            Assert.Equal(-1, pair.CompareTo(larger));
            Assert.Equal(1, larger.CompareTo(pair));
        }
    }
}
