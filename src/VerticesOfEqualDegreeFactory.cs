/*
 * Creates a VerticesOfEqualDegree pairing a degree with a vertex list and returns it through its
 * interface.
 */
using System;
using System.Collections.Generic;

namespace OBBEBEX.Sesam.Sif.Graph
{
    public static class VerticesOfEqualDegreeFactory
    {
        public static IVerticesOfEqualDegree Create(Int32 degree, List<Int32> vertices)
        {
            return new VerticesOfEqualDegree(degree, vertices);
        }
    }
}
