using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace OBBEBEX.Sesam.Sif.Graph
{
    /// <summary>
    /// Splits the elements randomly into two sides and measures the resulting node separator.
    /// </summary>
    public class ElementBisectionRandom
    {
        public double ComputeAnElementBisectionRandom(
            int NumberOfNodes, Adjacency ElementNodeConnectivity, out int numberOfNodesInA, out int[] where)
        {
            // Seed 0 makes the split repeatable between runs.
            var r = new Random(0);

            // we have to perform operations on the vertices rather than nodes
            var NumberOfElements = ElementNodeConnectivity.NumberOfVertices;
            // Works on element numbers 1 to NumberOfElements, not on nodes.
            numberOfNodesInA = RandomDivide(NumberOfElements, out where, ref r);

            // construct node element connectivity from the element node connectivity
            var NodeElementConnectivity = new Adjacency(ElementNodeConnectivity);

            // the second part of the result is not needed
            var nodalSeparator = Helpers.ComputeNodeSeparator(where, NodeElementConnectivity, out var _);

            return nodalSeparator;
        }

        private int RandomDivide(
            int numberOfElements, out int[] where, ref Random r)
        {
            // Side 2 gets half the elements rounded down; 7 elements put 3 on side 2.
            var sizeOfSetA = numberOfElements / 2;
            var setA = new List<int>();
            var numberInSetA = 0;

            // provide space for random permutation
            var randomPermutation = new int[numberOfElements + 1];

            // return a random permutation
            Helpers.RandomPermute(r, numberOfElements, randomPermutation, 1);

            // startedFrom counts positions already used in the current permutation.
            var startedFrom = 0;

            // all elements start on side 1
            where = new int[numberOfElements + 1];
            for (var element = 1; element < where.Length; element++)
            {
                where[element] = Partition.nodeInA;
            }

            for (var count = 0; count < numberOfElements; count++)
            {
                while (true)
                {
                    // Once a permutation is used up a new one is drawn, so picking continues until
                    // enough distinct elements are moved.
                    if (startedFrom == numberOfElements)
                    {
                        // if the number of elements is exhausted, start a new random permutation sequence
                        Helpers.RandomPermute(r, numberOfElements, randomPermutation, 0);
                        startedFrom = 0;
                    }

                    // permutation starts from the one for Element Node description (not like vertices_ range 0 - n-1)
                    var randomElement = randomPermutation[++startedFrom];

                    // Only elements still on side 1 move to side 2, so none is counted twice.
                    if (where[randomElement] == Partition.nodeInA)
                    {
                        where[randomElement] = Partition.nodeInB;
                        setA.Add(randomElement);
                        break;
                    }
                }

                if (setA.Count >= sizeOfSetA)
                {
                    // The returned value is the size of side 2, not side 1.
                    numberInSetA = setA.Count;
                    break;
                }
            }

            return numberInSetA;
        }
    }
}
