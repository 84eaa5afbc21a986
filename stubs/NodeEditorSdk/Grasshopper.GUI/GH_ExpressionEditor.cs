// Stand-in for the node editor SDK's expression editor dialog: a form holding an expression and sample variables.
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.Kernel.Expressions;

namespace Grasshopper.GUI
{
  public class GH_ExpressionEditor : Form
  {
    public delegate void GH_PreviewExpression(string expression);

    public GH_ExpressionEditor()
    {
      Text = "Expression Designer";
    }

    public string Expression { get; set; } = string.Empty;
    public Dictionary<string, GH_Variant> Variables { get; } = new Dictionary<string, GH_Variant>();
    public GH_PreviewExpression PreviewDelegate { get; set; }
  }
}
