// Stand-in for the host SDK's ways a dimension view model works: making one, or editing one or several.
namespace Rhino.UI.ViewModels
{
  public enum ViewEditCreate
  {
    Create,
    EditOne,
    EditMany
  }
}
