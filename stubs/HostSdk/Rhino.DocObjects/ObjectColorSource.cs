// Stand-in for the host SDK's sources of an object's colour.
namespace Rhino.DocObjects
{
  public enum ObjectColorSource
  {
    ColorFromLayer = 0,
    ColorFromObject = 1,
    ColorFromMaterial = 2,
    ColorFromParent = 3,
  }
}
