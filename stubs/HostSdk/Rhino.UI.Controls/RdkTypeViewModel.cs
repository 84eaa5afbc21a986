// Stand-in for the host SDK's type view model: the view model of a content editor's type section (which content type is
// edited); its data comes from the host's controller.
namespace Rhino.UI.Controls
{
  public class RdkTypeViewModel : InternalRdkViewModel
  {
  }
}
