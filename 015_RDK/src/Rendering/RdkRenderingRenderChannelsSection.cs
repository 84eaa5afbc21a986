/*
 * Builds the Render Channels section of the rendering panel. Two radio buttons pick between
 * automatic and custom channel modes, and in custom mode a checkbox list shows every channel the
 * native side reports. DisplayData copies the mode and the selected channel list from the shared
 * view model into the controls while the control handlers are detached, so these programmatic
 * changes are not written back. The handlers then push user edits to the view model. The Hidden
 * getter subscribes to view model changes and refreshes the controls when the section becomes
 * visible, and unsubscribes when it is hidden.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Rendering
{
  #region section definition
  [Guid("844D10BE-D625-4CB0-8311-691C81B1C433")]
  class RdkRenderingRenderChannelsSection : RenderSection
  {
    #region members

    RadioButton   m_radio_automatic;
    RadioButton   m_radio_custom;
    Scrollable    m_check_box_list_container;
    CheckBoxList  m_check_box_list;
    TableLayout   m_table;

    /// <summary>
    /// Guards HookListeners and UnHookListeners so a second call of either does nothing.
    /// </summary>
    bool m_HookListeners;
    /// <summary>
    /// True while the radio and checkbox handlers are attached, so repeated register or unregister
    /// calls never add or remove a handler twice.
    /// </summary>
    bool m_RegisterControlEvents;

    /// <summary>
    /// Last value the Hidden getter returned; only a change in it starts or stops view model
    /// listening.
    /// </summary>
    bool m_internal_hidden;

    /// <summary>
    /// Despite its name, this is true while ViewModelChanged is subscribed to PropertyChanged.
    /// </summary>
    private bool m_stop_listening_to_viewmodel_hook;

    #endregion

    #region Public Properties

    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Render Channels", Localization.LocalizeString("Render Channels", 1083)); }
    }

    public override bool Hidden
    {
      // The getter has side effects. It combines the base flag with m_hidden, and only when the
      // result differs from the previous read does it unsubscribe (hidden) or subscribe and
      // refresh (shown).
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
      get
      {
        // Falls back to a factor of 1 when there is no parent window. For example, custom mode at
        // a factor of 1.5 gives (int)(150 * 1.5) = 225.
        var zoomFactor = ParentWindow?.LogicalPixelSize??1.0f;

        if (!m_radio_custom.Checked)
          return (int)(45 * zoomFactor);
        else
          return (int)(150 * zoomFactor);
      }
    }

    /// <summary>
    /// Return the ID of the view model associated with this section.
    /// </summary>
    public override Guid ViewModelId
    {
      get { return typeof(RdkRenderingViewModel).GUID; }
    }

    #endregion

    public RdkRenderingRenderChannelsSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

    }

    /// <summary>
    /// Removes the load handlers that the constructor added.
    /// </summary>
    ~RdkRenderingRenderChannelsSection()
    {
      UnLoad -= OnUnLoad;
      LoadComplete -= OnLoadComplete;
    }

    void InitializeComponents()
    {
      m_radio_automatic = new RadioButton { Text = Localization.LocalizeString("Automatic", 1084) };
      m_radio_custom = new RadioButton { Text = Localization.LocalizeString("Custom", 1411) };

      m_check_box_list = new CheckBoxList { Orientation = Orientation.Vertical };
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
        m_check_box_list.Spacing = new Eto.Drawing.Size(3, 3);

      m_check_box_list_container = new Scrollable
      {
        Padding = new Padding(4),
        Border = BorderType.Line,
        Content = m_check_box_list
      };
    }

    void InitializeLayout()
    {
      var panel_stack = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(0, 4),
        Rows =
        {
          new TableRow(m_radio_automatic),
          new TableRow(m_radio_custom)
        }
      };

      // The 16-unit horizontal padding indents the checkbox list under the radio buttons.
      var list_stack = new TableLayout
      {
        Padding = new Padding(16,0),
        Rows =
        {
          new TableRow(m_check_box_list_container)
        }
      };

      m_table = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(0, 8),
        Padding = new Padding(0, 4),
        Rows =
        {
          new TableRow(panel_stack),
          new TableRow(list_stack)
        }
      };

      Content = m_table;
    }

    void SetRadioButtons()
    {
      // Any mode other than these two leaves both buttons as they were.
      switch (ViewModel.RenderChannelsMode)
      {
        case RenderChannels.Modes.Automatic:
          m_radio_automatic.Checked = true;
          m_radio_custom.Checked = false;
          break;
        case RenderChannels.Modes.Custom:
          m_radio_automatic.Checked = false;
          m_radio_custom.Checked = true;
          break;
      }
    }

    void SetCustomList()
    {
      // Rebuilds the list on every call. Item text is the localized name and the item key is the
      // channel Guid as a string, so the view model's Guids are converted with the same ToString
      // format to match those keys.
      m_check_box_list.Items.Clear();

      Dictionary<Guid, string> known_channels = GetKnownChannels();
      foreach (var channel in known_channels)
        m_check_box_list.Items.Add(channel.Value, channel.Key.ToString());

      var array = ViewModel.RenderChannelsCustomList;
      var string_array = new string[array.Length];
      for (int i = 0; i<array.Length; i++ )
        string_array[i] = array[i].ToString();

      m_check_box_list.SelectedKeys = string_array;
    }

    #region Protected Methods
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      ViewModel.HiddenChanged += HiddenChanged;
      DisplayData();
    }
    #endregion

    /// <summary>
    /// Full refresh of the controls. Support for render channels is re-queried here, so a renderer
    /// switch can hide or show the section on the next Hidden read.
    /// </summary>
    public void DisplayData()
    {
      if (ViewModel != null)
        ViewModel.DisplayData();
 
      bool supported = Rhino.PlugIns.RenderPlugIn.CurrentRendererSupportsFeature(Rhino.PlugIns.RenderPlugIn.RenderFeature.RenderChannels);
      // Hidden if the view model says so; otherwise hidden when the current renderer lacks render
      // channel support. Example: the flag is false and support is false, so m_hidden is true.
      m_hidden = (ViewModel.RenderChannelsSectionHidden ? ViewModel.RenderChannelsSectionHidden : !supported);

      // Detaching first keeps SetRadioButtons and SetCustomList from firing handlers that would
      // write the same values back to the view model.
      UnRegisterControlEvents();
      SetRadioButtons();
      SetCustomList();

      RegisterControlEvents();
      EnableDisableControls();
    }

    public override void EnableDisableControls()
    {
      base.EnableDisableControls();

      // The list is only visible in Custom mode, matching the taller SectionHeight used when the
      // custom radio is checked.
      m_check_box_list_container.Visible = ViewModel.RenderChannelsMode == RenderChannels.Modes.Custom;
    }


    void OnRendererChanged(object sender, EventArgs e)
    {
      DisplayData();
    }
    void OnLoadComplete(object sender, EventArgs e)
    {
    }
    void OnUnLoad(object sender, EventArgs e)
    {
    }

    #region Controls events

    private void RegisterControlEvents()
    {
      if (!m_RegisterControlEvents)
      {
        m_radio_automatic.CheckedChanged += OnRadioAutomatic;
        m_radio_custom.CheckedChanged += OnRadioCustom;
        m_check_box_list.SelectedKeysChanged += OnCheckList;

        m_RegisterControlEvents = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_RegisterControlEvents)
      {
        m_radio_automatic.CheckedChanged -= OnRadioAutomatic;
        m_radio_custom.CheckedChanged -= OnRadioCustom;
        m_check_box_list.SelectedKeysChanged -= OnCheckList;

        m_RegisterControlEvents = false;
      }
    }

    void OnRadioAutomatic(object sender, EventArgs e)
    {
      // Handlers are detached so that unchecking the other radio does not trigger OnRadioCustom,
      // which would set the mode back to Custom.
      UnRegisterControlEvents();
      m_radio_custom.Checked = !m_radio_automatic.Checked;
      ViewModel.RenderChannelsMode = RenderChannels.Modes.Automatic;
      RegisterControlEvents();
    }
    void OnRadioCustom(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      m_radio_automatic.Checked = !m_radio_custom.Checked;
      ViewModel.RenderChannelsMode = RenderChannels.Modes.Custom;
      RegisterControlEvents();
    }

    void OnCheckList(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      // The Actual channel is always placed first and is never added twice. Example: selected keys
      // {X, Actual} give [Actual, X].
      var channel_id = RenderWindow.ChannelId(RenderWindow.StandardChannels.Actual);
      List<Guid> channels = new List<Guid> { channel_id };

      var itr = m_check_box_list.SelectedKeys.GetEnumerator();
      while (itr.MoveNext())
      {
        var guid = new Guid(itr.Current);
        if (guid != channel_id)
          channels.Add(new Guid(itr.Current));
      }

      ViewModel.RenderChannelsCustomList = channels.ToArray();
      // Rebuilds the list from the view model so the checkboxes show what was stored, including
      // the Actual channel re-checked if the user cleared it.
      SetCustomList();

      RegisterControlEvents();
    }

    #endregion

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

    public void HookListeners()
    {
      if (!m_HookListeners)
      {
        StartListeningToViewModel();

        // A renderer change calls DisplayData, which re-checks whether render channels are
        // supported.
        RhinoApp.RendererChanged += OnRendererChanged; ;

        RegisterControlEvents();

        ViewModel.HookListeners();

        m_HookListeners = true;
      }
    }

    public void UnHookListeners()
    {
      if (m_HookListeners)
      {
        StopListeningToViewModel();

        RhinoApp.RendererChanged -= OnRendererChanged; ;

        UnRegisterControlEvents();

        ViewModel.UnHookListeners();

        m_HookListeners = false;
      }
    }

    /// <summary>
    /// Asks the native side for the known channel Guids and fetches a localized name for each. A
    /// repeated Guid is skipped, so only its first occurrence is kept.
    /// </summary>
    private static Dictionary<Guid, string> GetKnownChannels()
    {
      var channels = new Rhino.Runtime.InteropWrappers.SimpleArrayGuid();
      UnsafeNativeMethods.Rdk_KnownChannels(channels.NonConstPointer());

      var known_channels = new Dictionary<Guid, string>();
      for (int i = 0; i < channels.Count; i++)
      {
        var channel_id = channels[i];
        if (known_channels.ContainsKey(channel_id))
          continue;

        var wrapped_name = new Rhino.Runtime.InteropWrappers.StringWrapper();
        UnsafeNativeMethods.Rdk_LocalizedChannelName(channel_id, wrapped_name.NonConstPointer);
        known_channels.Add(channel_id, wrapped_name.ToString());
      }
      return known_channels;
    }

    /// <summary>
    /// Applies the same hidden rule as DisplayData but only updates the flag; the visible state
    /// changes on the next Hidden read.
    /// </summary>
    void HiddenChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      bool supported = Rhino.PlugIns.RenderPlugIn.CurrentRendererSupportsFeature(Rhino.PlugIns.RenderPlugIn.RenderFeature.RenderChannels);
      m_hidden = (ViewModel.RenderChannelsSectionHidden ? ViewModel.RenderChannelsSectionHidden : !supported);
    }

    private void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // An empty property name is treated as a change to every property, so it triggers the full
      // control refresh.
      if (e.PropertyName.Equals("RenderChannelsMode") || e.PropertyName.Equals(String.Empty))
      {
        SetRadioButtons();
        SetCustomList();
        EnableDisableControls();
      }
      else if(e.PropertyName.Equals("RenderChannelsCustomList"))
      {
        SetCustomList();
      }
    }

    /// <summary>
    /// Unhooks all listeners before disposing the view model, so no handler runs against a disposed
    /// view model.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        UnHookListeners();

        if (ViewModel != null)
          ViewModel.Dispose();

        base.Dispose(disposing);
      }
    }
  }
  #endregion
}
#pragma warning restore 1591
