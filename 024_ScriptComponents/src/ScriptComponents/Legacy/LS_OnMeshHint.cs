/*
 * Type hint that converts any input Grasshopper can turn into a Rhino Mesh into the legacy OnMesh
 * form through Rhino's interop layer, and reports success through Cast's return value.
 */
using System;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

namespace ScriptComponents.Legacy
{
  public class LS_OnMeshHint : IGH_TypeHint
  {
    public string TypeName
    {
      get { return "OnMesh"; }
    }

    public Guid HintID
    {
        get { return new Guid("{A8D257BE-E688-44bb-A8E1-4567D845BFDA}"); }
    }

    public bool Cast(object data, out object target)
    {
      Mesh m = null;
      if (Grasshopper.Kernel.GH_Convert.ToMesh(data, ref m, Grasshopper.Kernel.GH_Conversion.Both))
      {
        target = Rhino.Runtime.Interop.ToOnMesh(m);
        return true;
      }

      // When conversion fails, target is set to null and false is returned.
      target = null;
      return false;
    }
  }
}
