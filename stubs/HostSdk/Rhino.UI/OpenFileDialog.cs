// Stand-in for the host SDK's open-file dialog: prints its title and reads the file name (several, split by
// ';', when MultiSelect) from the command line, handing back full paths; an empty answer or Cancel cancels.
using System;
using System.IO;
using System.Linq;

namespace Rhino.UI
{
  public class OpenFileDialog
  {
    public string Title { get; set; }
    public string Filter { get; set; }
    public string InitialDirectory { get; set; }
    public bool MultiSelect { get; set; }
    public string FileName { get; set; }
    public string DefaultExt { get; set; }
    public string[] FileNames { get; private set; } = new string[0];

    public bool ShowOpenDialog()
    {
      var answer = RhinoApp.ReadAnswer(string.IsNullOrEmpty(Title) ? "File name" : Title);
      if (string.IsNullOrEmpty(answer) || answer.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
        return false;
      FileNames = (MultiSelect ? answer.Split(';') : new[] { answer }).Select(n => n.Trim().Trim('"')).Where(n => n.Length > 0).Select(Path.GetFullPath).ToArray();
      FileName = FileNames.FirstOrDefault();
      return FileName != null;
    }
  }
}
