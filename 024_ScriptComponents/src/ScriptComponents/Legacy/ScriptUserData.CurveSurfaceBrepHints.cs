/*
 * Type hints that turn Grasshopper data into OnCurve, OnSurface and OnBrep objects for script
 * inputs. Each Cast first converts the value with GH_Convert, allowing both primary and secondary
 * conversions, then passes the result through Rhino.Runtime.Interop. On failure target is null and
 * Cast returns false.
 */
using System;

using Rhino.Geometry;

using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;

namespace ScriptComponents.Legacy
{
  //The Hints
  public class LS_OnCurveHint : IGH_TypeHint
  {

    public string TypeName => "OnCurve";

    /// <summary>
    /// HintID builds a new Guid on each access, always from the same string, so the hint keeps one
    /// identity.
    /// </summary>
    public Guid HintID => new Guid("{143AE4CE-F8EC-4328-BC48-4C732D8EAC0D}");

    public bool Cast(object data,out object target)
    {
      Curve curve = null;
      // Anything GH_Convert can turn into a curve is accepted; the Interop result becomes the
      // value the script receives.
      if (Grasshopper.Kernel.GH_Convert.ToCurve(data, ref curve, Grasshopper.Kernel.GH_Conversion.Both))
      {
        target = Rhino.Runtime.Interop.ToOnCurve(curve);
        return true;
      }

      target = null;
      return false;
    }
}

  public class LS_OnSurfaceHint : IGH_TypeHint
  {

    public string TypeName => "OnSurface";

    public Guid HintID => new Guid("{75B5E5FF-C790-4836-950B-141AA1E4ED13}");

    public bool Cast(object data, out object target)
    {
        Surface surface = null;
        if (Grasshopper.Kernel.GH_Convert.ToSurface(data, ref surface, Grasshopper.Kernel.GH_Conversion.Both))
        {
            target = Rhino.Runtime.Interop.ToOnSurface(surface);
            return true;
        }

        target = null;
        return false;
    }
  }

  public class LS_OnBrepHint : IGH_TypeHint
  {

    public string TypeName => "OnBrep";

    public Guid HintID => new Guid("{25D42017-6531-48e3-B9DD-A469B7E2A0ED}");

    public bool Cast(object data, out object target)
    {
        Brep brep = null;
        if (Grasshopper.Kernel.GH_Convert.ToBrep(data, ref brep, Grasshopper.Kernel.GH_Conversion.Both))
        {
            target = Rhino.Runtime.Interop.ToOnBrep(brep);
            return true;
        }

        target = null;
        return false;
    }
  }
}
