// Stand-in for the host SDK's truncated cone prompt: base point, base radius, top radius, height. Its mesh is kernel
// work: null, as the host answers when meshing fails.

using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public class GetTruncatedCone : ShapePrompt
  {
    public CylinderConstraint CylinderConstraint { get; set; } = CylinderConstraint.Vertical;

    public bool InDiameterMode { get; set; }

    public double DefaultSize { get; set; } = 1;

    public double SecondRadius { get; set; } = 1;

    public double Height { get; set; } = 1;

    public bool Cap { get; set; } = true;

    public Commands.Result GetMesh(ref int verticalFaces, ref int aroundFaces, ref int capStyle, out Mesh mesh)
    {
      mesh = null;
      Counts = new[] { new OptionInteger(verticalFaces, 1, int.MaxValue), new OptionInteger(aroundFaces, 3, int.MaxValue) };
      // This stub discards the base point, never reads Cap or CylinderConstraint, and returns
      // capStyle exactly as passed in.
      var rc = AskPoint("Base of truncated cone", out _);
      verticalFaces = Counts[0].CurrentValue;
      aroundFaces = Counts[1].CurrentValue;
      if (rc != Commands.Result.Success)
        return rc;
      var size = DefaultSize;
      if ((rc = AskSize(InDiameterMode ? "Base diameter" : "Base radius", ref size)) != Commands.Result.Success)
        return rc;
      DefaultSize = size;
      var second = SecondRadius;
      if ((rc = AskSize(InDiameterMode ? "Top diameter" : "Top radius", ref second)) != Commands.Result.Success)
        return rc;
      SecondRadius = second;
      var height = Height;
      if ((rc = AskSize("Height", ref height, true)) != Commands.Result.Success)
        return rc;
      Height = height;
      return Commands.Result.Success;
    }
  }
}
