// Stand-in for the node editor SDK's script variable parameter: generic data with an optional type hint.
using System.Collections.Generic;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_ScriptVariable : Param_GenericObject
  {
    /// <summary>The hint the script's argument is typed and cast by; null: object.</summary>
    public IGH_TypeHint TypeHint { get; set; }

    /// <summary>The hints the user may pick from.</summary>
    public List<IGH_TypeHint> Hints { get; set; } = new List<IGH_TypeHint>();

    public bool ShowHints { get; set; }

    public bool AllowTreeAccess { get; set; }

    public override System.Guid ComponentGuid => new System.Guid("84FA917C-1ED8-4db3-8BE1-7BDC4A6495A2");
  }
}
