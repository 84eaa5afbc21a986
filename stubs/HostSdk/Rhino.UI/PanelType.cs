// Stand-in for the host SDK's kinds of panel: one per document, or one shared by all.
namespace Rhino.UI
{
  public enum PanelType
  {
    PerDoc = 0,
    System = 1
  }
}
