// Stand-in for the host SDK's levels of rendering antialiasing.
namespace Rhino.Render
{
  public enum AntialiasLevel
  {
    None,
    Draft,
    Good,
    High,
  }
}
