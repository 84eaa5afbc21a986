// Stand-in for the node editor SDK's capsule palettes.
namespace Grasshopper.GUI.Canvas
{
  public enum GH_Palette { Normal, Hidden, Locked, Warning, Error, White, Grey, Black, Transparent, Blue, Pink, Brown }
}
