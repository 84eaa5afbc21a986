// Stand-in for the host SDK's mouse event in a view: the view and the buttons held.
namespace Rhino.UI
{
  public class MouseCallbackEventArgs : System.ComponentModel.CancelEventArgs
  {
    internal MouseCallbackEventArgs(Display.RhinoView view, MouseButton button)
    {
      View = view;
      MouseButton = button;
    }

    public Display.RhinoView View { get; }

    public MouseButton MouseButton { get; }
  }
}
