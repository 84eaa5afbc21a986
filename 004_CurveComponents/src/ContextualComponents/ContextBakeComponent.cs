/*
 * Collects geometry on a single list input so that it can be read back through
 * GetContextualGeometry. The component has no outputs and its solve step does nothing, so the
 * input's volatile data is the only place the geometry lives. IsContextBaker always answers true
 * and carries no other logic.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ContextualComponents
{
  [Guid("AE2531B4-BAB2-4BB1-B5BF-F2143D10C132")]
  public sealed class ContextBakeComponent : GH_Component
  {
    public ContextBakeComponent() : base("Context Bake", "Context Bake", "Geometry for baking at the end of the GrasshopperPlayer command.", "Params", "Util") { }
    /// <summary>
    /// Combines two exposure flags, so the component sits in the fifth toolbar group and is hidden
    /// unless obscure objects are shown.
    /// </summary>
    public override GH_Exposure Exposure { get { return GH_Exposure.quinary | GH_Exposure.obscure; } }
    /// <summary>
    /// Reads the identity from the Guid attribute on the class, so changing that attribute changes
    /// the component's identity.
    /// </summary>
    public override Guid ComponentGuid { get { return GetType().GUID; } }
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get
      {
        Bitmap tmpl = Instances.BakeIcon24;
        // Takes the stock bake icon and passes it through the shared helper, so this icon matches
        // the contextual parameters.
        return ContextualParameter<GH_Boolean>.ContextualiseIcon(tmpl);
      }
    }
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      return base.Write(writer);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      return base.Read(reader);
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddGenericParameter("Geometry", string.Empty, "Geometry to collect for baking", GH_ParamAccess.list);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
    }

    /// <summary>
    /// Lazily flattens every branch of the Geometry input, with null items skipped. Nothing is read
    /// until the caller enumerates, so the result reflects the data at that moment.
    /// </summary>
    public IEnumerable<IGH_Goo> GetContextualGeometry()
    {
      var G = Params.Input[0].VolatileData;
      if (G is null)
      {
        yield break;
      }
      foreach (var goo in G.AllData(true))
        yield return goo;
    }

    public bool IsContextBaker()
    {
      return true;
    }

    /// <summary>
    /// Left empty because the geometry is only read from the input through GetContextualGeometry.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess access)
    {
    }
  }
}
