// Stand-in helpers shared by the host SDK's shape prompts (cylinder, cone, truncated cone, ellipsoid, torus): a point,
// then sizes typed as numbers (an empty answer keeps the default); shapes stand upright on the world XY plane at the
// point (the Vertical constraint, the only one this host has).
using System.Globalization;

using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public abstract class ShapePrompt : GetBaseClass
  {
    internal ShapePrompt() { }

    /// <summary>The options the shape prompts add: the face counts of GetMesh.</summary>
    internal OptionInteger[] Counts;

    internal Commands.Result AskPoint(string prompt, out Point3d point)
    {
      point = Point3d.Unset;
      SetCommandPrompt(prompt);
      ClearCommandOptions();
      if (Counts != null)
      {
        AddOptionInteger("VerticalFaces", ref Counts[0]);
        AddOptionInteger("AroundFaces", ref Counts[1]);
      }
      while (true)
      {
        var rc = Ask(out var answer);
        if (rc == GetResult.Option)
          continue;
        if (rc != GetResult.NoResult)
          return CommandResult();
        if (Point3d.TryParse(answer, out point))
          return Commands.Result.Success;
        RhinoApp.WriteLine($"\"{answer}\" is no point; type x,y,z.");
      }
    }

    /// <summary>A size above zero (or a height other than zero when <paramref name="signed"/>); Enter keeps the default.</summary>
    internal Commands.Result AskSize(string prompt, ref double size, bool signed = false)
    {
      SetCommandPrompt($"{prompt} <{size.ToString(CultureInfo.InvariantCulture)}>");
      ClearCommandOptions();
      AcceptNothing(true);
      while (true)
      {
        var rc = Ask(out var answer);
        if (rc == GetResult.Nothing)
          return size > 0 || (signed && size != 0) ? Commands.Result.Success : Commands.Result.Cancel;
        if (rc != GetResult.NoResult)
          return CommandResult();
        if (double.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) && (value > 0 || (signed && value != 0)))
        {
          size = value;
          return Commands.Result.Success;
        }
        RhinoApp.WriteLine(signed ? "Type a number other than zero." : "Type a number above zero.");
      }
    }

    internal static Plane BasePlane(Point3d point) => new Plane(point, Vector3d.XAxis, Vector3d.YAxis);
  }
}
