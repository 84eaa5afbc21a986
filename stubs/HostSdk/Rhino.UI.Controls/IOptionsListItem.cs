// Stand-in for the host SDK's row of an options list: the control the row shows (to hide or disable it).
namespace Rhino.UI.Controls
{
  public interface IOptionsListItem
  {
    Eto.Forms.Control Control { get; }
  }
}
