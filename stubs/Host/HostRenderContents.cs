// The host's render content tables as its content editors' lists show them (the editors are the plug-ins' panels):
// "RenderContents" lists the document's materials, environments and textures with their fields (and tags); New adds a content of a
// type a plug-in registered (by type name or class name; Enter lists the types) or of one of the host's own types (the
// names of ContentUuids' type ids: PlasterMaterial, WoodTexture, BasicEnvironment, ...), Set types values into a content's fields
// (name=value, Enter ends), Get reads one parameter of a content through the content's own code, Import hands a file to
// the serializer a plug-in registered for its extension and adds the contents it reads.
using System;
using System.Globalization;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Render;

namespace Host
{
  public class RenderContentsCommand : Command
  {
    public override string EnglishName => "RenderContents";

    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var action = RhinoApp.ReadAnswer("Render contents ( List New Set Get Import )");
      if (action == null || action.Trim().Equals("Cancel", StringComparison.OrdinalIgnoreCase))
        return Result.Cancel;
      switch (action.Trim().ToLowerInvariant())
      {
        case "":
        case "list":
          foreach (var content in Contents(doc))
          {
            RhinoApp.WriteLine($"{Kind(content)} \"{content.DisplayName}\" ({content.TypeName})");
            foreach (var field in content.Fields)
              RhinoApp.WriteLine($"  {field.Name} = {Format(content.GetParameter(field.Name))}");
            if (!string.IsNullOrEmpty(content.Tags))
              RhinoApp.WriteLine($"  tags: {content.Tags}");
            for (var child = content.FirstChild; child != null; child = child.NextSibling)
              RhinoApp.WriteLine($"  [{child.ChildSlotName}{(content.ChildSlotOn(child.ChildSlotName) ? "" : ", off")}] {child.TypeName}{(string.IsNullOrEmpty(child.Filename) ? "" : " " + System.IO.Path.GetFileName(child.Filename))}");
          }
          return Result.Success;
        case "new":
          return New(doc);
        case "set":
          return Set(doc);
        case "import":
          return Import(doc);
        case "get":
          {
            var content = Find(doc);
            if (content == null)
              return Result.Failure;
            var name = RhinoApp.ReadAnswer("Parameter name")?.Trim() ?? "";
            var value = content.GetParameter(name);
            RhinoApp.WriteLine(value == null ? $"\"{content.DisplayName}\" has no parameter \"{name}\"." : $"{name} = {Format(value)}");
            return value == null ? Result.Failure : Result.Success;
          }
        default:
          RhinoApp.WriteLine($"Unknown option \"{action.Trim()}\".");
          return Result.Failure;
      }
    }

    static string Kind(RenderContent content) =>
      content is RenderMaterial ? "Material" : content is RenderEnvironment ? "Environment" : content is RenderTexture ? "Texture" : "Content";

    static RenderContent[] Contents(RhinoDoc doc) =>
      doc.RenderMaterials.Concat<RenderContent>(doc.RenderEnvironments).Concat(doc.RenderTextures).ToArray();

    static Result New(RhinoDoc doc)
    {
      var answer = RhinoApp.ReadAnswer("Content type (Enter lists the registered types)");
      if (answer == null)
        return Result.Cancel;
      var typeName = answer.Trim().Trim('"');
      var types = RenderContent.Registered.Where(t => !(Attribute.GetCustomAttribute(t, typeof(CustomRenderContentAttribute)) is CustomRenderContentAttribute a && a.IsPrivate)).Select(t => (Type: t, Name: RenderContent.NewRenderContent(t.GUID, t).TypeName)).ToList();
      if (typeName.Length == 0)
      {
        foreach (var type in types)
          RhinoApp.WriteLine($"  {type.Name} ({type.Type.Name})");
        return Result.Success;
      }
      var match = types.FirstOrDefault(t => t.Name.Equals(typeName, StringComparison.OrdinalIgnoreCase) || t.Type.Name.Equals(typeName, StringComparison.OrdinalIgnoreCase));
      // The host's own types (ContentUuids' ...Type ids: PlasterMaterial, WoodTexture, BasicEnvironment, ...).
      var builtIn = typeof(ContentUuids).GetFields().FirstOrDefault(f => f.Name.EndsWith("Type") && f.Name.Equals(typeName + "Type", StringComparison.OrdinalIgnoreCase));
      if (match.Type == null && builtIn == null)
      {
        RhinoApp.WriteLine($"No render content type \"{typeName}\".");
        return Result.Failure;
      }
      var content = match.Type != null ? RenderContent.Create(doc, match.Type.GUID) : RenderContent.Create(doc, (Guid)builtIn.GetValue(null));
      var name = RhinoApp.ReadAnswer("Name")?.Trim().Trim('"');
      if (!string.IsNullOrEmpty(name))
        content.Name = name;
      RhinoApp.WriteLine($"Added {Kind(content)} \"{content.DisplayName}\" ({content.TypeName}).");
      return Result.Success;
    }

