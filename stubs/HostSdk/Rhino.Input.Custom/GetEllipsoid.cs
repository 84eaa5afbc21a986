// Stand-in for the host SDK's ellipsoid prompt: centre and three radii. Its mesh is kernel work: null with Failure, as
// the host answers when meshing fails.

using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public class GetEllipsoid : ShapePrompt
  {
    /// <summary>Foci are marked with points in the views; none are drawn here.</summary>
    public bool MarkFoci { get; set; }

    /// <summary>The first point given: the centre.</summary>
    public Point3d FirstPoint { get; private set; } = Point3d.Unset;

    public Commands.Result GetMesh(ref int verticalFaces, ref int aroundFaces, ref bool cap, out Mesh mesh)
    {
      mesh = null;
      Counts = new[] { new OptionInteger(verticalFaces, 2, int.MaxValue), new OptionInteger(aroundFaces, 3, int.MaxValue) };
      var rc = AskPoint("Ellipsoid center", out var center);
      FirstPoint = center;
      verticalFaces = Counts[0].CurrentValue;
      aroundFaces = Counts[1].CurrentValue;
      if (rc != Commands.Result.Success)
        return rc;
      foreach (var axis in new[] { "First axis radius", "Second axis radius", "Third axis radius" })
      {
        var radius = 1.0;
        if ((rc = AskSize(axis, ref radius)) != Commands.Result.Success)
          return rc;
      }
      return Commands.Result.Failure;
    }
  }
}
