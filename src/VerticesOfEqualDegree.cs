/*
 * Pairs a degree value with a list of vertex indices. The constructor stores the caller's list
 * itself, so later changes to that list show through Vertices.
 */
using System;
using System.Collections.Generic;

namespace OBBEBEX.Sesam.Sif.Graph
{
    public class VerticesOfEqualDegree : IVerticesOfEqualDegree
    {
        public VerticesOfEqualDegree(Int32 degree, List<Int32> vertices)
        {
            Degree = degree;
            Vertices = vertices;
        }

        public Int32 Degree { get; }

        public List<Int32> Vertices { get; }
    }
}
