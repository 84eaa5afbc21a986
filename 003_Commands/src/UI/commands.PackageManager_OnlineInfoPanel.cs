/*
 * Side panel that replaces its entire content with either the online-package detail view or a "no
 * results" message each time NoResults is set.
 */
using Eto.Drawing;
using Eto.Forms;

namespace Commands.UI
{
  class OnlineInfoPanel : Panel
  {
    bool m_no_results;
    public bool NoResults
    {
      private get
      {
        return m_no_results;
      }
      set
      {
        // CaptionText is read when NoResults is set to true, so set the caption first; changing it
        // afterwards does not update the message already shown.
        if (value)
          Content = new NoSearchResultsSidePanel(CaptionText);
        else
          Content = new OnlinePackagesSidePanel();

        m_no_results = value;
      }
    }

    public string CaptionText
    {
      get;
      set;
    }

    public OnlineInfoPanel()
    {
      if (NoResults)
      {
        Content = new NoSearchResultsSidePanel(CaptionText);
        return;
      }

      Content = new OnlinePackagesSidePanel();
    }
  }
}
