/*
 * Builds the Eto panel section that edits a picture material. It has a texture slot with
 * self-illumination and grayscale toggles, transparency toggles for alpha channel and color mask,
 * a transparent-color picker with a tolerance slider, and an object transparency slider. User
 * edits travel from control events into ViewModel properties. ViewModel property changes travel
 * back through ViewModelChanged into the Set* methods. Those methods unhook the control events
 * while they write to the controls, so the write is not echoed back to the ViewModel. DisplayData
 * refreshes every control at once, and OnViewModelActivated binds the child controls before
 * calling it.
 */
using System;
using Rhino.UI.Controls;
using Rhino.UI;
using Rhino.Runtime;
using Eto.Forms;
using RDK.Controls;
using Rhino.Resources;
using static Rhino.Resources.Assets.Rhino.Eto;
using Eto.Drawing;
using Rhino.FileIO;

namespace RDK.RenderContent
{
  #region color handling

  /// <summary>
  /// The fixed Guid gives this section type a stable identity through typeof(...).GUID, the same
  /// way ViewModelId reads the GUID of its view model type.
  /// </summary>
  [System.Runtime.InteropServices.Guid("32D8349C-4448-4442-9985-295AE9CEBE98")]
  class RdkPictureMaterialSection : PictureMaterialSection
  {
    private SubNodeCtrl m_subnode;
    private Controls.ColorButton m_color_picker;
    private Label m_tol_text;
    private Rhino.UI.Controls.Slider m_slider;
    private Controls.Slider m_tol_ud;
    /// <summary>
    /// Pixel edge length of the segmented button icons: 24, or 14 on macOS. The icons are loaded at
    /// this size in InitializeComponents.
    /// </summary>
    private int m_seg_button_size;
    private SegmentedButton m_texture_buttons;
    private ButtonSegmentedItem m_grayscale_btn;
    private ButtonSegmentedItem m_self_illumination_btn;
    private SegmentedButton m_transparency_buttons;
    private ButtonSegmentedItem m_use_alpha_channel_btn;
    private ButtonSegmentedItem m_use_color_mask_btn;
    /// <summary>
    /// Each toggle has a normal image and a "varies" image. The Set* methods swap between them
    /// depending on whether the ViewModel value is null.
    /// </summary>
    private Image self_illumination_img;
    private Image self_grayscale_img;
    private Image use_alpha_channel_img;
    private Image use_color_mask_img;
    private Image self_illumination_varies_img;
    private Image self_grayscale_varies_img;
    private Image use_alpha_channel_varies_img;
    private Image use_color_mask_varies_img;

    public override LocalizeStringPair Caption => new LocalizeStringPair("Picture", Localization.LocalizeString("Picture", 1884));
    /// <summary>
    /// Fixed section height in pixels, not derived from the layout.
    /// </summary>
    public override int SectionHeight => 205;
    public override Guid ViewModelId => typeof(RdkPictureMaterialViewModel).GUID;

    public RdkPictureMaterialSection()
    {
      // This has to be set before InitializeComponents runs, because every icon is requested at
      // this size.
      m_seg_button_size = 24;
      if (HostUtils.RunningOnOSX)
      {
        m_seg_button_size = 14;
      }
      // Components come before layout because InitializeLayout places the fields created here.
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }
    /// <summary>
    /// Guards against a second Dispose, so the child controls are disposed at most once.
    /// </summary>
    bool bDisposed;

    protected override void Dispose(bool disposing)
    {
      if (bDisposed) return;

      bDisposed = true;

      base.Dispose(disposing);

      // The child controls are disposed after the base and nulled, so any later null-checked use
      // through ?. skips them.
      if (m_subnode != null)
      {
        m_subnode.Dispose();
        m_subnode = null;
      }

      if (m_color_picker != null)
      {
        m_color_picker.Dispose();
        m_color_picker = null;
      }
    }

