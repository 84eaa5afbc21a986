// Stand-in for the host SDK's ways an object was picked (only the kinds callers name; this host's picks are typed).
namespace Rhino.DocObjects
{
  public enum SelectionMethod
  {
    Other,
    MousePick,
  }
}
