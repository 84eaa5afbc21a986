using System;
using GH_IO.Serialization;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.GUI.Gradient;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace FieldComponents
{
  /// <summary>
  /// Component to evaluate the force direction colours at a section.
  /// </summary>
  public class FieldDirectionSection : AbstractFieldSection
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="FieldDirectionSection"/> class.
    /// </summary>
    public FieldDirectionSection()
      : base("Direction Display", "FDir", "Display the force directions of a field section")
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
        return FieldComponents.Properties.Resources.FieldDirectionSection_24x24;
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
        return new Guid("{5BA20FAB-6D71-48ea-A98F-CB034DB6BBDC}");
      }
    }


    /// <summary>
    /// Paint the contents for a given section.
    /// </summary>
    /// <param name="field">Target field.</param>
    /// <param name="mesh">Target mesh to paint.</param>
    /// <param name="DA">Data access for parameters.</param>
    protected override void PopulateMesh(GH_Field field, Mesh mesh, IGH_DataAccess DA)
    {
      // Each vertex colour is set independently; vertices whose tensor is invalid or has zero
      // length are painted black.
      for (int i = 0; i < mesh.Vertices.Count; i++)
      {
        var Pi = mesh.Vertices.Point3dAt(i);
        var Fi = field.TensorAt(Pi);

        if (!Fi.IsValid)
        {
          mesh.VertexColors[i] = System.Drawing.Color.Black;
          continue;
        }

        if (!Fi.Unitize())
        {
          mesh.VertexColors[i] = System.Drawing.Color.Black;
          continue;
        }

        // Maps each unit component from [-1, 1] onto [0, 254]; for example X = 0.5 gives (1.5 *
        // 127) = 190.5, truncated to 190.
        double r = (Fi.X + 1.0) * 127.0;
        double g = (Fi.Y + 1.0) * 127.0;
        double b = (Fi.Z + 1.0) * 127.0;

        // Clamping keeps the channel inside the 0..255 range that Color.FromArgb accepts even if
        // rounding pushes a component slightly outside [-1, 1].
        int R = Math.Min(Math.Max((int)r, 0), 255);
        int G = Math.Min(Math.Max((int)g, 0), 255);
        int B = Math.Min(Math.Max((int)b, 0), 255);

        mesh.VertexColors[i] = System.Drawing.Color.FromArgb(R, G, B);
      }
    }
  }
}
