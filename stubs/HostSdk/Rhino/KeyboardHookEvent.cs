// Stand-in for the host SDK's key press handler: the key's code.
namespace Rhino
{
  public delegate void KeyboardHookEvent(int key);
}
