// Stand-in for the host SDK's save-file dialog: prints its title and reads the file name from the command line, handing
// back its full path; an empty answer or Cancel cancels. A name without an extension gets the default one.
using System;
using System.IO;

namespace Rhino.UI
{
  public class SaveFileDialog
  {
    public string Title { get; set; }
    public string Filter { get; set; }
    public string InitialDirectory { get; set; }
    public string FileName { get; set; }
    public string DefaultExt { get; set; }

    public bool ShowSaveDialog()
    {
      var answer = RhinoApp.ReadAnswer(string.IsNullOrEmpty(FileName) ? Title ?? "File name" : $"{Title} <{FileName}>");
      if (string.IsNullOrEmpty(answer) || answer.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
        return false;
      answer = answer.Trim('"');
      FileName = Path.GetFullPath(string.IsNullOrEmpty(Path.GetExtension(answer)) && !string.IsNullOrEmpty(DefaultExt) ? answer + "." + DefaultExt.TrimStart('.') : answer);
      return true;
    }
  }
}
