/*
 * Holds a 1-based vertex ordering: Permutation and InversePermutation have NumberOfVertices + 1
 * slots with index 0 unused, and Parent exists only after AllocateParent. The ordering algorithms
 * also use the three arrays as working storage before the final permutation is written.
 */
using System;

namespace OBBEBEX.Sesam.Sif.Graph
{
    public class Ordering
    {
        public Int32[] Permutation;

        public Int32[] InversePermutation;

        public Int32[] Parent;

        public Int32 NumberOfVertices { get; }

        public Int64 NumberOfSubscripts { get; set; }

        public Int64 NumberOfEntriesInFactor { get; set; }

        public Ordering(Int32 numberOfVertices)
        {
            NumberOfVertices = numberOfVertices;

            Permutation = new Int32[numberOfVertices + 1];

            InversePermutation = new Int32[numberOfVertices + 1];

            _inverseIsComputed = false;

            _parentIsAllocated = false;
        }

        public void AllocateParent()
        {
            if (_parentIsAllocated) return;
            Parent = new Int32[NumberOfVertices + 1];
            _parentIsAllocated = true;
        }

        /// <summary>
        /// Sets InversePermutation[Permutation[i]] = i for i from 1 to NumberOfVertices, so every
        /// entry must lie in 1..NumberOfVertices. Once computed, later calls return at once even if
        /// Permutation has changed.
        /// </summary>
        public void ComputeTheInversePermutation()
        {
            if (_inverseIsComputed) return;

            for (var thisNode = 1; thisNode < NumberOfVertices + 1; thisNode++)
            {
                var thisIndex = Permutation[thisNode];

                InversePermutation[thisIndex] = thisNode;
            }

            _inverseIsComputed = true;
        }

        /// <summary>
        /// Rebuilds Permutation from InversePermutation in the same way and marks the pair as
        /// computed, so a following ComputeTheInversePermutation does nothing.
        /// </summary>
        public void ComputeThePermutation()
        {
            for (var thisIndex = 1; thisIndex < NumberOfVertices + 1; thisIndex++)
            {
                var thisNode = InversePermutation[thisIndex];

                Permutation[thisNode] = thisIndex;
            }

            _inverseIsComputed = true;
        }

        private Boolean _inverseIsComputed;

        private Boolean _parentIsAllocated;
    }
}