    private void InitializeComponents()
    {
      self_illumination_img = Icons.TryGet(ResourceIds.Svg_MaterialPanelSelfIlluminationSvg, new Size(m_seg_button_size, m_seg_button_size));
      self_grayscale_img = Icons.TryGet(ResourceIds.Svg_MaterialPanelGrayscaleSvg, new Size(m_seg_button_size, m_seg_button_size));
      use_alpha_channel_img = Icons.TryGet(ResourceIds.Svg_MaterialPanelUseAlphaChannelSvg, new Size(m_seg_button_size, m_seg_button_size));
      use_color_mask_img = Icons.TryGet(ResourceIds.Svg_MaterialPanelUseColorMaskSvg, new Size(m_seg_button_size, m_seg_button_size));

      self_illumination_varies_img = Icons.TryGet(ResourceIds.Svg_MaterialPanelSelfIlluminationVariesSvg, new Size(m_seg_button_size, m_seg_button_size));
      self_grayscale_varies_img = Icons.TryGet(ResourceIds.Svg_MaterialPanelGrayscaleVariesSvg, new Size(m_seg_button_size, m_seg_button_size));
      use_alpha_channel_varies_img = Icons.TryGet(ResourceIds.Svg_MaterialPanelUseAlphaChannelVariesSvg, new Size(m_seg_button_size, m_seg_button_size));
      use_color_mask_varies_img = Icons.TryGet(ResourceIds.Svg_MaterialPanelUseColorMaskVariesSvg, new Size(m_seg_button_size, m_seg_button_size));

      m_grayscale_btn = new ButtonSegmentedItem { ToolTip = Localization.LocalizeString("Grayscale", 1885), Image = self_grayscale_img };
      m_self_illumination_btn = new ButtonSegmentedItem { ToolTip = Localization.LocalizeString("Self illumination", 1886), Image = self_illumination_img };
      // Multiple selection mode lets both items be on at once; each item's Selected is an
      // independent bool.
      m_texture_buttons = new SegmentedButton { Style = "nofocusnoborder", SelectionMode = SegmentedSelectionMode.Multiple };
      m_use_alpha_channel_btn = new ButtonSegmentedItem { ToolTip = Localization.LocalizeString("Use alpha channel", 1887), Image = use_alpha_channel_img };
      m_use_color_mask_btn = new ButtonSegmentedItem { ToolTip = Localization.LocalizeString("Use color mask", 1888), Image = use_color_mask_img };
      m_transparency_buttons = new SegmentedButton { Style = "nofocusnoborder", SelectionMode = SegmentedSelectionMode.Multiple };

      m_texture_buttons.Items.Add(m_self_illumination_btn);
      m_texture_buttons.Items.Add(m_grayscale_btn);
      m_transparency_buttons.Items.Add(m_use_alpha_channel_btn);
      m_transparency_buttons.Items.Add(m_use_color_mask_btn);

      // The sub-node control edits the "bitmap-texture" child slot. OnViewModelActivated later
      // binds the color picker to the same slot name.
      m_subnode = new SubNodeCtrl("", Rhino.Render.ContentUuids.PictureMaterialType, this, "bitmap-texture") { AllowSliderToChange = false, PictureMaterial = true };

      // On macOS the slider title font is shrunk to 85 percent; for example, a 12 pt default
      // becomes 10.2 pt.
      var ts = SystemFonts.Default();
      if (HostUtils.RunningOnOSX)
      {
        ts = new Font(ts.Family, ts.Size * 0.85f, ts.FontStyle, ts.FontDecoration);
      }

      m_tol_text = new Label { Text = Localization.LocalizeString("Tolerance", 391) + ":", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Top, Wrap = WrapMode.None };

      m_color_picker = new Controls.ColorButton { AllowDrop = true, Width = 60 };
      // Tolerance is edited as a whole-number percentage from 0 to 100.
      m_tol_ud = new Controls.Slider("PictureMaterialTolSlider") { UsePercentageSign = true, MinValue = 0, MaxValue = 100, Decimals = 0 };
      // A width of 1 keeps the requested width minimal. The scaling TableCell in InitializeLayout
      // stretches the slider to fill the row.
      m_slider = new Rhino.UI.Controls.Slider("PictureMaterialSlider") { Width = 1, DrawTextOnTop = true, Title = Localization.LocalizeString("Object transparency", 392), TitleFont = ts, NewUIStyle = true };
    }

