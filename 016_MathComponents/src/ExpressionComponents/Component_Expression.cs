/*
 * Evaluates a user-written expression text once per solution, with one input per variable. The
 * expression can be set from init code, through an editor dialog, or from saved files.
 * BeforeSolveInstance runs before each solution: it checks the input nicknames as variable names,
 * caches them, and builds a parser. SolveInstance then feeds each input's value into that parser
 * under the cached name and outputs the result. Any change to an input nickname expires the
 * solution, so the names are checked again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Expressions;
using Rhino.Geometry;

namespace MathComponents.ExpressionComponents
{
  public class Component_Expression : GH_Component, IGH_VariableParameterComponent, IGH_InitCodeAware
  {
    /// <summary>
    /// Set by BeforeSolveInstance. When false, SolveInstance produces no output for the whole
    /// solution.
    /// </summary>
    private bool m_valid = true;
    /// <summary>
    /// Built anew in each BeforeSolveInstance, and only when the names and script are valid.
    /// Otherwise it stays null.
    /// </summary>
    private GH_ExpressionParser m_parser;
    //Caching variable nicknames so they can be created from text in solveinstance
    private List<string> m_variables = new List<string>();

    /// <summary>
    /// The default text uses x and y, which matches the two inputs that RegisterInputParams
    /// creates.
    /// </summary>
    private string m_expression = "Format(\"{0}, {1}\", x, y)";

    public Component_Expression()
      : base("Expression", "Expression",
       "Evaluate an expression",
         "Maths", "Script")
    {
      // Subscribing here means a rename on the canvas triggers a fresh solution. That new solution
      // revalidates the name in BeforeSolveInstance.
      Params.ParameterNickNameChanged += ParamNameChanged;
    }

    /// <summary>
    /// Accepts text of the form f(a, b) = a*b. For "f(a, b) = a*b", the parenthesis positions are 1
    /// and 6 and the equals sign is at 8. That gives the variables "a" and "b" and the expression
    /// "a*b". Text not starting with f( is ignored.
    /// </summary>
    public void SetInitCode(string code)
    {
      if (!String.IsNullOrWhiteSpace(code) &&
        Microsoft.VisualBasic.CompilerServices.LikeOperator.LikeString(code, "f(*", Microsoft.VisualBasic.CompareMethod.Binary))
      {
        //Get the index of the parentheses.
        int parentheses_start = code.IndexOf('(');
        // If there is no closing parenthesis, IndexOf returns -1. The check below then treats the
        // rest of the text as the variable list.
        int parentheses_end = code.IndexOf(')', parentheses_start);
        if (parentheses_end < parentheses_start)
          parentheses_end = code.Length;
        // The equals sign is searched for only after the closing parenthesis. A missing equals
        // sign leaves the expression empty.
        int equals_sign = code.IndexOf('=', parentheses_end);

        string[] variables = code.Substring(parentheses_start + 1, parentheses_end - parentheses_start - 1).Split(',');

        //Disable solver
        Expression = String.Empty;
        // Everything after the equals sign, trimmed, becomes the expression.
        if (equals_sign > parentheses_end)
          Expression = code.Substring(equals_sign + 1).Trim();

        //Reset parameters.
        while (Params.Input.Count > 0) Params.UnregisterInputParameter(Params.Input[0]);

        //Create new variables
        for (int i = 0; i < variables.Length; i++)
        {
          // Blank entries, such as one from a trailing comma, are skipped. They do not become
          // inputs.
          string name = variables[i];

          if (String.IsNullOrWhiteSpace(name))
            continue;

          // CreateParameter picks a unique nickname, which is then replaced here by the trimmed
          // variable name.
          IGH_Param parameter = CreateParameter(GH_ParameterSide.Input, Params.Input.Count);
          parameter.NickName = name.Trim();
          Params.RegisterInputParam(parameter);
        }

        // New inputs need the same optional, item-access setup and display names as inputs created
        // any other way.
        VariableParameterMaintenance();
      }
    }

    public override void CreateAttributes()
    {
      m_attributes = new Component_Expression_Attributes(this);
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.Expression_24x24;
      }
    }
    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.primary;
      }
    }
    public override Guid ComponentGuid
    {
      get { return new Guid("{9DF5E896-552D-4c8c-B9CA-4FC147FFA022}"); }
    }

    protected override void BeforeSolveInstance()
    {
      // All three fields are reset each time, so no names, parser or validity carry over from an
      // earlier solution.
      m_variables = new List<string>();
      m_parser = null;
      m_valid = true;

      //See if the variable names are valid.
      for (int i = 0; i < Params.Input.Count; i++)
      {
        // The name is converted first, and the converted form is both checked and cached. That way
        // the parser sees the same name the error message reports.
        string name = GH_Convert.ToVariableName(Params.Input[i].NickName);

        if (!GH_ExpressionParser.IsValidVariableName(name))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Parameter \"{name}\" has an invalid name. Only use alphanumeric characters and don't start with a number.");
          m_valid = false;
        }

        // The name is added even when it is invalid. This keeps m_variables index-aligned with
        // Params.Input, which SolveInstance relies on.
        m_variables.Add(name);
      }

      // A null or empty rewritten script marks the component invalid, so no parser is created.
      string script = GH_ExpressionSyntaxWriter.RewriteForEvaluator(Expression);

      if (script == null)
        m_valid = false;

      else if (script.Length == 0)
        m_valid = false;

      //Make an expression parser
      if (m_valid)
      {
        //Get a valid parsing doc
        m_parser = OnPingDocument().CreateExpressionParser();

        //Cache symbols based on incoming text.
        m_parser.CacheSymbols(script);
      }
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      if (m_valid)
      {
        try
        {
          //Add all variables to expression.
          for (int i = 0; i < Params.Input.Count; i++)
          {
            GH_Variant variant = null;
            // Inputs are optional, so an unread input leaves variant null. It is replaced with an
            // empty variant so every cached name still gets a value.
            DA.GetData(i, ref variant);

            if (variant == null)
              variant = new GH_Variant();

            // m_variables[i] is the name validated for input i in BeforeSolveInstance.
            m_parser.AddVariableEx(m_variables[i], variant);
          }

          GH_Variant answer = m_parser.Evaluate();
          // An unset answer clears the output and adds a remark instead of an error.
          if (answer.Type == GH_VariantType.Unset)
          {
            DA.SetData(0, null);
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, $"Expression failed to return a value for: {String.Join(", ", m_variables)}");
          }
          else
            DA.SetData(0, answer.ToGoo());
        }
        catch (Exception ex)
        {
          // With no inputs at all, a failed evaluation outputs the expression text itself as a
          // string.
          if (Params.Input.Count == 0)
            DA.SetData(0, new GH_String(Expression));
          else
          {
            DA.SetData(0, null);
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Expression generated an error for ({String.Join(", ", m_variables)}): {ex.Message}");
          }
        }
      }
    }

    /// <summary>
    /// Not for public consumption.
    /// Get or set default expression in the script.
    /// </summary>
    public string Expression
    {
      // Never returns null, because the setter turns null into an empty string.
      get { return m_expression; }
      set
      {
        if (value == null) value = String.Empty;
        m_expression = value;
      }
    }
    public void ShowExpressionEditor()
    {
      // The editor dialog is modal, and the document is auto-saved before it opens.
      TriggerAutoSave();

      var box = new GH_ExpressionEditor();
      box.PreviewDelegate = EditorPreview;

      //Fill variable values
      foreach (VariantParameter param in Params.Input)
      {
        //Get volatile data for this parameter.
        VariantType firstdata = ((GH_Structure<VariantType>)param.VolatileData).FirstItem(true);

        // Each editor variable is seeded with the first item of that input's current data, or an
        // empty variant when the input has none.
        if (firstdata == null)
          box.Variables.Add(GH_Convert.ToVariableName(param.NickName), new GH_Variant());
        else
          box.Variables.Add(GH_Convert.ToVariableName(param.NickName), firstdata.Value);
      }

      //Set initial expression
      box.Expression = this.Expression;

      //Pop window
      GH_WindowsFormUtil.CenterFormOnCursor(box, true);
      // ShowDialog blocks until the dialog closes, and the result decides whether the new text is
      // kept.
      var result = box.ShowDialog(Instances.DocumentEditor);

      //Set new expression
      if (result == System.Windows.Forms.DialogResult.OK)
      {
        // The undo event is recorded before the assignment, so undoing restores the previous
        // expression.
        this.RecordUndoEvent("Change Expression");

        Expression = box.Expression;
        if (Expression == null) Expression = string.Empty; //No Script
      }

      //Update solutions
      ExpireSolution(true);
    }
    /// <summary>
    /// The editor calls this to preview text it has not yet committed. The new text is in place
    /// only around the ExpireSolution call, and the stored expression is put back afterwards.
    /// Cancelling the editor therefore leaves the original expression unchanged.
    /// </summary>
    protected void EditorPreview(string newExpression)
    {
      TriggerAutoSave();

      //Save existing expression
      var truescript = Expression;

      Expression = newExpression;
      // Through the setter, null becomes an empty string again, so the preview still runs with an
      // empty expression.
      if (Expression.Length == 0) Expression = null; //No Script

      ExpireSolution(true);
      Expression = truescript;
    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // The key "Expression" must match the one read in Read for saved files to restore the text.
      writer.SetString("Expression", Expression);
      return base.Write(writer);
    }
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      Expression = reader.GetString("Expression");
      return base.Read(reader);
    }

    #region IO
    /// <summary>
    /// Two inputs named x and y are created to match the default expression. Maintenance then gives
    /// them the same setup that later inputs get.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      VariantParameter param_x = new VariantParameter();
      VariantParameter param_y = new VariantParameter();

      pManager.AddParameter(param_x, "Variable X", "x", "Expression variable", GH_ParamAccess.item);
      pManager.AddParameter(param_y, "Variable Y", "y", "Expression variable", GH_ParamAccess.item);

      //Do this to make things easier.
      VariableParameterMaintenance();
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGenericParameter("Result", "R", "Result of expression", GH_ParamAccess.item);
    }
    #endregion

    #region IGH_VariableParameterComponent
    /// <summary>
    /// Only inputs can be inserted. The single Result output is fixed.
    /// </summary>
    public bool CanInsertParameter(GH_ParameterSide side, int index)
    {
      //Don't allow user to rename or insert outputs.
      if (side == GH_ParameterSide.Output) return false;

      return true;
    }

    public bool CanRemoveParameter(GH_ParameterSide side, int index)
    {
      //Outputs can't be renamed, removed or inserted by user.
      if (side == GH_ParameterSide.Output) return false;

      return true;
    }

    /// <summary>
    /// The index argument is not used; the nickname is made unique against the existing inputs.
    /// </summary>
    public IGH_Param CreateParameter(GH_ParameterSide side, int index)
    {
      //Create a unique new nickname to create a parameter with.
      string name = GH_ComponentParamServer.InventUniqueNickname("xyzuvwabcdefghijklmnopqrst", Params.Input);

      VariantParameter param = new VariantParameter();
      param.NickName = name;

      return param;
    }

    public bool DestroyParameter(GH_ParameterSide side, int index)
    {
      return true; //Param will always be destroyable.
    }

    /// <summary>
    /// Every input becomes optional with item access, and its display name is derived from its
    /// variable name. This is why unconnected inputs still reach SolveInstance as empty variants.
    /// </summary>
    public void VariableParameterMaintenance()
    {
      foreach (IGH_Param param in Params.Input)
      {
        param.Optional = true;
        param.Access = GH_ParamAccess.item;

        string niceName = GH_Convert.ToVariableName(param.NickName);
        param.Name = $"Variable {niceName}";
        param.Description = "Expression variable";
      }
    }
    #endregion
    /// <summary>
    /// Only nickname changes on inputs matter, because those are the names BeforeSolveInstance
    /// validates and caches.
    /// </summary>
    private void ParamNameChanged(object sender, GH_ParamServerEventArgs e)
    {
      //Ignore output parameters and events other than nickname changes.
      if (e.ParameterSide == GH_ParameterSide.Output ||
          e.OriginalArguments.Type != GH_ObjectEventType.NickName)
        return;

      //Force recompute to ensure that code has been revalidated.
      ExpireSolution(true);
    }

  }
}
