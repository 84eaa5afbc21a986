// Stand-in for the host SDK's InstanceDefinitionTableEventType: what happened to a block definition.
namespace Rhino.DocObjects.Tables
{
  public enum InstanceDefinitionTableEventType
  {
    Added = 0,
    Deleted = 1,
    Undeleted = 2,
    Modified = 3,
    Sorted = 4,
  }
}
