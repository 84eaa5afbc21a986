// The host's own document file (".hostdoc"): its blocks, its objects with their ids, attributes and user data, and
// each plug-in's document data, in the SDK stand-in's chunked archive. It keeps points, lines, meshes and block
// instances; objects of other kinds are left out and counted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace Host
{
  static class HostDocument
  {
    internal const string Extension = "hostdoc";
    const uint DocumentTypecode = 0x48445043, PlugInTypecode = 0x48445044, UserDataTypecode = 0x48445045;

    internal static bool Write(RhinoDoc doc, string path)
    {
      var archive = new BinaryArchiveWriter();
      var left = 0;
      archive.BeginWrite3dmChunk(DocumentTypecode, 1, 0);
      var definitions = doc.InstanceDefinitions.ToList();
      archive.WriteInt(definitions.Count);
      foreach (var idef in definitions)
      {
        archive.WriteGuid(idef.Id);
        archive.WriteString(idef.Name);
        archive.WriteString(idef.Description);
        archive.WriteInt((int)idef.UpdateType);
        archive.WriteString(idef.SourceArchive);
        left += WriteObjects(archive, idef.GetObjects());
      }
      left += WriteObjects(archive, doc.Objects.ToArray());
      var options = new FileWriteOptions { RhinoDoc = doc };
      var plugIns = PlugIn.Loaded.Where(p => p.CallShouldWriteDocument(options)).ToList();
      archive.WriteInt(plugIns.Count);
      foreach (var plugIn in plugIns)
      {
        archive.WriteGuid(plugIn.Id);
        archive.BeginWrite3dmChunk(PlugInTypecode, 1, 0);
        plugIn.CallWriteDocument(doc, archive, options);
        archive.EndWrite3dmChunk();
      }
      archive.EndWrite3dmChunk();
      if (archive.WriteErrorOccured)
        return false;
      File.WriteAllBytes(path, archive.ToArray());
      doc.Path = Path.GetFullPath(path);
      doc.Name = Path.GetFileName(path);
      if (left > 0)
        RhinoApp.WriteLine($"{left} object(s) of kinds this file doesn't keep were left out.");
      return true;
    }

    static int WriteObjects(BinaryArchiveWriter archive, RhinoObject[] objects)
    {
      var kept = objects.Where(o => Kind(o.Geometry) != null).ToList();
      archive.WriteInt(kept.Count);
      foreach (var obj in kept)
      {
        archive.WriteGuid(obj.Id);
        archive.WriteString(obj.Attributes.Name);
        archive.WriteInt((int)obj.Attributes.Mode);
        var userData = obj.Attributes.UserData.ToList();
        archive.WriteInt(userData.Count);
        foreach (var data in userData)
        {
          archive.WriteString(data.GetType().FullName);
          archive.BeginWrite3dmChunk(UserDataTypecode, 1, 0);
          data.WriteTo(archive);
          archive.EndWrite3dmChunk();
        }
        var kind = Kind(obj.Geometry);
        archive.WriteString(kind);
        switch (obj.Geometry)
        {
          case Point point:
            archive.WritePoint3d(point.Location);
            break;
          case LineCurve line:
            archive.WritePoint3d(line.Line.From);
            archive.WritePoint3d(line.Line.To);
            break;
          case InstanceReferenceGeometry instance:
            archive.WriteGuid(instance.ParentIdefId);
            archive.WriteTransform(instance.Xform);
            break;
          case Mesh mesh:
            archive.WriteInt(mesh.Vertices.Count);
            foreach (var v in mesh.Vertices)
              archive.WritePoint3d(v);
            archive.WriteInt(mesh.Faces.Count);
            foreach (var f in mesh.Faces)
              foreach (var i in new[] { f.A, f.B, f.C, f.D })
                archive.WriteInt(i);
            break;
        }
      }
      return objects.Length - kept.Count;
    }

    static string Kind(GeometryBase geometry) =>
      geometry is Point ? "Point" : geometry is LineCurve ? "Line" : geometry is InstanceReferenceGeometry ? "Instance" : geometry is Mesh ? "Mesh" : null;

    /// <summary>Reads the file into the document, then hands each plug-in its data; false when the file is no such document.</summary>
    internal static bool Read(RhinoDoc doc, string path, FileReadOptions options)
    {
      var archive = new BinaryArchiveReader(File.ReadAllBytes(path));
      if (!archive.BeginRead3dmChunk(DocumentTypecode, out var major, out _) || major != 1)
        return false;
      var count = archive.ReadInt();
      for (int i = 0; i < count && !archive.ReadErrorOccured; i++)
      {
        var idef = doc.InstanceDefinitions.NewDefinition();
        idef.Id = archive.ReadGuid();
        idef.Name = archive.ReadString();
        idef.Description = archive.ReadString();
        idef.UpdateType = (InstanceDefinitionUpdateType)archive.ReadInt();
        idef.SourceArchive = archive.ReadString();
        var objects = ReadObjects(doc, archive);
        // An import keeps the blocks the document has.
        if (doc.InstanceDefinitions.FindId(idef.Id) == null)
          doc.InstanceDefinitions.AddRead(idef, objects);
      }
      foreach (var obj in ReadObjects(doc, archive))
        doc.Objects.AddRead(obj);
      count = archive.ReadInt();
      for (int i = 0; i < count && !archive.ReadErrorOccured; i++)
      {
        var id = archive.ReadGuid();
        if (!archive.BeginRead3dmChunk(PlugInTypecode, out _, out _))
          return false;
        PlugIn.Loaded.FirstOrDefault(p => p.Id == id)?.CallReadDocument(doc, archive, options);
        archive.EndRead3dmChunk(true);
      }
      archive.EndRead3dmChunk(true);
      if (options.OpenMode)
      {
        doc.Path = Path.GetFullPath(path);
        doc.Name = Path.GetFileName(path);
      }
      return !archive.ReadErrorOccured;
    }

    static List<RhinoObject> ReadObjects(RhinoDoc doc, BinaryArchiveReader archive)
    {
      var objects = new List<RhinoObject>();
      var count = archive.ReadInt();
      for (int i = 0; i < count && !archive.ReadErrorOccured; i++)
      {
        var id = archive.ReadGuid();
        var attributes = new ObjectAttributes { Name = archive.ReadString(), Mode = (ObjectMode)archive.ReadInt() };
        var userDataCount = archive.ReadInt();
        for (int j = 0; j < userDataCount && !archive.ReadErrorOccured; j++)
        {
          var typeName = archive.ReadString();
          var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
          if (!archive.BeginRead3dmChunk(UserDataTypecode, out _, out _))
            break;
          if (type != null && typeof(UserData).IsAssignableFrom(type))
          {
            var data = (UserData)Activator.CreateInstance(type, true);
            if (data.ReadFrom(archive))
              attributes.UserData.Add(data);
          }
          archive.EndRead3dmChunk(true);
        }
        GeometryBase geometry = null;
        switch (archive.ReadString())
        {
          case "Point":
            geometry = new Point(archive.ReadPoint3d());
            break;
          case "Line":
            geometry = new LineCurve(archive.ReadPoint3d(), archive.ReadPoint3d());
            break;
          case "Instance":
            geometry = new InstanceReferenceGeometry(archive.ReadGuid(), archive.ReadTransform());
            break;
          case "Mesh":
            var mesh = new Mesh();
            var vertices = archive.ReadInt();
            for (int v = 0; v < vertices && !archive.ReadErrorOccured; v++)
              mesh.Vertices.Add(archive.ReadPoint3d());
            var faces = archive.ReadInt();
            for (int f = 0; f < faces && !archive.ReadErrorOccured; f++)
              mesh.Faces.AddFace(archive.ReadInt(), archive.ReadInt(), archive.ReadInt(), archive.ReadInt());
            geometry = mesh;
            break;
        }
        if (geometry == null)
          break;
        var obj = Rhino.DocObjects.Tables.ObjectTable.MakeObject(geometry, attributes);
        obj.Id = id;
        obj.Document = doc;
        objects.Add(obj);
      }
      return objects;
    }
  }
}
