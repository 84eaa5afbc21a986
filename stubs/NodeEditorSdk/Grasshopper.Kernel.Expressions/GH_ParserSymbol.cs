// Stand-in for the node editor SDK's parsed expression symbol: one item of a parsed expression in evaluation (postfix) order.
namespace Grasshopper.Kernel.Expressions
{
  public class GH_ParserSymbol
  {
    internal enum SymbolKind { Constant, Variable, Operator, Unary, Function }

    internal GH_ParserSymbol(SymbolKind kind, string text, GH_Variant value = null, int argumentCount = 0)
    {
      Kind = kind;
      Text = text;
      Value = value;
      ArgumentCount = argumentCount;
    }

    internal SymbolKind Kind { get; }
    internal GH_Variant Value { get; }
    internal int ArgumentCount { get; }

    /// <summary>The symbol as written: a number, a name or an operator.</summary>
    public string Text { get; }

    public override string ToString() => Text;
  }
}
