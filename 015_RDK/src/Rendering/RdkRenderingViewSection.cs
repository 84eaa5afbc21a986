/*
 * Shows the "View" render settings: one drop-down picks the rendering source (current viewport,
 * specific viewport, named view or snapshot), and a second lists the names for that source. A user
 * selection is written to RdkRenderingViewModel. View model property changes rebuild the
 * drop-downs through SetRendersourceToDropDown and SetNameDropDown. Rhino view create, rename and
 * destroy events keep the name list current. Separate flags guard the control and view
 * subscriptions, the PropertyChanged subscription and the combined HookListeners state. The Hidden
 * getter starts or stops listening when visibility flips. Code that changes selections
 * programmatically first unregisters the control events, so the change does not echo back into the
 * view model.
 */
using Rhino.UI;
using Rhino.Display;
using System;
using Eto.Drawing;
using Eto.Forms;
using System.Linq;
using Rhino.Runtime.InteropWrappers;
using System.Runtime.InteropServices;

namespace RDK.Rendering
{
  [System.Runtime.InteropServices.Guid("8A2953EE-D5BE-4AC0-ACFC-205375F26D31")]
  class RdkRenderingViewSection : RenderSection
  {
    /// <summary>
    /// Source picker. Each item's Key is a RenderingSources enum name produced by ToString.
    /// </summary>
    DropDown m_drop_down;
    /// <summary>
    /// Names for the chosen source. Key and Text hold the name. Tag holds the main viewport Id
    /// string for specific viewports, and the name otherwise.
    /// </summary>
    DropDown m_name_drop_down;
    /// <summary>
    /// Set while HookListeners has done its work and UnHookListeners has not yet undone it.
    /// </summary>
    bool m_viewmodel_hook;
    bool m_control_hook;
    Rhino.RhinoDoc m_doc;
    /// <summary>
    /// True while ViewModelChanged is subscribed to ViewModel.PropertyChanged.
    /// </summary>
    bool m_stop_listening_to_viewmodel_hook;
    /// <summary>
    /// The last value the Hidden getter computed, used to detect transitions.
    /// </summary>
    bool m_internal_hidden;
    public override Rhino.UI.LocalizeStringPair Caption { get { return new LocalizeStringPair("View", Rhino.UI.Localization.LocalizeString("View", 235)); } }

    public override Rhino.UI.LocalizeStringPair CommandOptionName
    {
      get
      {
        return new LocalizeStringPair("View", Rhino.UI.Localization.LocalizeString("View", 1734));
      }
    }

