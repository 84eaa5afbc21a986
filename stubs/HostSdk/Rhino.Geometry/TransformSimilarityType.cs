// Stand-in for the host SDK's similarity kinds of a transform.
namespace Rhino.Geometry
{
  public enum TransformSimilarityType
  {
    OrientationReversing = -1,
    NotSimilarity = 0,
    OrientationPreserving = 1
  }
}
