// Stand-in for the host SDK's torus prompt: centre, first radius (or diameter), second radius (or diameter).

using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public class GetTorus : ShapePrompt
  {
    public bool InDiameterMode { get; set; }

    public double DefaultSize { get; set; } = 1;

    public bool InSecondDiameterMode { get; set; }

    public double SecondSize { get; set; } = 0.5;

    /// <summary>The second size is the tube's radius (the inner radius stays as typed).</summary>
    public bool FixInnerRadius { get; set; }

    public Commands.Result GetMesh(ref int verticalFaces, ref int aroundFaces, out Torus torus)
    {
      torus = default;
      Counts = new[] { new OptionInteger(verticalFaces, VerticalDirectionMinimumCount, int.MaxValue), new OptionInteger(aroundFaces, AroundDirectionMinimumCount, int.MaxValue) };
      var rc = AskPoint("Center of torus", out var center);
      verticalFaces = Counts[0].CurrentValue;
      aroundFaces = Counts[1].CurrentValue;
      if (rc != Commands.Result.Success)
        return rc;
      var size = DefaultSize;
      if ((rc = AskSize(InDiameterMode ? "Diameter" : "Radius", ref size)) != Commands.Result.Success)
        return rc;
      DefaultSize = size;
      var second = SecondSize;
      if ((rc = AskSize(InSecondDiameterMode ? "Second diameter" : "Second radius", ref second)) != Commands.Result.Success)
        return rc;
      SecondSize = second;
      torus = new Torus(BasePlane(center), InDiameterMode ? size / 2 : size, InSecondDiameterMode ? second / 2 : second);
      return Commands.Result.Success;
    }

    public int AroundDirectionMinimumCount { get; set; } = 3;

    public int VerticalDirectionMinimumCount { get; set; } = 3;
  }
}
