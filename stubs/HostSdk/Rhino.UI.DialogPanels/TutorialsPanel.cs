// Stand-in for the host SDK's own tutorials panel: the host registers it; it holds nothing (no tutorials here).
namespace Rhino.UI.DialogPanels
{
  [System.Runtime.InteropServices.Guid("5C0B3A47-3E0F-4A9B-8D52-8A4F7E2D6C19")]
  public class TutorialsPanel : Eto.Forms.Panel
  {
    public static System.Guid Id => typeof(TutorialsPanel).GUID;
  }
}
