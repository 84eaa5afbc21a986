/*
 * View models behind the style chooser: one row per dimension style, held in name order, with a
 * nullable Include flag that starts true. GetIncludeList returns the styles whose Include is
 * exactly true, so unchecked and null rows are both left out.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.UI;

namespace Commands.UI.AnnotationStyles
{
  class ChooseStylesStyleViewModel : ViewModel
  {
    public ChooseStylesStyleViewModel(DimensionStyle style)
    {
      Style = style;
    }

    public string Name => Style.Name;

    public bool? Include
    {
      get => m_include;
      set => SetProperty(value, ref m_include);
    }
    bool? m_include = true;

    public DimensionStyle Style { get; }
  }

  class ChooseStylesViewModel : ViewModel
  {
    public ChooseStylesViewModel(IEnumerable<DimensionStyle> styles)
    {
      // Sorted by Name once here, and the grid shows the rows in this order.
      var sorted = styles.OrderBy(item => item.Name);
      foreach (var style in sorted)
        Styles.Add(new ChooseStylesStyleViewModel(style));
    }

    public ObservableCollection<ChooseStylesStyleViewModel> Styles { get; } = new DataStoreCollection<ChooseStylesStyleViewModel>();

    public DimensionStyle[] GetIncludeList()
    {
      return (from style in Styles
              where style.Include == true
              select style.Style).ToArray();
    }
  }
}