    static Result Import(RhinoDoc doc)
    {
      var file = RhinoApp.ReadAnswer("File name")?.Trim().Trim('"') ?? "";
      var extension = System.IO.Path.GetExtension(file).TrimStart('.');
      var serializer = RenderContentSerializer.Registered.FirstOrDefault(r => r.FileExtension.Equals(extension, StringComparison.OrdinalIgnoreCase));
      if (serializer == null || !System.IO.File.Exists(file))
      {
        RhinoApp.WriteLine(serializer == null ? $"No render content reader for \"{extension}\" files." : $"File not found: {file}");
        return Result.Failure;
      }
      serializer.Reported.Clear();
      var read = serializer.CanLoadMultiple() ? serializer.LoadMultiple(doc, new[] { file }, serializer.ContentKind, LoadMultipleFlags.None) : serializer.Read(file) is RenderContent one && Report(serializer, one, file);
      foreach (var (content, _, _) in serializer.Reported.Where(r => !r.Deferred))
      {
        doc.ContentTable(content).Add(content);
        RhinoApp.WriteLine($"Added {Kind(content)} \"{content.DisplayName}\" ({content.TypeName}).");
      }
      if (!read)
        RhinoApp.WriteLine($"{serializer.EnglishDescription}: {System.IO.Path.GetFileName(file)} was not read.");
      return read ? Result.Success : Result.Failure;
    }

    static bool Report(RenderContentSerializer serializer, RenderContent content, string file)
    {
      serializer.ReportContentAndFile(content, file, 0);
      return true;
    }

    static RenderContent Find(RhinoDoc doc)
    {
      var name = RhinoApp.ReadAnswer("Content name")?.Trim().Trim('"') ?? "";
      var content = Contents(doc).FirstOrDefault(c => c.DisplayName == name);
      if (content == null)
        RhinoApp.WriteLine($"No render content \"{name}\".");
      return content;
    }

    static Result Set(RhinoDoc doc)
    {
      var content = Find(doc);
      if (content == null)
        return Result.Failure;
      var result = Result.Success;
      for (var line = RhinoApp.ReadAnswer("Field=value (Enter ends)"); !string.IsNullOrWhiteSpace(line); line = RhinoApp.ReadAnswer("Field=value (Enter ends)"))
      {
        var at = line.IndexOf('=');
        var key = at < 0 ? line.Trim() : line.Substring(0, at).Trim();
        var field = content.Fields.GetField(key);
        object value = null;
        if (field == null || at < 0 || (value = Read(line.Substring(at + 1).Trim(), field.ValueAsObject())) == null)
        {
          RhinoApp.WriteLine(field == null ? $"\"{content.DisplayName}\" has no field \"{key}\"." : $"Not a value for {key}: {line.Substring(at + 1).Trim()}");
          result = Result.Failure;
          continue;
        }
        content.SetParameter(key, value);
        RhinoApp.WriteLine($"{key} = {Format(content.GetParameter(key))}");
      }
      return result;
    }

    /// <summary>Text read as a value of the field's own type; null when it is none.</summary>
    static object Read(string text, object current)
    {
      switch (current)
      {
        case double _:
          return double.TryParse(text, NumberStyles.Float, Invariant, out var number) ? (object)number : null;
        case int _:
          return int.TryParse(text, NumberStyles.Integer, Invariant, out var integer) ? (object)integer : null;
        case bool _:
          return bool.TryParse(text, out var flag) ? (object)flag : null;
        case Color4f _:
          var parts = text.Split(',').Select(p => float.TryParse(p, NumberStyles.Float, Invariant, out var f) ? f : float.NaN).ToArray();
          return (parts.Length == 3 || parts.Length == 4) && !parts.Any(float.IsNaN) ? (object)new Color4f(parts[0], parts[1], parts[2], parts.Length == 4 ? parts[3] : 1f) : null;
        default:
          return text;
      }
    }

    static string Format(object value)
    {
      switch (value)
      {
        case null:
          return "";
        case Color4f c:
          return string.Join(",", new[] { c.R, c.G, c.B, c.A }.Select(f => f.ToString("0.###", Invariant)));
        case IFormattable f:
          return f.ToString(null, Invariant);
        default:
          return value.ToString();
      }
    }
  }

  /// <summary>
  /// The host's command that the material page scripts ("_RenderAssignMaterialToObjects _Pause &lt;id&gt;"): the document
  /// material of that id (or name) becomes the selected objects' own material (picked when none is selected); only
  /// objects that carry a material take it.
  /// </summary>
  public class RenderAssignMaterialToObjectsCommand : Command
  {
    public override string EnglishName => "RenderAssignMaterialToObjects";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // "_Pause" lets the user pick the objects (below, where none is selected) before the material is read.
      if (RhinoApp.Pending.Count > 0 && RhinoApp.IsScriptWord(RhinoApp.Pending.Peek(), "Pause"))
        RhinoApp.Pending.Dequeue();
      var answer = RhinoApp.ReadAnswer("Material");
      var name = answer?.Trim().Trim('"') ?? "";
      var material = doc.RenderMaterials.OfType<RenderMaterial>().FirstOrDefault(m => Guid.TryParse(name, out var id) ? m.Id == id : m.DisplayName == name);
      if (material == null)
      {
        RhinoApp.WriteLine($"No material \"{name}\".");
        return Result.Failure;
      }
      const ObjectType carriers = ObjectType.Mesh | ObjectType.Surface | ObjectType.Brep | ObjectType.Extrusion | ObjectType.SubD;
      var objects = doc.Objects.GetSelectedObjects(false, false).Where(o => (o.ObjectType & carriers) != 0).ToList();
      if (objects.Count == 0)
      {
        var result = Rhino.Input.RhinoGet.GetMultipleObjects("Select objects to assign the material to", false, carriers, out var picked);
        if (result != Result.Success)
          return result;
        objects = picked.Select(r => r.Object()).Where(o => o != null).ToList();
      }
      foreach (var obj in objects)
      {
        obj.RenderMaterial = material;
        obj.Attributes.MaterialSource = ObjectMaterialSource.MaterialFromObject;
        obj.CommitChanges();
      }
      RhinoApp.WriteLine($"\"{material.DisplayName}\" assigned to {objects.Count} object(s).");
      return Result.Success;
    }
  }
}
