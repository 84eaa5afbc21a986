/*
 * Builds the editor for one style: a top area with the name and scale fields beside the preview,
 * and under it a scrollable list of sections for font, text, dimensions, arrows, units, leaders
 * and tolerance. On Windows a vertical Splitter holds the two areas, and each section is an
 * Expander whose open state is stored per panel type in a static dictionary. On other platforms
 * the areas are stacked and the sections become tabs. Changes to this panel's DataContext are
 * copied to every section panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Collections;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;

namespace Commands.UI.AnnotationStyles
{
  class StylePanel : StyleBasePanel
  {
    /// <summary>
    /// The preview's base width: its height is this value times PreviewHeightScale, and the resize
    /// handler divides by that scale to get the width back.
    /// </summary>
    const int MIN_PREVIEW_HEIGHT = 275;

    TableLayout m_main_layout = null;
    public StylePanel(RhinoDoc rhino_doc) : base(false)
    {
      InitializeComponents(rhino_doc);
    }

    public static int EditWidth => 140;

    void InitializeComponents(RhinoDoc rhino_doc)
    {
      var name_and_scale_panel = new StyleNameAndScalePanel();
      var preview_panel = new PreviewPanel();
      var name_scale_and_preview_panel = new TableLayout { Padding = 0, Spacing = StandardLayout.Spacing, Rows =
      {
        new TableRow( name_and_scale_panel, preview_panel) { ScaleHeight = true }
      } };
      // The top area's height is the scaled preview height plus vertical padding plus 2. With a
      // scale of 0.5 and padding totalling 10, that is 137 + 10 + 2 = 149.
      var preview_max_height = (int)(MIN_PREVIEW_HEIGHT * StyleViewModel.PreviewHeightScale) + StandardLayout.Padding.Vertical + 2;
      var preview_panel_with_border = new Rhino.UI.Controls.PanelWithBorder
      {
        Padding = StandardLayout.Padding,
        BorderThickness = HostUtils.RunningOnWindows ? 1 : 0,
        Content = name_scale_and_preview_panel,
        Height = preview_max_height
      };
      var scrollable_style_panels = new Scrollable
      {
        Border = HostUtils.RunningOnWindows ? BorderType.Line : BorderType.None,
        Padding = StandardLayout.Padding,
        Content = CreateStylePanels(rhino_doc),
      };

      if (HostUtils.RunningOnWindows)
      {
        var v_split_layout = new Splitter
        {
          Orientation = Orientation.Vertical,
          Panel1 = preview_panel_with_border,
          Panel2 = scrollable_style_panels,
          Panel1MinimumSize = 190
        };
        Content = v_split_layout;
        return;
      }

      // On macOS, size_set stops resizing after the first size is applied. On other non-Windows
      // hosts it stays false, so the preview keeps following the name panel.
      bool size_set = false;
      name_and_scale_panel.SizeChanged += (sender, args) =>
      {
        if (size_set)
          return;
        var preview_height = MIN_PREVIEW_HEIGHT * StyleViewModel.PreviewHeightScale;
        // The preview is never shorter than its scaled base height and grows with the name panel
        // while keeping its ratio. A name panel 300 high with a scale of 0.5 gives a 600 by 300
        // preview.
        var height = Math.Max(preview_height, name_and_scale_panel.Height);
        var size = new Size((int)(height / StyleViewModel.PreviewHeightScale), (int)height);
        if (preview_panel.Size == size)
          return;
        size_set = HostUtils.RunningOnOSX;
        preview_panel.Size = size;
      };

      var panel = new TableLayout
      {
        Padding = StandardLayout.Padding,
        Spacing = StandardLayout.Spacing,
        Rows =
        {
          new TableRow { Cells = { preview_panel_with_border } },
          new TableRow(scrollable_style_panels) { ScaleHeight = HostUtils.RunningOnWindows }
        }
      };
      Content = panel;

    }

    Control CreateStylePanels(RhinoDoc rhino_doc)
    {
      var items = new [] {
        new object[] { Localization.LocalizeString("Font", this, 177), new FontPanel() },
        new object[] { Localization.LocalizeString("Text", this, 1047), new TextPanel ()},
        new object[] { Localization.LocalizeString("Dimensions", this, 1048), new LinePanel() },
        new object[] { Localization.LocalizeString("Arrows", this, 1049), new ArrowPanel() },
        new object[] { Localization.LocalizeString("Length units", 90), new LengthUnitsPanel(rhino_doc) },
        new object[] { Localization.LocalizeString("Angular units", 1050), new AngularUnitsPanel() },
        new object[] { Localization.LocalizeString("Leaders", this, 1052), new LeaderPanel() },
        new object[] { Localization.LocalizeString("Tolerance", this, 1053), new TolerancePanel() }
      };

      // The section panels are created before any context exists, so each DataContext change is
      // copied down to them. The inequality check skips panels that already hold it.
      DataContextChanged += (sender, args) =>
       {
         foreach (var panel in items.Select(item => item[1]).OfType<Control>())
         {
           if (panel.DataContext != DataContext)
             panel.DataContext = DataContext;
         }
       };

      m_main_layout = new TableLayout
      {
        Padding = 0,
        Spacing = StandardLayout.Spacing
      };

      if (HostUtils.RunningOnWindows)
      {
        // Windows
        foreach (object[] item in items)
        {
          var expander = new Expander { Header = item[0] as string, Content = item[1] as Control, Expanded = ExpandByDefault(item[1]) };
          // The ArrowPanel's labels are resized each time its expander opens.
          if (item[1] is ArrowPanel)
            expander.ExpandedChanged += (s, e) =>
              {
                if (expander.Expanded)
                  (item[1] as ArrowPanel).ResizeArrowLabels();
              };
          m_main_layout.Rows.Add(expander);
        }
        // Expander states are also saved on unload, besides the calls from the options page on
        // Apply and Cancel.
        UnLoad += (sender, args) =>
        {
          SaveExpandedStates();
        };

      }
      else
      {
        var tab_control = new TabControl();
        foreach (object[] item in items)
        {
          // On other platforms each section panel is set to a width of 800 before it is put in its
          // tab.
          if (item[1] is Control style_control)
            style_control.Width = 800;
          tab_control.Pages.Add(new TabPage { Text = item[0] as string, Content = new TableLayout {Padding = 0, Spacing = StandardLayout.Spacing, Rows = {new TableRow(item[1] as Control) { ScaleHeight = true}}} });
        }
        m_main_layout.Rows.Add(tab_control);
      }
      // The trailing null row takes up the extra height, which keeps the sections at the top.
      m_main_layout.Rows.Add(null);
      return m_main_layout;
    }

    /// <summary>
    /// The dictionary is keyed by section panel type, so the stored state is shared by all
    /// StylePanel instances and outlives each one. A type with no saved entry opens collapsed.
    /// </summary>
    static readonly Dictionary<Type, bool> g_expanded_states = new Dictionary<Type, bool>();

    static bool ExpandByDefault(object panel)
    {
      if (g_expanded_states.TryGetValue(panel.GetType(), out var expanded))
        return expanded;
      return false;
    }

    public void SaveExpandedStates()
    {
      if (m_main_layout == null)
        return;
      // Controls that are not an Expander, such as the tab control, give a null type and are
      // skipped.
      foreach (var control in m_main_layout.Controls)
      {
        var expander = control as Expander;
        Type type = expander?.Content?.GetType();
        if (type != null)
          g_expanded_states[type] = expander.Expanded;
      }
    }
  }
}
