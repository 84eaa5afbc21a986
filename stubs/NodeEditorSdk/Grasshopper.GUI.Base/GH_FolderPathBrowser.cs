// Stand-in for the node editor SDK's path box (an Eto control): holds a path and raises PathChanged when it changes.
using Eto.Forms;

namespace Grasshopper.GUI.Base
{
  public class GH_FolderPathBrowser : Panel
  {
    public delegate void PathChangedEventHandler(GH_FolderPathBrowser sender, string nPath);

    public event PathChangedEventHandler PathChanged;

    string m_path = "";

    public string Path
    {
      get => m_path;
      set
      {
        if (m_path == value) return;
        m_path = value;
        PathChanged?.Invoke(this, value);
      }
    }

    public string BrowseText { get; set; }

    public string Filter { get; set; }

    public bool RequireExisting { get; set; }
  }
}
