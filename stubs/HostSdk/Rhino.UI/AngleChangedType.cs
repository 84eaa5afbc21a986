// Stand-in for the host SDK's kinds of dial angle change: a drag's begin and end, an edit's, a value set by code.
namespace Rhino.UI
{
  public enum AngleChangedType
  {
    Changed,
    Internal,
    DialControl,
    Rotate,
    BeginDrag,
    EndDrag,
    EditBegin,
    EditEnd,
    OnBeginChange,
    OnEndChange,
    MouseUp,
    Ended,
  }
}
