/*
 * Builds the texture Adjustment section, a panel of clamping and color adjustment controls, and
 * keeps it in two-way sync with a texture adjustment view model. User edits flow from the
 * segmented buttons, sliders and hue dial through event handlers into view model properties. View
 * model change notifications flow back through one Set method per property, which writes the
 * matching control. Each Set method unhooks every control event while it writes, so its own write
 * is not taken for a user edit and sent back to the view model. The six slider handlers also open
 * an undo record when a drag begins and dispose it when the drag ends, and they share one field
 * for that record.
 */
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using System.ComponentModel;
using RDK.Controls;
using Slider = Rhino.UI.Controls.Slider;

#pragma warning disable 0168, CA1416

namespace RDK
{
  namespace RenderContent
  {
    #region Texture Clamping & color adjustment

    /// <summary>
    /// The section carries a fixed Guid attribute of its own, separate from the view model Guid
    /// that ViewModelId returns.
    /// </summary>
    [System.Runtime.InteropServices.Guid("56FAAF2B-8CE3-4DD7-B302-33AF7EE1E1ED")]

    internal class RdkTextureAdjustmentSection : TextureAdjustmentSection
    {
      #region Private members

      #region Private fields

      #region Controls

      private Label m_clamping_lb;
      /// <summary>
      /// The two clamping toggles live in m_buttons1. EnableDisableControls ties the scale button,
      /// the min and max labels and both sliders to whether the clamp button is selected.
      /// </summary>
      private ButtonSegmentedItem m_clamp_btn;
      private ButtonSegmentedItem m_scale_to_clamp_range_btn;
      private SegmentedButton m_buttons1;

      private Label m_min_lb;
      private Label m_max_lb;

      private Slider m_min_ud;
      private Slider m_max_ud;

      private Label m_color_adjustment_lb;
      private Label m_gamma_lb;
      private Label m_multiplier_lb;
      private Label m_gain_lb;
      private Label m_saturation_lb;
      private Label m_hue_shift_lb;

      /// <summary>
      /// The invert and grayscale toggles live in m_buttons2. Unlike the clamping pair, nothing in
      /// this class enables or disables them.
      /// </summary>
      private ButtonSegmentedItem m_invert_btn;
      private ButtonSegmentedItem m_grayscale_btn;
      private SegmentedButton m_buttons2;

      private Slider m_gamma_ud;

      private Slider m_multiplier_ud;

      private Slider m_gain_ud;

      private Slider m_saturation_ud;

      private RotationDial m_hue_shift_ud;

      private Divider m_line1;
      private Divider m_line2;

      private GroupBox m_clamping_group;
      private GroupBox m_color_adjustement_group;

      /// <summary>
      /// Each toggle button has an icon pair. The plain image is shown while the view model holds a
      /// value, and the varies image while the property is null, meaning mixed; the Set methods
      /// swap between them.
      /// </summary>
      Image m_clamp_img;
      Image m_clamp_varies_img;
      Image m_scale_to_clamp_range_img;
      Image m_scale_to_clamp_range_varies_img;
      Image m_invert_img;
      Image m_invert_varies_img;
      Image m_grayscale_img;
      Image m_grayscale_varies_img;

      #endregion Controls

      /// <summary>
      /// Shared by all six slider handlers. It holds the record opened on a slider's OnBeginChange
      /// until that slider's OnEndChanged disposes it, so only one drag is tracked at a time.
      /// </summary>
      private InternalRdkViewModel.NewUndoRecord m_texture_adhustement_undo; 

      #endregion Private fields

      #endregion Private members

      #region Constructor

      /// <summary>
      /// Initializes a new instance of the RdkTextureAdjustmentSection class.
      /// </summary>
      public RdkTextureAdjustmentSection ()
      {
        // Controls must exist before InitializeLayout places them into tables. Event hooks are not
        // attached here; RegisterControlEvents attaches them later.
        InitializeComponents();
        InitializeLayout();
        LoadComplete += OnLoadComplete;
        UnLoad += OnUnLoad;
      }

      #endregion

      public override System.Guid ViewModelId
      {
        // Returns the GUID of the view model type this section pairs with, not the section's own
        // Guid.
        get { return typeof(RdkTextureAdjustmentViewModel).GUID; }
      }

      public override LocalizeStringPair Caption
      {
        get
        {
          // The pair holds the English caption alongside its localized form.
          return new LocalizeStringPair("Adjustment", Localization.LocalizeString("Adjustment", 177));
        }
      }

      /// <summary>
      /// Get the desired height of the section
      /// </summary>
      /// <returns>The height of the section</returns>
      public override int SectionHeight
      {
        // The height is fixed at 200 whatever the content needs.
        get { return 200; }
      }

