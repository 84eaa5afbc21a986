// Stand-in for the node editor's component base: registers its parameters when made, and solves as the editor
// does: collects each input (persistent data when nothing else feeds it), warns on required inputs without
// data, then runs SolveInstance once per iteration and keeps the runtime messages raised.
using System;
using System.Linq;
using Rhino;

namespace Grasshopper.Kernel
{
  public abstract partial class GH_Component : GH_ActiveObject, IGH_Component
  {
    protected GH_Component(string name, string nickname, string description, string category, string subCategory)
      : base(name, nickname, description, category, subCategory)
    {
      RegisterInputParams(new GH_InputParamManager(this));
      RegisterOutputParams(new GH_OutputParamManager(this));
      CreateAttributes();
    }

    public override void CreateAttributes() => m_attributes = new Attributes.GH_ComponentAttributes(this);

    public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();

    protected abstract void RegisterInputParams(GH_InputParamManager pManager);

    protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);

    protected abstract void SolveInstance(IGH_DataAccess DA);

    protected virtual void BeforeSolveInstance() { }

    /// <summary>The box of what the component previews; the stand-in previews nothing.</summary>
    public virtual Rhino.Geometry.BoundingBox ClippingBox => Rhino.Geometry.BoundingBox.Empty;

    /// <summary>Draws the component's preview; the stand-in draws no viewports, so nothing calls it.</summary>
    public virtual void DrawViewportWires(IGH_PreviewArgs args) { }

    public virtual void DrawViewportMeshes(IGH_PreviewArgs args) { }

    protected virtual void AfterSolveInstance() { }

    /// <summary>Drops the outputs' data before a solution.</summary>
    public virtual void ClearData()
    {
      foreach (var output in Params.Output)
        output.ClearData();
    }

    /// <summary>Bakes the component's own geometry; the stand-in's components keep none of their own to bake.</summary>
    public virtual void BakeGeometry(RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, System.Collections.Generic.List<Guid> obj_ids) { }

    /// <summary>Tells the listeners, drops the outputs; solves again on the inputs it has when recompute is set.</summary>
    public override void ExpireSolution(bool recompute)
    {
      base.ExpireSolution(recompute);
      if (recompute)
        ComputeData();
      else
        foreach (var output in Params.Output)
          output.ClearData();
    }

    /// <summary>The active document's absolute tolerance.</summary>
    public static double DocumentTolerance() => RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? 0.01;

    public static double DocumentAngleTolerance() => RhinoDoc.ActiveDoc?.ModelAngleToleranceRadians ?? Math.PI / 180;

    /// <summary>Puts an init code (text typed on the canvas) into an input's persistent data, cast by that input.</summary>
    protected bool AssignInitCodeToInputParameter(int index, string code)
    {
      if (index >= 0 && index < Params.Input.Count && Params.Input[index] is IGH_PersistentParam param)
        return param.SetPersistentData(code);
      return false;
    }

    /// <summary>The line shown under the component.</summary>
    public string Message { get; set; }

    protected virtual string HelpDescription => Description;

    protected virtual void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu) { }

    public override bool AppendMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
      Menu_AppendObjectName(menu);
      AppendAdditionalComponentMenuItems(menu);
      return true;
    }

    public void ComputeData()
    {
      ClearRuntimeMessages();
      ClearData();
      var missing = false;
      foreach (var input in Params.Input)
      {
        input.CollectData();
        if (!input.Optional && input.VolatileDataCount == 0)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {input.NickName} failed to collect data");
          missing = true;
        }
      }
      if (missing)
        return;
      try
      {
        BeforeSolveInstance();
        SolveAllIterations();
        AfterSolveInstance();
      }
      catch (Exception e)
      {
        var inner = e is AggregateException a ? a.Flatten().InnerExceptions.First() : e;
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Solution exception:{inner.Message}");
      }
    }

    /// <summary>One pass of SolveInstance over all iterations of the input data.</summary>
    internal virtual void SolveAllIterations() => new GH_StructureIterator(this).Run(SolveInstance);
  }
}
