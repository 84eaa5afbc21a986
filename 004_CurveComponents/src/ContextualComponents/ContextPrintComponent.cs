/*
 * Collects text wired into its single tree input and exposes it to callers as separate strings or
 * one multiline string, while producing no outputs and doing no work during solving. Both readers
 * go straight to the input's volatile data, so they reflect whatever the last solution left there.
 * IsContextPrinter lets callers identify this component as a print source.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace ContextualComponents
{
  /// <summary>
  /// GH component used for textual printing.
  /// </summary>
  [Guid("73215EC5-0EB5-4F85-9E07-B09C4590CE2B")]
  public sealed class ContextPrintComponent : GH_Component
  {
    public ContextPrintComponent()
      : base("Context Print", "Context Print", "Textual data to print at the end of the GrasshopperPlayer command.", "Params", "Util")
    {
    }

    public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;
    public override Guid ComponentGuid => GetType().GUID;

    protected override Bitmap Internal_Icon_24x24 => CurveComponents.Properties.Resources.PrintContextual_24x24;

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddTextParameter("Text", "Tx", "Text for printing.", GH_ParamAccess.tree);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
    }

    /// <summary>
    /// Lazily yields each item's text; because of yield, the null check runs only when enumeration
    /// starts, not when the method is called.
    /// </summary>
    public IEnumerable<string> GetContextualStrings()
    {
      var data = Params.Input[0].VolatileData;
      if (data is null) yield break;

      // Passing true skips null entries, so flattening a tree with empty slots yields only real
      // items.
      foreach (var goo in data.AllData(true))
      {
        yield return goo.ToString();
      }
    }
    public bool IsContextPrinter()
    {
      return true;
    }
    /// <summary>
    /// Joins all items with a trailing newline after each one, so two items "a" and "b" give
    /// "a\nb\n"; an absent input gives an empty string.
    /// </summary>
    public string GetContextualMultilineString()
    {
      var data = Params.Input[0].VolatileData;
      if (data is null) return String.Empty;

      var output = new System.Text.StringBuilder();
      foreach (var goo in data.AllData(true))
      {
        output.AppendLine(goo.ToString());
      }
      return output.ToString();
    }
   
    protected override void SolveInstance(IGH_DataAccess access)
    {
    }
  }
}
