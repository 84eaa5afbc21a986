/*
 * Registers the Rhino commands that start, open, configure and query Grasshopper. Most of them
 * forward to a static Commands helper and turn its boolean into a Rhino Result. A few do their own
 * work. One writes a marker file beside each chosen .gha. Another opens a Grasshopper file
 * off-screen, solves it and bakes the objects whose nicknames match. A third lists the non-core
 * assemblies that the active Grasshopper document's objects come from. State shared between
 * commands goes through the Grasshopper Instances globals, such as the LoadOneByOne flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Plugin;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Runtime;
using Command = Rhino.Commands.Command;
using Rhino.UI;

namespace GrasshopperPlugin
{

  /// <summary>
  /// Picks the interactive or the scripted loader from the run mode, so the same command name works
  /// typed or called from a script.
  /// </summary>
  [Guid("CCE47239-FFD5-40ba-A086-6924FF58DBF5"),
   CommandStyle(Style.ScriptRunner | Style.NotUndoable)]
  public class GrasshopperCommand : Command
  {
    public override string EnglishName => "Grasshopper";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var loaded = false;
      switch (mode)
      {
        case RunMode.Interactive:
          loaded = Commands.Run_Grasshopper();
          break;
        case RunMode.Scripted:
          loaded = Commands.Run_GrasshopperScripted();
          break;
        // Any mode other than Interactive or Scripted leaves loaded false, so the command prints
        // the mode and reports Failure.
        default:
          RhinoApp.WriteLine($"Unknown command context mode: {mode}\n");
          break;
      }

      // Views are redrawn on every path, including a failed load.
      doc.Views.Redraw();
      return loaded ? Result.Success : Result.Failure;
    }
  }

  [Guid("DB1D5E65-716E-43E9-9474-8AD26ECD4061"),
   CommandStyle(Style.ScriptRunner | Style.NotUndoable)]
  public class GrasshopperLoadOneByOneCommand : Command
  {
    public override string EnglishName => "GrasshopperLoadOneByOne";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The flag is set before the loader runs so that it applies to this load; this command never
      // clears it again.
      Instances.LoadOneByOne = true;
      var loaded = Commands.Run_Grasshopper();
      doc.Views.Redraw();
      return loaded ? Result.Success : Result.Failure;
    }
  }

  [Guid("1FF565B9-9ADB-44EF-8518-F0FBA294581B"),
   CommandStyle(Style.Hidden | Style.NotUndoable)]
  public class GrasshopperOpenCommand : Command
  {
    public override string EnglishName => "GrasshopperOpen";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // A false result from the opener is reported as Cancel rather than Failure.
      if (!Commands.Run_GrasshopperOpen())
        return Result.Cancel;

      return Result.Success;
    }
  }

  [Guid("526AA213-7DE4-47BB-AB16-19B64C187F57"),
   CommandStyle(Style.NotUndoable)]
  public class GrasshopperIgnoreGhaCommand : Command
  {
    public override string EnglishName => "GrasshopperIgnorePlugin";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The dialog starts in the folder stored under the IgnoreFolder setting and falls back to
      // the desktop; this command does not write the chosen folder back.
      var dialog = new OpenFileDialog
      {
        MultiSelect = true,
        Filter = "Grasshopper plug-ins|*.gha",
        Title = "Select plug-ins to ignore from now on.",
        InitialDirectory = Settings.GetString("IgnoreFolder", Environment.GetFolderPath(Environment.SpecialFolder.Desktop))
      };

      if (!dialog.ShowOpenDialog()) return Result.Cancel;

      var paths = dialog.FileNames;
      // A confirmed dialog with no files selected is also treated as Cancel.
      if (paths.Length == 0)
        return Result.Cancel;

      foreach (var path in paths)
      {
        var ext = System.IO.Path.GetExtension(path);
        // Files whose extension is not .gha, compared case-insensitively, are skipped without a
        // message.
        if (!string.Equals(ext, ".GHA", StringComparison.OrdinalIgnoreCase))
          continue;

        var dir = System.IO.Path.GetDirectoryName(path);
        // A path with no directory part cannot have a marker placed beside it, so it is skipped.
        if (string.IsNullOrEmpty(dir)) continue;

        // Adds a trailing separator so plain concatenation forms the marker path, e.g. C:\Plugins
        // with name Foo becomes C:\Plugins\Foo.no6.
        if (!dir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
          dir += System.IO.Path.DirectorySeparatorChar;

        var name = System.IO.Path.GetFileNameWithoutExtension(path);
        // The marker has the plug-in's base name with a .no6 extension; here only its existence is
        // checked, not its contents.
        var nfo = dir + name + ".no6";
        if (System.IO.File.Exists(nfo))
        {
          RhinoApp.WriteLine("File '{0}.{1}' is already ignored.", name, ext);
          continue;
        }

        // A new marker is written with a short explanatory text; an IO error from WriteAllText is
        // not caught and ends the command.
        System.IO.File.WriteAllText(nfo, "This file prevents the GHA file of the same name from being loaded into Grasshopper 1.0 on Rhino6+");
        RhinoApp.WriteLine("Plug-in '{0}.{1}' will be ignored from now on. Delete the adjacent '{0}.no6' file to move it back onto the active list.", name, ext);
      }

      // Returns Success even if every selected file was skipped or already ignored.
      return Result.Success;
    }
  }

  [Guid("86C0C5E6-88AD-4c68-B884-D626E221111B"),
   CommandStyle(Style.NotUndoable)]
  public class GrasshopperFoldersCommand : Command
  {
    public override string EnglishName => "GrasshopperFolders";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return Commands.Run_GrasshopperFolders() ? Result.Success : Result.Failure;
    }
  }

  [Guid("ab2d2aea-b69b-4503-9afd-754ad1c600af"),
   CommandStyle(Style.NotUndoable)]
  public class GrasshopperDeveloperSettingsCommand : Command
  {
    public override string EnglishName => "GrasshopperDeveloperSettings";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return Commands.Run_GrasshopperDeveloperSettings() ? Result.Success : Result.Failure;
    }
  }


  [Guid("6B0EEF26-3046-4F19-B4DE-FFE6539D60E7"),
   CommandStyle(Style.Hidden | Style.NotUndoable)]
  public class GrasshopperReloadAssembliesCommand : Command
  {
    public override string EnglishName => "GrasshopperReloadAssemblies";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var files = Commands.Run_GrasshopperReloadAssemblies();
      // A null or empty list returns Nothing and prints neither file names nor the warning.
      if (files == null || files.Count == 0)
        return Result.Nothing;

      foreach (var file in files)
      {
        RhinoApp.WriteLine(file);
      }
      // The warning is printed only after at least one file has been listed.
      RhinoApp.WriteLine("This command may have complicated and unpredictable adverse side effects, ");
      RhinoApp.WriteLine("only use it if it *really* solves a problem you are having.");
      return Result.Success;
    }
  }

  [Guid("93F629A4-1459-4367-ADB0-80D7864136AB"),
   CommandStyle(Style.Hidden | Style.NotUndoable)]
  public class GrasshopperExportHelpCommand : Command
  {
    public override string EnglishName => "GrasshopperExportHelp";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return Commands.Run_GrasshopperExportHelp() ? Result.Success : Result.Failure;
    }
  }

  [Guid("121253CF-403D-4970-8675-1B51AB2D87F9"),
   CommandStyle(Style.NotUndoable)]
  public class GrasshopperGetSdkDocumentationCommand : Command
  {
    public override string EnglishName => "GrasshopperGetSDKDocumentation";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return Commands.Run_GrasshopperGetSDKDocumentation() ? Result.Success : Result.Failure;
    }
  }

  [Guid("E132F554-A8CF-41f4-A1FB-D9384184ABE0")]
  [CommandStyle(Style.Hidden)]
  public class GrasshopperBakeCommand : Command
  {
    public override string EnglishName => "GrasshopperBake";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Views are redrawn on both branches; only the returned Result differs.
      if (Commands.Run_GrasshopperBake())
      {
        doc.Views.Redraw();
        return Result.Success;
      }
      doc.Views.Redraw();
      return Result.Failure;
    }

  }

  [Guid("E71BDE69-5791-4AA5-A654-65DFC1DFACD6"),
   CommandStyle(Style.Hidden)]
  public class GrasshopperHarvestCommand : Command
  {
    public override string EnglishName => "GrasshopperHarvest";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var dialog = new OpenFileDialog
      {
        Filter = "Grasshopper Files|*.gh;*ghx",
        MultiSelect = false,
        Title = "Grasshopper file to harvest"
      };
      // Cancelling the dialog gives Cancel; a chosen path that does not exist gives Failure.
      if (!dialog.ShowOpenDialog()) return Result.Cancel;
      var file = dialog.FileName;
      if (!System.IO.File.Exists(file))
        return Result.Failure;
      var prompt = "Comma separated list of object names to bake";
      var names = string.Empty;
      // Passing false means an empty answer is not accepted; anything other than Success from the
      // prompt ends the command with Cancel.
      if (RhinoGet.GetString(prompt, false, ref names) != Result.Success)
        return Result.Cancel;
      // Splits on commas, drops empty pieces and trims each piece, so " Box , ,Pt" becomes Box and
      // Pt.
      var bits = names.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
      for (var i = 0; i < bits.Length; i++)
      {
        bits[i] = bits[i].Trim();
      }

      //Load Grasshopper
      var script = new GH_RhinoScriptInterface();
      // If the editor is not loaded yet, it is loaded without the banner and hidden straight away,
      // so the harvest runs without showing the window.
      if (!script.IsEditorLoaded())
      {
        RhinoApp.WriteLine("Loading Grasshopper...");
        script.DisableBanner();
        script.LoadEditor();
        script.HideEditor();
      }
      var io = new GH_DocumentIO();
      // The file is read into io.Document; a failed read returns Failure before anything is solved
      // or baked.
      if (!io.Open(file))
        return Result.Failure;
      // The global EnableSolutions switch is forced on only for this solve and then restored, so
      // the user's setting survives the command.
      var old = GH_Document.EnableSolutions;
      GH_Document.EnableSolutions = true;
      io.Document.Enabled = true;
      io.Document.RaiseEvents = false;
      // Events are turned off for this document, and a full solution is computed before any object
      // is checked for baking.
      io.Document.NewSolution(true, GH_SolutionMode.CommandLine);
      GH_Document.EnableSolutions = old;

      var baked = new List<System.Guid>();
      // Only bake-aware objects are considered. Each is baked at most once, on its first nickname
      // match with case ignored, and the ids of the created Rhino objects are collected in baked.
      foreach (var obj in io.Document.Objects)
      {
        var baker = obj as IGH_BakeAwareObject;
        if (baker == null) continue;
        foreach (var nick in bits)
        {
          if (!string.Equals(nick, obj.NickName, StringComparison.OrdinalIgnoreCase))
            continue;
          baker.BakeGeometry(doc, baked);
          break;
        }
      }

      // The count is the number of Rhino object ids added, which can differ from the number of
      // matching components.
      RhinoApp.WriteLine("{0} object(s) were baked.", baked.Count);

      // The harvested document is disposed and detached from the reader once baking is done.
      io.Document.Dispose();
      io.Document = null;

      doc.Views.Redraw();
      return Result.Success;
    }
  }

  [Guid("395F6D9E-5714-4E5D-B6B4-DA3A9501D921")]
  public class GrasshopperPluginListCommand : Command
  {
    public override string EnglishName => "GrasshopperPluginList";

    protected override Result RunCommand(RhinoDoc rhinoDocument, RunMode mode)
    {
      // Uses the document on the active canvas; if there is no canvas or no document, it prints a
      // notice and returns Nothing.
      var document = Instances.ActiveCanvas?.Document;
      if (document == null)
      {
        RhinoApp.WriteLine($"The {EnglishName} command can only be used if there's a Grasshopper document loaded.");
        return Result.Nothing;
      }

      // A set, so each distinct description appears once even when many objects come from the same
      // assembly.
      var plugins = new System.Collections.Generic.HashSet<string>();

      foreach (var obj in document.Objects)
      {
        var guid = obj.ComponentGuid;
        var info = Instances.ComponentServer.FindAssemblyByObject(guid);

        // Objects from core libraries are skipped, so only non-core assemblies are listed.
        if (info.IsCoreLibrary)
          continue;

        var name = info.Name;
        var author = info.AuthorName;
        var version = info.Version;

        // A blank author or version is replaced by placeholder text so that each line keeps the
        // same shape.
        if (string.IsNullOrWhiteSpace(author))
          author = "'unknown author'";

        if (string.IsNullOrWhiteSpace(version))
          version = "'unspecified version'";

        // Pads names with spaces to 30 characters so the "by" column lines up, e.g. a 12-character
        // name gets 18 spaces; longer names are left as they are.
        if (name.Length < 30)
          name = name + new string(' ', 30 - name.Length);

        var pinfo = $"{name} by {author} ({version})";

        plugins.Add(pinfo);
      }

      var sb = new System.Text.StringBuilder();

      // Chooses wording for zero, one or many objects; the plug-in count below is worded the same
      // way.
      switch (document.ObjectCount)
      {
        case 0:
          sb.Append($"The current document contains no objects, ");
          break;
        case 1:
          sb.Append($"The current document contains 1 object, ");
          break;
        default:
          sb.Append($"The current document contains {document.ObjectCount} objects, ");
          break;
      }

      switch (plugins.Count)
      {
        case 0:
          sb.AppendLine($"and does not depend on any plug-ins.");
          break;
        case 1:
          sb.AppendLine($"and depends on 1 plug-in:");
          break;
        default:
          sb.AppendLine($"and depends on {plugins.Count} plug-ins:");
          break;
      }

      foreach (var p in plugins)
      {
        sb.AppendLine($"  {p}");
      }
      sb.AppendLine();

      // With no plug-ins, the message quotes the running Rhino's major.minor version as the
      // minimum.
      if (plugins.Count == 0)
      {
        sb.Append("This file should load without issue on all versions of Grasshopper ");
        sb.Append($"running on Rhino {RhinoApp.Version.Major}.{RhinoApp.Version.Minor} or higher.");
      }
      else
      {
        sb.Append("This file will not load correctly unless the aforementioned plug-ins are installed.");
      }

      // Interactive runs show the report in a text dialog, scripted runs print it to the command
      // line, and any other mode shows nothing and returns Nothing.
      switch (mode)
      {
        case RunMode.Interactive:
          Rhino.UI.Dialogs.ShowTextDialog(sb.ToString(), "Grasshopper Plug-in List");
          return Result.Success;
        case RunMode.Scripted:
          RhinoApp.WriteLine(sb.ToString());
          return Result.Success;
        default:
          return Result.Nothing;
      }
    }
  }

}
