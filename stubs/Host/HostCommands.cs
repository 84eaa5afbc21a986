// The host's own few commands: what a user needs to make input, see output and move files through the
// registered file plug-ins.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;

namespace Host
{
  static class HostCommands
  {
    internal static bool ExitRequested;

    /// <summary>A command that is the user's click or gesture in a panel, not a command: it runs off the command stack.</summary>
    internal interface IUserAction { }

    /// <summary>Closes the active document and makes a new, empty one active.</summary>
    internal static RhinoDoc NewDocument(bool opening = false, string fileName = null)
    {
      RhinoDoc.ActiveDoc?.Close();
      var doc = RhinoDoc.ActiveDoc = new RhinoDoc();
      doc.OnNewOrBeginOpen(opening, fileName);
      return doc;
    }

    /// <summary>
    /// One line about an object: its geometry type, name, what it is, whether it is hidden or locked, and the parts
    /// of it selected (mesh faces, edges, vertices).
    /// </summary>
    internal static string Describe(RhinoObject obj)
    {
      var text = obj is InstanceObject instance ? $"block \"{instance.InstanceDefinition?.Name}\" at {instance.InstanceXform * Point3d.Origin}"
        : obj.Geometry is Mesh mesh ? $"{mesh.Vertices.Count} vertices, {mesh.Faces.Count} faces"
          + (mesh.TextureCoordinates.Count > 0 ? $", texture coordinates {string.Join(" ", mesh.TextureCoordinates.Select(t => $"({t.X:0.###},{t.Y:0.###})"))}" : "")
        : obj.Geometry is Rhino.Geometry.Point point ? point.Location.ToString()
        : obj.Geometry is PolylineCurve polyline ? $"{polyline.PointAtStart} to {polyline.PointAtEnd}, {polyline.PointCount} points"
        : obj.Geometry is Curve curve ? $"{curve.PointAtStart} to {curve.PointAtEnd}"
        : obj.Geometry is Hatch hatch ? $"pattern \"{obj.Document?.HatchPatterns[hatch.PatternIndex]?.Name}\" {hatch.GetBoundingBox(true).Min} to {hatch.GetBoundingBox(true).Max}, {hatch.Get3dCurves(false).Length} hole(s)"
        : obj.Geometry is AnnotationBase annotation ? $"\"{annotation.PlainText}\" at {annotation.Plane.Origin}"
        : obj.Geometry is TextDot dot ? $"\"{dot.Text}\" at {dot.Point}, {dot.FontHeight} pixels high"
        : obj.Geometry is Light light ? $"{light.LightStyle} at {light.Location}, direction {light.Direction}" + (light.IsSpotLight ? $", cone {RhinoMath.ToDegrees(light.SpotAngleRadians):0.##} degrees" : "")
          + (light.LightStyle == LightStyle.WorldLinear || light.LightStyle == LightStyle.WorldRectangular ? $", length {light.Length}, width {light.Width}" : "") : "";
      if (obj.RenderMaterial != null)
        text += $", material \"{obj.RenderMaterial.DisplayName}\"";
      var mode = obj.IsHidden ? " (hidden)" : obj.IsLocked ? " (locked)" : "";
      if (obj.SelectedSubObjects.Count > 0)
        mode += $" (selected: {string.Join(", ", obj.SelectedSubObjects.Select(c => $"{c.ComponentIndexType} {c.Index}"))})";
      return $"{(obj is InstanceObject ? "Instance" : obj.Geometry.GetType().Name)} \"{obj.Attributes.Name}\" {text}{mode}";
    }

    /// <summary>Reads a point typed as x,y,z; null when the answer is no point.</summary>
    internal static Point3d? AskPoint(string prompt) => Point3d.TryParse(RhinoApp.ReadAnswer(prompt), out var point) ? point : (Point3d?)null;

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
      if (extension == HostDocument.Extension && File.Exists(name))
      {
        if (open)
          doc = NewDocument(true, name);
        var count = doc.Objects.Count;
        if (!HostDocument.Read(doc, name, new FileReadOptions { BatchMode = mode == RunMode.Scripted, OpenMode = open, ImportMode = !open }))
        {
          RhinoApp.WriteLine($"{name} is no document this host wrote.");
          return Result.Failure;
        }
        RhinoApp.WriteLine($"{doc.Objects.Count - count} object(s) read from {name}.");
        doc.OnEndOpen(name, !open, false);
        return Result.Success;
      }
      if (!HostApp.Importers.TryGetValue(extension, out var importer) && extension != HostDocument.Extension)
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
        doc = HostCommands.NewDocument(true, name);
      var before = doc.Objects.Count;
      var options = new FileReadOptions { BatchMode = mode == RunMode.Scripted, ImportMode = !open, OpenMode = open };
      if (!importer.PlugIn.Read(name, importer.Index, doc, options))
      {
        RhinoApp.WriteLine($"{importer.Description}: {name} was not read.");
        return Result.Failure;
      }
      RhinoApp.WriteLine($"{importer.Description}: {doc.Objects.Count - before} object(s) read from {name}.");
      doc.OnEndOpen(name, !open, false);
      return Result.Success;
    }

    internal static Result WriteFile(RhinoDoc doc, RunMode mode, string prompt)
    {
      var name = AskFileName(prompt, out var extension);
      if (name == null)
        return Result.Cancel;
      if (extension == HostDocument.Extension)
      {
        var written = HostDocument.Write(doc, name);
        RhinoApp.WriteLine(written ? $"Document saved as {name}." : $"{name} was not written.");
        return written ? Result.Success : Result.Failure;
      }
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
        RhinoApp.WriteLine($"{index++}: {HostCommands.Describe(obj)}");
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

  /// <summary>The host's point light: a light of the document at the point typed.</summary>
  public class PointLightCommand : Command
  {
    public override string EnglishName => "PointLight";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!Point3d.TryParse(RhinoApp.ReadAnswer("Light location"), out var point))
        return Result.Cancel;
      doc.Lights.Add(new Light { LightStyle = LightStyle.WorldPoint, Location = point });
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

  /// <summary>Undoes the last command that changed the document.</summary>
  [CommandStyle(Style.NotUndoable)]
  public class UndoCommand : Command
  {
    public override string EnglishName => "Undo";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var undone = doc.Undo();
      RhinoApp.WriteLine(undone == null ? "Nothing to undo." : $"Undoing {undone}.");
      return undone == null ? Result.Nothing : Result.Success;
    }
  }

  public class NewCommand : Command
  {
    public override string EnglishName => "New";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      HostCommands.NewDocument();
      return Result.Success;
    }
  }

  /// <summary>Selects every normal object that is not selected and unselects the selected ones.</summary>
  public class InvertCommand : Command
  {
    public override string EnglishName => "Invert";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      foreach (var obj in doc.Objects.Where(o => o.IsNormal).ToList())
        obj.Select(obj.IsSelected(false) == 0);
      return Result.Success;
    }
  }

