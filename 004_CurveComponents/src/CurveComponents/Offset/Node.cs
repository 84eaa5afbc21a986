/*
 * Holds a point of an offset chain, tagged as an offset corner or a crossing, plus the tolerances
 * shared by the offset code.
 */
using System;
using Rhino.Geometry;

namespace CurveComponents.Offset
{
    public class Node
    {
        public const double CoincidenceTolerance = 1e-8;
        public const double ZeroLengthTolerance = 1e-6;

        public Node(Point3d point, NodeType type)
        {
            Point = point;
            Type = type;
        }

        public Point3d Point { get; set; }
        public NodeType Type { get; set; }
    }
}
