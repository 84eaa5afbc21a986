// Stand-in for the host SDK's standard view projections.
namespace Rhino.Display
{
  public enum DefinedViewportProjection
  {
    Perspective
  }
}
