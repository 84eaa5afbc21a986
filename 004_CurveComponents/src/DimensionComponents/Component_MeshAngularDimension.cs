/*
 * Builds one angle annotation for each corner of every mesh face whose angle falls within an
 * optional range, adding them to the inherited _dims list. SolveInstance reads and normalises the
 * inputs, then walks each face's corners in cyclic order. Each corner and its two neighbouring
 * vertices go to CreateDim, which filters by angle and shortens the legs before building an
 * AngleDimension.
 */
using System;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;

namespace DimensionComponents
{
  public class Component_MeshAngularDimension : Component_AbstractDimension
  {
    public Component_MeshAngularDimension() :
      base("Angular Dimensions (Mesh)", "AngleDimMesh", "Create angle annotations for all mesh corners.")
    { }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddMeshParameter("Mesh", "M", "Mesh to annotate", GH_ParamAccess.item);
      pManager.AddTextParameter("Text", "T", "Dimension text", GH_ParamAccess.item, "{0:0.0}°");
      pManager.AddNumberParameter("Size", "S", "Dimension size", GH_ParamAccess.item, 1.0);
      pManager.AddNumberParameter("Length Factor", "F", "Radius of dimension as part of edge length.", GH_ParamAccess.item, 0.5);
      pManager.AddAngleParameter("Minimum Angle", "A0", "Threshold angle below which dimensions are not drawn.", GH_ParamAccess.item);
      pManager.AddAngleParameter("Maximum Angle", "A1", "Threshold angle above which dimensions are not drawn.", GH_ParamAccess.item);
      // Both angle limits may stay unconnected; SolveInstance then keeps its defaults of 0 and
      // 360, which pass every corner angle because vector angles never exceed pi radians.
      pManager[4].Optional = true;
      pManager[5].Optional = true;
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{91F3BDE5-26E6-432E-A5FE-A2938B2A94F9}"); } }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon { get { return CurveComponents.Properties.Resources.MeshAngleDimensions_24x24; } }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Mesh mesh = null;
      string text = null;
      double size = double.NaN;
      double factor = 0.5;
      double minAngle = 0.0;
      double maxAngle = 360.0;

      if(!DA.GetData(0, ref mesh)) return;
      if(!DA.GetData(1, ref text)) return;
      if(!DA.GetData(2, ref size)) return;
      if(!DA.GetData(3, ref factor)) return;
      // The return values are ignored so that a missing limit keeps its default rather than ending
      // the solve.
      DA.GetData(4, ref minAngle);
      DA.GetData(5, ref maxAngle);

      // Scaling by zero would collapse a dimension leg onto the corner, and a negative factor
      // would flip it to the other side, so 0.5 is used with a warning instead.
      if(factor <= 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Dimension length factor may not be zero or negative");
        factor = 0.5;
      }

      if(mesh == null) return;

      // Angle parameters can be switched to degrees, while CreateDim compares against
      // Vector3d.VectorAngle in radians, so each limit is converted when its parameter asks for
      // it; for example, 90 becomes about 1.571.
      var dA0 = Params.Input[4] as Grasshopper.Kernel.Parameters.Param_Number;
      var dA1 = Params.Input[5] as Grasshopper.Kernel.Parameters.Param_Number;
      if (dA0!=null && dA0.UseDegrees)
        minAngle = RhinoMath.ToRadians(minAngle);
      if (dA1!=null && dA1.UseDegrees)
        maxAngle = RhinoMath.ToRadians(maxAngle);

      // An inverted range admits no angle, so the solve returns before visiting any face.
      if (maxAngle < minAngle)
        return;
      
      
      for(int face_index=0; face_index<mesh.Faces.Count; face_index++)
      {
        var face = mesh.Faces[face_index];
        var a = mesh.Vertices.Point3dAt(face.A);
        var b = mesh.Vertices.Point3dAt(face.B);
        var c = mesh.Vertices.Point3dAt(face.C);
        var d = mesh.Vertices.Point3dAt(face.D);

        IDimension dim = null;
        // Each call passes the corner first, then its two neighbours in face order, e.g. corner a
        // with c and b.
        if(face.IsTriangle)
        {
          dim = CreateDim(a, c, b, factor, size, text, minAngle, maxAngle);
          if(dim!=null) _dims.Add(dim);

          dim = CreateDim(b, a, c, factor, size, text, minAngle, maxAngle);
          if(dim!=null) _dims.Add(dim);

          dim = CreateDim(c, b, a, factor, size, text, minAngle, maxAngle);
          if(dim!=null) _dims.Add(dim);
        }
        else
        {
          // For quads, each of the four corners is paired with its previous and next vertex, so
          // corner a uses d and b.
          dim = CreateDim(a, d, b, factor, size, text, minAngle, maxAngle);
          if(dim!=null) _dims.Add(dim);

          dim = CreateDim(b, a, c, factor, size, text, minAngle, maxAngle);
          if(dim!=null) _dims.Add(dim);

          dim = CreateDim(c, b, d, factor, size, text, minAngle, maxAngle);
          if(dim!=null) _dims.Add(dim);

          dim = CreateDim(d, c, a, factor, size, text, minAngle, maxAngle);
          if(dim!=null) _dims.Add(dim);
        }
      }
    }



    /// <summary>
    /// c is the corner, and a and b are the far ends of its two edges. Returns null for a
    /// degenerate edge or an angle outside the inclusive range from minAngle to maxAngle.
    /// </summary>
    private static AngleDimension CreateDim(Point3d c, Point3d a, Point3d b, double factor, double size, string format, double minAngle, double maxAngle)
    {
      var va = a-c;
      var vb = b-c;
      // A zero-length edge has no direction and gives no defined angle, so that corner is skipped.
      if (va.IsTiny(1E-12) || vb.IsTiny(1E-12))
        return null;
      var angle = Vector3d.VectorAngle(va, vb);
      if (angle < minAngle || angle > maxAngle)
        return null;
      // Scaling about the corner pulls both edge ends toward it. With factor 0.5, c at the origin
      // and a at (4,0,0), a moves to (2,0,0), so each leg becomes half its edge.
      var xform = Transform.Scale(c, factor);
      a.Transform(xform);
      b.Transform(xform);
      return new AngleDimension(c, a, b, format, size, false);
      }
  }



}
