// Stand-in for the host SDK's RhinoUiServiceLocater: the host's user interface services.
namespace Rhino.UI
{
  public static class RhinoUiServiceLocater
  {
    public static RhinoUiDialogService DialogService { get; } = new RhinoUiDialogService();
  }
}
