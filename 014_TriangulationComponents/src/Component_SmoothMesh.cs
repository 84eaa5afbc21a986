/*
 * Moves mesh vertices toward the average of their connected vertices over one or more passes, then
 * returns the mesh with recomputed normals. SolveInstance reads the inputs and corrects the
 * iteration count and the displacement limit. Each pass works on a copy of the current positions,
 * so every vertex in a pass sees the positions from the previous pass. AveragePoint supplies the
 * neighbour centroid, and SmoothPoint blends toward it and clamps the total move against the
 * vertex's original position.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace TriangulationComponents
{
  public class Component_SmoothMesh : GH_Component
  {
    public Component_SmoothMesh()
      : base("Smooth Mesh", "MSmooth", "Smooth the vertices of a mesh", "Mesh", "Util")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddMeshParameter("Mesh", "M", "Mesh to smooth", GH_ParamAccess.item);
      pManager.AddNumberParameter("Strength", "S", "Smoothing strength (0.0=none, 1.0=max)", GH_ParamAccess.item, 0.5);
      pManager.AddBooleanParameter("Skip Naked", "N", "Skip naked vertices", GH_ParamAccess.item, true);
      pManager.AddIntegerParameter("Iterations", "I", "Number of successive smoothing steps", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Limit", "L", "Optional maximum displacement per point", GH_ParamAccess.item);

      pManager[4].Optional = true;
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddMeshParameter("Mesh", "M", "Smoothed mesh", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Mesh mesh = null;
      double strength = 0.0;
      bool skipNaked = true;
      int iterations = 1;
      // MaxValue marks an omitted Limit input and is turned into -1 below.
      double limit = double.MaxValue;

      if (DA.GetData<Mesh>(0, ref mesh) && DA.GetData<double>(1, ref strength) && DA.GetData<bool>(2, ref skipNaked) && DA.GetData<int>(3, ref iterations))
      {
        DA.GetData<double>(4, ref limit);

        if (iterations < 1)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Iteration count must be at least 1");
          iterations = 1;
        }

        // A zero or negative limit gets a warning and is disabled. -1 means no clamping, since
        // SmoothPoint only clamps when the limit is above zero.
        if (limit <= 0)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Limit must be omitted or larger than zero");
          limit = -1;
        }

        if (limit == double.MaxValue)
        {
          limit = -1;
        }

        // Indexed by vertex like vertices; true marks a vertex on a naked edge.
        bool[] keepPoints = mesh.GetNakedEdgePointStatus();
        Point3d[] vertices = mesh.Vertices.ToPoint3dArray();
        // Original positions stay fixed across all passes, so the limit bounds the total move
        // rather than the move per pass.
        Point3d[] anchors = (Point3d[])vertices.Clone();

        for (int step = 1; step <= iterations; step++)
        {
          // Writes go to result while averages read from vertices, so the outcome does not depend
          // on the order in which vertices are visited.
          Point3d[] result = (Point3d[])vertices.Clone();
          for (int i = 0; i < vertices.Count(); i++)
          {
            // A naked vertex is held in place only when Skip Naked is true; otherwise every vertex
            // with neighbours is smoothed.
            if (!(skipNaked & keepPoints[i]))
            {
              int[] connected = mesh.Vertices.GetConnectedVertices(i);
              // Vertices with no connected neighbours keep their position, which also keeps
              // AveragePoint from dividing by zero.
              if (connected != null && connected.Length > 0)
              {
                Point3d average = AveragePoint(vertices, connected);
                result[i] = SmoothPoint(vertices[i], average, anchors[i], strength, limit);
              }
            }
          }
          vertices = result;
        }

        for (int i = 0; i < vertices.Count(); i++)
        {
          // The final positions are written back into the mesh object read from the input.
          mesh.Vertices.SetVertex(i, vertices[i]);
        }
        // Normals are recomputed because moving the vertices leaves the old ones out of date.
        mesh.Normals.ComputeNormals();

        DA.SetData(0, mesh);
      }
    }

    private Point3d AveragePoint(Point3d[] vertices, int[] vi)
    {
      Point3d p = Point3d.Origin;
      for (int i = 0; i < vi.Length; i++)
      {
        p += vertices[vi[i]];
      }
      p /= vi.Length;
      return p;
    }

    /// <summary>
    /// Moves location by strength times the gap to target. For example, with location (0,0,0),
    /// target (2,0,0) and strength 0.5 it lands on (1,0,0). With limit 0.4 and the anchor at the
    /// origin, it is then pulled back to (0.4,0,0).
    /// </summary>
    private Point3d SmoothPoint(Point3d location, Point3d target, Point3d anchor, double strength, double limit)
    {
      Vector3d delta = strength * (target - location);
      location += delta;

      if (limit > 0)
      {
        Vector3d length = location - anchor;
        if (length.Length > limit)
        {
          length.Unitize();
          length *= limit;
          location = anchor + length;
        }
      }
      return location;
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.secondary | GH_Exposure.obscure;
      }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{E45AA4A0-E40D-421c-A335-5185DD131836}");
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.MeshSmooth_24x24;
      }
    }
  }
}
