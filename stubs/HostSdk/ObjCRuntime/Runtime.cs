// Stand-in for the macOS runtime's type that scripts there are compiled against (named only when running on macOS).
namespace ObjCRuntime
{
  public static class Runtime
  {
  }
}
