// Stand-in for the host SDK's ways a font picked in the text editor applies to the rich text (the part lists them in order).
namespace Rhino.UI.ViewModels
{
  public enum RtfFontApplyModes
  {
    Selection,
    Word,
    All,
  }
}
