// Stand-in for the host SDK's layer styles of a linked block: none, the active layers, or reference layers.
namespace Rhino.DocObjects
{
  public enum InstanceDefinitionLayerStyle
  {
    None = 0,
    Active = 1,
    Reference = 2
  }
}
