// Stand-in for the node editor SDK's script helpers: the namespaces of an assembly's public types.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Grasshopper.Kernel
{
  public static class GH_ScriptComponentUtilities
  {
    public static List<string> FindAllNameSpaces(Assembly assembly)
      => assembly.GetExportedTypes().Select(t => t.Namespace).Where(n => !string.IsNullOrEmpty(n)).Distinct().OrderBy(n => n).ToList();
  }
}
