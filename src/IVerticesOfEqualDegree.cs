/*
 * Read-only view of a degree value and the list of vertices recorded for it.
 */
using System;
using System.Collections.Generic;

namespace OBBEBEX.Sesam.Sif.Graph
{
    public interface IVerticesOfEqualDegree
    {
        Int32 Degree { get; }

        List<Int32> Vertices { get; }
    }
}
