// Stand-in for the node editor SDK's string matcher: edit distances between texts.
using System;

namespace Grasshopper.Kernel
{
  public static class GH_StringMatcher
  {
    public static int LevenshteinDistance(string a, string b)
    {
      a = a ?? string.Empty;
      b = b ?? string.Empty;
      var d = new int[a.Length + 1, b.Length + 1];
      for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
      for (int j = 0; j <= b.Length; j++) d[0, j] = j;
      for (int i = 1; i <= a.Length; i++)
        for (int j = 1; j <= b.Length; j++)
          d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
      return d[a.Length, b.Length];
    }
  }
}
