// Stand-in for the host SDK's panel kinds: one panel per document, or one for the whole application.
namespace Rhino.UI
{
  public enum PanelType
  {
    PerDoc,
    System
  }
}