  /// <summary>Turns on the grips of the objects picked: their control points, each then picked as object:g&lt;index&gt;.</summary>
  public class PointsOnCommand : Command
  {
    public override string EnglishName => "PointsOn";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var rc = Rhino.Input.RhinoGet.GetMultipleObjects("Select objects for control point display", false, ObjectType.AnyObject, out var picked);
      if (rc != Result.Success)
        return rc;
      foreach (var obj in picked.Select(r => r.Object()))
        obj.GripsOn = true;
      RhinoApp.WriteLine($"{picked.Sum(r => r.Object().GetGrips().Length)} grip(s) on.");
      return Result.Success;
    }
  }

  /// <summary>Selects the objects or grips picked, as clicking them in a view does.</summary>
  public class PickCommand : Command
  {
    public override string EnglishName => "Pick";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var rc = Rhino.Input.RhinoGet.GetMultipleObjects("Select objects", false, ObjectType.AnyObject, out var picked);
      foreach (var obj in picked?.Select(r => r.Object()) ?? Enumerable.Empty<RhinoObject>())
        obj.Select(true);
      return rc;
    }
  }

  /// <summary>
  /// Hide and Lock put the selected objects in that mode, Show and Unlock put them back to normal: all of them, or,
  /// when a set name follows the command's name, those the same name hid or locked.
  /// </summary>
  public abstract class ObjectModeCommand : Command
  {
    static readonly System.Collections.Generic.Dictionary<(uint, string, ObjectMode), System.Collections.Generic.List<Guid>> g_sets =
      new System.Collections.Generic.Dictionary<(uint, string, ObjectMode), System.Collections.Generic.List<Guid>>();

    protected abstract ObjectMode Mode { get; }

    protected abstract bool Setting { get; }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var name = RhinoApp.Pending.Count > 0 ? RhinoApp.Pending.Dequeue() : "";
      var key = (doc.RuntimeSerialNumber, name, Mode);
      if (Setting)
      {
        var picked = doc.Objects.Where(o => o.IsSelected(false) > 0).ToList();
        foreach (var obj in picked)
          obj.Select(false);
        var changed = picked.Where(o => Mode == ObjectMode.Hidden ? doc.Objects.Hide(o, true) : doc.Objects.Lock(o, true)).Select(o => o.Id).ToList();
        if (name.Length > 0)
          g_sets[key] = changed;
        return Result.Success;
      }
      var ids = name.Length == 0 ? doc.Objects.Where(o => o.Attributes.Mode == Mode).Select(o => o.Id).ToList()
        : g_sets.TryGetValue(key, out var set) ? set : new System.Collections.Generic.List<Guid>();
      foreach (var obj in ids.Select(doc.Objects.FindId).Where(o => o != null))
        if (Mode == ObjectMode.Hidden)
          doc.Objects.Show(obj, true);
        else
          doc.Objects.Unlock(obj, true);
      g_sets.Remove(key);
      return Result.Success;
    }
  }

  public class HideCommand : ObjectModeCommand
  {
    public override string EnglishName => "Hide";
    protected override ObjectMode Mode => ObjectMode.Hidden;
    protected override bool Setting => true;
  }

  public class ShowCommand : ObjectModeCommand
  {
    public override string EnglishName => "Show";
    protected override ObjectMode Mode => ObjectMode.Hidden;
    protected override bool Setting => false;
  }

  public class LockCommand : ObjectModeCommand
  {
    public override string EnglishName => "Lock";
    protected override ObjectMode Mode => ObjectMode.Locked;
    protected override bool Setting => true;
  }

  public class UnlockCommand : ObjectModeCommand
  {
    public override string EnglishName => "Unlock";
    protected override ObjectMode Mode => ObjectMode.Locked;
    protected override bool Setting => false;
  }

  /// <summary>Makes a block of the objects picked (an empty name: an unused one, "Block 01") and puts an instance of it in their place.</summary>
  public class BlockCommand : Command
  {
    public override string EnglishName => "Block";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var go = new GetObject();
      go.SetCommandPrompt("Select objects to define block");
      if (go.GetMultiple(1, 0) != GetResult.Object)
        return go.CommandResult();
      var basePoint = HostCommands.AskPoint("Block base point");
      var name = basePoint == null ? null : RhinoApp.ReadAnswer("Block definition name");
      if (name == null)
        return Result.Cancel;
      if (name.Length == 0)
        name = doc.InstanceDefinitions.GetUnusedInstanceDefinitionName("Block");
      var objects = go.Objects().Select(o => o.Object()).ToList();
      var index = doc.InstanceDefinitions.Add(name, "", basePoint.Value, objects.Select(o => o.DuplicateGeometry()), objects.Select(o => o.Attributes));
      if (index < 0)
      {
        RhinoApp.WriteLine($"Block \"{name}\" was not made: the name is taken.");
        return Result.Failure;
      }
      foreach (var obj in objects)
        doc.Objects.Delete(obj, true, true);
      doc.Objects.AddInstanceObject(index, Transform.Translation(basePoint.Value - Point3d.Origin));
      RhinoApp.WriteLine($"Block \"{name}\" made of {objects.Count} object(s).");
      return Result.Success;
    }
  }

  /// <summary>Lists the document's blocks, each with its objects and how many instances place it.</summary>
  public class BlocksCommand : Command
  {
    public override string EnglishName => "Blocks";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      foreach (var idef in doc.InstanceDefinitions)
      {
        var instances = doc.Objects.OfType<InstanceObject>().Count(o => o.InstanceDefinition == idef);
        RhinoApp.WriteLine($"Block \"{idef.Name}\": {idef.GetObjects().Length} object(s), {instances} instance(s)");
        foreach (var obj in idef.GetObjects())
          RhinoApp.WriteLine("  " + HostCommands.Describe(obj));
      }
      return Result.Success;
    }
  }

  /// <summary>
  /// A click on a button, link button, check box or radio button of the open modal dialog or an open panel, found by its text (a
  /// disabled one does nothing; a check box toggles, a radio button is checked), or on a tab of a tab control, which selects its page;
  /// a check box with no text or a drawn control (a switch) is found by the label beside it.
  /// </summary>
  public class PressCommand : Command, HostCommands.IUserAction
  {
    public override string EnglishName => "Press";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var text = RhinoApp.ReadAnswer("Button") ?? "";
      // An item of the context menu open: the click runs it and closes the menu, as a platform does.
      var menu = EtoHeadless.HeadlessPlatform.ContextMenu;
      if (menu != null && MenuItems(menu.Items).FirstOrDefault(i => string.Equals(i.Text, text, StringComparison.OrdinalIgnoreCase)) is Eto.Forms.MenuItem menuItem)
      {
        EtoHeadless.HeadlessPlatform.ContextMenu = null;
        if (!menuItem.Enabled)
        {
          RhinoApp.WriteLine($"\"{text}\" is disabled.");
          return Result.Nothing;
        }
        if (menuItem is Eto.Forms.CheckMenuItem checkItem)
          checkItem.Checked = !checkItem.Checked;
        ((Eto.Forms.MenuItem.ICallback)((Eto.ICallbackSource)menuItem).Callback).OnClick(menuItem, EventArgs.Empty);
        ((Eto.Forms.ContextMenu.ICallback)((Eto.ICallbackSource)menu).Callback).OnClosed(menu, EventArgs.Empty);
        return Result.Success;
      }
      foreach (var panel in HostDialogs.Visible().Select(p => p.Control).OfType<Eto.Forms.Container>())
      {
        var tabs = HostDialogs.Shown(panel).OfType<Eto.Forms.TabControl>().FirstOrDefault(t => t.Pages.Any(p => string.Equals(p.Text, text, StringComparison.OrdinalIgnoreCase)));
        if (tabs != null)
        {
          tabs.SelectedIndex = tabs.Pages.IndexOf(tabs.Pages.First(p => string.Equals(p.Text, text, StringComparison.OrdinalIgnoreCase)));
          ((Eto.Forms.TabControl.ICallback)((Eto.ICallbackSource)tabs).Callback).OnSelectedIndexChanged(tabs, EventArgs.Empty);
          return Result.Success;
        }
        // An item of a segmented button, found by its text or (an image item) its tool tip: a click selects it (toggles it
        // where several may be selected) and tells the item and its button, as a platform does.
        var (segmented, item) = HostDialogs.Shown(panel).OfType<Eto.Forms.SegmentedButton>().Where(b => b.Enabled).SelectMany(b => b.Items.Select(i => (b, i)))
          .FirstOrDefault(p => string.Equals(string.IsNullOrEmpty(p.i.Text) ? p.i.ToolTip : p.i.Text, text, StringComparison.OrdinalIgnoreCase));
        if (item != null)
        {
          if (segmented.SelectionMode == Eto.Forms.SegmentedSelectionMode.Single)
            foreach (var other in segmented.Items.Where(i => i != item && i.Selected))
            {
              other.Selected = false;
              ((Eto.Forms.SegmentedItem.ICallback)((Eto.ICallbackSource)other).Callback).OnSelectedChanged(other, EventArgs.Empty);
            }
          item.Selected = segmented.SelectionMode == Eto.Forms.SegmentedSelectionMode.Multiple ? !item.Selected : segmented.SelectionMode == Eto.Forms.SegmentedSelectionMode.Single;
          var itemCallback = (Eto.Forms.SegmentedItem.ICallback)((Eto.ICallbackSource)item).Callback;
          itemCallback.OnClick(item, EventArgs.Empty);
          itemCallback.OnSelectedChanged(item, EventArgs.Empty);
          var segmentedCallback = (Eto.Forms.SegmentedButton.ICallback)((Eto.ICallbackSource)segmented).Callback;
          segmentedCallback.OnItemClicked(segmented, new Eto.Forms.SegmentedItemClickEventArgs(item, segmented.Items.IndexOf(item)));
          segmentedCallback.OnSelectedIndexesChanged(segmented, EventArgs.Empty);
          return Result.Success;
        }
        // A button is found by its text, an image button (no text) by its tool tip.
        var button = HostDialogs.Shown(panel).FirstOrDefault(c => string.Equals(((c as Eto.Forms.Button)?.Text ?? (c as Eto.Forms.LinkButton)?.Text ?? (c as Eto.Forms.CheckBox)?.Text ?? (c as Eto.Forms.RadioButton)?.Text)?.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase)
          || c is Eto.Forms.Button image && string.IsNullOrEmpty(image.Text) && string.Equals(image.ToolTip, text, StringComparison.OrdinalIgnoreCase));
        // A check box with no text, or a drawn control (a switch), is named by the label beside it (or by its tool tip).
        button = button ?? Beside(HostDialogs.Shown(panel).Where(c => !(c is Eto.Forms.Container) || c is Eto.Forms.Drawable).ToList(), text);
        // Else a label of that text (a link that acts on the mouse going down and up on it).
        button = button ?? HostDialogs.Shown(panel).FirstOrDefault(c => c is Eto.Forms.Label label && string.Equals(label.Text?.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase));
        if (button == null)
          continue;
        if (!button.Enabled || !panel.Enabled)
        {
          RhinoApp.WriteLine($"\"{text}\" is disabled.");
          return Result.Nothing;
        }
        // What a platform does on a click: it tells the button of the mouse and the click, or toggles the check box (which tells of its change).
        if (button is Eto.Forms.CheckBox check)
          check.Checked = check.Checked != true;
        else if (button is Eto.Forms.RadioButton radio)
        {
          // A radio button: the click checks it (it tells of the change, where that changed it), then tells it of the click.
          radio.Checked = true;
          ((Eto.Forms.RadioButton.ICallback)((Eto.ICallbackSource)radio).Callback).OnClick(radio, EventArgs.Empty);
        }
        else if (button is Eto.Forms.Drawable || button is Eto.Forms.Label)
        {
          // A drawn control or a label: the primary button pressed and released on it, as a platform tells the control.
          var drawnCallback = (Eto.Forms.Control.ICallback)((Eto.ICallbackSource)button).Callback;
          drawnCallback.OnMouseDown(button, new Eto.Forms.MouseEventArgs(Eto.Forms.MouseButtons.Primary, Eto.Forms.Keys.None, Eto.Drawing.PointF.Empty));
          drawnCallback.OnMouseUp(button, new Eto.Forms.MouseEventArgs(Eto.Forms.MouseButtons.Primary, Eto.Forms.Keys.None, Eto.Drawing.PointF.Empty));
        }
        else if (button is Eto.Forms.ToggleButton toggle)
        {
          // A toggle button: the click turns it on or off, then tells the button.
          toggle.Checked = !toggle.Checked;
          var toggleCallback = (Eto.Forms.ToggleButton.ICallback)((Eto.ICallbackSource)toggle).Callback;
          toggleCallback.OnClick(toggle, EventArgs.Empty);
          toggleCallback.OnCheckedChanged(toggle, EventArgs.Empty);
        }
        else
        {
          // A button (a link button too): the mouse goes down and up on it, then the button is told it was clicked.
          var mouse = (Eto.Forms.Control.ICallback)((Eto.ICallbackSource)button).Callback;
          mouse.OnMouseDown(button, new Eto.Forms.MouseEventArgs(Eto.Forms.MouseButtons.Primary, Eto.Forms.Keys.None, Eto.Drawing.PointF.Empty));
          mouse.OnMouseUp(button, new Eto.Forms.MouseEventArgs(Eto.Forms.MouseButtons.Primary, Eto.Forms.Keys.None, Eto.Drawing.PointF.Empty));
          if (button is Eto.Forms.LinkButton link)
            ((Eto.Forms.LinkButton.ICallback)((Eto.ICallbackSource)link).Callback).OnClick(link, EventArgs.Empty);
          else
            ((Eto.Forms.Button.ICallback)((Eto.ICallbackSource)button).Callback).OnClick((Eto.Forms.Button)button, EventArgs.Empty);
        }
        return Result.Success;
      }
      var clicked = WindowsForms.Press(text);
      if (clicked != null)
        return clicked.Value;
      RhinoApp.WriteLine($"No open panel has a \"{text}\" button.");
      return Result.Failure;
    }

    /// <summary>
    /// The check box with no text or the drawn control next to the label of that text (after it, else before it, where
    /// the label follows it), or the drawn control of that tool tip; null where there is none.
    /// </summary>
    static Eto.Forms.Control Beside(System.Collections.Generic.List<Eto.Forms.Control> shown, string text)
    {
      bool Unnamed(Eto.Forms.Control c) => c is Eto.Forms.CheckBox box && string.IsNullOrEmpty(box.Text) || c is Eto.Forms.Drawable;
      var at = shown.FindIndex(c => c is Eto.Forms.Label label && string.Equals((label.Text ?? "").Trim().TrimEnd(':'), text.Trim().TrimEnd(':'), StringComparison.OrdinalIgnoreCase));
      if (at >= 0 && at + 1 < shown.Count && Unnamed(shown[at + 1]))
        return shown[at + 1];
      if (at > 0 && Unnamed(shown[at - 1]))
        return shown[at - 1];
      return shown.FirstOrDefault(c => c is Eto.Forms.Drawable drawn && string.Equals(drawn.ToolTip, text, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>The menu's items and those of its submenus.</summary>
    internal static System.Collections.Generic.IEnumerable<Eto.Forms.MenuItem> MenuItems(System.Collections.Generic.IEnumerable<Eto.Forms.MenuItem> items) =>
      items.SelectMany(i => new[] { i }.Concat(i is Eto.Forms.ButtonMenuItem sub ? MenuItems(sub.Items) : Enumerable.Empty<Eto.Forms.MenuItem>()));
  }

  /// <summary>Closes an open panel by its caption.</summary>
  public class ClosePanelCommand : Command, HostCommands.IUserAction
  {
    public override string EnglishName => "ClosePanel";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var caption = RhinoApp.ReadAnswer("Panel") ?? "";
      var open = Panels.Open.FirstOrDefault(p => p.DocumentSerialNumber == doc.RuntimeSerialNumber && string.Equals(p.Caption, caption, StringComparison.OrdinalIgnoreCase));
      if (open.Panel == null)
      {
        RhinoApp.WriteLine($"No \"{caption}\" panel is open.");
        return Result.Failure;
      }
      Panels.ClosePanel(open.Id);
      return Result.Success;
    }
  }
}
