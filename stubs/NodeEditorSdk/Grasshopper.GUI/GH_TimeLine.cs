// Stand-in for the node editor SDK's timeline control: lists recent files; picking one raises FileSelected with its path.
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.GUI.MRU;

namespace Grasshopper.GUI
{
  public class GH_TimeLine : UserControl
  {
    public delegate void FileSelectedEventHandler(object sender, string path);

    public event FileSelectedEventHandler FileSelected;

    public List<GH_MRU_Entry> Entries { get; } = new List<GH_MRU_Entry>();

    public void SetupTimeline(IEnumerable<GH_MRU_Entry> entries)
    {
      Entries.Clear();
      Entries.AddRange(entries);
    }
  }
}
