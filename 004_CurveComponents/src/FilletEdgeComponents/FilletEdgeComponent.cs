using System;
using System.Linq;
using Rhino.Geometry;

namespace FilletEdgeComponents
{
    /// <summary>
    /// The edge selection the edge filters share with the fillet-edge node. Only this helper is
    /// written here: the node itself (its inputs and its fillet) is not in the repository.
    /// </summary>
    public static class FilletEdgeComponent
    {
        /// <summary>
        /// The brep's edges that pass the check, as curves, with their indices in the brep.
        /// </summary>
        public static void BrepEdges(Brep brep, Func<BrepEdge, bool> check, out Curve[] edges, out int[] indices)
        {
            var selected = brep.Edges.Where(check).ToList();
            edges = selected.Select(edge => edge.DuplicateCurve()).ToArray();
            indices = selected.Select(edge => edge.EdgeIndex).ToArray();
        }
    }
}
