/*
 * Runs a Grasshopper definition as a Rhino command. RunCommand gets a GH_Document from
 * GetDocument, passes it to GH_RhinoScriptInterface.RunAsCommand, then redraws the views and
 * returns that result. In interactive mode the file comes from an open dialog; in scripted mode a
 * typed path is normalized by TuneUpPath first. A null document cancels the command.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Plugin;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI;

namespace GrasshopperPlugin
{
  [Guid("58299BD4-9461-40C5-9764-CF01C13E0AAE")]
  public class GrasshopperPlayerCommand : Command
  {
    public override string EnglishName
    {
      get { return "GrasshopperPlayer"; }
    }
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      GH_Document graph = GetDocument(mode);
      if (graph == null)
        return Result.Cancel;
      var script = new GH_RhinoScriptInterface();
      var rc = script.RunAsCommand(graph, this, doc, mode);
      doc.Views.Redraw();
      return rc;
    }
    /// <summary>
    /// Tries the path as given, then expands a leading ~/ to the user profile and rewrites $NAME as
    /// %NAME% so ExpandEnvironmentVariables can resolve it, e.g. "$TEMP/a.gh" becomes
    /// "%TEMP%/a.gh"; if that file still does not exist, it falls back to Rhino's file search.
    /// </summary>
    static string TuneUpPath(string path)
    {
      if (File.Exists(path))
        return path;
      if (path.StartsWith("~/", StringComparison.InvariantCulture))
      {
        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        path = Path.Combine(home, path.Substring(2));
      }
      path = Regex.Replace(path, @"\$([a-zA-Z_]+[a-zA-Z0-9_]*)", "%$1%", RegexOptions.CultureInvariant);
      path = Environment.ExpandEnvironmentVariables(path);
      if (File.Exists(path))
        return path;
      path = FileSettings.FindFile(path);
      return path;
    }
    static GH_Document GetDocument(RunMode mode)
    {
      var document_io = new GH_DocumentIO();
      switch (mode)
      {
        case RunMode.Interactive:
          document_io.Open();
          break;
        case RunMode.Scripted:
          string path = String.Empty;
          var rc = RhinoGet.GetString("Path of *.gh file to play", false, ref path);
          if (rc != Result.Success)
            return null;
          var tuned_path = TuneUpPath(path);
          document_io.Open(tuned_path);
          // Reports the path as typed, and only when nothing loaded and the tuned path does not
          // exist.
          if (document_io.Document == null && !File.Exists(tuned_path))
            RhinoApp.WriteLine(LOC.STR("Unable to load document: " + path));
          break;
      }
      return document_io.Document;
    }
  }
}
