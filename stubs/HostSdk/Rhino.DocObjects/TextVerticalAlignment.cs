// Stand-in for the host SDK's vertical text alignment.
namespace Rhino.DocObjects
{
  public enum TextVerticalAlignment
  {
    Top,
    Middle,
    Bottom,
  }
}
