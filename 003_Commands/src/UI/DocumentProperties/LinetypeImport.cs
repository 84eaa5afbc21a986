/*
 * Row model for the linetype import grid: one linetype and a Selected flag that notifies when
 * SetProperty reports a new value.
 */
using Rhino.DocObjects;
using Rhino.UI;

namespace Commands.UI.DocumentProperties
{
  public class LinetypeImport :ViewModel
  {
    public Linetype Linetype { get; set; }

    private bool m_selected;
    public bool Selected {
      get => m_selected;
      set
      {
        if (SetProperty(value, ref m_selected))
          RaisePropertyChanged(nameof(Selected));
      }
    }
  }
}
