/*
 * Hidden benchmark command that times two ways of jittering every vertex of a chosen mesh 100
 * times. One way goes through the managed MeshVertexList, the other through raw pointers obtained
 * from GetUnsafeLock, first with single precision and then with double precision vertices, and
 * each moved copy is added to the document. Each pair of runs reseeds Random with 12, so both
 * methods apply the same sequence of offsets and their timings are comparable. A last pass uses
 * the lock on normals and faces: it jitters the normals, re-unitizes them, reverses the order of
 * the face array in place, and reports whether the edited mesh could be added.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Diagnostics;
using System.Security.Cryptography;

namespace MeshCommands
{
  [System.Runtime.InteropServices.Guid("1968745e-6fd2-447e-8a9d-59daa61c8326")]
  [CommandStyle(Style.Hidden)]
  public partial class TestMeshUnmanagedSpeedCommand : Command
  {
    /// <summary>
    /// Holds the most recently constructed command, set by the constructor and returned by
    /// Instance.
    /// </summary>
    private static TestMeshUnmanagedSpeedCommand g_instance;

    public TestMeshUnmanagedSpeedCommand()
    {
      g_instance = this;
    }

    public static TestMeshUnmanagedSpeedCommand Instance => g_instance;
    public override string EnglishName => "TestNativeMeshSpeed";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Select one mesh to work on
      ObjRef refObject;
      var rc = RhinoGet.GetOneObject("Select mesh", false, ObjectType.Mesh, out refObject);
      if(rc != Result.Success)
        return Result.Cancel;

      var orig_mesh = refObject.Mesh();
      // Two separate duplicates let both methods start from identical vertex positions.
      var mesh_array = orig_mesh.DuplicateMesh();
      var mesh_native = orig_mesh.DuplicateMesh();

      // Move vertices in array
      var random = new Random(12);
      var sw = Stopwatch.StartNew();

      mesh_array.Vertices.UseDoublePrecisionVertices = false;
      {
        var vertices = mesh_array.Vertices;
        // Each of the 100 passes adds one random offset to every vertex.
        for (int i = 0; i < 100; i++)
          CurrentImplementation(mesh_array, random, vertices);
      }

      // The elapsed time is in milliseconds and is divided by 1000 when printed, to give seconds.
      var time_array = sw.ElapsedMilliseconds;

      var id = doc.Objects.Add(mesh_array);
      if (id == System.Guid.Empty)
        RhinoApp.WriteLine("First failed.");

      // Test that we don't managed to get native pointers to "move" (therefore breaking)
      GC.Collect();
      // Waiting for finalizers between the two collections lets objects they release be reclaimed
      // by the second collection.
      GC.WaitForPendingFinalizers();
      GC.Collect();

      // Move vertices in native way
      random = new Random(12);

      mesh_native.Vertices.UseDoublePrecisionVertices = false;
      sw.Restart();
      // The vertex pointer is used only inside this using block. The mesh is added to the document
      // after the block has disposed the lock.
      using (var ulock = mesh_native.GetUnsafeLock(true))
      {
        int verts_count;
        unsafe
        {
          var vertices = ulock.VertexPoint3fArray(out verts_count);
          // With no float vertex array, nothing is moved and the measured time covers only taking
          // the lock.
          if (vertices != null)
          {
            for (int i = 0; i < 100; i++)
              NewImplementation(mesh_native, random, vertices);
          }
        }
      }

      var time_native = sw.ElapsedMilliseconds;

      if (doc.Objects.Add(mesh_native) == System.Guid.Empty)
        RhinoApp.WriteLine("Second failed.");

      RhinoApp.WriteLine("Single precision: array method: {0}s, native pointer method: {1}s.", time_array / 1000.0, time_native / 1000.0);

      // Now do everything again but with a mesh with double precision
      orig_mesh = refObject.Mesh();
      mesh_array = orig_mesh.DuplicateMesh();
      mesh_native = orig_mesh.DuplicateMesh();

      // Move vertices in array
      random = new Random(12);
      sw = Stopwatch.StartNew();

      mesh_array.Vertices.UseDoublePrecisionVertices = true;
      {
        var vertices = mesh_array.Vertices;
        for (int i = 0; i < 100; i++)
          CurrentImplementationDouble(mesh_array, random, vertices);
      }

      time_array = sw.ElapsedMilliseconds;

      id = doc.Objects.Add(mesh_array);
      if (id == System.Guid.Empty)
        RhinoApp.WriteLine("Third failed.");

      // Test that we don't managed to get native pointers to "move" (therefore breaking)
      GC.Collect();
      GC.WaitForPendingFinalizers();
      GC.Collect();

      // Move vertices in native way
      random = new Random(12);

      mesh_native.Vertices.UseDoublePrecisionVertices = true;
      sw.Restart();
      using (var ulock = mesh_native.GetUnsafeLock(true))
      {
        int verts_count;
        unsafe
        {
          // Because double precision vertices were just turned on, the double array is requested
          // here.
          var vertices = ulock.VertexPoint3dArray(out verts_count);
          if (vertices != null)
          {
            for (int i = 0; i < 100; i++)
              NewImplementationDouble(mesh_native, random, vertices);
          }
        }
      }

      time_native = sw.ElapsedMilliseconds;

      if (doc.Objects.Add(mesh_native) == System.Guid.Empty)
        RhinoApp.WriteLine("Fourth failed.");

      RhinoApp.WriteLine("Double precision: array method: {0}s, native pointer method: {1}s.", time_array / 1000.0, time_native / 1000.0);

      // Check other arrays get same treatment

      mesh_native = orig_mesh.DuplicateMesh();

      {
        unsafe
        {
          using (var ulock = mesh_native.GetUnsafeLock(true))
          {
            int count;
            // Random is not reseeded here, so the normal offsets continue the sequence from the
            // double precision runs.
            var normals = ulock.NormalVector3fArray(out count);
            if(normals != null)
            {
              for (int i = 0; i < 100; i++)
                MoveNormals(mesh_native, random, normals);

              // Unitize returns false for a zero-length vector, and such normals are replaced by
              // +X so that every normal ends at unit length.
              for (int i = 0; i < count; i++)
              {
                if (!normals[i].Unitize())
                  normals[i] = new Vector3f(1, 0, 0);
              }
            }

            var faces = ulock.FacesArray(out count);
            // The end pointer is one past the last face, so the whole face list is reversed in
            // order while each face keeps its own vertex order.
            Reverse(faces, faces + count);
          }
        }

        id = doc.Objects.Add(mesh_native);
        if (id == System.Guid.Empty)
        {
          string err;
          mesh_native.IsValidWithLog(out err);
          RhinoApp.WriteLine("Fifth failed: {0}.", err);
        }
        else
          RhinoApp.WriteLine("Fifth OK, id: {0}.", id.ToString());

        RhinoApp.WriteLine("Testing other operations succeeded.");
      }

      return Result.Success;
    }

    /// <summary>
    /// The count is read once before the loop, and each vertex gets a float offset through the
    /// indexer's get and set.
    /// </summary>
    private static void CurrentImplementation(Mesh mesh, Random random, MeshVertexList mvl)
    {
      for (int i=0, count=mvl.Count; i<count; i++)
        mvl[i] += GetNextRandomPoint(random, 0.01f);
    }

    /// <summary>
    /// The pointer must cover at least mesh.Vertices.Count points; the loop walks from pts up to,
    /// but not including, pts plus that count.
    /// </summary>
    private unsafe static void NewImplementation(Mesh mesh, Random random, Point3f* pts)
    {
      var mvl = mesh.Vertices;
      Point3f* end = pts + mvl.Count;
      for (Point3f* pt = pts; pt < end; pt++)
      {
        *pt = *pt + GetNextRandomPoint(random, 0.01f);
      }
    }

    /// <summary>
    /// The number of vectors walked comes from mesh.Normals.Count, so vs must cover that many.
    /// </summary>
    private unsafe static void MoveNormals(Mesh mesh, Random random, Vector3f* vs)
    {
      var normals = mesh.Normals;
      Vector3f* end = vs + normals.Count;
      for (Vector3f* pt = vs; pt < end; pt++)
      {
        *pt = *pt + (Vector3f)GetNextRandomPoint(random, 0.01f);
      }
    }

    /// <summary>
    /// Point3dAt and SetVertex keep the positions in double precision instead of going through the
    /// float indexer.
    /// </summary>
    private static void CurrentImplementationDouble(Mesh mesh, Random random, MeshVertexList mvl)
    {
      for (int i = 0, count = mvl.Count; i < count; i++)
      {
        var p = mvl.Point3dAt(i);
        mvl.SetVertex(i, p + GetNextRandomPointDouble(random, 0.01f));
      }
    }

    /// <summary>
    /// Same walk as the float version, but over Point3d, with the count taken from
    /// mesh.Vertices.Count.
    /// </summary>
    private unsafe static void NewImplementationDouble(Mesh mesh, Random random, Point3d* pts)
    {
      var mvl = mesh.Vertices;
      Point3d* end = pts + mvl.Count;
      for (Point3d* pt = pts; pt < end; pt++)
      {
        *pt = *pt + GetNextRandomPointDouble(random, 0.01f);
      }
    }

    static Point3f GetNextRandomPoint(Random random, float factor)
    {
      // Make sure # returned are centered on 0 (rather than genned in 0-1 range)
      float half = factor * .5f;
      // NextDouble returns values in [0, 1), so with a factor of 0.01 each coordinate falls in
      // [-0.005, 0.005).
      return new Point3f((float)random.NextDouble() * factor - half, (float)random.NextDouble() * factor - half, (float)random.NextDouble() * factor - half);
    }

    static Point3d GetNextRandomPointDouble(Random random, float factor)
    {
      // Make sure # returned are centered on 0 (rather than genned in 0-1 range)
      float half = factor * .5f;
      // The scaling matches the float version, but the result is not narrowed to float, so each
      // coordinate keeps NextDouble's double precision.
      return new Point3d(random.NextDouble() * factor - half, random.NextDouble() * factor - half, random.NextDouble() * factor - half);
    }

    public static void Swap<T>(ref T left, ref T right)
    {
      T temp = left;
      left = right;
      right = temp;
    }

    /// <summary>Reverses the faces from first up to (not including) last.</summary>
    unsafe static void Reverse(MeshFace* first, MeshFace* last)
    {
      // The loop stops when the pointers meet or when last steps down onto first. For 4 faces it
      // swaps 0 with 3 and 1 with 2. For 3 faces it swaps 0 with 2 and leaves 1 in place. For 0
      // faces it does nothing.
      while (first != last && first != --last)
        Swap(ref *first++, ref *last);
    }
  }
}