      /// <summary>
      /// Edge length in pixels of the square icons loaded for the segmented buttons. As a field
      /// initializer it is set before the constructor runs InitializeComponents, so the icon loads
      /// see 16.
      /// </summary>
      private int m_seg_button_size = 16;

      private void InitializeComponents ()
      {
        // Every icon is requested as a 16 by 16 image built from m_seg_button_size.
        m_clamp_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureClampingClampSvg, new Size(m_seg_button_size, m_seg_button_size));
        m_clamp_varies_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureClampingClampVariesSvg, new Size(m_seg_button_size, m_seg_button_size));
        m_scale_to_clamp_range_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureClampingClampScaleToClampRangeSvg, new Size(m_seg_button_size, m_seg_button_size));
        m_scale_to_clamp_range_varies_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureClampingClampScaleToClampRangeVariesSvg, new Size(m_seg_button_size, m_seg_button_size));
        m_invert_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureColorAdjustmentInvertSvg, new Size(m_seg_button_size, m_seg_button_size));
        m_invert_varies_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureColorAdjustmentInvertVariesSvg, new Size(m_seg_button_size, m_seg_button_size));
        m_grayscale_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureColorAdjustmentGrayscaleSvg, new Size(m_seg_button_size, m_seg_button_size));
        m_grayscale_varies_img = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_TextureColorAdjustmentGrayscaleVariesSvg, new Size(m_seg_button_size, m_seg_button_size));

        m_min_lb           = new Label { Text = Localization.LocalizeString("Min:", 398), VerticalAlignment = VerticalAlignment.Center, Wrap=WrapMode.None };
        m_max_lb           = new Label { Text = Localization.LocalizeString("Max:", 399),                        Wrap = WrapMode.None };
        m_clamp_btn        = new ButtonSegmentedItem { ToolTip= Localization.LocalizeString("Clamp", 400),                      Image = m_clamp_img };
        m_scale_to_clamp_range_btn = new ButtonSegmentedItem { ToolTip= Localization.LocalizeString("Scale to clamp range", 401),  Image = m_scale_to_clamp_range_img };
        // Multiple selection lets clamp and scale to clamp range toggle independently, so both,
        // one or neither can be selected.
        m_buttons1         = new SegmentedButton { Style = "nofocusnoborder", SelectionMode=SegmentedSelectionMode.Multiple };
        m_buttons1.Items.Add(m_clamp_btn);
        m_buttons1.Items.Add(m_scale_to_clamp_range_btn);

        m_min_ud   = new Slider("TextureAdjustementMinSlider");
        m_min_ud.UsePercentageSign=false;
        // The min and max clamp sliders both span 0 to 1 with two decimals and no percent sign.
        m_min_ud.MinValue = 0.0;
        m_min_ud.MaxValue = 1.0;
        m_min_ud.Decimals = 2;
        m_max_ud   =  new Slider("TextureAdjustementMaxSlider");
        m_max_ud.UsePercentageSign = false;
        m_max_ud.MinValue = 0.0;
        m_max_ud.MaxValue = 1.0;
        m_max_ud.Decimals = 2;

        m_gamma_lb      = new Label { Text = Localization.LocalizeString("Gamma:", 403),       Wrap = WrapMode.None };
        m_multiplier_lb = new Label { Text = Localization.LocalizeString("Multiplier:", 404), Wrap = WrapMode.None };
        m_gain_lb       = new Label { Text = Localization.LocalizeString("Gain:", 405),        Wrap = WrapMode.None };
        m_saturation_lb = new Label { Text = Localization.LocalizeString("Saturation:", 406),  Wrap = WrapMode.None };
        m_hue_shift_lb  = new Label { Text = Localization.LocalizeString("Hue shift:", 407),   Wrap = WrapMode.None };

        m_invert_btn = new ButtonSegmentedItem { ToolTip = Localization.LocalizeString("Invert", 408), Image = m_invert_img };
        m_grayscale_btn = new ButtonSegmentedItem { ToolTip = Localization.LocalizeString("Grayscale", 409), Image = m_grayscale_img };
        m_buttons2 = new SegmentedButton { Style = "nofocusnoborder", SelectionMode = SegmentedSelectionMode.Multiple};
        m_buttons2.Items.Add(m_invert_btn);
        m_buttons2.Items.Add(m_grayscale_btn);

        ///Gamma slider
        m_gamma_ud = new Slider("TextureAdjustementGammaSlider");
        m_gamma_ud.UsePercentageSign = false;
        // Gamma runs from 0.2 up to 3, so the slider cannot reach zero.
        m_gamma_ud.MinValue = 0.2f;
        m_gamma_ud.MaxValue = 3;
        m_gamma_ud.Decimals = 2;

       //Multiplier slider
       m_multiplier_ud = new Slider("TextureAdjustementMultiplierSlider");
       m_multiplier_ud.UsePercentageSign = false;
        m_multiplier_ud.Decimals = 2;
         m_multiplier_ud.MinValue = 0;
        m_multiplier_ud.MaxValue = 2;
        // Multiplier shows a 0 to 2 range but is allowed to cross it, with MaxValue2 set to
        // 1000000 as a second upper bound.
        m_multiplier_ud.AllowValuesToCrossRange = true;
        m_multiplier_ud.MaxValue2 = 1000000;

        // Gain slider
        m_gain_ud = new Slider("TextureAdjustementGainSlider");
        m_gain_ud.UsePercentageSign = false;
        m_gain_ud.MinValue = 0.0;
        m_gain_ud.MaxValue = 1.0;
        m_gain_ud.Decimals = 2;

        // Saturation slider
        m_saturation_ud = new Slider("TextureAdjustementSaturationSlider");
        m_saturation_ud.UsePercentageSign = false;
        m_saturation_ud.MinValue = 0;
        m_saturation_ud.MaxValue = 2;
        // Saturation has the same setup as the multiplier: a 0 to 2 range, a MaxValue2 of 1000000
        // and AllowValuesToCrossRange. Gain, by contrast, stays on plain 0 to 1.
        m_saturation_ud.MaxValue2 = 1000000;
        m_saturation_ud.Decimals = 2;
        m_saturation_ud.AllowValuesToCrossRange = true;

        // Hue shift
        m_hue_shift_ud = new RotationDial();
        // The dial works in degrees and draws its value. OnHueShiftChanged and SetHueShift convert
        // to and from the view model's radians.
        m_hue_shift_ud.DrawValue=true;

        // Both dividers are forced horizontal. In the header rows they sit in scaling cells, so
        // they stretch between the label and the buttons.
        m_line1 = new Divider() { ForceHorizontalLine = true, Size = new Size(20, 1) };
        m_line2 = new Divider() { ForceHorizontalLine = true, Size = new Size(20, 1) };

        m_clamping_lb     = new Label { Text = Localization.LocalizeString("Clamping",397),            VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };
        m_color_adjustment_lb = new Label { Text = Localization.LocalizeString("Color adjustment", 402),  VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };

        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          var font = Rhino.Resources.EtoFonts.NormalFont;
          m_clamping_group = new GroupBox
          {
            Font = font,
            Text = Localization.LocalizeString("Clamping", 1322)
          };

          m_color_adjustement_group = new GroupBox
          {
            Font = font,
            Text = Localization.LocalizeString("Color adjustment", 1323)
          };
        }
      }
      /// <summary>
      /// Stacks two blocks. The clamping block is a header row over side-by-side min and max
      /// sliders. The color block is a header row over a two-column slider grid, with the hue dial
      /// to its right.
      /// </summary>
      private void InitializeLayout()
      {
        var min_table = new TableLayout
        {
          Rows =
          {
            new TableRow(m_min_lb, null)
          }
        };
        var num_box_min_table = new TableLayout
        {
          Spacing = new Size(5,5),
          Rows =
          {
            new TableRow(min_table),
            new TableRow(m_min_ud)
          }
        };

        var max_table = new TableLayout
        {
          Rows =
          {
            new TableRow(m_max_lb, null)
          }
        };
        var num_box_max_table = new TableLayout
        {
          Spacing = new Size(5,5),
          Rows =
          {
            new TableRow(max_table),
            new TableRow(m_max_ud)
          }
        };

        // Two scaling cells split the row evenly, so min and max sit side by side at equal width.
        var minmax_table = new TableLayout
        {
          Spacing = new Size(5,5),
          Rows =
          {
            new TableRow( new TableCell(num_box_min_table, true), new TableCell(num_box_max_table, true) ),
          }
        };

        // txt boxes and labels in one column
        var multiplier_table = new TableLayout
        {
          Rows =
          {
            new TableRow(m_multiplier_lb, null)
          }
        };

        var gain_table = new TableLayout
        {
          Rows =
          {
            new TableRow(m_gain_lb, null)
          }
        };

        var saturation_table = new TableLayout
        {
          Rows =
          {
            new TableRow(m_saturation_lb, null)
          }
        };

        var gamma_table = new TableLayout
        {
          Rows =
          {
            new TableRow(m_gamma_lb, null)
          }
        };

        // Label rows alternate with slider rows: multiplier beside gain, then saturation beside
        // gamma. The trailing null row soaks up extra height so the grid stays packed at the top.
        var color_num_tables = new TableLayout
        {
          Spacing = new Size(5,5),
          Rows =
          {
            // labels
            new TableRow( new TableCell(multiplier_table, true), new TableCell(gain_table, true) ),
            new TableRow( new TableCell(m_multiplier_ud, true),  new TableCell(m_gain_ud,true) ),
            new TableRow( new TableCell(saturation_table, true),  new TableCell(gamma_table,true) ),
            new TableRow( new TableCell(m_saturation_ud, true),  new TableCell(m_gamma_ud,true) ),
            null
          }
        };

        // txt box and label in the other column.
        var hue_shift_table = new TableLayout { Padding = new Padding(0, 0, 0, 0),
          Rows =
          {
            new TableRow(new TableCell(null,true), new TableCell(m_hue_shift_lb,false), new TableCell(null,true) )
          }
        };

        // The hue label sits between two scaling empty cells in the row above, which centres it
        // over the dial. In last_row this column does not scale, so the slider grid takes the
        // spare width.
        var hue_shift_ud_table = new TableLayout
        {
          Spacing = new Size(0,0),
          Rows =
          {
            new TableRow(hue_shift_table ),
            new TableRow(m_hue_shift_ud)
          }
        };

        var last_row = new TableLayout
        {
          Spacing = new Size(5,5),
          Rows =
          {
            new TableRow( new TableCell(color_num_tables, true), new TableCell(hue_shift_ud_table, false))
          }
        };

        // Header row: a fixed-width label, a divider that stretches, and the fixed-width segmented
        // buttons at the right.
        var clamping_table = new TableLayout
        {
          Spacing = new Size(5,5),
          Rows =
          {
            new TableRow( new TableCell(m_clamping_lb, false), new TableCell(m_line1, true),  new TableCell(m_buttons1, false) )
          }
        };

        var color_adjustment_table = new TableLayout
        {
          Spacing = new Size(5,5),
          Rows =
          {
            new TableRow( new TableCell(m_color_adjustment_lb, false), new TableCell(m_line2, true),  new TableCell(m_buttons2, false))
          }
        };

        var clam_view = new TableLayout
        {
          Spacing = new Size(5,5),
          Rows =
          {
            new TableRow(clamping_table),
            new TableRow(minmax_table)
          }
        };

        var all_table = new TableLayout
        {
          Spacing = new Size(5,5),
          Rows =
          {
            new TableRow(color_adjustment_table),
            new TableRow(last_row)
          }
        };

        // The trailing null row takes leftover height, keeping both blocks at the top of the
        // fixed-height section.
        var overall = new TableLayout
        {
          Padding = m_table_padding,
          Spacing = new Size(0, 5),
          Rows =
          {
            new TableRow(clam_view),
            new TableRow(all_table),
            null
          }
        };

        Content = overall;
      }


      private void OnLoadComplete(object sender, EventArgs e)
      {
      }
      private void OnUnLoad(object sender, EventArgs e)
      {
      }

      /// <summary>
      /// The m_control_hook guard makes repeated calls harmless: handlers are attached only while
      /// the flag is false, so the Set methods can call this after every write without stacking
      /// duplicate subscriptions.
      /// </summary>
      public override void RegisterControlEvents()
      {
        if (false == m_control_hook)
        {
          m_clamp_btn.Click += OnClampCheckChanged;
          m_scale_to_clamp_range_btn.Click += OnScaleToClampCheckChanged;

          m_invert_btn.Click += OnInvertCheckChanged;
          m_grayscale_btn.Click += OnGreyscaleCheckChanged;

          m_min_ud.PropertyChanged += OnMinChanged;
          m_max_ud.PropertyChanged += OnMaxChanged;
          m_gamma_ud.PropertyChanged += OnGammaChanged;
          m_multiplier_ud.PropertyChanged += OnMultiplierChanged;
          m_gain_ud.PropertyChanged += OnGainChanged;
          m_saturation_ud.PropertyChanged += OnSaturationChanged;
          
          m_hue_shift_ud.AngleChanged += OnHueShiftChanged;

          m_control_hook = true;
        }
      }

      /// <summary>
      /// Mirrors RegisterControlEvents. Handlers are detached only if they are attached, and
      /// clearing the flag lets the next RegisterControlEvents attach them again.
      /// </summary>
      public override void UnRegisterControlEvents()
      {
        if (m_control_hook)
        {
          m_clamp_btn.Click -= OnClampCheckChanged;
          m_scale_to_clamp_range_btn.Click -= OnScaleToClampCheckChanged;

          m_invert_btn.Click -= OnInvertCheckChanged;
          m_grayscale_btn.Click -= OnGreyscaleCheckChanged;

          m_min_ud.PropertyChanged -= OnMinChanged;
          m_max_ud.PropertyChanged -= OnMaxChanged;
          m_gamma_ud.PropertyChanged -= OnGammaChanged;
          m_multiplier_ud.PropertyChanged -= OnMultiplierChanged;
          m_gain_ud.PropertyChanged -= OnGainChanged;
          m_saturation_ud.PropertyChanged -= OnSaturationChanged;
          m_hue_shift_ud.AngleChanged -= OnHueShiftChanged;

          m_control_hook = false;
        }
      }


      /// <summary>
      /// Event handler for the checkboxes.
      /// </summary>
      void OnClampCheckChanged(object sender, EventArgs e)
      {
        // This runs before the null check, so the min and max controls follow the clamp button
        // even while no view model is attached.
        EnableDisableControls();
        if (null == ViewModel)
        {
          return;
        }
        ViewModel.Clamp = m_clamp_btn.Selected;
      }

      /// <summary>
      /// Like the invert and grayscale handlers, this writes the button's Selected state straight
      /// into the view model, without an undo record or an event priority change.
      /// </summary>
      void OnScaleToClampCheckChanged(object sender, EventArgs e)
      {
        if (null == ViewModel)
        {
          return;
        }
        ViewModel.ScaleToClamp = m_scale_to_clamp_range_btn.Selected;
      }

      void OnInvertCheckChanged(object sender, EventArgs e)
      {
        if (null == ViewModel)
        {
          return;
        }
        ViewModel.Invert = m_invert_btn.Selected;
      }

      void OnGreyscaleCheckChanged(object sender, EventArgs e)
      {
        if (null == ViewModel)
        {
          return;
        }
        ViewModel.GrayScale = m_grayscale_btn.Selected;
      }




      /// <summary>
      /// Event handler of the min number.
      /// </summary>
      void OnMinChanged(object sender, PropertyChangedEventArgs e)
      {
        // Every slider handler follows the same sequence. A Value event writes live unless the
        // parent is an environment, OnBeginChange opens the undo record, and OnEndChanged writes
        // the final value for an environment parent and disposes the record.
        if (null == ViewModel)
        {
          return;
        }
        // ViewPortUpdate receives every property change from the slider, including the begin and
        // end notices, before any filtering by name.
        ViewPortUpdate(e);

        // Worked trace for a drag from 0.2 to 0.5 on a non-environment parent: each Value event,
        // at 0.3, 0.4 and 0.5, writes Min at once. With an environment parent these writes are
        // skipped, and Min is set to 0.5 once in the OnEndChanged branch.
        if (e.PropertyName.CompareTo("Value") == 0 && !ViewModel.ParentIsEnvironment())
        {
          // SetEventPriority returns the priority in force before the call. Restoring it right
          // after the write confines the Active priority to this single assignment.
          var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Active);
          ViewModel.Min = m_min_ud.Value;
          ViewModel.SetEventPriority(priority);
        }



        if (e.PropertyName.Equals("OnBeginChange"))
        {
          // The record is created before any live write of the drag, so it spans every Min
          // assignment until OnEndChanged.
          m_texture_adhustement_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Texture Adjustment min clamp changed", 182), ViewModel);
        }
        if (e.PropertyName.Equals("OnEndChanged"))
        {
          // For an environment parent this is the only place the new min reaches the view model.
          if (ViewModel.ParentIsEnvironment())
          {
            ViewModel.Min = m_min_ud.Value;
          }
          
          // The record is disposed only when a begin event created one. Without a prior
          // OnBeginChange, the field may still hold an earlier record.
          if (null != m_texture_adhustement_undo)
            m_texture_adhustement_undo.Dispose();
        }
      }

      /// <summary>
      /// Event handler of the max number.
      /// </summary>
      void OnMaxChanged(object sender, PropertyChangedEventArgs e)
      {
        if (null == ViewModel)
        {
          return;
        }
        ViewPortUpdate(e);
        if (e.PropertyName.CompareTo("Value") == 0 && !ViewModel.ParentIsEnvironment())
        {
          var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Active);
          // Same live write as in OnMinChanged, targeting Max, with the previous event priority
          // restored afterwards.
          ViewModel.Max = m_max_ud.Value;
          ViewModel.SetEventPriority(priority);
        }
        if (e.PropertyName.Equals("OnBeginChange"))
        {
          // Opens the shared undo record for a max drag, replacing whatever record the field held
          // before.
          m_texture_adhustement_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Texture Adjustment max clamp changed", 183), ViewModel);
        }
        if (e.PropertyName.Equals("OnEndChanged"))
        {
          if (ViewModel.ParentIsEnvironment())
          {
            // The deferred write for environment parents, made once the drag ends.
            ViewModel.Max = m_max_ud.Value;
          }

          if (null != m_texture_adhustement_undo)
            m_texture_adhustement_undo.Dispose();
        }

       
      }
      /// <summary>
      /// Event handler of the gamma number.
      /// </summary>
      void OnGammaChanged(object sender, PropertyChangedEventArgs e)
      {
        if (null == ViewModel)
        {
          return;
        }
        ViewPortUpdate(e);

        if (e.PropertyName.CompareTo("Value") == 0 && !ViewModel.ParentIsEnvironment())
        {
          var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Active);
          // Gamma arrives within the slider's 0.2 to 3 range, as set in InitializeComponents.
          ViewModel.Gamma = m_gamma_ud.Value;
          ViewModel.SetEventPriority(priority);
        }
        if (e.PropertyName.Equals("OnBeginChange"))
        {
          m_texture_adhustement_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Texture Adjustment gamma changed", 184), ViewModel);
        }
        if (e.PropertyName.Equals("OnEndChanged"))
        {
          if (ViewModel.ParentIsEnvironment())
          {
            ViewModel.Gamma = m_gamma_ud.Value;
          }

          if (null != m_texture_adhustement_undo)
            m_texture_adhustement_undo.Dispose();
        }
      }
      /// <summary>
      /// Event handler of the multiplier number.
      /// </summary>
      void OnMultiplierChanged(object sender, PropertyChangedEventArgs e)
      {
        if (null == ViewModel)
        {
          return;
        }
        ViewPortUpdate(e);

        if (e.PropertyName.CompareTo("Value") == 0 && !ViewModel.ParentIsEnvironment())
        {
          var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Active);
          // The value written here can exceed the slider's displayed 0 to 2 range, because the
          // multiplier slider allows crossing its range.
          ViewModel.Multiplier =m_multiplier_ud.Value;
          ViewModel.SetEventPriority(priority);
        }
        if (e.PropertyName.Equals("OnBeginChange"))
        {
          m_texture_adhustement_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Texture Adjustment Multiplier changed", 185), ViewModel);
        }
        if (e.PropertyName.Equals("OnEndChanged"))
        {
          if (ViewModel.ParentIsEnvironment())
          {
            ViewModel.Multiplier = m_multiplier_ud.Value;
          }

          if (null != m_texture_adhustement_undo)
            m_texture_adhustement_undo.Dispose();
        }
       
      }
      /// <summary>
      /// Event handler of the gain number.
      /// </summary>
      void OnGainChanged(object sender, PropertyChangedEventArgs e)
      {
        if (null == ViewModel)
        {
          return;
        }
        ViewPortUpdate(e);

        if (e.PropertyName.CompareTo("Value") == 0 && !ViewModel.ParentIsEnvironment())
        {
          var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Active);
          // Gain follows the same priority-wrapped live write as the other sliders.
          ViewModel.Gain = m_gain_ud.Value;
          ViewModel.SetEventPriority(priority);
        }
        if (e.PropertyName.Equals("OnBeginChange"))
        {
          m_texture_adhustement_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Texture Adjustment Gain changed", 186), ViewModel);
        }
        if (e.PropertyName.Equals("OnEndChanged"))
        {
          if (ViewModel.ParentIsEnvironment())
          {
            ViewModel.Gain  = m_gain_ud.Value;
          }

          if (null != m_texture_adhustement_undo)
            m_texture_adhustement_undo.Dispose();
        }
      }
      /// <summary>
      /// Event handler of the saturation number.
      /// </summary>
      void OnSaturationChanged(object sender, PropertyChangedEventArgs e)
      {
        if (null == ViewModel)
        {
          return;
        }
        ViewPortUpdate(e);

        if (e.PropertyName.CompareTo("Value") == 0 && !ViewModel.ParentIsEnvironment())
        {
          var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.Active);
          // As with the multiplier, saturation may arrive above 2 because that slider allows
          // crossing its range.
          ViewModel.Saturation = m_saturation_ud.Value;
          ViewModel.SetEventPriority(priority);
        }

        if (e.PropertyName.Equals("OnBeginChange"))
        {
          m_texture_adhustement_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Texture Adjustment Saturation changed", 187), ViewModel);
        }
        if (e.PropertyName.Equals("OnEndChanged"))
        {
          if (ViewModel.ParentIsEnvironment())
          {
            ViewModel.Saturation = m_saturation_ud.Value;
          }

          if (null != m_texture_adhustement_undo)
            m_texture_adhustement_undo.Dispose();
        }
      }


      void OnHueShiftChanged(object sender, AngleChangedEvent e)
      {
        if (null == ViewModel)
        {
          return;
        }
        // Only Rotate-type angle events write to the view model; any other AngleChangedType is
        // ignored. The dial shows degrees and the view model stores radians, so for example 90
        // degrees becomes about 1.5708 radians.
        if (e.Type == AngleChangedType.Rotate)
        {
          ViewModel.HueShiftRadians = DegreesToRadians(m_hue_shift_ud.Angle);
        }
      }

      /// <summary>
      /// DisplayData runs before EnableDisableControls because the enable state reads
      /// m_clamp_btn.Selected, which SetClamp has just refreshed from the view model.
      /// </summary>
      public override void OnViewModelActivated(object sender, EventArgs e)
      {
        base.OnViewModelActivated(sender, e);
        DisplayData();
        EnableDisableControls();
      }

      /// <summary>
      /// Each numeric Set method follows this pattern. If Min is null, the slider shows Varies and
      /// its value is left as it was; otherwise Varies is cleared and the value is copied in as a
      /// float. Events are unhooked around the write so OnMinChanged does not fire back into the
      /// view model.
      /// </summary>
      private void SetMin()
      {
        if (null == ViewModel)
        {
          return;
        }
        UnRegisterControlEvents();
        if (false == ViewModel.Min.HasValue)
        {
          m_min_ud.Varies = true;
        }
        else
        {
          m_min_ud.Varies = false;
          // Narrowed to float before it is assigned to the slider, so precision beyond float is
          // dropped in the control.
          m_min_ud.Value = (float)ViewModel.Min.Value;
        }
        RegisterControlEvents();
      }
      
      private void SetMax()
      {
        if (null == ViewModel)
        {
          return;
        }
        UnRegisterControlEvents();
        if (false == ViewModel.Max.HasValue)
        {
          m_max_ud.Varies = true;
        }
        else
        {
          m_max_ud.Varies = false;
          // Same unhook, write, rehook sequence as SetMin, applied to the max slider.
          m_max_ud.Value = (float)ViewModel.Max.Value;
        }
        RegisterControlEvents();
      }

      private void SetGamma()
      {
        if (null == ViewModel)
        {
          return;
        }
        UnRegisterControlEvents();
        if (false == ViewModel.Gamma.HasValue)
        {
          m_gamma_ud.Varies = true;
        }
        else
        {
          m_gamma_ud.Varies = false;
          // The unhooked write keeps OnGammaChanged from pushing this value back with the Active
          // priority.
          m_gamma_ud.Value = (float)ViewModel.Gamma.Value;
        }
        RegisterControlEvents();
      }



      private void SetMultiplier()
      {
        if (null == ViewModel)
        {
          return;
        }
        UnRegisterControlEvents();
        if (false == ViewModel.Multiplier.HasValue)
        {
          m_multiplier_ud.Varies = true;
        }
        else
        {
          m_multiplier_ud.Varies = false;
          // Copies the multiplier into the slider while its events are detached.
          m_multiplier_ud.Value = (float)ViewModel.Multiplier.Value;
        }
        RegisterControlEvents();
      }



      private void SetGain()
      {
        if (null == ViewModel)
        {
          return;
        }
        UnRegisterControlEvents();
        if (false == ViewModel.Gain.HasValue)
        {
          m_gain_ud.Varies = true;
        }
        else
        {
          m_gain_ud.Varies = false;
          // Copies the gain into the slider while its events are detached.
          m_gain_ud.Value = (float)ViewModel.Gain.Value;
        }
        RegisterControlEvents();
      }




      private void SetSaturation()
      {
        if (null == ViewModel)
        {
          return;
        }
        UnRegisterControlEvents();
        if (false == ViewModel.Saturation.HasValue)
        {
           m_saturation_ud.Varies = true;
        }
        else
        {
          m_saturation_ud.Varies = false;
          // Copies the saturation into the slider while its events are detached.
          m_saturation_ud.Value = (float)ViewModel.Saturation.Value;
        }
        RegisterControlEvents();
      }


      private void SetHueShift()
      {
        if (null == ViewModel)
        {
          return;
        }
        UnRegisterControlEvents();
        // The dial has no varies display. When HueShiftRadians is null, the dial keeps its last
        // angle.
        if (ViewModel.HueShiftRadians.HasValue)
        {
          // Radians are converted back to degrees for the dial; for example 3.1416 radians shows
          // as about 180.
          m_hue_shift_ud.Angle = (float)RadiansToDegrees(ViewModel.HueShiftRadians.Value);
        }
        RegisterControlEvents();
      }

      private void SetClamp()
      {
        if (null == ViewModel)
        {
          return;
        }
        UnRegisterControlEvents();
        // A null Clamp means mixed values. The varies icon and tooltip are shown, and Selected
        // keeps whatever state the button already had.
        if (ViewModel.Clamp.HasValue)
        {
          m_clamp_btn.Selected = ViewModel.Clamp.Value;
          m_clamp_btn.Image = m_clamp_img;
          m_clamp_btn.ToolTip = Localization.LocalizeString("Clamp",2043);
        }
        else
        {
          m_clamp_btn.Image = m_clamp_varies_img;
          m_clamp_btn.ToolTip = Localization.LocalizeString("Clamp (varies)",2044);
        }
        RegisterControlEvents();
      }

      private void SetScaleToClamp()
      {
        if (null == ViewModel)
        {
          return;
        }
        UnRegisterControlEvents();
        if (ViewModel.ScaleToClamp.HasValue)
        {
          // Same shape as SetClamp: a known value sets Selected and the plain icon, while null
          // swaps in the varies icon and tooltip.
          m_scale_to_clamp_range_btn.Selected = ViewModel.ScaleToClamp.Value;
          m_scale_to_clamp_range_btn.Image = m_scale_to_clamp_range_img;
          m_scale_to_clamp_range_btn.ToolTip = Localization.LocalizeString("Scale to clamp range",2045);
        }
        else
        {
          m_scale_to_clamp_range_btn.Image = m_scale_to_clamp_range_varies_img;
          m_scale_to_clamp_range_btn.ToolTip = Localization.LocalizeString("Scale to clamp range (varies)",2046);
        }
        RegisterControlEvents();
      }

      private void SetInvert()
      {
        if (null == ViewModel)
        {
          return;
        }
        UnRegisterControlEvents();
        if (ViewModel.Invert.HasValue)
        {
          // Writes the invert state with events detached, so OnInvertCheckChanged does not fire.
          m_invert_btn.Selected = ViewModel.Invert.Value;
          m_invert_btn.Image = m_invert_img;
          m_invert_btn.ToolTip = Localization.LocalizeString("Invert",2047);
        }
        else
        {
          m_invert_btn.Image = m_invert_varies_img;
          m_invert_btn.ToolTip = Localization.LocalizeString("Invert (varies)",2048);
        }
        RegisterControlEvents();
      }

      private void SetGreyscale()
      {
        if (null == ViewModel)
        {
          return;
        }
        UnRegisterControlEvents();
        if (ViewModel.GrayScale.HasValue)
        {
          // Writes the grayscale state with events detached, so OnGreyscaleCheckChanged does not
          // fire.
          m_grayscale_btn.Selected = ViewModel.GrayScale.Value;
          m_grayscale_btn.Image = m_grayscale_img;
          m_grayscale_btn.ToolTip = Localization.LocalizeString("Grayscale",2049);
        }
        else
        {
          m_grayscale_btn.Image = m_grayscale_varies_img;
          m_grayscale_btn.ToolTip = Localization.LocalizeString("Grayscale (varies)",2050);
        }
        RegisterControlEvents();
      }


      /// <summary>
      /// Event fired when a viewmodel changes.
      /// </summary>
      public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
      {
        // The base handler runs first. The name checks are separate ifs, but each property name
        // matches at most one of them.
        base.ViewModelChanged(sender, e);

        // These strings must equal the view model's property names exactly; a name that matches
        // nothing leaves every control untouched.
        if (e.PropertyName.Equals("Min"))
        {
          SetMin();
        }
        if (e.PropertyName.Equals("Max"))
        {
          SetMax();
        }

        if (e.PropertyName.Equals("Gamma"))
        {
          SetGamma();
        }
        if (e.PropertyName.Equals("Multiplier"))
        {
          SetMultiplier();
        }
        if (e.PropertyName.Equals("Gain"))
        {
          SetGain();
        }
        if (e.PropertyName.Equals("Saturation"))
        {
          SetSaturation();
        }
        if (e.PropertyName.Equals("HueShiftRadians"))
        {
          SetHueShift();
        }

        // Refreshing Clamp does not call EnableDisableControls here. The enabled state of the min
        // and max controls is updated by OnClampCheckChanged and OnViewModelActivated.
        if (e.PropertyName.Equals("Clamp"))
        {
          SetClamp();
        }
        if (e.PropertyName.Equals("ScaleToClamp"))
        {
          SetScaleToClamp();
        }

        if (e.PropertyName.Equals("Invert"))
        {
          SetInvert();
        }
        if (e.PropertyName.Equals("GrayScale"))
        {
          SetGreyscale();
        }
      }

      public override void CanVaries(bool can)
      {
      }

      /// <summary>
      /// Refreshes every control from the view model in one pass, through the eleven Set methods.
      /// </summary>
      public override void DisplayData()                                 
      {// Data is grabbed from the View Model
        if (null == ViewModel)
        {
          return;
        }
        // The view model's own DisplayData runs before any Set method reads its values.
        ViewModel.DisplayData();

        SetMin();
        SetMax();
        SetGamma();
        SetMultiplier();
        SetGain();
        SetSaturation();
        SetHueShift();
        SetClamp();
        SetScaleToClamp();
        SetInvert();
        SetGreyscale();
      }

      /// <summary>
      /// The state is read from the clamp button rather than the view model. When Clamp varies, the
      /// button's previous Selected state decides whether the min, max and scale controls are
      /// enabled.
      /// </summary>
      public override void EnableDisableControls()
      {
        var clamp = m_clamp_btn.Selected;
        m_scale_to_clamp_range_btn.Enabled = clamp;
        m_min_lb.Enabled = clamp;
        m_min_ud.Enabled = clamp;
        m_max_ud.Enabled = clamp;
        m_max_lb.Enabled = clamp;

      }
    }

    #endregion
  }
}

#pragma warning restore 0168
