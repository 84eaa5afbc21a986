// Stand-in for the host SDK's cylinder prompt: base point, radius (diameter in diameter mode), height.

using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public class GetCylinder : ShapePrompt
  {
    public CylinderConstraint CylinderConstraint { get; set; } = CylinderConstraint.Vertical;

    public double DefaultSize { get; set; } = 1;

    public bool InDiameterMode { get; set; }

    public bool Cap { get; set; } = true;

    public bool BothSidesOption { get; set; }

    public double Height { get; set; } = 1;

    public Commands.Result Get(out Cylinder cylinder)
    {
      cylinder = default;
      var rc = AskPoint("Base of cylinder", out var center);
      if (rc != Commands.Result.Success)
        return rc;
      var size = DefaultSize;
      if ((rc = AskSize(InDiameterMode ? "Diameter" : "Radius", ref size)) != Commands.Result.Success)
        return rc;
      DefaultSize = size;
      var height = Height;
      if ((rc = AskSize("End of cylinder (height)", ref height, true)) != Commands.Result.Success)
        return rc;
      Height = height;
      var circle = new Circle(BasePlane(center), InDiameterMode ? size / 2 : size);
      cylinder = new Cylinder(circle, height);
      if (BothSidesOption)
        cylinder.Height1 = -height;
      return Commands.Result.Success;
    }

    /// <summary>The cylinder as Get asks it, with the face-count options; meshing it is kernel work, left to the caller.</summary>
    public Commands.Result GetMesh(ref int verticalFaces, ref int aroundFaces, ref int capStyle, out Cylinder cylinder)
    {
      Counts = new[] { new OptionInteger(verticalFaces, 1, int.MaxValue), new OptionInteger(aroundFaces, 3, int.MaxValue) };
      var rc = Get(out cylinder);
      verticalFaces = Counts[0].CurrentValue;
      aroundFaces = Counts[1].CurrentValue;
      return rc;
    }
  }
}
