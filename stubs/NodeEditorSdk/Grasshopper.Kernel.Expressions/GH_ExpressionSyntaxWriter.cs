// Stand-in for the node editor SDK's expression syntax writer: turns the typeset symbols users type (×, ÷, ², π, ≤ …) into parser syntax.
using System.Text;

namespace Grasshopper.Kernel.Expressions
{
  public static class GH_ExpressionSyntaxWriter
  {
    public static string RewriteAll(string expression)
    {
      if (expression == null)
        return null;
      var sb = new StringBuilder(expression.Length);
      bool inText = false;
      foreach (char c in expression)
      {
        if (c == '"')
          inText = !inText;
        if (inText)
        {
          sb.Append(c);
          continue;
        }
        switch (c)
        {
          case '×': case '·': case '⋅': sb.Append('*'); break;
          case '÷': sb.Append('/'); break;
          case '−': case '–': sb.Append('-'); break;
          case '²': sb.Append("^2"); break;
          case '³': sb.Append("^3"); break;
          case 'π': sb.Append("pi"); break;
          case '≤': sb.Append("<="); break;
          case '≥': sb.Append(">="); break;
          case '≠': sb.Append("!="); break;
          case '√': sb.Append("sqrt"); break;
          case '\r': case '\n': case '\t': sb.Append(' '); break;
          default: sb.Append(c); break;
        }
      }
      return sb.ToString().Trim();
    }

    public static string RewriteForEvaluator(string expression) => RewriteAll(expression);
  }
}
