// Stand-in for the host SDK's OBJ reader and writer: `v` and `f` lines into meshes, one mesh per OBJ object or group,
// and meshes out as `o`, `v` and `f` lines (no materials are written).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.FileIO
{
  public static class FileObj
  {
    /// <summary>Writes the meshes, each an OBJ object (mesh1, mesh2, ...) of its vertices and faces (1-based, across the file).</summary>
    public static PlugIns.WriteFileResult Write(string filename, Mesh[] meshes, FileObjWriteOptions options)
    {
      // The options argument is never read here, whereas Rhino's OBJ writer applies the settings
      // in FileObjWriteOptions.
      var lines = new List<string>();
      var offset = 1;
      for (int m = 0; m < meshes.Length; m++)
      {
        lines.Add($"o mesh{m + 1}");
        foreach (var v in meshes[m].Vertices)
          lines.Add(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}", v.X, v.Y, v.Z));
        foreach (var f in meshes[m].Faces)
          lines.Add(f.IsQuad ? $"f {f.A + offset} {f.B + offset} {f.C + offset} {f.D + offset}" : $"f {f.A + offset} {f.B + offset} {f.C + offset}");
        offset += meshes[m].Vertices.Count;
      }
      try
      {
        File.WriteAllLines(filename, lines);
        return PlugIns.WriteFileResult.Success;
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
      {
        return PlugIns.WriteFileResult.Failure;
      }
    }

    public static bool Read(string filename, RhinoDoc doc, FileObjReadOptions options)
    {
      if (doc == null || !File.Exists(filename))
        return false;
      var points = new List<Point3d>();
      var meshes = new List<(string Name, Mesh Mesh, Dictionary<int, int> Map)>();
      string name = null;
      var splitOn = options.UseObjObjects || options.UseObjGroupsAs == FileObjReadOptions.UseObjGsAs.ObjGroupsAsObjects ? "og" : "o";
      foreach (var raw in File.ReadLines(filename))
      {
        var words = raw.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
          continue;
        if (words[0] == "v" && words.Length >= 4)
        {
          double x = Number(words[1]), y = Number(words[2]), z = Number(words[3]);
          points.Add(options.MapYtoZ ? new Point3d(x, -z, y) : new Point3d(x, y, z));
        }
        else if ((words[0] == "o" || words[0] == "g") && !options.MorphTargetOnly && splitOn.Contains(words[0]))
        {
          name = words.Length > 1 ? string.Join(" ", words, 1, words.Length - 1) : null;
          meshes.Add((name, new Mesh(), new Dictionary<int, int>()));
        }
        else if (words[0] == "f" && words.Length >= 4)
        {
          if (meshes.Count == 0)
            meshes.Add((name, new Mesh(), new Dictionary<int, int>()));
          var (_, mesh, map) = meshes[meshes.Count - 1];
          var index = new List<int>();
          for (int i = 1; i < words.Length; i++)
          {
            var n = int.Parse(words[i].Split('/')[0], CultureInfo.InvariantCulture);
            n = n < 0 ? points.Count + n : n - 1;
            if (n < 0 || n >= points.Count)
              return false;
            if (!map.TryGetValue(n, out var local))
              map[n] = local = mesh.Vertices.Add(points[n]);
            index.Add(local);
          }
          // Polygons of more than four corners become a fan of triangles.
          if (index.Count == 4)
            mesh.Faces.AddFace(index[0], index[1], index[2], index[3]);
          else
            for (int i = 1; i + 1 < index.Count; i++)
              mesh.Faces.AddFace(index[0], index[i], index[i + 1]);
        }
      }
      meshes.RemoveAll(m => m.Mesh.Faces.Count == 0);
      if (options.ReverseGroupOrder)
        meshes.Reverse();
      foreach (var (meshName, mesh, _) in meshes)
      {
        // Normals are always recomputed from the faces here, and vn and vt lines are skipped,
        // whereas Rhino's OBJ importer reads vertex normals and texture coordinates from the file.
        mesh.Normals.ComputeNormals();
        doc.Objects.AddMesh(mesh, new ObjectAttributes { Name = meshName });
      }
      return meshes.Count > 0;
    }

    static double Number(string word) => double.Parse(word, CultureInfo.InvariantCulture);
  }
}
