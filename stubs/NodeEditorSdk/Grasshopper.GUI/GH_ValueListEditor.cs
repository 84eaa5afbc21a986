// Stand-in for the node editor's value list editor window: it keeps the items it is given (headless, no one edits
// them, so it reports no change).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Special;

namespace Grasshopper.GUI
{
  public class GH_ValueListEditor : Form
  {
    readonly List<GH_ValueListItem> m_items = new List<GH_ValueListItem>();

    public bool Changed { get; private set; }

    public void CenterFormOnCursor(bool limitToScreen) => GH_WindowsFormUtil.CenterFormOnCursor(this, limitToScreen);

    public void AssignValues(IEnumerable<GH_ValueListItem> items)
    {
      m_items.Clear();
      m_items.AddRange(items.Select(item => new GH_ValueListItem(item.Name, item.Expression)));
      Changed = false;
    }

    public List<GH_ValueListItem> RetrieveValues() => m_items.Select(item => new GH_ValueListItem(item.Name, item.Expression)).ToList();
  }
}