    private void InitializeLayout()
    {
      // The null rows are Eto scaling spacers, so the sub-node control stays vertically centred in
      // its row. The same pattern is used for the rows below.
      var color_row = new TableLayout { Rows = { null, new TableRow(m_subnode), null } };

      var texture_slot_row = new TableLayout { Spacing = new Size(5, 5), Rows = { new TableRow(m_texture_buttons, color_row), null } };

      var tolerance_row = new TableLayout { Rows = { null, new TableRow(new TableCell(m_tol_ud)), null } };

      var color_picker_row = new TableLayout { Rows = { null, new TableRow(new TableCell(m_color_picker)), null } };

      var tolerance_label_row = new TableLayout { Rows = { null, new TableRow(new TableCell(m_tol_text)), null } };

      // Only the tolerance cell scales, so the slider takes the width left over after the color
      // picker and the label.
      var color_sub_layout = new TableLayout { Spacing = new Size(5, 5), Rows = { null, new TableRow(new TableCell(color_picker_row), new TableCell(tolerance_label_row), new TableCell(tolerance_row, true)), null } };

      var transpanrency_sub_layout = new TableLayout { Spacing = new Size(5, 5), Rows = { new TableRow(m_transparency_buttons, color_sub_layout), null } };

      var transpanrency_color_layout = new TableLayout { Spacing = new Size(5, 5), Rows = { new TableRow(new TableCell(m_slider, true)), null } };

      // Stacks the transparency toggles and color controls above the full-width object
      // transparency slider.
      var transparency_row = new TableLayout
      {
        Padding = new Padding(0, 0, 0, 0),
        Rows =
        {
          transpanrency_sub_layout,
          transpanrency_color_layout,
          null
        }
      };

      var texture_separator = new LabelSeparator { Text = Localization.LocalizeString("Texture", 1889) };
      var transparency_separator = new LabelSeparator { Text = Localization.LocalizeString("Transparency", 1890) };

      // Final order is the Texture heading, the texture row, the Transparency heading and the
      // transparency rows. The trailing null absorbs spare height.
      var layout = new TableLayout
      {
        Padding = new Padding(0, 2, 2, 2),
        Spacing = new Size(5, 5),
        Rows =
        {
          texture_separator,
          texture_slot_row,
          transparency_separator,
          transparency_row,
          null
        }
      };
      this.Content = layout;
    }

    private void OnLoadComplete(object sender, EventArgs e) { }

    private void OnUnLoad(object sender, EventArgs e) { }


    /// <summary>
    /// The color picker, tolerance label and tolerance slider follow the color mask button. When
    /// the mask varies, SetColorMask leaves Selected unchanged, so enablement follows the last
    /// definite state.
    /// </summary>
    public override void EnableDisableControls()
    {
      if (m_use_color_mask_btn.Selected)
      {
        m_tol_ud.Enabled = true;
        m_tol_text.Enabled = true;
        m_color_picker.Enabled = true;
      }
      else
      {
        m_tol_ud.Enabled = false;
        m_tol_text.Enabled = false;
        m_color_picker.Enabled = false;
      }
    }

