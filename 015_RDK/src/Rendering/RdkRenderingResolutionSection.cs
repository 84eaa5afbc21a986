/*
 * Builds the Resolution and Quality section: a resolution preset dropdown, width and height
 * fields, an aspect-lock checkbox and a quality dropdown, all bound to the shared rendering view
 * model. DisplayData loads every value. Each Set helper detaches the control handlers around its
 * update so the change is not written back, while the control handlers write user edits into the
 * view model. ViewModelChanged updates one control per property name. The same register call also
 * subscribes to renderer and document-property changes, which rebuild the quality labels; the
 * Hidden getter and HookListeners control when view model listening is active.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Rendering
{
  using Utilities = Rhino.Render.Utilities;
  #region section definition
  [Guid("C3CF2B4A-5F0F-499E-8E95-364F8767B8DA")]
  class RdkRenderingResolutionSection : RenderSection
  {
    #region members

    DropDown m_resolution;
    Label m_display_text;
    CheckBox m_aspect_ratio_check;
    Label m_size_text;
    Label m_x_text;
    NumericUpDownWithUnitParsing m_width;
    NumericUpDownWithUnitParsing m_heigth;
    Label m_quality_text;
    DropDown m_quality;

    /// <summary>
    /// Guards HookListeners and UnHookListeners against double subscription.
    /// </summary>
    bool m_viewmodel_hook;
    /// <summary>
    /// True while the control handlers and the renderer and document-property handlers are
    /// attached. Every Set helper briefly clears it, so those app-level events are also muted
    /// during a control update.
    /// </summary>
    bool m_control_hook;
    /// <summary>
    /// Despite its name, this is true while ViewModelChanged is subscribed to PropertyChanged.
    /// </summary>
    private bool m_stop_listening_to_viewmodel_hook;

    /// <summary>
    /// Last value the Hidden getter returned; only a change starts or stops listening.
    /// </summary>
    bool m_internal_hidden;

    #endregion

    #region Public Properties
    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Resolution and Quality", Localization.LocalizeString("Resolution and Quality", 213)); }
    }
    public override LocalizeStringPair CommandOptionName
    {
      get { return new LocalizeStringPair("Resolution", Localization.LocalizeString("Resolution", 1733)); }
    }

    public override bool Hidden
    {
      // Combines the base flag with m_hidden. On a change to hidden it unsubscribes; on a change
      // to shown it subscribes and reloads everything through DisplayData.
      get
      {
        var hidden = base.Hidden;

        if (!hidden)
          hidden = m_hidden;

        if (m_internal_hidden != hidden)
        {
          m_internal_hidden = hidden;
          if (hidden)
            StopListeningToViewModel();
          else
          {
            StartListeningToViewModel();
            DisplayData();
          }
        }

        return hidden;
      }
    }

    public override bool InitiallyExpanded { get { return false; } }
    public override int SectionHeight
    {
      // The height follows whatever size the layout content currently has.
      get { return Content.Height; }
    }
    public RdkRenderingResolutionSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }
    /// <summary>
    /// Return the ID of the view model associated with this section.
    /// </summary>
    public override Guid ViewModelId
    {
      get { return typeof(RdkRenderingViewModel).GUID; }
    }
    #endregion

    void InitializeComponents()
    {
      var textAlignment = Rhino.Runtime.HostUtils.RunningOnOSX ? TextAlignment.Right : TextAlignment.Left;

      m_resolution = new DropDown();
      m_display_text = new Label { Text = Localization.LocalizeString("Dimensions:", 234), VerticalAlignment = VerticalAlignment.Center };
      m_aspect_ratio_check = new CheckBox { Text = Localization.LocalizeString("Lock to viewport aspect ratio", 743), ThreeState = false };
      m_size_text = new Label { Text = Localization.LocalizeString("Size", 751) + ": ", VerticalAlignment = VerticalAlignment.Center};
      m_x_text = new Label { Text = "x", VerticalAlignment = VerticalAlignment.Center};
      // The settings below override the decimal places and minimum, so both fields end up
      // accepting whole values from 1 to 1000000.
      m_width = new NumericUpDownWithUnitParsing(true) {AlternateText = Localization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, MinValue = 0, MaxValue = 1000000, Increment = 1, DecimalPlaces = 5, Width = 80, EscKeyDeletesValue = false };
      m_heigth = new NumericUpDownWithUnitParsing(true) { AlternateText = Localization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, MinValue = 0, MaxValue = 1000000, Increment = 1, DecimalPlaces = 5, Width = 80, EscKeyDeletesValue = false };
      m_width.DecimalPlaces = 0;
      m_width.MinValue = 1;
      m_heigth.MinValue = 1;
      m_heigth.DecimalPlaces = 0;
      m_quality_text = new Label { Text = Localization.LocalizeString("Quality", 753) + ":", VerticalAlignment = VerticalAlignment.Center,};
      m_quality = new DropDown();
      // No handlers are attached yet, so PopulateQuality leaves them detached. With no view model
      // yet, document serial 0 is used.
      PopulateQuality();
    }

    void InitializeLayout()
    {      
      var padding = RhinoLayout.Padding(RhinoLayout.PaddingType.StackedGroupPanel);
      var spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.PaddingIndentation);

      var table_layout = new TableLayout
      {
        Padding = padding,
        Spacing = spacing,
        Rows =
        {
          new TableRow(new TableCell(m_display_text,false), new TableCell(m_resolution, true)),
          new TableRow(new TableCell(null, false), new TableCell(m_aspect_ratio_check, true)),
          new TableRow(new TableCell(m_size_text,false), 
            new TableCell(new TableLayout
            {
              Spacing = spacing,
              Rows =
              {
              new TableRow(new TableCell(m_width,true), m_x_text, new TableCell(m_heigth,true))
              }
            }, true)),
          new TableRow(new TableCell(m_quality_text, false), new TableCell(m_quality, true))
        }
      };

      Content = table_layout;
    }

    #region Protected Methods
    void OnLoadComplete(object sender, EventArgs e)
    {
    }
    void OnUnLoad(object sender, EventArgs e)
    {
    }

    private void StartListeningToViewModel()
    {
      if (!m_stop_listening_to_viewmodel_hook)
      {
        ViewModel.PropertyChanged += ViewModelChanged;
        m_stop_listening_to_viewmodel_hook = true;
      }
    }

    private void StopListeningToViewModel()
    {
      if (m_stop_listening_to_viewmodel_hook)
      {
        ViewModel.PropertyChanged -= ViewModelChanged;
        m_stop_listening_to_viewmodel_hook = false;
      }
    }

    #endregion

    #region Controls events
    private void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_resolution.SelectedIndexChanged += OnResolutionChanged;
        m_heigth.ValueChanged += OnHeigthChanged;
        m_quality.SelectedIndexChanged += OnQualityChanged;
        m_width.ValueChanged += OnWidthChanged;
        m_aspect_ratio_check.CheckedChanged += OnAspectRatioChanged;
        // These app-level events are tied to the control hook, so they are attached and detached
        // together with the control handlers.
        RhinoApp.RendererChanged += RenderChanged;
        RhinoDoc.DocumentPropertiesChanged += DocumentPropertiesChanged;

        m_control_hook = true;
      }
    }
    private void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_resolution.SelectedIndexChanged -= OnResolutionChanged;
        m_heigth.ValueChanged -= OnHeigthChanged;
        m_quality.SelectedIndexChanged -= OnQualityChanged;
        m_width.ValueChanged -= OnWidthChanged;
        m_aspect_ratio_check.CheckedChanged -= OnAspectRatioChanged;
        RhinoApp.RendererChanged -= RenderChanged;
        RhinoDoc.DocumentPropertiesChanged -= DocumentPropertiesChanged;

        m_control_hook = false;
      }
    }

    private void RenderChanged(object sender, EventArgs e)
    {
      PopulateQuality();
      SetAntialiasLevel();
    }

    private void DocumentPropertiesChanged(object sender, DocumentEventArgs e)
    {
      // Ignores changes to other documents; without a view model the number compared is 0.
      if (e.DocumentSerialNumber != (ViewModel?.DocumentSerialNumber ?? 0))
        return;

      PopulateQuality();
      SetAntialiasLevel();
    }

    void OnAspectRatioChanged(object sender, EventArgs e)
    {
      ViewModel.AspectLock = m_aspect_ratio_check.Checked.Value;
    }
    void OnWidthChanged(object sender, EventArgs e)
    {
      ViewModel.Width = m_width.Value;
    }
    void OnQualityChanged(object sender, EventArgs e)
    {
      // An index of -1 means no selection, for example right after the items are cleared, and is
      // not pushed to the view model.
      if(m_quality.SelectedIndex != -1)
        ViewModel.AntialiasLevel = m_quality.SelectedIndex;
    }

    void OnHeigthChanged(object sender, EventArgs e)
    {
      ViewModel.Height = m_heigth.Value;
    }

    void PopulateQuality()
    {
      var renderer = Rhino.Render.Utilities.DefaultRenderPlugInId;
      var low = "";
      var draft = "";
      var good = "";
      var final = "";

      // Sample-count suffixes are added only when the default renderer has this ID; for any other
      // renderer the four suffixes stay empty.
      if (renderer.Equals(new Guid("4F793AD6-60CE-4AAF-8A7E-6E36C752486C")))
      {
        var advanced = false;
        RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(ViewModel?.DocumentSerialNumber ?? 0);
        if (null != doc)
        {
          var dictionary = doc.RenderSettings.UserDictionary;

          int preset;
          // A RenderPreset of 1 selects the higher sample counts. Without that key, the older keys
          // decide: the higher counts are used only when both FilterGlossy and SampleClampIndirect
          // exist and equal 0. Example: filter 0.0 and clamp 0.5 give the lower counts.
          if(dictionary.TryGetInteger("RenderPreset", out preset))
            advanced = preset == 1;
          else // Old legacy way. We can still get saved documents dataflow saved in this way.
          {
            double filter;
            double clamp;
            if (dictionary.TryGetDouble("FilterGlossy", out filter) && dictionary.TryGetDouble("SampleClampIndirect", out clamp))
              advanced = (filter == 0.0) && (clamp == 0.0);
          }
        }

        if (advanced)
        {
          low = " " + Localization.LocalizeString("(30 samples)", 2223);
          draft = " " + Localization.LocalizeString("(100 samples)", 2224);
          good = " " + Localization.LocalizeString("(1000 samples)", 2225);
          final = " " + Localization.LocalizeString("(3000 samples)", 2226);
        }
        else
        {
          low = " " + Localization.LocalizeString("(15 samples)", 763);
          draft = " " + Localization.LocalizeString("(50 samples)", 1056);
          good = " " + Localization.LocalizeString("(500 samples)", 1818);
          final = " " + Localization.LocalizeString("(1500 samples)", 1819);
        }
      }

      // Remembers whether handlers were attached, so the previous state is restored afterward.
      // This lets the constructor call leave them detached while runtime calls reattach them.
      bool register_events = m_control_hook;
      UnRegisterControlEvents();

      // The item order defines the AntialiasLevel index: 0 low, 1 draft, 2 good, 3 final. Clearing
      // drops the selection, so callers follow this with SetAntialiasLevel.
      m_quality.Items.Clear();
      m_quality.Items.Add(Localization.LocalizeString("Low quality", 764) + low);
      m_quality.Items.Add(Localization.LocalizeString("Draft quality", 765) + draft);
      m_quality.Items.Add(Localization.LocalizeString("Good quality", 766) + good);
      m_quality.Items.Add(Localization.LocalizeString("Final quality", 767) + final);

      if (register_events)
        RegisterControlEvents();
    }


    void OnResolutionChanged(object sender, EventArgs e)
    {
      // A cleared dropdown reports -1; that is ignored so rebuilding the list never writes a
      // resolution.
      if (m_resolution.SelectedIndex == -1)
        return;

      ViewModel.SelectedResolution = m_resolution.SelectedIndex;
      EnableDisableControls(); // needed for changing between the two first resolution options
    }

    public override void EnableDisableControls()
    {
      // Nothing changes until the dropdown has a selection. The comparison relies on
      // ResolutionList items being in ResolutionMode order.
      var res = m_resolution.SelectedIndex;
      if (res < 0)
        return;

      if (res == (int)ResolutionMode.WindowSize)
      {
        m_width.Enabled = true;
        m_heigth.Enabled = true;
        m_aspect_ratio_check.Enabled = true;
      }
      else
      {
        m_width.Enabled = false;
        m_heigth.Enabled = false;
        m_aspect_ratio_check.Enabled = false;
      }
    }
    #endregion

    public void HookListeners()
    {
      // While hidden, nothing is hooked; the Hidden getter starts listening once the section is
      // shown.
      if (true == m_internal_hidden)
        return;

      if (!m_viewmodel_hook)
      {
        StartListeningToViewModel();
        RegisterControlEvents();
        ViewModel.HookListeners();
        m_viewmodel_hook = true;
      }
    }

    public void UnHookListeners()
    {
      if (m_viewmodel_hook)
      {
        StopListeningToViewModel();
        UnRegisterControlEvents();
        ViewModel.UnHookListeners();
        m_viewmodel_hook = false;
      }
    }

    /// <summary>
    /// The resolution list is filled before EnableDisableControls, which reads the selected index.
    /// The quality items are rebuilt before SetAntialiasLevel selects one of them.
    /// </summary>
    public void DisplayData()
    {
      ViewModel.DisplayData();
      SetResolutionList();
      PopulateQuality();
      SetAntialiasLevel();
      SetHeigth();
      SetWidth();
      SetAspectLock();
      
      m_hidden = ViewModel.ResolutionSectionHidden;

      EnableDisableControls();
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      ViewModel.HiddenChanged += HiddenChanged;
      // Only the flag is updated here, with no control refresh; the next Hidden read acts on it.
      m_hidden = ViewModel.ResolutionSectionHidden;
    }

    private void SetResolutionList()
    {
      UnRegisterControlEvents();

      // The index is read before Items.Clear so the view model's selection is restored after the
      // list is refilled.
      var index = ViewModel.SelectedResolution;

      m_resolution.Items.Clear();
      foreach (var res in ViewModel.ResolutionList)
        m_resolution.Items.Add(res);

      m_resolution.SelectedIndex = index;
      RegisterControlEvents();
    }
    private void SetAntialiasLevel()
    {
      UnRegisterControlEvents();

      m_quality.SelectedIndex = ViewModel.AntialiasLevel;

      RegisterControlEvents();
    }

    private void SetHeigth()
    {
      UnRegisterControlEvents();
      m_heigth.Value = ViewModel.Height;
      RegisterControlEvents();
    }

    private void SetWidth()
    {
      UnRegisterControlEvents();
      m_width.Value = ViewModel.Width;
      RegisterControlEvents();
    }

    private void SetAspectLock()
    {
      UnRegisterControlEvents();
      m_aspect_ratio_check.Checked = ViewModel.AspectLock;
      RegisterControlEvents();
    }

    /// <summary>
    /// Updates only the flag; the Hidden getter applies the change on its next read.
    /// </summary>
    private void HiddenChanged(object sender, PropertyChangedEventArgs e)
    {
      m_hidden = ViewModel.ResolutionSectionHidden;
    }
    /// <summary>
    /// Any property name not listed here, including an empty one, leaves the controls unchanged.
    /// </summary>
    private void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("ResolutionList"))
        SetResolutionList();
      else if (e.PropertyName.Equals("AntialiasLevel"))
        SetAntialiasLevel();
      else if (e.PropertyName.Equals("Height"))
        SetHeigth();
      else if (e.PropertyName.Equals("Width"))
        SetWidth();
      else if (e.PropertyName.Equals("AspectLock"))
        SetAspectLock();
    }

  }
  #endregion
}
#pragma warning restore 1591
