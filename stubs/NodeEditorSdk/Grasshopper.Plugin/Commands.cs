// Stand-in for the node editor's command bodies that its host plug-in's commands call.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;

namespace Grasshopper.Plugin
{
  public static class Commands
  {
    /// <summary>Loads the editor and shows its window (which draws nothing here) with a document on its canvas.</summary>
    public static bool Run_Grasshopper()
    {
      var editor = Instances.LoadEditor();
      editor.Visible = true;
      if (Instances.LoadOneByOne)
        RhinoApp.WriteLine("The component libraries were handed to the editor at the host's start; none is loaded one by one here.");
      var server = Instances.ComponentServer;
      RhinoApp.WriteLine($"Grasshopper editor shown: {server.ObjectProxies.Count} component(s) from {server.Libraries.Count} librar{(server.Libraries.Count == 1 ? "y" : "ies")}.");
      return true;
    }

    /// <summary>Loads the editor from a script, without showing its window.</summary>
    public static bool Run_GrasshopperScripted()
    {
      Instances.LoadEditor();
      RhinoApp.WriteLine($"Grasshopper editor loaded, window {(Instances.DocumentEditor.Visible ? "shown" : "hidden")}.");
      return true;
    }

    /// <summary>Asks for a definition file and opens it.</summary>
    public static bool Run_GrasshopperOpen()
    {
      var dialog = new Rhino.UI.OpenFileDialog { Title = "Grasshopper file to open", Filter = "Grasshopper Files|*.gh;*.ghx" };
      return dialog.ShowOpenDialog() && Run_GrasshopperOpen(dialog.FileName);
    }

    /// <summary>Loads the editor and opens a definition file onto its canvas.</summary>
    public static bool Run_GrasshopperOpen(string filename)
    {
      Instances.LoadEditor().Visible = true;
      var io = new GH_DocumentIO();
      if (!io.Open(filename))
        return false;
      io.Document.FilePath = filename;
      Instances.DocumentServer.AddDocument(io.Document);
      Instances.ActiveCanvas.Document = io.Document;
      return true;
    }

    /// <summary>Lists the folders the component libraries were loaded from.</summary>
    public static bool Run_GrasshopperFolders()
    {
      var libraries = Instances.ComponentServer.Libraries;
      RhinoApp.WriteLine("Component library folders:");
      foreach (var folder in libraries.Select(l => System.IO.Path.GetDirectoryName(l.Location)).Distinct())
        RhinoApp.WriteLine("  " + folder);
      foreach (var library in libraries)
        RhinoApp.WriteLine($"  {library.Name}: {library.Location}");
      return true;
    }

    /// <summary>Prints the editor settings kept for this session.</summary>
    public static bool Run_GrasshopperDeveloperSettings()
    {
      RhinoApp.WriteLine($"Grasshopper developer settings: LoadOneByOne={Instances.LoadOneByOne}" + (Instances.Settings.Keys.Any() ? ", " + Instances.Settings : ""));
      return true;
    }

    /// <summary>Reloads changed libraries: none, since assemblies the host loaded stay loaded for the session.</summary>
    public static List<string> Run_GrasshopperReloadAssemblies()
    {
      RhinoApp.WriteLine("No component library was reloaded: the host loads them once, at its start.");
      return new List<string>();
    }

    public static bool Run_GrasshopperExportHelp()
    {
      RhinoApp.WriteLine("The node editor stand-in has no help files to export.");
      return false;
    }

    public static bool Run_GrasshopperGetSDKDocumentation()
    {
      RhinoApp.WriteLine("No node editor SDK documentation is available in this host.");
      return false;
    }

    /// <summary>Bakes the bake-capable objects of the document on the canvas into the active host document.</summary>
    public static bool Run_GrasshopperBake()
    {
      var document = Instances.ActiveCanvas?.Document;
      if (document == null)
      {
        RhinoApp.WriteLine("No Grasshopper document is open.");
        return false;
      }
      var ids = new List<Guid>();
      foreach (var baker in document.EnabledObjects().OfType<IGH_BakeAwareObject>().Where(b => b.IsBakeCapable))
        baker.BakeGeometry(RhinoDoc.ActiveDoc, ids);
      RhinoApp.WriteLine($"{ids.Count} object(s) baked.");
      return ids.Count > 0;
    }
  }
}
