// Stand-in for the host SDK's horizontal text alignment.
namespace Rhino.DocObjects
{
  public enum TextHorizontalAlignment
  {
    Left,
    Center,
    Right,
  }
}
