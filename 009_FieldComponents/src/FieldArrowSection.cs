using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using GH_IO.Serialization;
using Grasshopper.GUI.Canvas.Interaction;

using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.UI;

namespace FieldComponents
{
  /// <summary>
  /// Component to evaluate the field as arrows along a section.
  /// </summary>
  public class FieldArrowSection : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="FieldArrowSection"/> class.
    /// </summary>
    public FieldArrowSection()
      : base("Tensor Display", "FTensor", "Display the tensor vectors of a field section", "Vector", "Field")
    { }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddFieldParameter("Field", "F", "Field to evaluate", GH_ParamAccess.item);
      pManager.AddRectangleParameter("Section", "S", "Rectangle describing section", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Samples", "N", "Section sample count indicator", GH_ParamAccess.item, 1000);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
    }

    /// <summary>
    /// Gets the icon for this component
    /// </summary>
    /// <value>Icon for this component</value>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return FieldComponents.Properties.Resources.FieldArrowSection_24x24;
      }
    }

    /// <summary>
    /// Gets the exposure of this component.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.quarternary | GH_Exposure.obscure; }
    }


    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    /// <value>Guid identifier for this component</value>
    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{08619B6D-F9C4-4cb2-ADCD-90959F08DC0D}");
      }
    }

    List<Line> m_arrows;
    BoundingBox m_arrowBox;

    protected override void BeforeSolveInstance()
    {
      base.BeforeSolveInstance();
      m_arrows = new List<Line>();
      m_arrowBox = BoundingBox.Empty;
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Arrows are reset before each solution (BeforeSolveInstance), then accumulate across its
      // iterations, so every section in a list is drawn together.
      GH_Field field = null;
      if (!DA.GetData(0, ref field))
        return;

      Rectangle3d section = Rectangle3d.Unset;
      if (!DA.GetData(1, ref section))
        return;

      int count = 0;
      if (!DA.GetData(2, ref count))
        return;

      // A non-positive count only adds an error; sampling then relies on ComputeWH yielding zero
      // cells to stop.
      if (count <= 0)
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "A positive count is required");


      int W, H;
      AbstractFieldSection.ComputeWH(section, count, out W, out H);

      if (W == 0 || H == 0)
        return;

      // Cells are laid out in normalized parameters so the grid always spans the whole rectangle,
      // whatever its size.
      double dw = 1.0 / W;
      double dh = 1.0 / H;

      for (int i = 0; i < W; i++)
      {
        var u0 = section.X.ParameterAt(i * dw);
        var u1 = section.X.ParameterAt((i + 1) * dw);
        for (int j = 0; j < H; j++)
        {
          var v0 = section.Y.ParameterAt(j * dh);
          var v1 = section.Y.ParameterAt((j + 1) * dh);

          var cell = new Rectangle3d(section.Plane, new Interval(u0, u1), new Interval(v0, v1));
          var line = SampleLine(field, cell);
          // Degenerate cells and invalid or zero tensors come back as Line.Unset and are skipped,
          // so they neither draw nor grow the clipping box.
          if (line.IsValid)
          {
            m_arrows.Add(line);
            m_arrowBox.Union(line.BoundingBox);
          }
        }
      }
    }

    Line SampleLine(GH_Field field, Rectangle3d cell)
    {
      var Pc = cell.Center;
      // Half-length is 45% of the smaller cell side, so the full arrow spans 90% of that side and
      // neighbouring arrows do not touch; for a 2 by 4 cell the arrow is 1.8 long.
      double scale = 0.45 * Math.Min(Math.Abs(cell.Width), Math.Abs(cell.Height));
      if (scale <= 0.0)
        return Line.Unset;

      Vector3d tensor = Vector3d.Zero;

      tensor = field.TensorAt(Pc);

      if (!tensor.IsValid)
        return Line.Unset;
      if (tensor.IsZero)
        return Line.Unset;

      tensor.Unitize();
      tensor *= scale;
      // The arrow is centred on the cell centre and extends equally both ways along the unit
      // direction.
      return new Line(Pc - tensor, Pc + tensor);
    }

    /// <summary>
    /// Gets the bounding box for the clipping region.
    /// </summary>
    public override BoundingBox ClippingBox
    {
      get
      {
        var box = base.ClippingBox;
        // The arrow box has to be included or the viewport could clip arrows lying outside the
        // base component's preview geometry.
        box.Union(m_arrowBox);
        return box;
      }
    }

    /// <summary>
    /// Draws the viewport wires.
    /// </summary>
    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
      base.DrawViewportWires(args);
      if (m_arrows != null)
      {
        var color = (Attributes.Selected) ? args.WireColour_Selected : args.WireColour;
        foreach (var line in m_arrows)
          args.Display.DrawLineArrow(line, color, 2, line.Length * 0.25);
      }
    }
  }
}
