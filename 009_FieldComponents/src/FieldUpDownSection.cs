using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.GUI.Canvas.Interaction;
using GH_IO.Serialization;

using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI.Gradient;

namespace FieldComponents
{
  /// <summary>
  /// Component to evaluate the perpendicularity factor of a field along a section.
  /// </summary>
  public class FieldUpDownSection : AbstractFieldSection
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="FieldUpDownSection"/> class.
    /// </summary>
    public FieldUpDownSection()
      : base("Perpendicular Display", "FPerp", "Display the perpendicularity of a field through a section")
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
        return FieldComponents.Properties.Resources.FieldPerpendicularSection_24x24;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    /// <value>Guid identifier for this component</value>
    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{BF106E4C-68F4-476f-B05B-9C15FB50E078}");
      }
    }

    /// <summary>
    /// Register all input parameters for this component.
    /// </summary>
    /// <param name="pManager">Parameter manager to register with.</param>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      base.RegisterInputParams(pManager);
      pManager.AddColourParameter
      (
        "Positive Colour", "C+",
        "Colour for positive (straight up) forces",
        GH_ParamAccess.item, System.Drawing.Color.White
      );

      pManager.AddColourParameter
      (
        "Negative Colour", "C-",
        "Colour for negative (straight down) forces",
        GH_ParamAccess.item, System.Drawing.Color.Black
      );
    }
    

    /// <summary>
    /// Paint the contents for a given section.
    /// </summary>
    /// <param name="field">Target field.</param>
    /// <param name="mesh">Target mesh to paint.</param>
    /// <param name="DA">Data access for parameters.</param>
    protected override void PopulateMesh(GH_Field field, Mesh mesh, IGH_DataAccess DA)
    {
      Rectangle3d section = Rectangle3d.Unset;
      // Input 1 is the section rectangle; its plane defines which direction counts as up for this
      // display.
      if (!DA.GetData(1, ref section))
        return;

      System.Drawing.Color up = System.Drawing.Color.White;
      System.Drawing.Color down = System.Drawing.Color.Black;

      // Inputs 3 and 4 follow the base inputs, so their indices depend on the base class
      // registering exactly three parameters first.
      if (!DA.GetData(3, ref up))
        return;
      if (!DA.GetData(4, ref down))
        return;

      // Mapping the section plane onto world XY makes the transformed Z component equal the
      // projection onto the section normal.
      Transform xform = Transform.PlaneToPlane(section.Plane, Plane.WorldXY);

      var gradient = new GH_Gradient();
      // Grips at -1 and +1 span the full range of a unit vector's Z component, so straight down
      // maps to the negative colour and straight up to the positive colour.
      gradient.AddGrip(-1.0, down);
      gradient.AddGrip(1.0, up);

      for (int i = 0; i < mesh.Vertices.Count; i++)
      {
        var Pi = mesh.Vertices.Point3dAt(i);
        var Fi = field.TensorAt(Pi);

        if (!Fi.IsValid)
        {
          // Invalid or zero tensors get the gradient midpoint, the same colour as a force lying
          // flat in the section.
          mesh.VertexColors[i] = gradient.ColourAt(0.0);
          continue;
        }

        if (!Fi.Unitize())
        {
          mesh.VertexColors[i] = gradient.ColourAt(0.0);
          continue;
        }

        // The tensor is unitized before transforming, so Z is the cosine between the force and the
        // section normal, within [-1, 1].
        Fi.Transform(xform);

        mesh.VertexColors[i] = gradient.ColourAt(Fi.Z);
      }
    }
  }
}
