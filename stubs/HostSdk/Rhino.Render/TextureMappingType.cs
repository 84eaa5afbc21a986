// Stand-in for the host SDK's kinds of texture mapping: those a mapping here is made as.
namespace Rhino.Render
{
  public enum TextureMappingType
  {
    None,
    BoxMapping,
    CustomMeshMapping,
  }
}
