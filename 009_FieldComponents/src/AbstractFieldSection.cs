using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace FieldComponents
{
  /// <summary>
  /// Missing from the repo; written from its callers (FieldDirectionSection, FieldUpDownSection,
  /// FieldArrowSection): a section rectangle through a field, sampled as a grid mesh whose vertex
  /// colours the derived class fills, and previewed. The inputs are those FieldArrowSection takes
  /// (field, section, sample count); category and exposure as FieldArrowSection's.
  /// </summary>
  public abstract class AbstractFieldSection : GH_Component
  {
    protected AbstractFieldSection(string name, string nickname, string description)
      : base(name, nickname, description, "Vector", "Field")
    {
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.quarternary | GH_Exposure.obscure; }
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddFieldParameter("Field", "F", "Field to evaluate", GH_ParamAccess.item);
      pManager.AddRectangleParameter("Section", "S", "Rectangle describing section", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Samples", "N", "Section sample count indicator", GH_ParamAccess.item, 1000);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
    }

    /// <summary>Fills the colour of every vertex of the section mesh from the field.</summary>
    protected abstract void PopulateMesh(GH_Field field, Mesh mesh, IGH_DataAccess DA);

    Mesh m_mesh;

    protected override void BeforeSolveInstance()
    {
      m_mesh = new Mesh();
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Field field = null;
      if (!DA.GetData(0, ref field))
        return;
      Rectangle3d section = Rectangle3d.Unset;
      if (!DA.GetData(1, ref section))
        return;
      int count = 0;
      if (!DA.GetData(2, ref count))
        return;
      if (count <= 0)
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "A positive count is required");

      int W, H;
      ComputeWH(section, count, out W, out H);
      if (W == 0 || H == 0)
        return;

      // A grid of (W+1) x (H+1) vertices over the rectangle, one quad per cell.
      var mesh = new Mesh();
      for (int j = 0; j <= H; j++)
        for (int i = 0; i <= W; i++)
          mesh.Vertices.Add(section.Plane.PointAt(section.X.ParameterAt((double)i / W), section.Y.ParameterAt((double)j / H)));
      for (int j = 0; j < H; j++)
        for (int i = 0; i < W; i++)
          mesh.Faces.AddFace(j * (W + 1) + i, j * (W + 1) + i + 1, (j + 1) * (W + 1) + i + 1, (j + 1) * (W + 1) + i);
      for (int i = 0; i < mesh.Vertices.Count; i++)
        mesh.VertexColors.Add(System.Drawing.Color.Empty);

      PopulateMesh(field, mesh, DA);
      m_mesh.Append(mesh);
    }

    /// <summary>
    /// Splits a rectangle into about count cells of roughly square shape: W columns along its
    /// width, H rows along its height; both zero for a non-positive count or a flat rectangle.
    /// </summary>
    public static void ComputeWH(Rectangle3d section, int count, out int W, out int H)
    {
      W = 0;
      H = 0;
      double w = section.Width, h = section.Height;
      if (count <= 0 || !(w > 0.0) || !(h > 0.0))
        return;
      W = Math.Max(1, (int)Math.Round(Math.Sqrt(count * w / h)));
      H = Math.Max(1, (int)Math.Round((double)count / W));
    }

    public override BoundingBox ClippingBox
    {
      get { return m_mesh == null ? BoundingBox.Empty : m_mesh.GetBoundingBox(true); }
    }

    public override void DrawViewportMeshes(IGH_PreviewArgs args)
    {
      if (m_mesh != null && m_mesh.Vertices.Count > 0)
        args.Display.DrawMeshFalseColors(m_mesh);
    }
  }
}
