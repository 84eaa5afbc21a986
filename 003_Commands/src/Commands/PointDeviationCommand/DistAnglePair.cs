using System;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;

//Project Level Namespace
//File Level Namespace
namespace Commands.Commands.PointDeviationCommand
{
    /// <summary>
    /// Mutable holder pairing one distance with one angle; fields start at zero.
    /// </summary>
    class DistAnglePair
    {
        public Double Dist = new Double();
        public Double Angle = new Double();

    }
}