    /// <summary>
    /// Control and view events are not subscribed here; OnLoadComplete subscribes them.
    /// </summary>
    public RdkRenderingViewSection(Rhino.RhinoDoc doc)
    {
      InitializeComponents();
      InitializeLayout();
      m_doc = doc;
      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    /// <summary>
    /// Hidden when the base says so, otherwise when m_hidden (from ViewSectionHidden) is set. The
    /// getter has side effects: going from shown to hidden unsubscribes from PropertyChanged, and
    /// going from hidden to shown resubscribes and refreshes through DisplayData. A HiddenChanged
    /// event only updates m_hidden, so the switch happens on the next read of this property.
    /// </summary>
    public override bool Hidden
    {
      get
      {
        bool hidden = base.Hidden;
        if (!hidden)
        {
          hidden = m_hidden;
        }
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


    public override Guid ViewModelId { get { return typeof(RdkRenderingViewModel).GUID; } }

    public override bool InitiallyExpanded
    {
      get { return false; }
    }

    void InitializeComponents()
    {
      m_drop_down = new DropDown();
      m_name_drop_down = new DropDown();
      // The other methods compare SelectedKey with RenderingSources.X.ToString(), so these keys
      // must stay in that form.
      m_drop_down.Items.Add(new ListItem() { Text = Rhino.UI.Localization.LocalizeString("Current Viewport", 236), Key = Rhino.Render.RenderSettings.RenderingSources.CurrentViewport.ToString() });
      m_drop_down.Items.Add(new ListItem() { Text = Rhino.UI.Localization.LocalizeString("Specific Viewport", 237), Key = Rhino.Render.RenderSettings.RenderingSources.SpecificViewport.ToString() });
      m_drop_down.Items.Add(new ListItem() { Text = Rhino.UI.Localization.LocalizeString("Named View", 238), Key = Rhino.Render.RenderSettings.RenderingSources.NamedView.ToString() });
      m_drop_down.Items.Add(new ListItem() { Text = Rhino.UI.Localization.LocalizeString("Snapshot", 239), Key = Rhino.Render.RenderSettings.RenderingSources.Snapshot.ToString() });
    }

    void InitializeLayout()
    {
      // Rows are the source picker, the name picker and a null row that takes the spare height.
      TableLayout layout = new TableLayout()
      {
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows = { m_drop_down,
            m_name_drop_down,
          null
        }
      };
      this.Content = layout;
    }

    /// <summary>
    /// Control and view events live only while the section is loaded.
    /// </summary>
    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_drop_down.SelectedIndexChanged += OnDropdDownChanged;
        m_name_drop_down.SelectedIndexChanged += OnNameDropdDownChanged;
        // These are static events reached through the type, so they hold a reference to this
        // section until UnRegisterControlEvents removes them.
        Rhino.Display.RhinoView.Create += OnCreateView;
        Rhino.Display.RhinoView.Rename += OnRenameView;
        Rhino.Display.RhinoView.Destroy += OnDestroyView;
        m_control_hook = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_drop_down.SelectedIndexChanged -= OnDropdDownChanged;
        m_name_drop_down.SelectedIndexChanged -= OnNameDropdDownChanged;
        Rhino.Display.RhinoView.Create -= OnCreateView;
        Rhino.Display.RhinoView.Rename -= OnRenameView;
        Rhino.Display.RhinoView.Destroy -= OnDestroyView;
        m_control_hook = false;
      }
    }

    /// <summary>
    /// A new view can change the specific-viewport list, so the name drop-down is rebuilt from the
    /// view model.
    /// </summary>
    void OnCreateView(object sender, Rhino.Display.ViewEventArgs args)
    {
      if (args.View != null)
      {
        SetRendersourceToDropDown();
      }
    }

    /// <summary>
    /// Remembers the selected name item, rebuilds the list, and then follows a rename of the
    /// selected specific viewport. For example, if "Top" was selected with a Tag holding Id X and
    /// the view with Id X is renamed "Plan", the new key "Plan" is selected and stored in
    /// ViewModel.SpecificViewport.
    /// </summary>
    void OnRenameView(object sender, Rhino.Display.ViewEventArgs args)
    {
      if (args.View != null)
      {
        string selected_key = m_name_drop_down.SelectedKey;
        ListItem selected_item = null;
        foreach (var name_item in m_name_drop_down.Items)
        {
          if (name_item.Key.Equals(selected_key))
          {
            selected_item = name_item as ListItem;
            break;
          }
        }
        SetRendersourceToDropDown();
        if(selected_item != null)
        {
          if (m_drop_down.SelectedKey.Equals(Rhino.Render.RenderSettings.RenderingSources.SpecificViewport.ToString()))
          {
            // Tag is null when the name was not found in m_doc.Views during the last rebuild. Tag
            // is compared as a Guid only for specific viewports, where it holds an Id string.
            if (selected_item.Tag != null && args.View.MainViewport.Id.Equals(new Guid(selected_item.Tag.ToString())))
            {
              m_name_drop_down.SelectedKey = args.View.MainViewport.Name;
              ViewModel.SpecificViewport = m_name_drop_down.SelectedKey;
            }
          }
        }
      }
    }

    void OnDestroyView(object sender, Rhino.Display.ViewEventArgs args)
    {
      if (args.View != null)
      {
        RemoveView(args.View);
      }
    }

    /// <summary>
    /// Writes the chosen name to the view model property that matches the current source. For
    /// CurrentViewport nothing is written.
    /// </summary>
    void OnNameDropdDownChanged(object sender, EventArgs e)
    {
      string selected_rendersource = m_drop_down.SelectedKey;
      if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.SpecificViewport.ToString()))
      {
        ViewModel.SpecificViewport = m_name_drop_down.SelectedKey;
      }
      if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.NamedView.ToString()))
      {
        ViewModel.NamedView = m_name_drop_down.SelectedKey;
      }
      if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.Snapshot.ToString()))
      {
        ViewModel.Snapshot = m_name_drop_down.SelectedKey;
      }

    }

    /// <summary>
    /// Maps the selected key to a RenderingSources value and stores it. If the view model has no
    /// saved name for the new source, it stores the first entry of that source's list. For example,
    /// switching to Snapshot with Snapshot empty and SnapshotList ["A","B"] sets Snapshot to "A"
    /// and then selects it. For CurrentViewport the name stays empty and the list stays null, so
    /// only RenderSource changes.
    /// </summary>
    void OnDropdDownChanged(object sender, EventArgs e)
    {
      string selected_rendersource = m_drop_down.SelectedKey;
      string selected_name = string.Empty;
      // This is the fallback when the key matches no source.
      Rhino.Render.RenderSettings.RenderingSources rendering_source = Rhino.Render.RenderSettings.RenderingSources.CurrentViewport;
      if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.CurrentViewport.ToString()))
      {
        rendering_source = Rhino.Render.RenderSettings.RenderingSources.CurrentViewport;
      }
      if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.SpecificViewport.ToString()))
      {
        rendering_source = Rhino.Render.RenderSettings.RenderingSources.SpecificViewport;
      }
      if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.NamedView.ToString()))
      {
        rendering_source = Rhino.Render.RenderSettings.RenderingSources.NamedView;
      }
      if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.Snapshot.ToString()))
      {
        rendering_source = Rhino.Render.RenderSettings.RenderingSources.Snapshot;
      }
      ViewModel.RenderSource = rendering_source;
      if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.SpecificViewport.ToString()))
      {
        selected_name = ViewModel.SpecificViewport;
      }
      if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.NamedView.ToString()))
      {
        selected_name = ViewModel.NamedView;
      }
      if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.Snapshot.ToString()))
      {
        selected_name = ViewModel.Snapshot;
      }
      if (string.IsNullOrEmpty(selected_name))
      {
        ClassArrayString list = null;
        if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.SpecificViewport.ToString()))
        {
          list = ViewModel.SpecificViewportList;
        }
        if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.NamedView.ToString()))
        {
          list = ViewModel.NamedViewList;
        }
        if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.Snapshot.ToString()))
        {
          list = ViewModel.SnapshotList;
        }
        if (list != null && list.Count > 0)
        {
          if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.SpecificViewport.ToString()))
          {
            ViewModel.SpecificViewport = list.ToArray()[0];
          }
          if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.NamedView.ToString()))
          {
            ViewModel.NamedView = list.ToArray()[0];
          }
          if (selected_rendersource.Equals(Rhino.Render.RenderSettings.RenderingSources.Snapshot.ToString()))
          {
            ViewModel.Snapshot = list.ToArray()[0];
          }
          SetNameDropDown();
        }
      }
    }

    /// <summary>
    /// The flag keeps PropertyChanged from getting a second handler.
    /// </summary>
    void StartListeningToViewModel()
    {
      if (!m_stop_listening_to_viewmodel_hook)
      {
        ViewModel.PropertyChanged += ViewModelChanged;
        m_stop_listening_to_viewmodel_hook = true;
      }
    }

    void StopListeningToViewModel()
    {
      if (m_stop_listening_to_viewmodel_hook)
      {
        ViewModel.PropertyChanged -= ViewModelChanged;
        m_stop_listening_to_viewmodel_hook = false;
      }
    }

    /// <summary>
    /// Does nothing while the section is hidden or already hooked. Otherwise it subscribes to the
    /// view model and control events and lets the view model hook its own listeners once.
    /// UnHookListeners reverses all of this whether or not the section is hidden.
    /// </summary>
    public void HookListeners()
    {
      if(!m_internal_hidden && !m_viewmodel_hook)
      {
        StartListeningToViewModel();
        RegisterControlEvents();
        ViewModel.HookListeners();
        m_viewmodel_hook = true;
      }
    }

    public void UnHookListeners()
    {
      if(m_viewmodel_hook)
      {
        StopListeningToViewModel();
        UnRegisterControlEvents();
        ViewModel.UnHookListeners();
        m_viewmodel_hook = false;
      }
    }

    /// <summary>
    /// Builds fresh drop-downs and a fresh layout, replacing those from the constructor. It then
    /// subscribes HiddenChanged and seeds m_hidden, so the next Hidden read reflects
    /// ViewSectionHidden.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      ViewModel.HiddenChanged += HiddenChanged;
      InitializeComponents();
      InitializeLayout();
      m_hidden = ViewModel.ViewSectionHidden;
    }

    /// <summary>
    /// Finds the name item by its Text, which equals the destroyed view's main viewport name. It
    /// rebuilds the list without that name and clears the selection when that item was the one
    /// selected.
    /// </summary>
    void RemoveView(Rhino.Display.RhinoView view)
    {
      ListItem remove_item = null;
      foreach (var item in m_name_drop_down.Items)
      {
        if (item.Text.Equals(view.MainViewport.Name))
        {
          remove_item = item as ListItem;
          break;
        }
      }
      if (remove_item != null)
      {
        bool was_selected = remove_item.Key.Equals(m_name_drop_down.SelectedKey);
        SetRendersourceToDropDown(remove_item.Text);
        if (was_selected)
          m_name_drop_down.SelectedIndex = -1;
      }
    }

    /// <summary>
    /// Control events are removed first, so that clearing Items and assigning SelectedKey do not
    /// trigger the change handlers; they are re-added at the end. The list is refilled only for
    /// sources other than CurrentViewport. An empty exclude keeps every name; otherwise items whose
    /// name equals it exactly are skipped.
    /// </summary>
    void SetRendersourceToDropDown(string exclude = "")
    {
      UnRegisterControlEvents();
      if (ViewModel == null)
        return;
      m_drop_down.SelectedKey = ViewModel.RenderSource.ToString();
      if (!m_drop_down.SelectedKey.Equals(Rhino.Render.RenderSettings.RenderingSources.CurrentViewport.ToString()))
      {
        m_name_drop_down.Items.Clear();
        string[] names = null;
        string selected_name = string.Empty;
        string[] ids = null;
        if (m_drop_down.SelectedKey.Equals(Rhino.Render.RenderSettings.RenderingSources.NamedView.ToString()))
        {
          names = ViewModel.NamedViewList.ToArray();
          selected_name = ViewModel.NamedView;
        }
        if (m_drop_down.SelectedKey.Equals(Rhino.Render.RenderSettings.RenderingSources.Snapshot.ToString()))
        {
          names = ViewModel.SnapshotList.ToArray();
          selected_name = ViewModel.Snapshot;
        }
        if (m_drop_down.SelectedKey.Equals(Rhino.Render.RenderSettings.RenderingSources.SpecificViewport.ToString()))
        {
          names = ViewModel.SpecificViewportList.ToArray();
          selected_name = ViewModel.SpecificViewport;
          if(names.Length > 0)
          {
            ids = new string[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
              // A name with no matching view leaves ids[i] null, so that item's Tag is null.
              RhinoView view = m_doc.Views.Find(names[i], false);
              if (view != null)
                ids[i] = view.MainViewport.Id.ToString();
            }
          }
          
        }

        if (names != null)
        {
          for (int i = 0; i < names.Length; i++)
          {
            // Without ids (named views and snapshots) the Tag is the name itself.
            string item_tag = ids == null ? names[i] : ids[i];
            ListItem list_item = new ListItem() { Text = names[i], Key = names[i], Tag = item_tag };
            if (exclude.Equals(""))
            {
              m_name_drop_down.Items.Add(list_item);
            }
            else
            {
              if (!names[i].Equals(exclude))
                m_name_drop_down.Items.Add(list_item);
            }
          }
          // With no saved name, this method selects nothing.
          if (!string.IsNullOrEmpty(selected_name))
          {
            m_name_drop_down.SelectedKey = selected_name;
          }
        }
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Selects the saved name for the current source with the control events suspended. It does
    /// nothing when no source is selected or, for CurrentViewport, when the name stays null.
    /// </summary>
    void SetNameDropDown()
    {
      string selected_name = null;
      if (m_drop_down.SelectedKey == null)
        return;
      if (m_drop_down.SelectedKey.Equals(Rhino.Render.RenderSettings.RenderingSources.NamedView.ToString()))
      {
        selected_name = ViewModel.NamedView;
      }
      if (m_drop_down.SelectedKey.Equals(Rhino.Render.RenderSettings.RenderingSources.Snapshot.ToString()))
      {
        selected_name = ViewModel.Snapshot;
      }
      if (m_drop_down.SelectedKey.Equals(Rhino.Render.RenderSettings.RenderingSources.SpecificViewport.ToString()))
      {
        selected_name = ViewModel.SpecificViewport;
      }
      if (!string.IsNullOrEmpty(selected_name))
      {
        UnRegisterControlEvents();
        m_name_drop_down.SelectedKey = selected_name;
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// The name picker is shown for every source except CurrentViewport. Nothing changes while no
    /// source is selected.
    /// </summary>
    public override void EnableDisableControls()
    {
      if(m_drop_down.SelectedKey != null)
      {
        if (!m_drop_down.SelectedKey.Equals(Rhino.Render.RenderSettings.RenderingSources.CurrentViewport.ToString()))
        {
          m_name_drop_down.Visible = true;
        }
        else
        {
          m_name_drop_down.Visible = false;
        }
      }
      
    }

    /// <summary>
    /// The view model refreshes first. Then the source list, the name selection and visibility
    /// follow, since each step reads the one before it.
    /// </summary>
    public void DisplayData()
    {
      ViewModel.DisplayData();
      SetRendersourceToDropDown();
      SetNameDropDown();
      EnableDisableControls();
      m_hidden = ViewModel.ViewSectionHidden;
    }

    /// <summary>
    /// Measured from the current layout rather than fixed.
    /// </summary>
    public override int SectionHeight
    {
      get
      {
        return this.Content.Height;
      }
    }

    /// <summary>
    /// Only records the flag. Listening starts or stops when Hidden is next read.
    /// </summary>
    void HiddenChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      m_hidden = ViewModel.ViewSectionHidden;
    }

    /// <summary>
    /// A RenderSource change rebuilds the list and toggles visibility. A name change also reselects
    /// the name. Every other property is ignored.
    /// </summary>
    void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("RenderSource"))
      {
        SetRendersourceToDropDown();
        EnableDisableControls();
        return;
      }
      if (e.PropertyName.Equals("NamedView") ||
        e.PropertyName.Equals("Snapshot") || 
        e.PropertyName.Equals("SpecificViewport"))
      {
        SetRendersourceToDropDown();
        SetNameDropDown();
        EnableDisableControls();
      }
      return;
    }

  }
}
