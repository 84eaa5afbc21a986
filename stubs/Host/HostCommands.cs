// The host's own few commands: what a user needs to make input, see output and move files through the
// registered file plug-ins.
using System;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace Host
{
  static class HostCommands
  {
    internal static bool ExitRequested;

    /// <summary>The answer to a file name prompt, and its extension (lower case, no dot).</summary>
    internal static string AskFileName(string prompt, out string extension)
    {
      var name = RhinoApp.ReadAnswer(prompt);
      extension = Path.GetExtension(name ?? "").TrimStart('.').ToLowerInvariant();
      return string.IsNullOrEmpty(name) ? null : name;
    }

    internal static Result ReadFile(RhinoDoc doc, RunMode mode, string prompt, bool open)
    {
      var name = AskFileName(prompt, out var extension);
      if (name == null)
        return Result.Cancel;
      if (!HostApp.Importers.TryGetValue(extension, out var importer))
      {
        RhinoApp.WriteLine($"No file type is registered for \".{extension}\".");
        return Result.Failure;
      }
      if (!File.Exists(name))
      {
        RhinoApp.WriteLine($"File not found: {name}");
        return Result.Failure;
      }
      if (open)
        RhinoDoc.ActiveDoc = doc = new RhinoDoc();
      var before = doc.Objects.Count;
      var options = new FileReadOptions { BatchMode = mode == RunMode.Scripted, ImportMode = !open, OpenMode = open };
      if (!importer.PlugIn.Read(name, importer.Index, doc, options))
      {
        RhinoApp.WriteLine($"{importer.Description}: {name} was not read.");
        return Result.Failure;
      }
      RhinoApp.WriteLine($"{importer.Description}: {doc.Objects.Count - before} object(s) read from {name}.");
      return Result.Success;
    }

    internal static Result WriteFile(RhinoDoc doc, RunMode mode, string prompt)
    {
      var name = AskFileName(prompt, out var extension);
      if (name == null)
        return Result.Cancel;
      if (!HostApp.Exporters.TryGetValue(extension, out var exporter))
      {
        RhinoApp.WriteLine($"No file type is registered for \".{extension}\".");
        return Result.Failure;
      }
      var rc = exporter.PlugIn.Write(name, exporter.Index, doc, new FileWriteOptions { SuppressDialogBoxes = mode == RunMode.Scripted });
      RhinoApp.WriteLine($"{exporter.Description}: writing {name}: {rc}.");
      return rc == WriteFileResult.Success ? Result.Success : rc == WriteFileResult.Cancel ? Result.Cancel : Result.Failure;
    }
  }

  public class ImportCommand : Command
  {
    public override string EnglishName => "Import";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode) => HostCommands.ReadFile(doc, mode, "Name of the file to import", false);
  }

  public class OpenCommand : Command
  {
    public override string EnglishName => "Open";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode) => HostCommands.ReadFile(doc, mode, "Name of the file to open", true);
  }

  public class ExportCommand : Command
  {
    public override string EnglishName => "Export";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode) => HostCommands.WriteFile(doc, mode, "Name of the file to export");
  }

  public class SaveAsCommand : Command
  {
    public override string EnglishName => "SaveAs";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode) => HostCommands.WriteFile(doc, mode, "Name of the file to save");
  }

  /// <summary>The Options button of the import or export file dialog, for a file type.</summary>
  public class FileOptionsCommand : Command
  {
    public override string EnglishName => "FileOptions";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var way = RhinoApp.ReadAnswer("Import or Export");
      var extension = (RhinoApp.ReadAnswer("File type (extension)") ?? "").TrimStart('.', '*').ToLowerInvariant();
      if ("import".Equals(way, StringComparison.OrdinalIgnoreCase) && HostApp.Importers.TryGetValue(extension, out var importer))
        importer.PlugIn.OptionsDialog(importer.Description, extension);
      else if ("export".Equals(way, StringComparison.OrdinalIgnoreCase) && HostApp.Exporters.TryGetValue(extension, out var exporter))
        exporter.PlugIn.OptionsDialog(exporter.Description, extension);
      else
      {
        RhinoApp.WriteLine($"No {way} file type is registered for \".{extension}\".");
        return Result.Failure;
      }
      return Result.Success;
    }
  }

  /// <summary>The host's "reset message boxes" option: each plug-in turns its suppressed messages on again.</summary>
  public class ResetMessageBoxesCommand : Command
  {
    public override string EnglishName => "ResetMessageBoxes";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      foreach (var plugIn in PlugIn.Loaded)
        plugIn.ResetMessages();
      return Result.Success;
    }
  }

  public class ListCommand : Command
  {
    public override string EnglishName => "List";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var index = 0;
      foreach (var obj in doc.Objects)
      {
        var text = obj.Geometry is Mesh mesh ? $"{mesh.Vertices.Count} vertices, {mesh.Faces.Count} faces"
          : obj.Geometry is Rhino.Geometry.Point point ? point.Location.ToString()
          : obj.Geometry is Curve curve ? $"{curve.PointAtStart} to {curve.PointAtEnd}" : "";
        RhinoApp.WriteLine($"{index++}: {obj.Geometry.GetType().Name} \"{obj.Attributes.Name}\" {text}");
      }
      RhinoApp.WriteLine($"{doc.Objects.Count} object(s).");
      return Result.Success;
    }
  }

  public class PointCommand : Command
  {
    public override string EnglishName => "Point";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!Point3d.TryParse(RhinoApp.ReadAnswer("Location of point object"), out var point))
        return Result.Cancel;
      doc.Objects.AddPoint(point);
      return Result.Success;
    }
  }

  public class LineCommand : Command
  {
    public override string EnglishName => "Line";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!Point3d.TryParse(RhinoApp.ReadAnswer("Start of line"), out var from) || !Point3d.TryParse(RhinoApp.ReadAnswer("End of line"), out var to))
        return Result.Cancel;
      doc.Objects.AddLine(from, to);
      return Result.Success;
    }
  }

  public class PolylineCommand : Command
  {
    public override string EnglishName => "Polyline";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var points = new System.Collections.Generic.List<Point3d>();
      while (Point3d.TryParse(RhinoApp.ReadAnswer(points.Count < 2 ? "Next point of polyline" : "Next point of polyline. Press Enter when done"), out var point))
        points.Add(point);
      if (points.Count < 2)
        return Result.Cancel;
      doc.Objects.Add(new PolylineCurve(points));
      return Result.Success;
    }
  }

  public class TextCommand : Command
  {
    public override string EnglishName => "Text";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!Point3d.TryParse(RhinoApp.ReadAnswer("Start point of text"), out var at))
        return Result.Cancel;
      if (!double.TryParse(RhinoApp.ReadAnswer("Text height"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var height) || height <= 0)
        return Result.Cancel;
      var text = RhinoApp.ReadAnswer("Text");
      if (string.IsNullOrEmpty(text))
        return Result.Cancel;
      doc.Objects.Add(new TextEntity { PlainText = text, Plane = new Plane(at, Vector3d.XAxis, Vector3d.YAxis), TextHeight = height });
      return Result.Success;
    }
  }

  public class CommandsCommand : Command
  {
    public override string EnglishName => "Commands";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      foreach (var command in Command.Registered.Values)
        RhinoApp.WriteLine($"{command.EnglishName} ({command.PlugIn?.Name ?? command.GetType().Assembly.GetName().Name})");
      return Result.Success;
    }
  }

  public class ExitCommand : Command
  {
    public override string EnglishName => "Exit";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      HostCommands.ExitRequested = true;
      return Result.Success;
    }
  }
}
