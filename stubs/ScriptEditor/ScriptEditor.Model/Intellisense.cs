// Stand-in for the script editor's completion helper: holds the scope it completes in; it computes no
// completion (no module list, no members found).
using System.Collections.Generic;

namespace ScriptEditor.Model
{
  public class Intellisense
  {
    public Intellisense(object scope) => Scope = scope;

    public object Scope { get; }

    public List<string> GetModuleList() => new List<string>();

    public bool Evaluate(string statements, string code, string expression, out List<string> matches, out List<int> identifierPositions)
    {
      matches = null;
      identifierPositions = null;
      return false;
    }
  }
}
