/*
 * Queues pairs of integers in a SortedLexicon ordered by the comparers given to it, so Dequeue
 * returns whichever pair the lexicon enumerates first and removes it. On an empty queue the loop
 * body never runs, and Dequeue returns the freshly constructed pair unchanged. Remove deletes a
 * given pair, and Count reports the lexicon's size.
 */
using System;
using System.Collections.Generic;

namespace OBBEBEX.Sesam.Sif.Graph
{
    public class PriorityQueue
    {
        private readonly SortedLexicon<Int32, Int32> theQueue;

        public PriorityQueue()
        {
            //// lexicographic ordering

            //// first key - descending order, second key - ascending order

            Comparer<Int32> comparerElement1 = Comparer<Int32>.Create((a, b) => b.CompareTo(a));
            Comparer<Int32> comparerElement2 = Comparer<Int32>.Create((a, b) => a.CompareTo(b));
            theQueue = new SortedLexicon<Int32, Int32>(comparerElement1, comparerElement2);
        }

        public ComparablePair<Int32> Dequeue()
        {
            var priorityItem = new ComparablePair<Int32>();

            foreach (var element in theQueue)
            {
                priorityItem.X = element.Key;
                priorityItem.Y = element.Value;
                theQueue.Remove(element);
                break;
            }

            return priorityItem;
        }

        public void Enqueue(ComparablePair<Int32> toAdd)
        {
            theQueue.Add(toAdd.X, toAdd.Y);
        }

        public void Remove(ComparablePair<Int32> toRemove)
        {
            theQueue.Remove(toRemove.X, toRemove.Y);
        }

        public Int32 Count => theQueue.Count;
    }
}
