// Stand-in for the host SDK's options list section: how wide its rows are.
namespace Rhino.UI.Controls
{
  public class OptionsListSection
  {
    public enum Width
    {
      Full,
      Compact,
    }
  }
}
