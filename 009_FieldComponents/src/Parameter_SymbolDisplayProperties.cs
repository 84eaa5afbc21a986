/*
 * Defines the Grasshopper parameter type that carries SymbolDisplay values, such as the output of
 * the simple symbol component. It adds no storage of its own: the base persistent parameter
 * handles data, while the overrides below supply an icon, ID, hidden exposure and default
 * instance. They also turn off interactive value picking.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;

namespace FieldComponents
{
  public class Parameter_SymbolDisplayProperties : GH_PersistentParam<SymbolDisplay>
  {
    /// <summary>
    /// Initializes a new instance of the Parameter_SymbolDisplayProperties class.
    /// </summary>
    public Parameter_SymbolDisplayProperties()
      : base("Symbol Display", "SymDis", "Symbol display properties", "Params", "Primitive")
    {
    }

    /// <summary>
    /// Initializes a new instance of the Parameter_SymbolDisplayProperties class.
    /// </summary>
    public Parameter_SymbolDisplayProperties(GH_InstanceDescription nTag)
      : base(nTag)
    {
    }

    /// <summary>
    /// Initializes a new instance of the Parameter_SymbolDisplayProperties class.
    /// </summary>
    public Parameter_SymbolDisplayProperties(string name, string nickname, string description, string category, string subcategory)
      : base(name, nickname, description, category, subcategory)
    {
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.Param_SymbolDisplay_24x24;
      }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{2BCD153C-C964-4199-B8E4-4A19DFD34967}");
      }
    }

    /// <summary>
    /// Hidden exposure keeps this parameter off the toolbar panels.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.hidden;
      }
    }

    /// <summary>
    /// New values start as the default SymbolDisplay: Pin style, radius 20 and hole 10.
    /// </summary>
    protected override SymbolDisplay InstantiateT()
    {
      return new SymbolDisplay();
    }

    /// <summary>
    /// Both prompts return cancel, so values must arrive through wires or persistent data rather
    /// than viewport picking.
    /// </summary>
    protected override GH_GetterResult Prompt_Singular(ref SymbolDisplay value)
    {
      return GH_GetterResult.cancel;
    }

    protected override GH_GetterResult Prompt_Plural(ref List<SymbolDisplay> values)
    {
      return GH_GetterResult.cancel;
    }

    /// <summary>
    /// Returning null leaves out the custom multiple-value menu entry.
    /// </summary>
    protected override System.Windows.Forms.ToolStripMenuItem Menu_CustomMultiValueItem()
    {
      return null;
    }
  }
}
