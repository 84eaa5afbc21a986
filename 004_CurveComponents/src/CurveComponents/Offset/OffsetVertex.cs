/*
 * Stores a corner point, its unit offset direction, and the miter factor that scales the offset so
 * that the adjacent offset edges stay at the full distance.
 */
using System;
using Rhino.Geometry;

namespace CurveComponents.Offset
{
    public class OffsetVertex
    {
        private readonly Point3d _point;
        private readonly Vector3d _direction;
        private readonly double _factor;

        public OffsetVertex(Point3d point, Vector3d direction, Vector3d span)
        {
            _point = point;
            _direction = direction;

            double angle = Vector3d.VectorAngle(direction, span);
            // The factor is 1 / sin of the angle to the outgoing edge: 1 on a straight run, and
            // about 1.414 at a right-angle corner.
            _factor = 1 / Math.Sin(angle);
        }

        public Point3d Point => _point;
        public Vector3d Direction => _direction;
        public double Factor => _factor;
    }
}
