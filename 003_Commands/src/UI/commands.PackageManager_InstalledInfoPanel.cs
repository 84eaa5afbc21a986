/*
 * Side panel that replaces its entire content with either the installed-package detail view or a
 * "no results" message each time NoResults is set.
 */
using Eto.Drawing;
using Eto.Forms;

namespace Commands.UI
{
  class InstalledInfoPanel : Panel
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
          Content = new InstalledPackagesSidePanel();

        m_no_results = value;
      }
    }

    public string CaptionText
    {
      get;
      set;
    }

    public InstalledInfoPanel()
    {
      if (NoResults)
      {
        Content = new NoSearchResultsSidePanel(CaptionText);
        return;
      }

      Content = new InstalledPackagesSidePanel();
    }
  }
}
