// Stand-in for the node editor SDK's display formatting.
using System;
using System.Globalization;

namespace Grasshopper.Kernel
{
  public static class GH_Format
  {
    public static string FormatDate(DateTime date) => date.ToString("d MMMM yyyy", CultureInfo.InvariantCulture);
  }
}
