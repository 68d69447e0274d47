/*
 * Stores one graph vertex: its Index, the indices of its neighbours, a list of per-neighbour type
 * codes kept in the same order, and integer DegreesOfFreedomDefinition and Weight values.
 */
using System;
using System.Collections.Generic;

namespace OBBEBEX.Sesam.Sif.Graph
{
    //// This vertex is a node in the full graph and also a node in a rooted level structure. These are not equal!

    public class Vertex
    {
        //// Neighbours and NeighbourTypes are connected through an ordinal number.
        //// If three neighbours represented as 1, 6, 9, then the NeighbourTypes are also three [x, y, z] where x-z
        //// denote the type of each neighbour. For example 1 - 2d, 2 - 3d, 3 - 3d.
        //// NeighbourTypes should have type NodeDesc, but it does create circular reference problem.
        //// We use the following assignment:
        //// 3D neighbour = 1
        //// 2D neighbour = 2
        //// ring neighbour = 3
        //// 3dof bar neighbour = 4

        public Vertex()
        {
            Neighbours = new List<Int32>();
            NeighbourTypes = new List<Int32>();
        }

        public Vertex(Int32 index, IEnumerable<Int32> neighbourList)
        {
            // Copies the given neighbours into a new list but adds no type codes, so
            // NeighbourTypes starts shorter than Neighbours.
            Neighbours = new List<Int32>(neighbourList);
            NeighbourTypes = new List<Int32>();
            Index = index;
        }

        public Vertex(Int32 index, Int32 neighbour)
        {
            Neighbours = new List<Int32>();
            NeighbourTypes = new List<Int32>();
            Index = index;
            Neighbours.Add(neighbour);
        }

        public List<Int32> Neighbours { get; }

        public List<Int32> NeighbourTypes { get; }

        public Int32 Index { get; set; }

        public Int32 DegreesOfFreedomDefinition { get; set; }

        public Int32 Weight { get; set; }

        /// <summary>
        /// Counts list entries, so a neighbour added twice counts twice.
        /// </summary>
        public Int32 Degree => Neighbours.Count;

        /// <summary>
        /// Write-only setters that append rather than replace: each assignment adds one neighbour
        /// or one type, and callers keep the two lists aligned.
        /// </summary>
        public Int32 SetNeighbour { set => Neighbours.Add(value); }

        public Int32 SetNeighbourType { set => NeighbourTypes.Add(value); }
    }
}
