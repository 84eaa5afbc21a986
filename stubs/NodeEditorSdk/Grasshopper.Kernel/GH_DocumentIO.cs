// Stand-in for the node editor's document reader and writer. The stand-in cannot read or write definition files
// (*.gh, *.ghx): opening one reports that it could not be opened, and saving writes nothing.
using System;
using System.IO;
using Rhino;

namespace Grasshopper.Kernel
{
  public class GH_DocumentIO
  {
    public GH_DocumentIO() { }

    public GH_DocumentIO(GH_Document document) { Document = document; }

    /// <summary>When on, saving overwrites files without asking.</summary>
    public static bool DisableOverwriteProtection { get; set; }

    public GH_Document Document { get; set; }

    /// <summary>The open-file dialog: reads a file name from the command line, then opens it.</summary>
    public bool Open()
    {
      var dialog = new Rhino.UI.OpenFileDialog { Title = "Grasshopper file to open", Filter = "Grasshopper Files|*.gh;*.ghx" };
      return dialog.ShowOpenDialog() && Open(dialog.FileName);
    }

    public bool Open(string path)
    {
      Document = null;
      if (string.IsNullOrEmpty(path) || !File.Exists(path))
      {
        RhinoApp.WriteLine($"Grasshopper file not found: {path}");
        return false;
      }
      RhinoApp.WriteLine($"{path} could not be opened: the node editor stand-in cannot read Grasshopper definition files.");
      return false;
    }

    /// <summary>Saves the document without dialogs; false, since the stand-in cannot write definition files.</summary>
    public bool SaveQuiet(string path)
    {
      RhinoApp.WriteLine($"{path} was not written: the node editor stand-in cannot write Grasshopper definition files.");
      return false;
    }
  }
}
