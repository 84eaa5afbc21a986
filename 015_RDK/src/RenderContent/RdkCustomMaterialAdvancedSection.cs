/*
 * A material-editor section that edits advanced custom-material settings: reflection polish and
 * transparency clarity sliders, an emission colour button, and a three-item multi-select segmented
 * button for self illumination, Fresnel reflectivity and alpha transparency. User edits reach the
 * view model through the handlers that RegisterControlEvents attaches. View-model changes come
 * back through ViewModelChanged into the Set* methods, which detach those handlers while writing
 * to a control so the write is not sent back as a new edit. Slider edits are bracketed by an undo
 * record held in m_undo between the slider's begin and end notifications. OnViewModelActivated
 * binds the emission button and then calls DisplayData to fill every control.
 */
using System;
using Eto.Forms;
using Rhino.UI.Controls;
using Rhino.UI;
using Rhino.Render;
using Rhino.Runtime;
using RDK.Controls;
using Rhino.Resources;
using Eto.Drawing;

namespace RDK.RenderContent
{
  [System.Runtime.InteropServices.Guid("98602B62-41FC-49F7-BC78-0B904B968BC3")]
  class RdkCustomMaterialAdvancedSection : CustomMaterialAdvancedSection
  {
    /// <summary>
    /// Disposed and set to null in Dispose, which is why HookViewModel and UnHookViewModel reach it
    /// through the null-conditional operator.
    /// </summary>
    RDK.Controls.ColorButton m_emission_picker;
    RDK.Controls.DynamicLabel m_emission_color_label;
    Rhino.UI.Controls.Slider m_reflection_polish_slider;
    Rhino.UI.Controls.Slider m_transparent_clarity_slider;
    private SegmentedButton m_buttons;
    private ButtonSegmentedItem m_alpha_transparency_btn;
    private ButtonSegmentedItem m_fresnel_reflectivity_btn;
    private ButtonSegmentedItem m_self_illumination_btn;
    /// <summary>
    /// Edge length in pixels of the segmented-button icons: 24, or 14 on macOS. It must be set
    /// before InitializeComponents, which sizes the icons from it.
    /// </summary>
    private int m_seg_button_size;
    /// <summary>
    /// One record shared by both sliders. It is created on a slider's "OnBeginChange" and disposed
    /// on its "OnEndChanged", so a whole drag can form a single undo step instead of one per Value1
    /// change.
    /// </summary>
    private InternalRdkViewModel.NewUndoRecord m_undo;
    /// <summary>
    /// Each value equals the index of its item in m_buttons, given by the order of the Items.Add
    /// calls (self illumination 0, Fresnel 1, alpha 2). ButtonSelected depends on that match, so
    /// reordering those calls changes its answers.
    /// </summary>
    private enum ButtonMode
    {
      SelfIllumination = 0,
      FresnelReflectivity = 1,
      AlphaTransparency = 2
    }
    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Advanced Settings", Localization.LocalizeString("Advanced Settings", 346)); }
    }

    public override int SectionHeight
    {
      get { return 70; }
    }

    public override Guid ViewModelId
    {
      // Binds this section to the custom material view model through that type's GUID attribute.
      get { return typeof(RdkCustomMaterialViewModel).GUID; }
    }

    public RdkCustomMaterialAdvancedSection()
    {
      // Set before InitializeComponents runs, because the icon sizes are read from this field.
      this.m_seg_button_size = 24;
      if (HostUtils.RunningOnOSX)
        this.m_seg_button_size = 14;
      this.InitializeComponents();
      this.InitializeLayout();
      this.LoadComplete += this.OnLoadComplete;
      this.UnLoad += new EventHandler<EventArgs>(this.OnUnLoad);
    }

    private bool bDisposed = false;
    /// <summary>
    /// The bDisposed flag makes a second call return at once. The picker is disposed after the base
    /// class and then nulled, so later hook and unhook calls skip it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (this.bDisposed)
        return;
      this.bDisposed = true;

