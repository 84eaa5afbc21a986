// Stand-in for the node editor SDK's string helper: the VB Like operator with binary (case-sensitive) comparison.
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Grasshopper
{
  public static class StringType
  {
    public static bool StrLikeBinary(string source, string pattern) => LikeOperator.LikeString(source, pattern, CompareMethod.Binary);
  }
}
