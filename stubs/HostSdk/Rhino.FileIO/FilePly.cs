// Stand-in for the host SDK's PLY writer: the document's meshes as one PLY mesh, ASCII or binary (little endian).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace Rhino.FileIO
{
  public static class FilePly
  {
    public static WriteFileResult Write(string filename, RhinoDoc doc, FilePlyWriteOptions options)
    {
      var mesh = new Mesh();
      // Only objects whose geometry is already a mesh are joined and written here, and
      // ExportMaterial is never read; Rhino's PLY exporter also meshes surfaces and breps.
      foreach (var m in doc.Objects.Select(o => o.Geometry).OfType<Mesh>())
        mesh.Append(m);
      if (mesh.Vertices.Count == 0)
        return WriteFileResult.Failure;
      var ascii = options.ExportASCII;
      var doubles = options.ExportDoubles && !ascii;
      var normals = options.ExportNormals && (mesh.Normals.Count == mesh.Vertices.Count || mesh.Normals.ComputeNormals());
      var colors = options.ExportColors && mesh.VertexColors.Count == mesh.Vertices.Count;
      var real = doubles ? "double" : "float";
      var header = new StringBuilder();
      header.Append("ply\n").Append(ascii ? "format ascii 1.0\n" : "format binary_little_endian 1.0\n");
      header.Append($"element vertex {mesh.Vertices.Count}\nproperty {real} x\nproperty {real} y\nproperty {real} z\n");
      if (normals)
        header.Append($"property {real} nx\nproperty {real} ny\nproperty {real} nz\n");
      if (colors)
        header.Append("property uchar red\nproperty uchar green\nproperty uchar blue\n");
      header.Append($"element face {mesh.Faces.Count}\nproperty list uchar int vertex_indices\nend_header\n");
      try
      {
        using (var stream = File.Create(filename))
        using (var writer = new BinaryWriter(stream))
        {
          writer.Write(Encoding.ASCII.GetBytes(header.ToString()));
          for (int i = 0; i < mesh.Vertices.Count; i++)
          {
            var v = mesh.Vertices[i];
            var values = normals ? new double[] { v.X, v.Y, v.Z, mesh.Normals[i].X, mesh.Normals[i].Y, mesh.Normals[i].Z } : new double[] { v.X, v.Y, v.Z };
            var rgb = colors ? new[] { mesh.VertexColors[i].R, mesh.VertexColors[i].G, mesh.VertexColors[i].B } : new byte[0];
            if (ascii)
              writer.Write(Encoding.ASCII.GetBytes(string.Join(" ", values.Select(x => ((float)x).ToString("R", CultureInfo.InvariantCulture)).Concat(rgb.Select(c => c.ToString()))) + "\n"));
            else
            {
              foreach (var x in values)
                if (doubles) writer.Write(x); else writer.Write((float)x);
              writer.Write(rgb);
            }
          }
          foreach (var f in mesh.Faces)
          {
            var corners = f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };
            if (ascii)
              writer.Write(Encoding.ASCII.GetBytes(corners.Length + " " + string.Join(" ", corners) + "\n"));
            else
            {
              writer.Write((byte)corners.Length);
              foreach (var c in corners)
                writer.Write(c);
            }
          }
        }
      }
      catch (IOException) { return WriteFileResult.Failure; }
      catch (UnauthorizedAccessException) { return WriteFileResult.Failure; }
      return WriteFileResult.Success;
    }
  }
}