    public override void RegisterControlEvents()
    {
      // The m_control_hook flag makes registration idempotent, so repeated calls never subscribe a
      // handler twice. After any Set* method runs, the events end up hooked.
      if (!m_control_hook)
      {
        m_self_illumination_btn.SelectedChanged += OnSelfIlluminationChanged;
        m_grayscale_btn.SelectedChanged += OnGreyScaleValueChanged;
        m_use_alpha_channel_btn.SelectedChanged += OnAlphaChannelValueChanged;
        m_use_color_mask_btn.SelectedChanged += OnColorMaskValueChanged;
        m_slider.PropertyChanged += PercentageValueChanged;
        m_tol_ud.PropertyChanged += OnTolChanged;
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      // Clearing the flag only when events were hooked keeps each subscription paired with exactly
      // one removal.
      if (m_control_hook)
      {
        m_self_illumination_btn.SelectedChanged -= OnSelfIlluminationChanged;
        m_grayscale_btn.SelectedChanged -= OnGreyScaleValueChanged;
        m_use_alpha_channel_btn.SelectedChanged -= OnAlphaChannelValueChanged;
        m_use_color_mask_btn.SelectedChanged -= OnColorMaskValueChanged;
        m_slider.PropertyChanged -= PercentageValueChanged;
        m_tol_ud.PropertyChanged -= OnTolChanged;
        m_control_hook = false;
      }
    }

    private void OnSelfIlluminationChanged(object sender, EventArgs e)
    {
      // Toggle changes go straight to the ViewModel, without the undo bracketing the sliders use.
      ViewModel.SelfIlluminated = m_self_illumination_btn.Selected;
    }

    private void OnGreyScaleValueChanged(object sender, EventArgs e)
    {
      ViewModel.GreyScale = m_grayscale_btn.Selected;
    }

    private void OnAlphaChannelValueChanged(object sender, EventArgs e)
    {
      ViewModel.AlphaChannel = m_use_alpha_channel_btn.Selected;
    }

    private void OnColorMaskValueChanged(object sender, EventArgs e)
    {
      ViewModel.ColorMask = m_use_color_mask_btn.Selected;
      // Re-evaluates enablement at once, so the color controls react before any ViewModel
      // notification comes back.
      EnableDisableControls();
    }

    /// <summary>
    /// A slider drag raises OnBeginChange, then repeated Value changes, then OnEndChanged. The undo
    /// record is opened at the start and disposed at the end, so the value writes happen while it
    /// is open.
    /// </summary>
    private void OnTolChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (null == ViewModel)
      {
        return;
      }
      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        // SetEventPriority returns the previous priority, which is restored right after the write
        // so that only this assignment uses notify priority.
        var pri = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.notify);
        ViewModel.Tolerance = m_tol_ud.Value;
        ViewModel.SetEventPriority(pri);
      }
      if (e.PropertyName.Equals("OnBeginChange"))
      {
        m_picture_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Picture Material Tolerance value changed", 1986), ViewModel);
      }
      if (e.PropertyName.Equals("OnEndChanged") && m_picture_undo != null)
      {
        m_picture_undo.Dispose();
      }
    }

    public override void HookViewModel()
    {
      // Base hooking runs first, then the child controls attach their own listeners.
      // UnHookViewModel mirrors this order.
      base.HookViewModel();
      m_subnode?.HookListeners();
      m_color_picker?.HookListeners();
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
      m_subnode?.UnHookListeners();
      m_color_picker?.UnHookListeners();
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // The sub-node is initialized and the color picker bound to the "transparent-color" child of
      // "bitmap-texture" before base activation and DisplayData, so the refresh reads controls
      // that are already configured.
      m_subnode.InitializeViewModel();
      m_color_picker.SetControllerWithColorChildSlot(this, "bitmap-texture", "transparent-color");
      base.OnViewModelActivated(sender, e);
      DisplayData();
      EnableDisableControls();
      // Repaints the color button so it shows the newly bound color.
      m_color_picker.Invalidate();
    }

    public override void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Each property name routes to one setter. Enablement is re-evaluated after every
      // notification, whatever its name.
      base.ViewModelChanged(sender, e);
      if (e.PropertyName.CompareTo("GreyScale") == 0)
      {
        SetGreyScale();
      }
      if (e.PropertyName.CompareTo("SelfIlluminated") == 0)
      {
        SetSelfIllmuniated();
      }
      if (e.PropertyName.CompareTo("Tolerance") == 0)
      {
        SetTolerance();
      }
      if (e.PropertyName.CompareTo("ObjectTransparency") == 0)
      {
        SetObjectTransparency();
      }
      if (e.PropertyName.CompareTo("FileName") == 0)
      {
        FileNameChanged();
      }
      if (e.PropertyName.CompareTo("AlphaChannel") == 0)
      {
        SetAlphaChannel();
      }
      if (e.PropertyName.CompareTo("ColorMask") == 0)
      {
        SetColorMask();
      }
      EnableDisableControls();
    }

    private void SetGreyScale()
    {
      // Events are unhooked so that setting Selected does not fire OnGreyScaleValueChanged and
      // write the value straight back.
      UnRegisterControlEvents();
      // A null value means no single value applies. The varies icon and tooltip are shown, and
      // Selected keeps its previous state.
      if (ViewModel.GreyScale != null)
      {
        m_grayscale_btn.ToolTip = Localization.LocalizeString("Grayscale", 1891);
        m_grayscale_btn.Image = self_grayscale_img;
        m_grayscale_btn.Selected = (bool)ViewModel.GreyScale;
      }
      else
      {
        m_grayscale_btn.ToolTip = Localization.LocalizeString("Grayscale varies", 1892);
        m_grayscale_btn.Image = self_grayscale_varies_img;
      }
      RegisterControlEvents();
    }

    private void SetSelfIllmuniated()
    {
      UnRegisterControlEvents();
      if (ViewModel.SelfIlluminated != null)
      {
        m_self_illumination_btn.ToolTip = Localization.LocalizeString("Self illumination", 1893);
        m_self_illumination_btn.Image = self_illumination_img;
        m_self_illumination_btn.Selected = (bool)ViewModel.SelfIlluminated;
      }
      else if (m_subnode.HasContent)
      {
        m_self_illumination_btn.ToolTip = Localization.LocalizeString("Self illumination varies", 1894);
        m_self_illumination_btn.Image = self_illumination_varies_img;
      }
      RegisterControlEvents();
    }

    private void SetColorMask()
    {
      UnRegisterControlEvents();
      if (ViewModel.ColorMask != null)
      {
        m_use_color_mask_btn.ToolTip = Localization.LocalizeString("Use color mask", 1895);
        m_use_color_mask_btn.Image = use_color_mask_img;
        m_use_color_mask_btn.Selected = (bool)ViewModel.ColorMask;

      }
      else if (m_subnode.HasContent)
      {
        m_use_color_mask_btn.ToolTip = Localization.LocalizeString("Use color mask varies", 1896);
        m_use_color_mask_btn.Image = use_color_mask_varies_img;
      }

      RegisterControlEvents();
    }

    private void SetAlphaChannel()
    {
      UnRegisterControlEvents();
      if (ViewModel.AlphaChannel != null)
      {
        m_use_alpha_channel_btn.ToolTip = Localization.LocalizeString("Use alpha channel", 1897);
        m_use_alpha_channel_btn.Image = use_alpha_channel_img;
        m_use_alpha_channel_btn.Selected = (bool)ViewModel.AlphaChannel;
      }
      else if (m_subnode.HasContent)
      {
        m_use_alpha_channel_btn.ToolTip = Localization.LocalizeString("Use alpha channel varies", 1898);
        m_use_alpha_channel_btn.Image = use_alpha_channel_varies_img;
      }
      RegisterControlEvents();
    }

    private void FileNameChanged()
    {
      // The alpha channel button is enabled only when the current file's format can carry alpha.
      // This runs without unhooking, since Enabled does not raise SelectedChanged.
      var has_alpha_channel = ImageFile.SupportsAlphaChannel(ViewModel.FileName);
      m_use_alpha_channel_btn.Enabled = has_alpha_channel;
    }

    private void PercentageValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (null == ViewModel)
      {
        return;
      }
      ViewPortUpdate(e);

      if (e.PropertyName.CompareTo("Value1") == 0)
      {
        var pri = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.notify);
        // Value1 may be null; a null slider value is written to the ViewModel as 0 transparency.
        ViewModel.ObjectTransparency = m_slider.Value1 ?? 0;
        ViewModel.SetEventPriority(pri);
      }
      if (e.PropertyName.Equals("OnBeginChange"))
      {
        // Object transparency uses its own undo record field, so a tolerance drag and a
        // transparency drag do not share one record.
        m_object_transparency_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Picture Material transparency change", 1931), ViewModel);
      }
      if (e.PropertyName.Equals("OnEndChanged") && m_object_transparency_undo != null)
      {
        m_object_transparency_undo.Dispose();
      }
    }

    private void SetTolerance()
    {
      UnRegisterControlEvents();
      // A null tolerance turns on the slider's varies state, but only when the sub-node has
      // content. Otherwise Varies and Value stay as they were.
      if (ViewModel.Tolerance == null)
      {
        if (m_subnode.HasContent)
        {
          m_tol_ud.Varies = true;
        }
      }
      else
      {
        m_tol_ud.Varies = false;
        // The ViewModel value is cast to float, because the slider is set through Value here.
        m_tol_ud.Value = (float)ViewModel.Tolerance;
      }
      RegisterControlEvents();
    }

    private void SetObjectTransparency()
    {
      UnRegisterControlEvents();
      // Unhooking prevents this assignment from raising PercentageValueChanged and creating a
      // feedback write.
      m_slider.Value1 = ViewModel.ObjectTransparency;
      RegisterControlEvents();
    }


    public override void CanVaries(bool can) { }

    /// <summary>
    /// These records stay alive from a drag's begin event to its end event.
    /// </summary>
    InternalRdkViewModel.NewUndoRecord m_picture_undo;
    InternalRdkViewModel.NewUndoRecord m_object_transparency_undo;

    public override void DisplayData()
    {
      // The view model refreshes its values first, so every setter below reads current data. The
      // child controls refresh last. Enablement is handled by callers such as
      // OnViewModelActivated.
      ViewModel.DisplayData();
      SetGreyScale();
      SetSelfIllmuniated();
      SetTolerance();
      SetObjectTransparency();
      FileNameChanged();
      SetAlphaChannel();
      SetColorMask();
      m_color_picker.DisplayData();
      m_subnode.DisplayData();
    }
  }

  #endregion color handling
}
