/*
 * Classifies a point's deviation into six bands: on surface, good, middle, bad, ignored, or
 * unknown.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

using Command = Rhino.Commands.Command;

namespace Commands.Commands.PointDeviationCommand
{
  enum HairColor
  {
    OnSurface,
    Good,
    Middle,
    Bad,
    Ignore,
    Unknown
  }
}
