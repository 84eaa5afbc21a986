// Stand-in for the node editor's Eto helpers; nothing is drawn, so there is no screen to centre on.
namespace Grasshopper.GUI
{
  public static class GH_EtoUtil
  {
    public static void CenterFormOnScreen(object form, bool ownedByEditor) { }

    public static void CenterFormOnCursor(object form, bool ownedByEditor) { }
  }
}
