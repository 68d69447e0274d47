using Xunit;

namespace OBBEBEX.Sesam.Sif.Graph.Tests
{
    public class PriorityQueueTests
    {
        [Fact]
        public void PairQueueGivesTheLargestFirstKeyThenTheSmallestSecondKey()
        {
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
    }
}
