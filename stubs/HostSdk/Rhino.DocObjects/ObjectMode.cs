// Stand-in for the host SDK's object mode: normal, hidden or locked.
namespace Rhino.DocObjects
{
  public enum ObjectMode
  {
    Normal = 0,
    Hidden = 1,
    Locked = 2,
    InstanceDefinitionObject = 3
  }
}
