/*
 * Solves a right triangle from whichever angles and edge lengths are supplied, using the shared
 * Trig model with the third angle fixed at a right angle. BeforeSolveInstance records whether each
 * angle input is set to degrees, then SolveInstance reads the five optional inputs, converting
 * those angles to radians and leaving missing values as NaN. Validation messages from the model
 * become errors and stop the solve. Otherwise SolveAll runs and only values the model reports as
 * known are output.
 */
using System;
namespace XformComponents
{
  using Grasshopper.Kernel;
  using Rhino;
  public class RightTriangleTrig : GH_Component
  {
    /// <summary>
    /// Captured in BeforeSolveInstance so SolveInstance knows whether alpha arrives in degrees and
    /// must be converted.
    /// </summary>
    private bool _alphaDegrees;
    private bool _betaDegrees;
    public RightTriangleTrig() : base("Right Trigonometry", "RTrig", "Right triangle trigonometry", "Math", "Trig") { }
    public override void CreateAttributes() { m_attributes = new RightTriangleTrigAttributes(this); }
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.RightTriangleTrigonometry_24x24; } }
    public override GH_Exposure Exposure { get { return GH_Exposure.quarternary | GH_Exposure.obscure; } }
    public override Guid ComponentGuid { get { return new Guid("{E75D4624-8EE2-4067-AC8D-C56BDC901D83}"); } }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddAngleParameter("Alpha", "α", "Optional alpha angle", GH_ParamAccess.item);
      pManager.AddAngleParameter("Beta", "β", "Optional beta angle", GH_ParamAccess.item);
      pManager.AddNumberParameter("P length", "P", "Optional length of P edge", GH_ParamAccess.item);
      pManager.AddNumberParameter("Q length", "Q", "Optional length of Q edge", GH_ParamAccess.item);
      pManager.AddNumberParameter("R length", "R", "Optional length of R edge", GH_ParamAccess.item);
      // Every input is optional, so any subset may be given; missing ones reach the model as NaN.
      for (int i = 0; i < 5; i++)
      {
        pManager[i].MutableNickName = false;
        pManager[i].Optional = true;
      }
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Alpha", "α", "Computed alpha angle", GH_ParamAccess.item);
      pManager.AddNumberParameter("Beta", "β", "Computed beta angle", GH_ParamAccess.item);
      pManager.AddNumberParameter("P length", "P", "Computed length of P edge", GH_ParamAccess.item);
      pManager.AddNumberParameter("Q length", "Q", "Computed length of Q edge", GH_ParamAccess.item);
      pManager.AddNumberParameter("R length", "R", "Computed length of R edge", GH_ParamAccess.item);
      for (int i = 0; i < 5; i++)
      {
        pManager[i].MutableNickName = false;
      }
    }
    protected override void BeforeSolveInstance()
    {
      // Angle inputs are Param_Number instances; their UseDegrees flag is read once per solution,
      // before any SolveInstance iteration.
      Grasshopper.Kernel.Parameters.Param_Number p0 = (Grasshopper.Kernel.Parameters.Param_Number)Params.Input[0];
      Grasshopper.Kernel.Parameters.Param_Number p1 = (Grasshopper.Kernel.Parameters.Param_Number)Params.Input[1];
      _alphaDegrees = p0.UseDegrees;
      _betaDegrees = p1.UseDegrees;
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var alpha = double.NaN;
      // GetData returns false when nothing is supplied, so a missing angle stays NaN and is never
      // passed to ToRadians.
      if (DA.GetData(0, ref alpha) && _alphaDegrees) alpha = RhinoMath.ToRadians(alpha);
      var beta = double.NaN;
      if (DA.GetData(1, ref beta) && _betaDegrees) beta = RhinoMath.ToRadians(beta);
      var p = double.NaN;
      DA.GetData(2, ref p);
      var q = double.NaN;
      DA.GetData(3, ref q);
      var r = double.NaN;
      DA.GetData(4, ref r);
      // Gamma is fixed at π/2. Q fills the model's first edge slot and P the second, which is why
      // EdgeA later goes to the Q output (index 3) and EdgeB to the P output (index 2).
      var model = new Trig(alpha, beta, Math.PI / 2.0, q, p, r);
      var messages = model.Validate();
      if (messages.Length > 0)
      {
        foreach (var message in messages)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, message);
        }
        return;
      }
      model.SolveAll();
      // Outputs whose Is flag is false are left empty rather than set to NaN.
      if (model.IsAlpha) DA.SetData(0, model.Alpha);
      if (model.IsBeta) DA.SetData(1, model.Beta);
      if (model.IsEdgeA) DA.SetData(3, model.EdgeA);
      if (model.IsEdgeB) DA.SetData(2, model.EdgeB);
      if (model.IsEdgeC) DA.SetData(4, model.EdgeC);
    }
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // After loading, labels are copied from a freshly built instance, so saved files show the
      // current names, nicknames and descriptions instead of the stored ones.
      var result = base.Read(reader);
      var compo = new RightTriangleTrig();
      for (int i = 0; i < Params.Input.Count; i++)
      {
        Params.Input[i].Name = compo.Params.Input[i].Name;
        Params.Input[i].NickName = compo.Params.Input[i].NickName;
        Params.Input[i].Description = compo.Params.Input[i].Description;
        Params.Input[i].Optional = true;
        Params.Input[i].MutableNickName = false;
      }
      for (int i = 0; i < Params.Output.Count; i++)
      {
        Params.Output[i].Name = compo.Params.Output[i].Name;
        Params.Output[i].NickName = compo.Params.Output[i].NickName;
        Params.Output[i].Description = compo.Params.Output[i].Description;
      }
      return result;
    }
  }
}
