// Stand-in for the host SDK's squish settings: kept as set.
namespace Rhino.Geometry
{
  public class SquishParameters
  {
    /// <summary>Whether seams stay joined (else they split).</summary>
    public bool PreserveTopology { get; set; } = true;

    public SquishFlatteningAlgorithm Algorithm { get; set; } = SquishFlatteningAlgorithm.Geometric;

    /// <summary>Whether the squish keeps its map between the 3-D shape and the 2-D pattern.</summary>
    public bool SaveMapping { get; set; }

    /// <summary>The deformation the flattening allows; only the flattening (kernel work) would use it, so nothing keeps it.</summary>
    public void SetDeformation(SquishDeformation deformation, bool preserveBoundary, double boundaryStretch, double boundaryCompress, double interiorStretch, double interiorCompress) { }
  }
}
