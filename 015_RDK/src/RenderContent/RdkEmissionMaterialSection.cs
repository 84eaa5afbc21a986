/*
 * Builds the emission material editor section: a color button that offers preset Kelvin colors,
 * and an intensity slider, stacked in a table whose size also gives the section height. Slider
 * changes go through IntensityValueChanged into the Intensity of RdkEmissionMaterialViewModel,
 * wrapped in an undo record between the slider's begin-change and end-change notifications. View
 * model Intensity changes come back into the slider through ViewModelChanged and SetIntensity.
 * When the view model activates, the color button is bound to the section's "color" value. Showing
 * and hiding the holder hooks and unhooks both the view model listeners and the slider handler,
 * and the m_control_hook flag tracks whether the handler is attached.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Eto.Forms;
using Rhino;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using RDK.Controls;

namespace RDK.RenderContent
{
  [Guid("13665501-1093-4609-9F8A-5C5C7FA03B87")]
  class RdkEmissionMaterialSection : EmissionMaterialSection
  {
    #region Member variables...
    /// <summary>
    /// Range 0 to 100 with one decimal; its Value1 is written to the view model's Intensity.
    /// </summary>
    private Rhino.UI.Controls.Slider m_slider;
    private ColorButton m_color_picker;
    /// <summary>
    /// Outer layout; SectionHeight measures its Height, so it must exist before the height is
    /// queried.
    /// </summary>
    private TableLayout m_table;

    /// <summary>
    /// Lets Dispose run its body once; later calls return at once.
    /// </summary>
    private bool bDisposed = false;
    #endregion

    #region Properties...
    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Emission", Localization.LocalizeString("Emission", 1600)); }
    }

    public override int SectionHeight
    {
      get
      {
        // On Windows the table height plus padding on both sides is scaled by the window's logical
        // pixel size, e.g. height 100 and padding 5 give 110, times 1.5 gives 165. When
        // ParentWindow is null the factor is 1, and other platforms return the unscaled 110.
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          float pixel_size = ParentWindow != null ? ParentWindow.LogicalPixelSize : 1f;
          return (int)((m_table.Height + 2 * m_table_padding_int_value) * pixel_size);
        }
        return m_table.Height + 2 * m_table_padding_int_value;
      }
    }

    /// <summary>
    /// Pairs this section with its view model through the Guid attribute declared on
    /// RdkEmissionMaterialViewModel.
    /// </summary>
    public override Guid ViewModelId
    {
      get { return typeof(RdkEmissionMaterialViewModel).GUID; }
    }
    #endregion

    #region Constructor/Destructor...
    /// <summary>
    /// Controls are created first so the layout can place them and RegisterControlEvents can
    /// subscribe to an existing m_slider.
    /// </summary>
    public RdkEmissionMaterialSection()
    {
      InitializeComponents();

      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

      RegisterControlEvents();
    }
    protected override void Dispose(bool disposing)
    {
      // A second Dispose call, from either path, returns here, so the color picker is disposed at
      // most once.
      if (bDisposed)
        return;
      bDisposed = true;

      base.Dispose(disposing);

      if (m_color_picker != null)
      {
        m_color_picker.Dispose();
        m_color_picker = null;
      }
    }
    #endregion

    /// <summary>
    /// The view model listeners and the slider handler are attached only while the holder is
    /// visible and are removed when it is hidden.
    /// </summary>
    public override void HolderVisible(bool visible)
    {
      base.HolderVisible(visible);
      if (visible)
      {
        HookViewModel();
        RegisterControlEvents();
      }
      else
      {
        UnHookViewModel();
        UnRegisterControlEvents();
      }
    }

    #region Layout and Initialization...
    // Initialization
    private void InitializeComponents()
    {
      // Each entry pairs a temperature label with an RGB color whose 0–255 channels are divided by
      // 255 to give Eto's 0–1 float range; entries run from 500K up to 10000K.
      var kelvin_list = new ColorList(Localization.LocalizeString("Kelvin colors", 1120));
      {
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("500K", 1458), new Eto.Drawing.Color(197.0f / 255.0f, 46.0f / 255.0f, 27.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("1000K", 1459), new Eto.Drawing.Color(208.0f / 255.0f, 73.0f / 255.0f, 36.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("1500K", 1460), new Eto.Drawing.Color(224.0f / 255.0f, 127.0f / 255.0f, 60.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("2000K", 1461), new Eto.Drawing.Color(232.0f / 255.0f, 171.0f / 255.0f, 83.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("2500K", 1462), new Eto.Drawing.Color(236.0f / 255.0f, 209.0f / 255.0f, 109.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("3000K", 1463), new Eto.Drawing.Color(233.0f / 255.0f, 228.0f / 255.0f, 136.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("3500K", 1464), new Eto.Drawing.Color(227.0f / 255.0f, 237.0f / 255.0f, 165.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("4000K", 1465), new Eto.Drawing.Color(210.0f / 255.0f, 249.0f / 255.0f, 221.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("4500K", 1466), new Eto.Drawing.Color(231.0f / 255.0f, 253.0f / 255.0f, 244.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("5000K", 1467), new Eto.Drawing.Color(253.0f / 255.0f, 254.0f / 255.0f, 251.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("5500K", 1468), new Eto.Drawing.Color(250.0f / 255.0f, 252.0f / 255.0f, 1.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("6000K", 1469), new Eto.Drawing.Color(222.0f / 255.0f, 240.0f / 255.0f, 251.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("6500K", 1469), new Eto.Drawing.Color(170.0f / 255.0f, 214.0f / 255.0f, 243.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("7000K", 1469), new Eto.Drawing.Color(139.0f / 255.0f, 197.0f / 255.0f, 241.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("7500K", 1469), new Eto.Drawing.Color(112.0f / 255.0f, 175.0f / 255.0f, 234.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("8000K", 1469), new Eto.Drawing.Color(78.0f / 255.0f, 146.0f / 255.0f, 221.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("8500K", 1469), new Eto.Drawing.Color(59.0f / 255.0f, 122.0f / 255.0f, 210.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("9000K", 1469), new Eto.Drawing.Color(37.0f / 255.0f, 93.0f / 255.0f, 185.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("9500K", 1469), new Eto.Drawing.Color(27.0f / 255.0f, 70.0f / 255.0f, 163.0f / 255.0f)));
        kelvin_list.Add(new ColorListEntry(Localization.LocalizeString("10000K", 1469), new Eto.Drawing.Color(23.0f / 255.0f, 48.0f / 255.0f, 144.0f / 255.0f)));
      }

      // AllowDrop lets colors be dropped onto the button, and kelvin_list supplies its preset
      // choices.
      m_color_picker = new ColorButton()
      {
        AllowDrop = true,
        ColorList = kelvin_list,
      };

      // Intensity
      m_slider = new Rhino.UI.Controls.Slider("EmissionMaterialSlider1", null, false);
      {
        // Bounds the intensity the user can pick, shown with one decimal place.
        m_slider.SetMinMax(0.0, 100.0);
        m_slider.Decimals = 1;
        m_slider.MultipleValues = false;
        //Slider.AllowValuesToCross
        m_slider.AllowValuesToCross = false;
        //AllowValuesToCrossRange
        m_slider.AllowValuesToCrossRange = true;
        //AllowValuesToCrossMinRange
        m_slider.AllowValuesToCrossMinRange = false;
        //DrawNumberUnderPoint
        m_slider.DrawNumberUnderPoint = true;
        //DrawTextOnTop
        m_slider.DrawTextOnTop = true;
        //Title
        m_slider.Title = Localization.LocalizeString("Intensity", 1873);
        //TitleFont
        m_slider.TitleFont = SliderFont;
        //AlternateText
        m_slider.AlternateText = Localization.LocalizeString("Varies", 1874);
        // Big title slider style.
        m_slider.NewUIStyle = true;
      }
    }

    private void InitializeLayout()
    {
      var color_label = new Label()
      {
        Text = Localization.LocalizeString("Color:", 1608),
        TextAlignment = Eto.Forms.TextAlignment.Left,
        VerticalAlignment = Eto.Forms.VerticalAlignment.Center,
      };
      var color_layout = new TableLayout()
      {
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow(color_label, m_color_picker),
          null
        }
      };

      // m_table_padding sets the padding, and SectionHeight adds it back twice when it reports the
      // height.
      m_table = new TableLayout()
      {
        Padding = m_table_padding,
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow(color_layout),
          new TableRow(m_slider),
          null // Required to make the controls anchor top.  
        }
      };

      Content = m_table;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }
    #endregion

    #region ViewModel and Data connections...
    /// <summary>
    /// Besides the base hookup, the color picker attaches its own listeners; the null-conditional
    /// covers a picker already cleared by Dispose.
    /// </summary>
    public override void HookViewModel()
    {
      base.HookViewModel();
      m_color_picker?.HookListeners();
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
      m_color_picker?.UnHookListeners();
    }

    public override void RegisterControlEvents()
    {
      // The flag keeps the handler to one subscription: the constructor registers, then
      // HolderVisible(true) calls again and nothing is added.
      if (!m_control_hook)
      {
        m_slider.PropertyChanged += IntensityValueChanged;
        m_control_hook = true;
      }
    }
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_slider.PropertyChanged -= IntensityValueChanged;
        m_control_hook = false;
      }
    }
    #endregion

    public override void CanVaries(bool can)
    {
    }

    /// <summary>
    /// The view model reloads its values first, then the color picker refreshes its own display.
    /// </summary>
    public override void DisplayData()
    {
      ViewModel.DisplayData();
      m_color_picker.DisplayData();
    }

    //// Handle 'Set' events (PlugInData -> ViewModel)
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // Binds the picker to this section under the "color" name before base activation, then
      // DisplayData pushes the current values into the controls.
      m_color_picker.SetController(this, "", "color", false);
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    /// <summary>
    /// Created when a slider drag begins and disposed when it ends, so every intensity change made
    /// during one drag is grouped into one undo step.
    /// </summary>
    private InternalRdkViewModel.NewUndoRecord m_emission_undo;

    // Handle 'Get' events (UI Control->ViewModel)
    private void IntensityValueChanged(Object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
        return;

      ViewPortUpdate(e);

      // Value1 changes are sent with low event priority, and the previous priority is restored
      // straight after.
      if (e.PropertyName.CompareTo("Value1") == 0)
      {
        var prev_priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.low);
        ViewModel.Intensity = m_slider.Value1;
        ViewModel.SetEventPriority(prev_priority);
      }

      // A drag start opens the undo record under a localized description.
      if (e.PropertyName.Equals("OnBeginChange"))
      {
        m_emission_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Emission Material intensity amount", 1914), ViewModel);
      }

      // A drag end closes the record, but only if one was opened.
      if (e.PropertyName.Equals("OnEndChanged") && (m_emission_undo != null))
      {
        m_emission_undo.Dispose();
      }
    }

    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      // Only Intensity changes update the slider; the base handles the rest.
      if (e.PropertyName.CompareTo("Intensity") == 0)
        SetIntensity();
    }

    #region SetData...
    // Update ViewModel for DisplayData
    // ----------
    private void SetIntensity()
    {
      // The handler is detached while Value1 is set, so the slider's PropertyChanged does not send
      // the same value back into the view model.
      UnRegisterControlEvents();
      m_slider.Value1 = ViewModel.Intensity;
      RegisterControlEvents();
    }
    #endregion
  }
}
