// Stand-in for the host SDK's block link styles.
namespace Rhino.DocObjects
{
  public enum InstanceDefinitionUpdateType
  {
    Static,
    Embedded,
    LinkedAndEmbedded,
    Linked
  }
}
