/*
 * Builds a splitter whose second pane carries a thin divider line next to the caller's content.
 * The real second pane is a layout that stacks a row holding one line above a row that puts the
 * other line beside an inner panel. The Panel2 property swaps content only in that inner panel.
 * The Orientation setter shows the line that fits the current split and hides the other.
 */
using Eto.Forms;
using Rhino.Runtime;
using Rhino.UI.Controls;

namespace RDK.Controls
{
  class CustomSplitter : Splitter
  {
    readonly Panel m_panel2 = new Panel();
    readonly SplitterLine m_line_vertical = new SplitterLine(true);
    readonly SplitterLine m_line_horizontal = new SplitterLine(false);

    public CustomSplitter()
    {
      var line_panel = new TableLayout();
      line_panel.Rows.Add(new TableRow(m_line_vertical));

      var line_container = new TableLayout();
      line_container.Rows.Add(new TableRow(m_line_horizontal, m_panel2));

      // Outer layout: the row with m_line_vertical sits above the row holding m_line_horizontal
      // and the content panel.
      var panel = new TableLayout();
      panel.Rows.Add(new TableRow(line_panel));
      panel.Rows.Add(new TableRow(line_container));

      // This goes through the hiding setter below, so the base minimum becomes twice
      // RhinoLayout.SplitterWidth.
      Panel2MinimumSize = RhinoLayout.SplitterWidth;
      base.Panel2 = panel;
      // Re-assigning the current orientation runs the setter below, so the line visibility matches
      // from the start.
      Orientation = base.Orientation;
    }

    /// <summary>
    /// Hides the base Panel2, which holds the line layout, so callers set and read the inner
    /// panel's content instead.
    /// </summary>
    public new Control Panel2
    {
      get { return m_panel2.Content; }
      set { m_panel2.Content = value; }
    }

    /// <summary>
    /// The setter adds room for the divider line; the getter returns the base value with that width
    /// already added.
    /// </summary>
    public new int Panel2MinimumSize
    {
      get { return base.Panel2MinimumSize; }
      set { base.Panel2MinimumSize = value + RhinoLayout.SplitterWidth; }
    }

    public new Orientation Orientation
    {
      get { return base.Orientation; }
      set
      {
        base.Orientation = value;
        // Lines are drawn only on Windows; elsewhere both stay hidden.
        if (value == Orientation.Horizontal)
        {
          m_line_horizontal.Visible = HostUtils.RunningOnWindows;
          m_line_vertical.Visible = false;
        }
        else if (value == Orientation.Vertical)
        {
          m_line_vertical.Visible = HostUtils.RunningOnWindows;
          m_line_horizontal.Visible = false;
        }
      }
    }
  }
}
