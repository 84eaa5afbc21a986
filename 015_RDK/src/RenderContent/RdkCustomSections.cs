/*
 * Two Eto panel sections connect controls to render-content view models: gradient texture settings
 * and a metal material. Each constructor builds the controls and then lays them out.
 * RegisterControlEvents attaches the handlers that copy control edits into ViewModel.
 * ViewModelChanged copies the named properties back into the controls. Each Set* method detaches
 * the control handlers before writing a control and reattaches them afterwards, so a value loaded
 * from the view model is not sent back as an edit. DisplayData refreshes every control and runs
 * when a view model is activated.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using RDK.Controls;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Slider = Rhino.UI.Controls.Slider;
using static Rhino.UI.Controls.InternalRdkViewModel;

namespace RDK.RenderContent
{
  /// <summary>
  /// Eto UI for Gradient Texture Settings section
  /// </summary>
  [GuidAttribute("3CD123AD-6336-47AB-8BC7-065314E7D7EB")]
  internal class RdkGradientTextureSettingSection : GradientTextureSection
  {
    // CONTROLS
    Label m_gradient_type_text;
    /// <summary>
    /// The item order here is the stored gradient type, because the selected index is written to
    /// ViewModel.GradientType as a number.
    /// </summary>
    DropDown m_gradient_type_text_dd;
    CheckBox m_custom_curve_check;
    CheckBox m_flip_aleternate_gradients_check;

    public override LocalizeStringPair Caption
    { get { return new LocalizeStringPair("Gradient Texture Settings", Localization.LocalizeString(@"Gradient Texture Settings", 92)); } }

    //Depending on the layout within the section, make header whatever size is appropriate based
    //on the layouts contents.
    public override int SectionHeight {get {return 85; } }

    public override Guid ViewModelId { get { return typeof(RdkGradientTextureViewModel).GUID; } }

    #region constructor

    /// <summary>
    /// Default class constructor
    /// </summary>
    public RdkGradientTextureSettingSection() : base()
    {
      // Components must exist before InitializeLayout, which places the fields into tables.
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    #endregion


    #region private Interface methods - Subroutines called by this panels methods
    private void InitializeComponents()
    {


      m_custom_curve_check = new CheckBox() { Text = Localization.LocalizeString ("Custom curve", 1264) };
      // ThreeState follows CanVary, so a check box can show a third, mixed state when the selected
      // items disagree.
      m_custom_curve_check.ThreeState = CanVary;
      m_flip_aleternate_gradients_check = new CheckBox() { Text = Localization.LocalizeString("Flip alternate gradients", 1263) };
      m_flip_aleternate_gradients_check.ThreeState = CanVary;
      m_gradient_type_text = new Label() { Text = Localization.LocalizeString("Gradient type:", 1262), TextAlignment = TextAlignment.Left, VerticalAlignment=VerticalAlignment.Center};
      m_gradient_type_text_dd = new DropDown();
      // Indexes run Linear 0, Box 1, Radial 2, Tartan 3, Sweep 4, Pong 5, Spiral 6; choosing
      // Radial stores 2, so inserting or reordering items changes the meaning of saved values.
      m_gradient_type_text_dd.Items.Add(Localization.LocalizeString("Linear", 1265));
      m_gradient_type_text_dd.Items.Add(Localization.LocalizeString("Box", 1266));
      m_gradient_type_text_dd.Items.Add(Localization.LocalizeString("Radial", 1267));
      m_gradient_type_text_dd.Items.Add(Localization.LocalizeString("Tartan", 1268));
      m_gradient_type_text_dd.Items.Add(Localization.LocalizeString("Sweep", 1269));
      m_gradient_type_text_dd.Items.Add(Localization.LocalizeString("Pong", 1270));
      m_gradient_type_text_dd.Items.Add(Localization.LocalizeString("Spiral", 1271));

    }

    private void InitializeLayout()
    {
      // Each trailing null row is an empty scaling row that takes up spare space, so the real rows
      // keep their natural height at the top.
      TableLayout one = new TableLayout() { Spacing = new Size(5, 5), Rows = { new TableRow(m_gradient_type_text, m_gradient_type_text_dd), null } };
      TableLayout two = new TableLayout() { Spacing = new Size(5, 5), Rows = { new TableRow(m_flip_aleternate_gradients_check, null), new TableRow(m_custom_curve_check, null), null } };
      // The outer table stacks the type row above the two check boxes, padded by the base
      // section's m_table_padding.
      TableLayout master = new TableLayout() { Padding = m_table_padding, Spacing = new Size(5, 5), Rows = { one, two, null } };
      Content = master;     
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {

    }

    public override void RegisterControlEvents()
    {
      // m_control_hook keeps handlers from being attached twice, since the Set* methods call this
      // pair repeatedly.
      if (!m_control_hook)
      {
        m_gradient_type_text_dd.SelectedIndexChanged += OnGradientTypeSelectedIndexChanged;
        m_flip_aleternate_gradients_check.CheckedChanged += OnFlipAlternateGradientsCheckChanged;
        m_custom_curve_check.CheckedChanged += OnCustomCurveCheckChanged;
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_gradient_type_text_dd.SelectedIndexChanged -= OnGradientTypeSelectedIndexChanged;
        m_flip_aleternate_gradients_check.CheckedChanged -= OnFlipAlternateGradientsCheckChanged;
        m_custom_curve_check.CheckedChanged -= OnCustomCurveCheckChanged;
        m_control_hook = false;
      }
    }


    private void OnFlipAlternateGradientsCheckChanged(object sender, EventArgs e)
    {
      // Eto's Checked is a nullable bool, and it is passed on as is.
      this.ViewModel.FlipAlternate = m_flip_aleternate_gradients_check.Checked;
    }
    private void OnCustomCurveCheckChanged(object sender, EventArgs e)
    {
      this.ViewModel.CustomCurve = m_custom_curve_check.Checked;
    }


    /// <summary>
    /// The base activation runs first, then the controls are filled and their enabled state is
    /// updated.
    /// </summary>
    public override void OnViewModelActivated( object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
      EnableDisableControls();
    }

    private void OnGradientTypeSelectedIndexChanged(object sender, EventArgs e)
    {
      // Only user edits reach this handler, because programmatic writes in SetGradientType happen
      // while handlers are detached.
      this.ViewModel.GradientType = m_gradient_type_text_dd.SelectedIndex;
    }
    private void SetGradientType()
    {
      // Without detaching, setting SelectedIndex would raise SelectedIndexChanged and write the
      // same value straight back into the view model.
      this.UnRegisterControlEvents();
      if (!this.ViewModel.GradientType.HasValue)
      {
        // A GradientType with no value clears the selection with -1, so nothing appears selected.
        m_gradient_type_text_dd.SelectedIndex = -1;
      }
      else
      {
        m_gradient_type_text_dd.SelectedIndex = this.ViewModel.GradientType.Value;
      }
      this.RegisterControlEvents();
    }

    private void SetCustomCurve()
    {
      this.UnRegisterControlEvents();
      m_custom_curve_check.Checked = this.ViewModel.CustomCurve;
      this.RegisterControlEvents();
    }

    private void SetFlipAlternate()
    {
      this.UnRegisterControlEvents();
      m_flip_aleternate_gradients_check.Checked = this.ViewModel.FlipAlternate;
      this.RegisterControlEvents();
    }

    /// <summary>
    /// Each property name is tested separately, and names other than these three change no control
    /// here.
    /// </summary>
    public override void ViewModelChanged( object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      if (e.PropertyName.CompareTo("GradientType") == 0)
      {
        SetGradientType();
      }
      if (e.PropertyName.CompareTo("CustomCurve") == 0)
      {
        SetCustomCurve();
      }
      if (e.PropertyName.CompareTo("FlipAlternate") == 0)
      {
        SetFlipAlternate();
      }
    }

    // This method runs when the Parent has determined that 2 (or more) selected render content items
    // have data that varies amongst each other.  
    public override void CanVaries( bool can)
    {
      // The check boxes' three-state mode is refreshed from the base CanVary value.
      m_custom_curve_check.ThreeState = CanVary;
      m_flip_aleternate_gradients_check.ThreeState = CanVary;
    }

    public override void DisplayData()
    {
      // The view model's DisplayData runs before any control reads its values.
      this.ViewModel.DisplayData();
      SetGradientType();
      SetCustomCurve();
      SetFlipAlternate();
    }
    #endregion
  }

  /// <summary>
  /// Eto UI for Metal Material section
  /// </summary>
  [GuidAttribute("01DA071D-03A0-4AF5-906C-A667B4D8F944")]
  class RdkMetalMaterialSection : MetalMaterialSection
  {
    #region fields

    /// <summary>
    /// The color picker is the only control this class disposes itself, in Dispose.
    /// </summary>
    private ColorButton m_color_picker;
    Label m_color_text;
    DropDown m_bump_type_dd;
    DropDown m_bump_scale_dd;
    Label m_bump_type_lb;
    Label m_bump_scale_lb;
    Slider m_slider;
    /// <summary>
    /// Set on the first Dispose so that later calls return at once.
    /// </summary>
    private bool bDisposed = false;

    /// <summary>
    /// Holds the undo record that is opened when a slider drag begins and disposed when it ends.
    /// </summary>
    private IDisposable m_polish_undo = null;
    #endregion

    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Metal Material", Localization.LocalizeString(@"Metal Material", 115)); }
    }

    public override int SectionHeight
    {
      // The height is the laid-out content plus padding above and below; for example, content 120
      // high with padding 5 gives 130.
      get { return this.Content.Height + 2 * m_table_padding_int_value; }
    }

    #region constructor

    /// <summary>
    /// Default class constructor
    /// </summary>
    public RdkMetalMaterialSection()
      : base()
    {
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
      // The flag is set before any work, so a second call does not dispose the base or the picker
      // again.
      if (bDisposed){ return;}
      bDisposed = true;
      base.Dispose(disposing);
      if (m_color_picker != null)
      {
        m_color_picker.Dispose();
        m_color_picker = null;
      }
    }

    public override Guid ViewModelId { get { return typeof(RdkMetalMaterialViewModel).GUID; } }

    #region private Interface methods - Subroutines called by this panels methods

    private void InitializeComponents()
    {
      m_color_text = new Label() { Text = Localization.LocalizeString("Color", 817) + ": ", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
      m_bump_scale_lb = new Label() { Text = Localization.LocalizeString("Scale:", 906), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
      m_bump_type_lb = new Label() { Text = Localization.LocalizeString("Bump texture:", 907), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

      // Preset metal colors shown in the picker; each is an RGBA color in the 0 to 1 range with
      // full alpha.
      var metal_list = new ColorList(Localization.LocalizeString("Metal colors", 1454));
      metal_list.Add(new ColorListEntry(Localization.LocalizeString("Aluminium", 1458), new Color(0.882352948f, 0.8784314f, 0.8784314f, 1.0f)));
      metal_list.Add(new ColorListEntry(Localization.LocalizeString("Brass", 1459), new Color(0.9529412f, 0.8196079f, 0.5647059f, 1.0f)));
      metal_list.Add(new ColorListEntry(Localization.LocalizeString("Bronze", 1460), new Color(0.7921569f, 0.5372549f, 0.431372553f, 1.0f)));
      metal_list.Add(new ColorListEntry(Localization.LocalizeString("Chrome", 1461), new Color(0.9490196f, 0.945098042f, 0.945098042f, 1.0f)));
      metal_list.Add(new ColorListEntry(Localization.LocalizeString("Copper", 1462), new Color(0.9529412f, 0.6392157f, 0.454901963f, 1.0f)));
      metal_list.Add(new ColorListEntry(Localization.LocalizeString("Gold", 1463), new Color(0.9529412f, 0.8156863f, 0.5647059f, 1.0f)));
      metal_list.Add(new ColorListEntry(Localization.LocalizeString("Gold (Yellow)", 1464), new Color(0.9764706f, 0.9098039f, 0.6745098f, 1.0f)));
      metal_list.Add(new ColorListEntry(Localization.LocalizeString("Platinum", 1465), new Color(0.713725507f, 0.7215686f, 0.6980392f, 1.0f)));
      metal_list.Add(new ColorListEntry(Localization.LocalizeString("Silver", 1466), new Color(0.8078431f, 0.8117647f, 0.7960784f, 1.0f)));
      metal_list.Add(new ColorListEntry(Localization.LocalizeString("Stainless steel", 1467), new Color(0.823529422f, 0.823529422f, 0.8313726f, 1.0f)));
      metal_list.Add(new ColorListEntry(Localization.LocalizeString("Steel", 1468), new Color(0.7019608f, 0.7098039f, 0.7254902f, 1.0f)));
      metal_list.Add(new ColorListEntry(Localization.LocalizeString("Titanium", 1469), new Color(0.6588235f, 0.654901981f, 0.647058845f, 1.0f)));
      m_color_picker = new ColorButton() { ColorList = metal_list, AllowDrop = true };

      m_bump_type_dd = new DropDown();
      // Each item has localized display text and a fixed key; the key is what is written to
      // ViewModel.BumpType, so the text's language never reaches the view model.
      m_bump_type_dd.Items.Add(Localization.LocalizeString(@"None", 908), "None");
      m_bump_type_dd.Items.Add(Localization.LocalizeString(@"Hatch", 909), "Hatch");
      m_bump_type_dd.Items.Add(Localization.LocalizeString(@"Cross-Hatch", 910), "Crosshatch");
      m_bump_type_dd.Items.Add(Localization.LocalizeString(@"Dots", 911), "Dot");
      m_bump_type_dd.Items.Add(Localization.LocalizeString(@"Grit", 912), "Grit");
      m_bump_type_dd.Items.Add(Localization.LocalizeString(@"Leather", 913), "Leather");
      m_bump_type_dd.Items.Add(Localization.LocalizeString(@"Speckle", 914), "Speckle");

      m_bump_scale_dd = new DropDown();
      // Keys "0" to "9" are converted to integers in BumpScaleChanged; choosing Medium stores 4.
      m_bump_scale_dd.Items.Add(Localization.LocalizeString(@"XXXS", 915), "0");
      m_bump_scale_dd.Items.Add(Localization.LocalizeString(@"XXS", 916), "1");
      m_bump_scale_dd.Items.Add(Localization.LocalizeString(@"XS", 917), "2");
      m_bump_scale_dd.Items.Add(Localization.LocalizeString(@"Small", 918), "3");
      m_bump_scale_dd.Items.Add(Localization.LocalizeString(@"Medium", 919), "4");
      m_bump_scale_dd.Items.Add(Localization.LocalizeString(@"Large", 920), "5");
      m_bump_scale_dd.Items.Add(Localization.LocalizeString(@"XL", 921), "6");
      m_bump_scale_dd.Items.Add(Localization.LocalizeString(@"XXL", 922), "7");
      m_bump_scale_dd.Items.Add(Localization.LocalizeString(@"XXXL", 923), "8");
      m_bump_scale_dd.Items.Add(Localization.LocalizeString(@"XXXXL", 924), "9");

      // A single-value slider with the "Rough" and "Polished" labels drawn on top and values shown
      // without decimals.
      m_slider = new Slider("MetalMaterialSlider", null, true, Localization.LocalizeString("Rough", 1551), Localization.LocalizeString("Polished", 1552))
      {
        DrawTextLabels = true,
        DrawTextOnTop = true,
        NewUIStyle = true,
        Decimals = 0
      };
    }

    private void InitializeLayout()
    {
      TableLayout top_right = new TableLayout() { Spacing = new Size(0, 0), Rows = { new TableRow(new TableCell(m_slider, true)), null } };
      TableLayout down_left = new TableLayout() { Spacing = new Size(5, 0), Rows = { new TableRow(new TableCell(m_bump_scale_lb, false), new TableCell(m_bump_scale_dd, true)), null } };
      TableLayout top_left = new TableLayout() { Spacing = new Size(0, 0), Rows = { null, new TableRow(m_color_text, m_color_picker) { ScaleHeight = false }} };
      TableLayout down_right = new TableLayout() { Spacing = new Size(0, 0), Rows = { new TableRow(new TableCell(m_bump_type_lb, false)), null } };
      TableLayout left_layout = new TableLayout() { Spacing = new Size(5, 5), Rows = { new TableRow(m_bump_type_dd), new TableRow(down_left), null } };
      // The first row puts the color label and picker on the left and the slider on the right; the
      // second puts the bump texture label beside its drop-down and the scale row.
      TableLayout master = new TableLayout() { Padding = m_table_padding, Spacing = new Size(5, 5), Rows = { new TableRow(top_left, top_right), new TableRow(down_right, left_layout), null } };
      Content = master;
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
      // The picker's own listeners are attached and detached together with the section's view
      // model hook.
      m_color_picker?.HookListeners();
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
      m_color_picker?.UnHookListeners();
    }

    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_bump_type_dd.SelectedIndexChanged += BumpTypeChanged;
        m_bump_scale_dd.SelectedIndexChanged += BumpScaleChanged;
        // The slider reports value changes and drag start and end through a single PropertyChanged
        // event, so one handler covers all three.
        m_slider.PropertyChanged += PercentageValueChanged;
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_bump_type_dd.SelectedIndexChanged -= BumpTypeChanged;
        m_bump_scale_dd.SelectedIndexChanged -= BumpScaleChanged;
        m_slider.PropertyChanged -= PercentageValueChanged;
        m_control_hook = false;
      }
    }

    private void BumpTypeChanged(object sender, EventArgs e)
    {
        // The scale controls are shown or hidden as soon as the user picks a bump type.
        ViewModel.BumpType = m_bump_type_dd.SelectedKey;
        EnableDisableControls();
    }

    private void BumpScaleChanged(object sender, EventArgs e)
    {
      // The selected key is a digit string such as "7", which becomes the integer 7.
      ViewModel.BumpScale = Convert.ToInt32(m_bump_scale_dd.SelectedKey);
    }


    public override void OnViewModelActivated( object sender,EventArgs e)
    {
      // The picker is bound to this section under the "color" name before base activation and
      // DisplayData, which calls m_color_picker.DisplayData.
      m_color_picker.SetController(this, "", "color", false);
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }


    private void SetPolish()
    {
      UnRegisterControlEvents();
      // Value1 is written while handlers are detached, so PercentageValueChanged does not send the
      // loaded value back as an edit.
      m_slider.Value1 = ViewModel.Polish;
      RegisterControlEvents();
    }

    private void SetBumpScale()
    {
      UnRegisterControlEvents();
      if (!ViewModel.BumpScale.HasValue)
      {
        m_bump_scale_dd.SelectedIndex = -1;
      }
      else
      {
        // The integer is converted to the matching key string; BumpScale 7 gives "7", which
        // selects XXL.
        m_bump_scale_dd.SelectedKey = Convert.ToString(ViewModel.BumpScale);
      }
      RegisterControlEvents();
    }

    private void SetBumpType()
    {
      UnRegisterControlEvents();
      // A null BumpType clears the selection, and EnableDisableControls then leaves the scale
      // controls as they were.
      if (ViewModel.BumpType == null)
      {
        m_bump_type_dd.SelectedIndex = -1;
      }
      else
      {
        m_bump_type_dd.SelectedKey = ViewModel.BumpType;
      }
      // Visibility is updated inside the detached window, so a programmatic type change also shows
      // or hides the scale controls.
      EnableDisableControls();
      RegisterControlEvents();
    }

    private void PercentageValueChanged(object sender, PropertyChangedEventArgs e)
    {
      // Slider notifications can arrive when no view model is bound, and these are ignored.
      if (ViewModel == null) return;
      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value1") == 0)
      {
        // The previous priority is saved, the polish is written with no throttling, and the saved
        // priority is restored so later updates keep their usual setting.
        EventPriority ep = ViewModel.SetEventPriority(EventPriority.RdkNoThrottle);
        ViewModel.Polish = m_slider.Value1;      
        ViewModel.SetEventPriority(ep);
      }
      if (e.PropertyName.Equals("OnBeginChange"))
      {
        // At drag start an undo record is opened under the "Metal Material polish amount" name, so
        // the polish changes made during the drag are recorded under it.
        m_polish_undo = new NewUndoRecord(Localization.LocalizeString("Metal Material polish amount", 1927),ViewModel);
      }
      if (e.PropertyName.Equals("OnEndChanged") && m_polish_undo != null)
      {
        // The record is disposed at drag end, which closes the undo step opened at drag start.
        m_polish_undo.Dispose();
      }
    }

    public override void ViewModelChanged( object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      // Each name is tested separately; properties not handled here reach only the base class.
      if (e.PropertyName.CompareTo("BumpType") == 0)
      {
        SetBumpType();
      }
      if (e.PropertyName.CompareTo("BumpScale") == 0)
      {
        SetBumpScale();
      }
      if (e.PropertyName.CompareTo("Polish") == 0)
      {
        SetPolish();
      }
    }

    public override void EnableDisableControls()
    {
      // -1 means no bump type is selected, and the scale controls are then left unchanged.
      if (m_bump_type_dd.SelectedIndex == -1) {return;}
      // Only the "None" key hides and disables the scale label and drop-down; any other key shows
      // and enables them.
      if (m_bump_type_dd.SelectedKey.Equals("None"))
      {
        m_bump_scale_dd.Enabled = false;
        m_bump_scale_lb.Enabled = false;
        m_bump_scale_dd.Visible = false;
        m_bump_scale_lb.Visible = false;
        return;
      }
      m_bump_scale_dd.Enabled = true;
      m_bump_scale_lb.Enabled = true;
      m_bump_scale_dd.Visible = true;
      m_bump_scale_lb.Visible = true;
    }


    // This method runs when the Parent has determined that 2 (or more) selected render content items
    // have data that varies amongst each other.  
    public override void CanVaries( bool can)
    {
    }


    public override void DisplayData()
    {
      // The view model is refreshed first, then the picker, then polish and bump type, and finally
      // bump scale.
      ViewModel.DisplayData();
      m_color_picker.DisplayData();
      SetPolish();
      SetBumpType();
      SetBumpScale();
    }
    #endregion
  }
}
