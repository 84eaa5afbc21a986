/*
 * Solves a general triangle from any supplied combination of its three angles and three edge
 * lengths, and draws a labelled triangle diagram on the component's face. TriangleTrig reads six
 * optional inputs, converts angles given in degrees to radians using flags captured in
 * BeforeSolveInstance, and passes them to the shared Trig model. Validation messages become errors
 * and stop the solve; otherwise SolveAll runs and only known values are output.
 * TriangleTrigAttributes gives the component a fixed-size panel between its inputs and outputs and
 * renders the diagram there, fading it to white as the canvas zooms out.
 */
using System;
namespace XformComponents
{
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using Grasshopper;
  using Grasshopper.GUI;
  using Grasshopper.GUI.Canvas;
  using Grasshopper.Kernel;
  using Grasshopper.Kernel.Attributes;
  using Rhino;

  public class TriangleTrigAttributes : GH_ComponentAttributes
  {
    public TriangleTrigAttributes(TriangleTrig owner) : base(owner) { }
    /// <summary>
    /// Rounds the pivot to whole pixels, then sets a fixed 125 by 100 inner panel; inputs and
    /// outputs are laid out along its sides and the overall bounds grow from it.
    /// </summary>
    protected override void Layout()
    {
      Pivot = GH_Convert.ToPoint(Pivot);
      m_innerBounds = new RectangleF(Pivot.X, Pivot.Y, 125, 100);
      LayoutInputParams(Owner, m_innerBounds);
      LayoutOutputParams(Owner, m_innerBounds);
      Bounds = LayoutBounds(Owner, m_innerBounds);
    }
    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
      // Only the Objects channel gets the custom drawing; other channels, such as wires, use the
      // base renderer.
      if (channel != GH_CanvasChannel.Objects ) 
      {
        base.Render(canvas, graphics, channel);
        return;
      }
      RenderComponentCapsule(canvas, graphics, true, false, false, true, true, true);
      var renderRect = GH_Convert.ToRectangle(m_innerBounds);
      graphics.FillRectangle(Brushes.White, renderRect);
      // ZoomFadeLow drops toward 0 as the canvas zooms out; at 0 the diagram is skipped entirely.
      if (GH_Canvas.ZoomFadeLow > 0)
      {
        var draw = renderRect;
        // Shrinking by 10 on every side leaves a 105 by 80 area for the triangle.
        draw.Inflate(-10, -10);
        // Corner a sits 50 pixels left of the top-right, b 30 pixels above the bottom-left, and c
        // at the bottom-right.
        var a = new Point(draw.Right - 50, draw.Top);
        var b = new Point(draw.Left, draw.Bottom - 30);
        var c = new Point(draw.Right, draw.Bottom);
        // Each edge label sits at the midpoint of the side opposite its corner: midA is the midpoint
        // of b and c, which is the edge opposite a.
        var midA = new Point((b.X + c.X) / 2, (b.Y + c.Y) / 2);
        var midB = new Point((a.X + c.X) / 2, (a.Y + c.Y) / 2);
        var midC = new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2);
        const int radius = 14;
        var discA = new Rectangle(midA, new Size(radius, radius));
        var discB = new Rectangle(midB, new Size(radius, radius));
        var discC = new Rectangle(midC, new Size(radius, radius));
        // A rectangle's top-left starts at the midpoint, so shifting by half the size (7) centres
        // each 14 pixel disc on it.
        discA.Offset(-radius / 2, -radius / 2);
        discB.Offset(-radius / 2, -radius / 2);
        discC.Offset(-radius / 2, -radius / 2);
        // Angle labels are placed just inside their corners.
        var alpha = new Point(a.X - 1, a.Y + 20);
        var beta = new Point(b.X + 20, b.Y - 5);
        var gamma = new Point(c.X - 20, c.Y - 16);
        var acorner = new Rectangle(a.X - 1, a.Y - 1, 2, 2);
        var bcorner = new Rectangle(b.X - 1, b.Y - 1, 2, 2);
        var ccorner = new Rectangle(c.X - 1, c.Y - 1, 2, 2);
        // Inflating the 2 by 2 squares by 12, 14 and 16 gives 26, 30 and 34 pixel squares centred
        // on the corners, which bound the angle arcs.
        acorner.Inflate(12, 12);
        bcorner.Inflate(14, 14);
        ccorner.Inflate(16, 16);
        var bold = new Pen(Color.Black, 3.0f) { LineJoin = LineJoin.Round };
        var points = new Point[] { a, b, c, a };
        graphics.DrawPolygon(bold, points);
        bold.Dispose();
        // DrawArc angles are degrees clockwise from the positive x axis; at a the arc runs from
        // 60° to 140°, roughly the directions of edges a–c and a–b.
        graphics.DrawArc(Pens.Black, acorner, 60, 80);
        graphics.DrawArc(Pens.Black, bcorner, 320, 55);
        graphics.DrawArc(Pens.Black, ccorner, 198, 40);
        graphics.FillEllipse(Brushes.Black, discA);
        graphics.FillEllipse(Brushes.Black, discB);
        graphics.FillEllipse(Brushes.Black, discC);
        // At exactly 100% zoom every label is nudged down one pixel.
        if (canvas.Viewport.Zoom == 1.0f)
        {
          midA.Offset(0, 1);
          midB.Offset(0, 1);
          midC.Offset(0, 1);
          alpha.Offset(0, 1);
          beta.Offset(0, 1);
          gamma.Offset(0, 1);
        }
        // Edge letters are white to show on the black discs; angle letters are black on the white
        // panel.
        GH_GraphicsUtil.RenderCenteredText(graphics, "A", GH_FontServer.ConsoleAdjusted, Color.White, midA);
        GH_GraphicsUtil.RenderCenteredText(graphics, "B", GH_FontServer.ConsoleAdjusted, Color.White, midB);
        GH_GraphicsUtil.RenderCenteredText(graphics, "C", GH_FontServer.ConsoleAdjusted, Color.White, midC);
        GH_GraphicsUtil.RenderCenteredText(graphics, "α", GH_FontServer.ConsoleAdjusted, Color.Black, alpha);
        GH_GraphicsUtil.RenderCenteredText(graphics, "β", GH_FontServer.ConsoleAdjusted, Color.Black, beta);
        GH_GraphicsUtil.RenderCenteredText(graphics, "γ", GH_FontServer.ConsoleAdjusted, Color.Black, gamma);
        GH_GraphicsUtil.ShadowRectangle(graphics, renderRect, 10, 50);
      }
      // The white overlay's alpha is 255 - ZoomFadeLow: at 255 nothing is drawn, at 0 the panel is
      // fully white, and in between the diagram is partly faded.
      if (GH_Canvas.ZoomFadeLow < 255)
      {
        var fade = new SolidBrush(Color.FromArgb(255 - GH_Canvas.ZoomFadeLow, Color.White));
        graphics.FillRectangle(fade, renderRect);
        fade.Dispose();
      }
      graphics.DrawRectangle(Pens.Black, renderRect);
    }
  }

  public class TriangleTrig : GH_Component
  {
    /// <summary>
    /// Set from each angle input's UseDegrees in BeforeSolveInstance and read in SolveInstance.
    /// </summary>
    private bool _alphaDegrees;
    private bool _betaDegrees;
    private bool _gammaDegrees;
    public TriangleTrig() : base("Triangle Trigonometry", "Trig", "Generic triangle trigonometry", "Math", "Trig") { }
    public override void CreateAttributes() { m_attributes = new TriangleTrigAttributes(this); }
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.TriangleTrigonometry_24x24; } }
    public override GH_Exposure Exposure { get { return GH_Exposure.quarternary | GH_Exposure.obscure; } }
    public override Guid ComponentGuid { get { return new Guid("{92AF1A02-9B87-43A0-8C45-0CE1B81555EC}"); } }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddAngleParameter("Alpha", "α", "Optional alpha angle", GH_ParamAccess.item);
      pManager.AddAngleParameter("Beta", "β", "Optional beta angle", GH_ParamAccess.item);
      pManager.AddAngleParameter("Gamma", "γ", "Optional gamma angle", GH_ParamAccess.item);
      pManager.AddNumberParameter("A length", "A", "Optional length of A edge (opposite alpha)", GH_ParamAccess.item);
      pManager.AddNumberParameter("B length", "B", "Optional length of B edge (opposite beta)", GH_ParamAccess.item);
      pManager.AddNumberParameter("C length", "C", "Optional length of C edge (opposite gamma)", GH_ParamAccess.item);
      for (int i = 0; i < 6; i++)
      {
        pManager[i].MutableNickName = false;
        pManager[i].Optional = true;
      }
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Alpha", "α", "Computed alpha angle", GH_ParamAccess.item);
      pManager.AddNumberParameter("Beta", "β", "Computed beta angle", GH_ParamAccess.item);
      pManager.AddNumberParameter("Gamma", "γ", "Computed gamma angle", GH_ParamAccess.item);
      pManager.AddNumberParameter("A length", "A", "Computed length of A edge", GH_ParamAccess.item);
      pManager.AddNumberParameter("B length", "B", "Computed length of B edge", GH_ParamAccess.item);
      pManager.AddNumberParameter("C length", "C", "Computed length of C edge", GH_ParamAccess.item);
      for (int i = 0; i < 6; i++)
      {
        pManager[i].MutableNickName = false;
      }
    }
    protected override void BeforeSolveInstance()
    {
      Grasshopper.Kernel.Parameters.Param_Number p0 = (Grasshopper.Kernel.Parameters.Param_Number)Params.Input[0];
      Grasshopper.Kernel.Parameters.Param_Number p1 = (Grasshopper.Kernel.Parameters.Param_Number)Params.Input[1];
      Grasshopper.Kernel.Parameters.Param_Number p2 = (Grasshopper.Kernel.Parameters.Param_Number)Params.Input[2];
      _alphaDegrees = p0.UseDegrees;
      _betaDegrees = p1.UseDegrees;
      _gammaDegrees = p2.UseDegrees;
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var alpha = double.NaN;
      // GetData returns false for an empty input, so only supplied angles are converted; missing
      // values stay NaN for the model.
      if (DA.GetData(0, ref alpha) && _alphaDegrees) alpha = RhinoMath.ToRadians(alpha);
      var beta = double.NaN;
      if (DA.GetData(1, ref beta) && _betaDegrees) beta = RhinoMath.ToRadians(beta);
      var gamma = double.NaN;
      if (DA.GetData(2, ref gamma) && _gammaDegrees) gamma = RhinoMath.ToRadians(gamma);
      var length1 = double.NaN;
      DA.GetData(3, ref length1);
      var length2 = double.NaN;
      DA.GetData(4, ref length2);
      var length3 = double.NaN;
      DA.GetData(5, ref length3);
      // Edge A is opposite alpha, B opposite beta and C opposite gamma, matching the input order.
      var model = new Trig(alpha, beta, gamma, length1, length2, length3);
      var messages = model.Validate();
      if (messages.Length > 0)
      {
        foreach (var message in messages)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, message);
        }
        return;
      }
      // Outputs whose Is flag is false are left empty.
      model.SolveAll();
      if (model.IsAlpha) DA.SetData(0, model.Alpha);
      if (model.IsBeta) DA.SetData(1, model.Beta);
      if (model.IsGamma) DA.SetData(2, model.Gamma);
      if (model.IsEdgeA) DA.SetData(3, model.EdgeA);
      if (model.IsEdgeB) DA.SetData(4, model.EdgeB);
      if (model.IsEdgeC) DA.SetData(5, model.EdgeC);
    }
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // After loading, labels come from a fresh instance so stored names and descriptions are
      // replaced by the current ones, and inputs are forced optional with fixed nicknames.
      var result = base.Read(reader);
      var compo = new TriangleTrig();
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
        Params.Input[i].MutableNickName = false;
      }
      return result;
    }
  }
}
