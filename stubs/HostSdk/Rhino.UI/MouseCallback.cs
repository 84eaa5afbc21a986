// Stand-in for the host SDK's mouse callback: while enabled it is told of the mouse in the views. No mouse moves in
// this host's views (input is typed), so its handlers are never called.
namespace Rhino.UI
{
  public abstract class MouseCallback
  {
    public bool Enabled { get; set; }

    protected virtual void OnMouseMove(MouseCallbackEventArgs e) { }

    protected virtual void OnMouseUp(MouseCallbackEventArgs e) { }
  }
}