      base.Dispose(disposing);
      if (this.m_emission_picker != null)
      {
        this.m_emission_picker.Dispose();
        this.m_emission_picker = null;
      }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
    }

    private void InitializeComponents()
    {
      this.m_alpha_transparency_btn = new ButtonSegmentedItem()
      {
        ToolTip = Localization.LocalizeString("Alpha transparency", 349),
        Image = (Image)Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_MaterialPanelAlphaTransparencySvg, new Size(this.m_seg_button_size, this.m_seg_button_size))
      };
      this.m_fresnel_reflectivity_btn = new ButtonSegmentedItem()
      {
        ToolTip = Localization.LocalizeString("Fresnel reflectivity", 348),
        Image = (Image)Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_MaterialPanelFresnelReflectivitySvg, new Size(this.m_seg_button_size, this.m_seg_button_size))
      };
      this.m_self_illumination_btn = new ButtonSegmentedItem()
      {
        ToolTip = Localization.LocalizeString("Self illumination", 347),
        Image = (Image)Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_MaterialPanelSelfIlluminationSvg, new Size(this.m_seg_button_size, this.m_seg_button_size))
      };
      this.m_buttons = new SegmentedButton()
      {
        Style = "nofocusnoborder",
        SelectionMode = SegmentedSelectionMode.Multiple
      };
      this.m_buttons.Items.Add(this.m_self_illumination_btn);
      this.m_buttons.Items.Add(this.m_fresnel_reflectivity_btn);
      this.m_buttons.Items.Add(this.m_alpha_transparency_btn);
      // On macOS the slider title font is 85% of the default size, so a 13-point default becomes
      // 11.05 points. Both sliders share this one Font instance.
      Font font = SystemFonts.Default();
      if (HostUtils.RunningOnOSX)
        font = new Font(font.Family, font.Size * 0.85f, font.FontStyle, font.FontDecoration);
      this.m_reflection_polish_slider = new Rhino.UI.Controls.Slider("CustomMaterialAdvancedReflectionSlider", null, true);
      this.m_reflection_polish_slider.DrawTextOnTop = true;
      this.m_reflection_polish_slider.Title = Localization.LocalizeString("Reflection polish", 1846);
      this.m_reflection_polish_slider.TitleFont = font;
      this.m_reflection_polish_slider.NewUIStyle = true;
      this.m_transparent_clarity_slider = new Rhino.UI.Controls.Slider("CustomMaterialAdvancedClaritySlider", null, true);
      this.m_transparent_clarity_slider.DrawTextOnTop = true;
      this.m_transparent_clarity_slider.Title = Localization.LocalizeString("Transparency clarity", 1847);
      this.m_transparent_clarity_slider.TitleFont = font;
      this.m_transparent_clarity_slider.NewUIStyle = true;
      // 25 pixels wide on macOS and 35 elsewhere, always 25 high.
      this.m_emission_picker = new RDK.Controls.ColorButton()
      {
        AllowDrop = false,
        Height = 25,
        Width = HostUtils.RunningOnOSX ? 25 : 35
      };
      // Three texts of falling length are supplied; DynamicLabel decides which one is shown.
      this.m_emission_color_label = new RDK.Controls.DynamicLabel();
      this.m_emission_color_label.NormalText = Localization.LocalizeString("Emission color:", 352);
      this.m_emission_color_label.SmallText = Localization.LocalizeString("Emis. Col.", 1852);
      this.m_emission_color_label.TinyText = Localization.LocalizeString("E.C.", 1853);
    }

    private void InitializeLayout()
    {
      // The null first row is an empty scaling row that takes the spare height. The label and
      // picker row does not scale, so it sits at the bottom of this cell.
      TableLayout emissionColLayout = new TableLayout()
      {
        Spacing = new Size(2, 0),
        Rows =
        {
          null,
          new TableRow(m_emission_color_label, m_emission_picker) {ScaleHeight = false}
        }
      };
      // The two scaling empty cells centre the segmented button horizontally, and the null row
      // pushes it to the bottom.
      TableLayout selSetLayout = new TableLayout()
      {
        Rows =
        {
          null,
          new TableRow(new TableCell(null, true), m_buttons, new TableCell(null, true)) {ScaleHeight = false}
        }
      };
      // Two-column grid: the sliders take the spare width, and the right column holds the emission
      // row above the toggle buttons. The trailing null row absorbs leftover height.
      var layout = new TableLayout()
      {
        Spacing = new Size(6, 2),
        Rows =
        {
          new TableRow(
            new TableCell(m_reflection_polish_slider, true),
            emissionColLayout
          ),
          new TableRow(
            new TableCell(m_transparent_clarity_slider, true),
            selSetLayout
          ),
          null
        }
      };
      this.Content = layout;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    public override void HookViewModel()
    {
      base.HookViewModel();
      this.m_emission_picker?.HookListeners();
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
      this.m_emission_picker?.UnHookListeners();
    }

    /// <summary>
    /// The m_control_hook flag makes registration idempotent: a second call adds no duplicate
    /// handlers, and UnRegisterControlEvents only removes handlers when they were added.
    /// </summary>
    public override void RegisterControlEvents()
    {
      if (this.m_control_hook)
        return;
      this.m_self_illumination_btn.SelectedChanged += this.OnSelfIlluminationChanged;
      this.m_fresnel_reflectivity_btn.SelectedChanged += this.OnFresnelReflectivityChanged;
      this.m_alpha_transparency_btn.SelectedChanged += this.OnAlphaTransparencyChanged;
      this.m_transparent_clarity_slider.PropertyChanged += this.TransparentClarityValueChanged;
      this.m_reflection_polish_slider.PropertyChanged += this.ReflectionPolishValueChanged;
      this.m_control_hook = true;
    }

    public override void UnRegisterControlEvents()
    {
      if (!this.m_control_hook)
        return;
      this.m_self_illumination_btn.SelectedChanged -= this.OnSelfIlluminationChanged;
      this.m_fresnel_reflectivity_btn.SelectedChanged -= this.OnFresnelReflectivityChanged;
      this.m_alpha_transparency_btn.SelectedChanged -= this.OnAlphaTransparencyChanged;
      this.m_transparent_clarity_slider.PropertyChanged -= this.TransparentClarityValueChanged;
      this.m_reflection_polish_slider.PropertyChanged -= this.ReflectionPolishValueChanged;
      this.m_control_hook = false;
    }

    /// <summary>
    /// Returns true when the index for mode is among the selected indexes. The result is correct
    /// only while the ButtonMode values match the item order.
    /// </summary>
    private bool ButtonSelected(RdkCustomMaterialAdvancedSection.ButtonMode mode)
    {
      bool selected = false;
      foreach (int selectedIndex in this.m_buttons.SelectedIndexes)
      {
        if (selectedIndex == (int)mode)
          selected = true;
      }
      return selected;
    }

    /// <summary>
    /// Writes the button's state to the view model as a non-null bool?. It runs only while the
    /// handlers are registered, so Set* writes to the button never arrive here.
    /// </summary>
    private void OnSelfIlluminationChanged(object sender, EventArgs e)
    {
      this.ViewModel.SelfIllumination = new bool?(this.m_self_illumination_btn.Selected);
    }

    private void OnFresnelReflectivityChanged(object sender, EventArgs e)
    {
      this.ViewModel.FresnelReflectivity = new bool?(this.m_fresnel_reflectivity_btn.Selected);
    }

    private void OnAlphaTransparencyChanged(object sender, EventArgs e)
    {
      this.ViewModel.AlphaTransparency = new bool?(this.m_alpha_transparency_btn.Selected);
    }

    /// <summary>
    /// The slider raises PropertyChanged under several names, and ViewPortUpdate sees each of them.
    /// "Value1" pushes the value, "OnBeginChange" opens the undo record and "OnEndChanged" disposes
    /// it.
    /// </summary>
    private void TransparentClarityValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (this.ViewModel == null)
        return;
      this.ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value1") == 0)
      {
        // SetEventPriority returns the priority it replaces. That value is restored right after
        // the single immediate-priority write, so the override affects only that write.
        InternalRdkViewModel.EventPriority priority = this.ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.PRIORITY_IMMEDIATE);
        this.ViewModel.TransparentClarity = this.m_transparent_clarity_slider.Value1;
        this.ViewModel.SetEventPriority(priority);
      }
      if (e.PropertyName.Equals("OnBeginChange"))
        this.m_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Transparent Clarity changed", 373), (IRdkViewModel)this.ViewModel);
      if (!e.PropertyName.Equals("OnEndChanged") || this.m_undo == null)
        return;
      this.m_undo.Dispose();
    }

    /// <summary>
    /// Same flow as TransparentClarityValueChanged, but it writes ReflectionPolish and uses its own
    /// undo label.
    /// </summary>
    private void ReflectionPolishValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (this.ViewModel == null)
        return;
      this.ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value1") == 0)
      {
        InternalRdkViewModel.EventPriority priority = this.ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.PRIORITY_IMMEDIATE);
        this.ViewModel.ReflectionPolish = this.m_reflection_polish_slider.Value1;
        this.ViewModel.SetEventPriority(priority);
      }
      if (e.PropertyName.Equals("OnBeginChange"))
        this.m_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Reflection Polish changed", 372), (IRdkViewModel)this.ViewModel);
      if (!e.PropertyName.Equals("OnEndChanged") || this.m_undo == null)
        return;
      this.m_undo.Dispose();
    }

    /// <summary>
    /// The emission picker is bound before base activation. The section type is then set to
    /// "advanced" before DisplayData reads values into the controls.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      this.m_emission_picker.SetController(this, "", "emission", false);
      base.OnViewModelActivated(sender, e);
      ViewModel.SectionType = "advanced";
      this.DisplayData();
    }

    /// <summary>
    /// Every Set* method follows the same pattern: detach control handlers, write the control, then
    /// reattach. A null view-model value leaves the button as it is.
    /// </summary>
    private void SetSelfIllumination()
    {
      this.UnRegisterControlEvents();
      if (this.ViewModel.SelfIllumination.HasValue)
        this.m_self_illumination_btn.Selected = this.ViewModel.SelfIllumination.Value;
      this.RegisterControlEvents();
    }
    private void SetFresnelReflectivity()
    {
      this.UnRegisterControlEvents();
      if (this.ViewModel.FresnelReflectivity.HasValue)
        this.m_fresnel_reflectivity_btn.Selected = this.ViewModel.FresnelReflectivity.Value;
      this.RegisterControlEvents();
    }
    private void SetAlphaTransparency()
    {
      this.UnRegisterControlEvents();
      if (this.ViewModel.AlphaTransparency.HasValue)
        this.m_alpha_transparency_btn.Selected = this.ViewModel.AlphaTransparency.Value;
      this.RegisterControlEvents();
    }
    private void SetReflectionPolish()
    {
      this.UnRegisterControlEvents();
      // The slider value is copied without a null check, unlike the three toggle setters above.
      this.m_reflection_polish_slider.Value1 = this.ViewModel.ReflectionPolish;
      this.RegisterControlEvents();
    }
    private void SetTransparentClarity()
    {
      this.UnRegisterControlEvents();
      this.m_transparent_clarity_slider.Value1 = this.ViewModel.TransparentClarity;
      this.RegisterControlEvents();
    }

    /// <summary>
    /// Each matching property name refreshes exactly one control. Names that match none are handled
    /// by the base class only.
    /// </summary>
    public override void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      if (e.PropertyName.Equals("SelfIllumination"))
        this.SetSelfIllumination();
      if (e.PropertyName.Equals("FresnelReflectivity"))
        this.SetFresnelReflectivity();
      if (e.PropertyName.Equals("AlphaTransparency"))
        this.SetAlphaTransparency();
      if (e.PropertyName.Equals("ReflectionPolish"))
        this.SetReflectionPolish();
      if (e.PropertyName.Equals("TransparentClarity"))
        this.SetTransparentClarity();
    }

    public override void CanVaries(bool can)
    {
    }

    /// <summary>
    /// The view model refreshes first so the Set* calls read current values. The picker refreshes
    /// itself, and each remaining control is then set in turn.
    /// </summary>
    public override void DisplayData()
    {
      this.ViewModel.DisplayData();
      this.m_emission_picker.DisplayData();
      this.SetSelfIllumination();
      this.SetFresnelReflectivity();
      this.SetAlphaTransparency();
      this.SetReflectionPolish();
      this.SetTransparentClarity();
    }
  }
}
