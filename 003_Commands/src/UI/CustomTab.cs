/*
 * A tab control whose Refresh setter, when given true, replaces the first page's content with a
 * new OnlineLayout on the UI thread before storing the flag.
 */
using Eto.Forms;
using Rhino.UI.Controls;


namespace Commands.UI
{
  class CustomTab : TabControl
  {   
    private bool m_refresh;

    public bool Refresh
    {
      get => m_refresh;
      set
      {
        if (true == value)
        {
          Application.Instance.Invoke(() =>
          {
            Control ctrl;
            // The tab control must already hold at least one page.
            var page = Pages[0];
            ctrl = new OnlineLayout();
            page.Content = ctrl;
            return ctrl;
          });
        }
        m_refresh = value;
      }
    }
  }
}
