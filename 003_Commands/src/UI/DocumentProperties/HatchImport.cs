/*
 * Row model for the hatch import grid: one hatch pattern, a notifying Selected flag, and the grid
 * that shows the row.
 */
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.UI.DocumentProperties
{
  public class HatchImport:ViewModel
  {
    private bool m_selected;
    public bool Selected {
      get => m_selected;
      set
      {
        if (SetProperty(value, ref m_selected))
          RaisePropertyChanged(nameof(Selected));
      }
    }
    public HatchPattern HatchPattern { get; set; }
    public GridView Grid { get; set; }
  }
}
