/*
 * Integer labels for splitting nodes into two parts: A is 1, B is 2, unassigned is 0, and the
 * roots of A and B are -1 and -2.
 */
using System;

namespace OBBEBEX.Sesam.Sif.Graph
{
    public struct Partition
    {
        public const Int32 nodeInB = 2;

        public const Int32 nodeInA = 1;

        public const Int32 notAssigned = 0;

        public const Int32 rootInA = -1;

        public const Int32 rootInB = -2;

        public const Int32 partIndexMax = 3;
    }
}
