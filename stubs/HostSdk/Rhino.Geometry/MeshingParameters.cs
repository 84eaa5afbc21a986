// Stand-in for the host SDK's meshing settings.
namespace Rhino.Geometry
{
  public class MeshingParameters
  {
    /// <summary>
    /// All zero and false here, unlike Rhino's preset default values.
    /// </summary>
    public static MeshingParameters Default => new MeshingParameters();

    public double Tolerance { get; set; }

    public double MaximumEdgeLength { get; set; }

    public double MinimumEdgeLength { get; set; }

    public int GridAspectRatio { get; set; }

    public int GridAngle { get; set; }

    public double GridAmplification { get; set; }

    public bool RefineGrid { get; set; }

    public bool SimplePlanes { get; set; }

    public bool JaggedSeams { get; set; }
  }
}
