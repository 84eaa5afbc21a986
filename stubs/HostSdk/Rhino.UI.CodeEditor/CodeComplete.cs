// Stand-in for the host SDK's Python code completion: it finds nothing (no completion engine here).
using System.Collections.Generic;

namespace Rhino.UI.CodeEditor
{
  public static class CodeComplete
  {
    public static string GetDocString(IEnumerable<string> searchPaths, List<string> lines, int column) => null;

    public static List<CompletionData> GetCompletionData(IEnumerable<string> searchPaths, List<string> lines, int column, string path) => null;
  }
}
