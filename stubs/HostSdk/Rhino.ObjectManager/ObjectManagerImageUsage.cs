// Stand-in for the host SDK's uses of an object manager image.
namespace Rhino.ObjectManager
{
  public enum ObjectManagerImageUsage
  {
    Normal,
    Disabled,
  }
}
