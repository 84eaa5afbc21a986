// Stand-in for the host SDK's list of file types a file plug-in offers.
using System.Collections.Generic;

namespace Rhino.PlugIns
{
  public class FileTypeList
  {
    internal readonly List<(string Description, string[] Extensions, bool ShowOptionsButton)> Types = new List<(string, string[], bool)>();

    public FileTypeList() { }

    public FileTypeList(string description, string extension) { AddFileType(description, extension); }

    public int AddFileType(string description, string extension, bool showOptionsButtonInFileDialog = false) =>
      AddFileType(description, new[] { extension }, showOptionsButtonInFileDialog);

    public int AddFileType(string description, IEnumerable<string> extensions, bool showOptionsButtonInFileDialog = false)
    {
      Types.Add((description, new List<string>(extensions).ToArray(), showOptionsButtonInFileDialog));
      return Types.Count - 1;
    }
  }
}
