// Stand-in for the node editor SDK's utility class (scripts name it to find the SDK's assembly).
namespace Grasshopper
{
  public static class Utility
  {
  }
}
