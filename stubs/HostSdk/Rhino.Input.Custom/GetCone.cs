// Stand-in for the host SDK's cone prompt: base point, radius (diameter in diameter mode), height to the apex.

using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public class GetCone : ShapePrompt
  {
    public ConeConstraint ConeConstraint { get; set; } = ConeConstraint.Vertical;

    public double DefaultSize { get; set; } = 1;

    public bool InDiameterMode { get; set; }

    public double BaseAngleDegrees { get; set; }

    public double ApexAngleDegrees { get; set; }

    public bool Cap { get; set; } = true;

    public double Height { get; set; } = 1;

    /// <summary>Angles are typed only in a view here; the height is always asked.</summary>
    public bool AllowInputAngle { get; set; }

    public Commands.Result Get(out Cone cone)
    {
      cone = Cone.Unset;
      var rc = AskPoint("Base of cone", out var center);
      if (rc != Commands.Result.Success)
        return rc;
      var size = DefaultSize;
      if ((rc = AskSize(InDiameterMode ? "Diameter" : "Radius", ref size)) != Commands.Result.Success)
        return rc;
      DefaultSize = size;
      var height = Height;
      if ((rc = AskSize("End of cone (height)", ref height, true)) != Commands.Result.Success)
        return rc;
      Height = height;
      var radius = InDiameterMode ? size / 2 : size;
      // The cone's plane sits at the apex, its z axis towards the base.
      cone = new Cone(new Plane(center + new Vector3d(0, 0, height), Vector3d.XAxis, -Vector3d.YAxis), height, radius);
      return Commands.Result.Success;
    }

    /// <summary>The cone as Get asks it, with the face-count options; meshing it is kernel work, left to the caller.</summary>
    public Commands.Result GetMesh(ref int verticalFaces, ref int aroundFaces, ref int capStyle, out Cone cone)
    {
      Counts = new[] { new OptionInteger(verticalFaces, 1, int.MaxValue), new OptionInteger(aroundFaces, 3, int.MaxValue) };
      var rc = Get(out cone);
      verticalFaces = Counts[0].CurrentValue;
      aroundFaces = Counts[1].CurrentValue;
      return rc;
    }
  }
}
