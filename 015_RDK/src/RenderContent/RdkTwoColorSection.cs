/*
 * Builds and drives a property section with two colour pickers, a sub-node control for each
 * colour, and two toggle buttons, all bound to a view model. User clicks on the toggles are
 * written to the view model, and the view model's property-change notifications refresh the
 * toggles. Listeners are hooked only after load completes and unhooked on unload. When the
 * section's width crosses a threshold, its layout is rebuilt between a side-by-side form and a
 * stacked form, and the label widths are recalculated on a later UI pass.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using RDK.Controls;
using RDK.Utilities;
using img = Rhino.Resources.Assets.Rhino.Eto.Icons;

namespace RDK.RenderContent
{
  /// <summary>
  /// The attribute gives this section type a fixed GUID, just as ViewModelId reads the fixed GUID
  /// of RdkTwoColorViewModel.
  /// </summary>
  [Guid("071419F0-C734-40BA-87FE-F69E8BCC3B22")]
  class RdkTwoColorSection : TwoColorSection
  {
    ColorButton m_color2_picker;
    ColorButton m_color1_picker;
    /// <summary>
    /// Each label holds normal, small and tiny text variants; the widths below are always measured
    /// from NormalText.
    /// </summary>
    DynamicLabel m_color_one_lb;
    DynamicLabel m_color_two_lb;
    SubNodeCtrl m_color_one_subnode;
    SubNodeCtrl m_color_two_subnode;
    ToggleButton m_swap_colors_btn;
    ToggleButton m_super_sample_btn;

    /// <summary>
    /// Each toggle has a normal image and tooltip plus a "varies" pair, which is shown when the
    /// matching view model value is null.
    /// </summary>
    Image m_swap_colors_img;
    Image m_swap_colors_varies_img;
    Image m_super_sample_img;
    Image m_super_sample_varies_img;
    /// <summary>
    /// Pixel size of the square toggle images; the constructor sets it before InitializeComponents,
    /// which reads it.
    /// </summary>
    int m_seg_button_size;

    /// <summary>
    /// Width threshold for RedoLayout: a width of 171 gives the normal layout, while 170 or less
    /// gives the compact one.
    /// </summary>
    int m_width_change = 170;
    List<DynamicLabel> m_labels;
    Panel m_panel;
    /// <summary>
    /// Records which arrangement m_panel currently holds, so RedoLayout rebuilds the layout only
    /// when the width crosses the threshold.
    /// </summary>
    bool m_bNormalLayout;

    string m_swap_colors_tooltip, m_swap_colors_varies_tooltip, m_super_sample_tooltip, m_super_sample_varies_tooltip;

    /// <summary>
    /// Guards against running the cleanup in Dispose more than once.
    /// </summary>
    bool bDisposed = false;

    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Colors", Localization.LocalizeString("Colors", 569)); }
    }

    public override int SectionHeight
    {
      get { return 70; }
    }

    public override Guid ViewModelId
    {
      get { return typeof(RdkTwoColorViewModel).GUID; }
    }

    /// <summary>
    /// The image size must be set before InitializeComponents builds the buttons, and the controls
    /// must exist before InitializeLayout places them.
    /// </summary>
    public RdkTwoColorSection()
    {
      m_seg_button_size = 24;
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// The base class is disposed first, then each child control; nulling the fields makes the ?.
    /// calls in HookViewModel and UnHookViewModel skip them afterwards.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (bDisposed)
        return;
      bDisposed = true;
      base.Dispose(disposing);

      if (null != m_color_one_subnode)
      {
        m_color_one_subnode.Dispose();
        m_color_one_subnode = null;
      }

      if (null != m_color_two_subnode)
      {
        m_color_two_subnode.Dispose();
        m_color_two_subnode = null;
      }

      if (null != m_color1_picker)
      {
        m_color1_picker.Dispose();
        m_color1_picker = null;
      }

      if (null != m_color2_picker)
      {
        m_color2_picker.Dispose();
        m_color2_picker = null;
      }
    }

    /// <summary>
    /// Works only in the normal layout. Example: if both labels measure 40 and 46, the first pass
    /// sets width to 45 and the second to 51. A section width of 150 then gives every label 14, 250
    /// gives 35, and 350 gives 51.
    /// </summary>
    void SetLabelWidths()
    {
      try
      {
        if (!m_bNormalLayout)
          return;

        float width = 0;
        foreach (DynamicLabel label in m_labels)
        {
          float w = RdkUtilities.MeasureString(label.NormalText, label.Font).Width;
          if (w > width)
            width = w + 5;
        }
        float w1 = 0;

        // On a platform that is neither Windows nor macOS, w1 stays 0 and every label is set to
        // width 0.
        if (HostUtils.RunningOnWindows)
        {
          if (Width < 200)
            w1 = 14;
          else if (Width < 300)
            w1 = 35;
          else
            w1 = width;
        }

        if (HostUtils.RunningOnOSX)
        {
          if (Width < 200)
            w1 = 14;
          else if (Width < 300)
            w1 = 35;
          else
            w1 = width;
        }

        foreach (DynamicLabel label in m_labels)
          label.Width = (int)w1;
      }
      catch { } // could crash when resizing scene browser, not sure why
    }

    /// <summary>
    /// Sets every label to the widest NormalText width plus 5, whatever the section width is.
    /// </summary>
    void SetFullLengthLabels()
    {
      float width = 0;
      foreach (DynamicLabel label in m_labels)
      {
        float w = RdkUtilities.MeasureString(label.NormalText, label.Font).Width;
        if (w > width)
          width = w + 5;
      }
      foreach (DynamicLabel label in m_labels)
        label.Width = (int)width;
    }

    void InitializeComponents()
    {
      m_swap_colors_tooltip = Localization.LocalizeString("Swap colors", 570);
      m_swap_colors_varies_tooltip = Localization.LocalizeString("Swap colors varies", 571);
      m_super_sample_tooltip = Localization.LocalizeString("Super sample", 1230);
      m_super_sample_varies_tooltip = Localization.LocalizeString("Super sample varies", 1231);

      // Loads each SVG icon at the square segment-button size.
      m_swap_colors_img = img.TryGet(Rhino.Resources.ResourceIds.Svg_TexturesSwapColorsSvg,
                                     new Eto.Drawing.Size(m_seg_button_size, m_seg_button_size));
      m_swap_colors_varies_img = img.TryGet(Rhino.Resources.ResourceIds.Svg_TexturesSwapColorsVariesSvg,
                                     new Eto.Drawing.Size(m_seg_button_size, m_seg_button_size));
      m_super_sample_img = img.TryGet(Rhino.Resources.ResourceIds.Svg_TexturesSuperSampleSvg,
                                     new Eto.Drawing.Size(m_seg_button_size, m_seg_button_size));
      m_super_sample_varies_img = img.TryGet(Rhino.Resources.ResourceIds.Svg_TexturesSuperSampleVariesSvg,
                                     new Eto.Drawing.Size(m_seg_button_size, m_seg_button_size));
      
      m_swap_colors_btn = new ToggleButton() { ToolTip = m_swap_colors_tooltip, Image = m_swap_colors_img, Style = "noborder" };
      m_super_sample_btn = new ToggleButton() { ToolTip = m_super_sample_tooltip, Image = m_super_sample_img, Style = "noborder" };

      // Both sub-nodes are built the same way and differ only in their key string; the pickers
      // receive the same keys in OnViewModelActivated.
      m_color_one_subnode = new SubNodeCtrl(string.Empty, Guid.Empty, this, "color-one", true, false, true, true, false);
      m_color_two_subnode = new SubNodeCtrl(string.Empty, Guid.Empty, this, "color-two", true, false, true, true, false);
      // This copies the section's current CanVary value; CanVaries copies it again later.
      m_color_one_subnode.CanVary = CanVary;
      m_color_two_subnode.CanVary = CanVary;

      m_color_one_lb = new DynamicLabel();
      m_color_one_lb.NormalText = Localization.LocalizeString("Color 1", 572);
      m_color_one_lb.SmallText = Localization.LocalizeString("Col 1", 1899);
      m_color_one_lb.TinyText = Localization.LocalizeString("C1", 1900);

      m_color_two_lb = new DynamicLabel();
      m_color_two_lb.NormalText = Localization.LocalizeString("Color 2", 573);
      m_color_two_lb.SmallText = Localization.LocalizeString("Col 2", 1901);
      m_color_two_lb.TinyText = Localization.LocalizeString("C2", 1902);

      m_labels = new List<DynamicLabel>();
      m_labels.Add(m_color_one_lb);
      m_labels.Add(m_color_two_lb);

      // Both pickers accept drops and are set to use alpha.
      m_color1_picker = new ColorButton() { AllowDrop = true };
      m_color2_picker = new ColorButton() { AllowDrop = true };
      m_color1_picker.SetUseAlpha(true);
      m_color2_picker.SetUseAlpha(true);
    }

    /// <summary>
    /// Builds the normal (wide) arrangement: each label and picker pair sits beside its sub-node,
    /// with the toggle row below them. The null entries act as empty filler cells and rows.
    /// </summary>
    void InitializeLayout()
    {
      m_bNormalLayout = true;
      var buttons = new TableLayout()
      {
        Padding = new Eto.Drawing.Padding(0, 2, 0, 0),
        Rows =
        {
          new TableRow(null, new TableCell(m_swap_colors_btn, false), new TableCell(m_super_sample_btn, false)),
          null
        }
      };

      var layout1 = new TableLayout() { Rows = { new TableRow(m_color_one_lb, m_color1_picker) } };
      var layout1b = new TableLayout()
      {
        Spacing = new Size(4, 2),
        Rows =
        {
          new TableRow(layout1, m_color_one_subnode),
          null
        }
      };

      var layout2 = new TableLayout() { Rows = { new TableRow(m_color_two_lb, m_color2_picker) } };
      var layout2b = new TableLayout()
      {
        Spacing = new Size(4, 2),
        Rows =
        {
          new TableRow(layout2, m_color_two_subnode),
          null
        }
      };

      var layout3 = new TableLayout()
      {
        Rows =
        {
          new TableRow(layout1b),
          new TableRow(layout2b),
          null
        }
      };

      // The colour rows sit inside m_panel so that RedoLayout can replace them without touching
      // the outer table or the toggle row.
      m_panel = new Panel();
      m_panel.Content = layout3;

      // m_table_padding comes from the base class.
      TableLayout layout = new TableLayout() { Padding = m_table_padding, Spacing = new Size(0, 2) };
      layout.Rows.Add(new TableRow(m_panel));
      layout.Rows.Add(new TableRow(buttons));
      layout.Rows.Add(null);
      Content = layout;
    }

    /// <summary>
    /// Above the threshold it restores the same nesting that InitializeLayout builds. At or below
    /// it, each sub-node moves onto its own row beneath its label and picker.
    /// </summary>
    void RedoLayout()
    {
      if (Width > m_width_change)
      {
        if (!m_bNormalLayout)
        {
          m_bNormalLayout = true;

          var layout1 = new TableLayout() 
          { Rows = 
            { 
              new TableRow(m_color_one_lb, m_color1_picker) 
            }
          };

          var layout1b = new TableLayout()
          {
            Spacing = new Size(4, 2),
            Rows =
            {
              new TableRow(layout1, m_color_one_subnode),
              null
            }
          };

          var layout2 = new TableLayout()
          {
            Rows =
            {
              new TableRow(m_color_two_lb, m_color2_picker)
            }
          };

          var layout2b = new TableLayout()
          {
            Spacing = new Size(4, 2),
            Rows =
            {
              new TableRow(layout2, m_color_two_subnode),
              null
            }
          };

          var layout3 = new TableLayout()
          {
            Rows =
            {
              new TableRow(layout1b),
              new TableRow(layout2b),
              null
            }
          };
          m_panel.Content = layout3;
        }
      }
      else
      {
        if (m_bNormalLayout)
        {
          m_bNormalLayout = false;

          SetFullLengthLabels(); // workaround for eto bug where if label is empty and it moves

          var layout1 = new TableLayout()
          {
            Spacing = new Size(4, 2),
            Rows =
            {
              new TableRow(m_color_one_lb, m_color1_picker),
              null
            }
          };

          var layout2 = new TableLayout()
          {
            Spacing = new Size(4, 2),
            Rows =
            {
              new TableRow(m_color_two_lb, m_color2_picker),
              null
            }
          };

          // In compact form the four rows stack as: colour 1 pair, sub-node 1, colour 2 pair,
          // sub-node 2.
          var layout3 = new TableLayout()
          {
            Rows =
            {
              new TableRow(layout1),
              new TableRow(m_color_one_subnode),
              new TableRow(layout2),
              new TableRow(m_color_two_subnode),
              null
            }
          };

          m_panel.Content = layout3;
        }
      }
    }

    /// <summary>
    /// Toggle events are attached only once the section has loaded and are detached on unload.
    /// </summary>
    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// RedoLayout runs at once, while SetLabelWidths is queued through AsyncInvoke to run later on
    /// the UI thread.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      RedoLayout();

      Application.Instance.AsyncInvoke(() =>
      {
        SetLabelWidths();
      });
    }

    /// <summary>
    /// m_control_hook ensures each handler is attached at most once, even when several callers
    /// register.
    /// </summary>
    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_swap_colors_btn.CheckedChanged += OnSwapColorsChanged;
        m_super_sample_btn.CheckedChanged += OnSuperSampleChanged;

        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_swap_colors_btn.CheckedChanged -= OnSwapColorsChanged;
        m_super_sample_btn.CheckedChanged -= OnSuperSampleChanged;

        m_control_hook = false;
      }
    }

    /// <summary>
    /// Each toggle writes its Checked state straight into the matching view model property.
    /// </summary>
    void OnSwapColorsChanged(object sender, EventArgs e)
    {
      ViewModel.SwapColors = m_swap_colors_btn.Checked;
    }

    void OnSuperSampleChanged(object sender, EventArgs e)
    {
      ViewModel.SuperSample = m_super_sample_btn.Checked;
    }

    /// <summary>
    /// Both sub-nodes take the section's CanVary value.
    /// </summary>
    public override void CanVaries(bool can)
    {
      m_color_one_subnode.CanVary = CanVary;
      m_color_two_subnode.CanVary = CanVary;
    }

    public override void DisplayData()
    {
      // the view model needs to set all the values of the sub controls BEFORE refreshing the controls
      ViewModel.DisplayData();
      // here is where you refresh the controls
      m_color1_picker.DisplayData();
      m_color2_picker.DisplayData();
      SetSwapColors();
      SetSuperSample();
      m_color_one_subnode.DisplayData();
      m_color_two_subnode.DisplayData();
    }

    /// <summary>
    /// The base hook runs first, then each child control hooks its listeners, if it has not been
    /// disposed.
    /// </summary>
    public override void HookViewModel()
    {
      base.HookViewModel();
      m_color1_picker?.HookListeners();
      m_color2_picker?.HookListeners();
      m_color_one_subnode?.HookListeners();
      m_color_two_subnode?.HookListeners();
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
      m_color1_picker?.UnHookListeners();
      m_color2_picker?.UnHookListeners();
      m_color_one_subnode?.UnHookListeners();
      m_color_two_subnode?.UnHookListeners();
    }

    /// <summary>
    /// The sub-node view models and the picker controllers are set up before the base activation
    /// and before DisplayData, which then calls DisplayData on these controls. The pickers are
    /// invalidated last so they repaint with the loaded values.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      m_color_one_subnode.InitializeViewModel();
      m_color_two_subnode.InitializeViewModel();
      m_color1_picker.SetController(this, string.Empty, "color-one", false);
      m_color2_picker.SetController(this, string.Empty, "color-two", false);
      base.OnViewModelActivated(sender, e);
      DisplayData(); // here is where you initialize the values for the controls

      m_color1_picker.Invalidate();
      m_color2_picker.Invalidate();
    }

    /// <summary>
    /// Refreshes the toggle buttons when the matching view model property changes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public override void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      // here is where you refresh the controls
      if (e.PropertyName.Equals("SwapColors"))
      {
        // Only the toggles react here; the pickers and sub-nodes are refreshed through their own
        // hooked listeners.
        SetSwapColors();
      }
      if (e.PropertyName.Equals("SuperSample"))
      {
        SetSuperSample();
      }
    }

    /// <summary>
    /// Events are detached while the button is set, so that changing Checked in code does not write
    /// back to the view model. Events end up registered afterwards even if they were not registered
    /// before the call.
    /// </summary>
    void SetSwapColors()
    {
      UnRegisterControlEvents();
      // A null value means the setting varies. The varies image and tooltip are shown, and Checked
      // keeps its previous state.
      if (null == ViewModel.SwapColors)
      {
        m_swap_colors_btn.Image = m_swap_colors_varies_img;
        m_swap_colors_btn.ToolTip = m_swap_colors_varies_tooltip;
      }
      else
      {
        m_swap_colors_btn.Checked = ViewModel.SwapColors.Value;
        m_swap_colors_btn.Image = m_swap_colors_img;
        m_swap_colors_btn.ToolTip = m_swap_colors_tooltip;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Follows the same unhook, set, rehook sequence as SetSwapColors, this time for the
    /// super-sample toggle.
    /// </summary>
    void SetSuperSample()
    {
      UnRegisterControlEvents();
      if (null == ViewModel.SuperSample)
      {
        m_super_sample_btn.Image = m_super_sample_varies_img;
        m_super_sample_btn.ToolTip = m_super_sample_varies_tooltip;
      }
      else
      {
        m_super_sample_btn.Checked = ViewModel.SuperSample.Value;
        m_super_sample_btn.Image = m_super_sample_img;
        m_super_sample_btn.ToolTip = m_super_sample_tooltip;
      }
      RegisterControlEvents();
    }
  }
}
