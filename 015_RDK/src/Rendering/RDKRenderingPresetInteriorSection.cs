/*
 * Shows a render-settings section with two rows of toggle buttons, one for output resolution and
 * one for quality, and keeps them in step with a shared view model in both directions. Clicking a
 * button writes the view model's SelectedResolution or AntialiasLevel, and PropertyChanged
 * notifications from the view model re-select the matching button. Both button groups allow
 * multiple selection, so every handler clears the other buttons itself. Each handler detaches all
 * button handlers while it changes selections, so those changes do not fire further handlers.
 * Hooks to the view model follow the Hidden state and the HookListeners/UnHookListeners pair, each
 * guarded by a bool flag so that repeated calls do not subscribe twice.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI;
using Rhino.Runtime;
using RDK_EtoUI;

namespace RDK.Rendering
{
  /// <summary>
  /// The GuidAttribute gives this section type a fixed identity that does not depend on its name.
  /// </summary>
  [System.Runtime.InteropServices.Guid("3480DDC2-1652-482F-9AD9-2261C880D037")]
  class RDKRenderingPresetInteriorSection : RenderSection
  {
    #region Class members

    // Hook for controls
    bool m_control_hook;

    // Hook for viewmodel
    bool m_viewmodel_hook;

    // Resolution
    SegmentedButton m_resolution_buttons;
    ButtonSegmentedItem m_viewport_btn;
    ButtonSegmentedItem m_hd_btn;
    ButtonSegmentedItem m_full_hd_btn;
    ButtonSegmentedItem m_4k_btn;

    // Quality
    SegmentedButton m_quality_buttons;
    ButtonSegmentedItem m_draft_btn;
    ButtonSegmentedItem m_final_btn;

    // helpers
    private bool m_stop_listening_to_viewmodel_hook;
    /// <summary>
    /// The last value returned by Hidden; changes to it drive subscribing and unsubscribing, and
    /// HookListeners checks it.
    /// </summary>
    private bool m_internal_hidden;

    #endregion

    #region Events

    public override LocalizeStringPair Caption
    {
      get
      {
        // The English text is paired with its localized form, here and in CommandOptionName, which
        // uses another string id.
        return new LocalizeStringPair("Interior", Localization.LocalizeString("Interior", 1325));
      }
    }

    public override LocalizeStringPair CommandOptionName
    {
      get
      {
        return new LocalizeStringPair("Interior", Localization.LocalizeString("Interior", 1545));
      }
    }

    public override bool Hidden
    {
      get
      {
        // The global preset switch wins: when presets are off the section is hidden whatever
        // m_hidden says.
        bool local_hide = !RDK_EtoUIPlugIn.g_render_presets;
        if (!local_hide)
          local_hide = m_hidden;

        // Work is done only on a change of state. Because the flag starts false, a first call that
        // finds the section visible does not subscribe or refresh.
        if(m_internal_hidden != local_hide)
        {
          m_internal_hidden = local_hide;
          if(local_hide)
          {
            StopListeningToViewModel();
          }
          else
          {
            StartListeningToViewModel();
            // Refreshes the buttons on becoming visible, since notifications missed while hidden
            // were not applied.
            this.DisplayData();
          }
        }
        return local_hide;
      }
    }

    public override int SectionHeight
    {
      get
      {
        // Content is always set, because the constructor calls InitializeLayout.
        return Content.Height;
      }
    }

    #endregion

    #region Methods

    // Constructor
    public RDKRenderingPresetInteriorSection()
    {
      // Controls must exist before the layout, which places them in tables.
      this.InitializeComponents();
      this.InitializeLayout();
      // Button handlers are attached only once the control is loaded and are removed on unload.
      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    private void InitializeComponents()
    {
      this.m_viewport_btn = new ButtonSegmentedItem() { ToolTip = Localization.LocalizeString("Viewport resolution", 1286), Text = Localization.LocalizeString("Viewport", 1287) };
      this.m_hd_btn = new ButtonSegmentedItem() { ToolTip = Localization.LocalizeString("HD resolution", 1288), Text = Localization.LocalizeString("HD", 1289) };
      this.m_full_hd_btn = new ButtonSegmentedItem() { ToolTip = Localization.LocalizeString("Full HD resolution", 1290), Text = Localization.LocalizeString("Full HD", 1291) };
      this.m_4k_btn = new ButtonSegmentedItem() { ToolTip = Localization.LocalizeString("4K resolution", 1292), Text = Localization.LocalizeString("Ultra HD", 1293) };
      // Multiple selection lets the code set every Selected flag directly; single choice is kept
      // by hand in the handlers.
      this.m_resolution_buttons = new SegmentedButton() { SelectionMode = SegmentedSelectionMode.Multiple };
      this.m_resolution_buttons.Items.Add(this.m_viewport_btn);
      this.m_resolution_buttons.Items.Add(this.m_hd_btn);
      this.m_resolution_buttons.Items.Add(this.m_full_hd_btn);
      this.m_resolution_buttons.Items.Add(this.m_4k_btn);

      this.m_draft_btn = new ButtonSegmentedItem() { ToolTip = Localization.LocalizeString("Draft quality", 1301), Text = Localization.LocalizeString("Draft", 1324) };
      this.m_final_btn = new ButtonSegmentedItem() { ToolTip = Localization.LocalizeString("Final quality", 1497), Text = Localization.LocalizeString("Final", 1498) };
      this.m_quality_buttons = new SegmentedButton() { SelectionMode = SegmentedSelectionMode.Multiple };
      this.m_quality_buttons.Items.Add(this.m_draft_btn);
      this.m_quality_buttons.Items.Add(this.m_final_btn);
    }

    private void InitializeLayout()
    {
      // This left padding indents each button row under its label.
      int control_table_spacing = 15;
      Padding tables_padding = new Padding(control_table_spacing, 0, 0, 0);

      Label resolution_lbl = new Label() { Text = Localization.LocalizeString("Resolution", 1328) + ":", TextAlignment = TextAlignment.Left };
      // In each row, the trailing null cell takes the spare width so the controls keep their
      // natural size, and the null row at the end takes the spare height.
      TableLayout tl_resolution_label = new TableLayout()
      {
        Padding = new Padding(0, 0, 0, 0),
        Rows =
        {
          new TableRow (resolution_lbl, null),
          null
        }
      };

      TableLayout tl_resolution = new TableLayout()
      {
        Padding = tables_padding,
        Rows =
        {
          new TableRow (m_resolution_buttons, null),
          null
        }
      };

      TableLayout tl_resolution_group = new TableLayout()
      {
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow(tl_resolution_label),
          new TableRow(tl_resolution),
          null
        }
      };

      Label quality_lbl = new Label() { Text = Localization.LocalizeString("Quality", 1329) + ":" };
      TableLayout tl_quality = new TableLayout()
      {
        Padding = tables_padding,
        Rows =
        {
          new TableRow (m_quality_buttons, null),
          null
        }
      };

      TableLayout tl_quality_label = new TableLayout()
      {
        Padding = new Padding(0, 0, 0, 0),
        Rows =
        {
          new TableRow (quality_lbl, null),
          null
        }
      };

      TableLayout tl_quality_group = new TableLayout()
      {
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow(tl_quality_label),
          new TableRow(tl_quality),
          null
        }
      };

      TableLayout layout = new TableLayout()
      {
        Padding = new Padding(0, 0, 0, 10),
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow (tl_resolution_group),
          new TableRow (tl_quality_group),
          null
        }
      };

      Content = layout;
    }

    private void PopulateDropDown()
    {

    }

    private void SetDropDownPresets()
    {

    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      // RegisterControlEvents is guarded, so reloading never attaches the handlers twice.
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    // Register our callbacks for the control interactions
    private void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        this.m_viewport_btn.SelectedChanged += OnViewportBtn;
        this.m_hd_btn.SelectedChanged += OnHDBtn;
        this.m_full_hd_btn.SelectedChanged += OnFullHDBtn;
        this.m_4k_btn.SelectedChanged += On4kBtn;
        this.m_draft_btn.SelectedChanged += OnDraftBtn;
        this.m_final_btn.SelectedChanged += OnFinalBtn;

        this.m_control_hook = true;
      }
    }

    // UnRegister callbacks for the control interactions
    private void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        this.m_viewport_btn.SelectedChanged -= OnViewportBtn;
        this.m_hd_btn.SelectedChanged -= OnHDBtn;
        this.m_full_hd_btn.SelectedChanged -= OnFullHDBtn;
        this.m_4k_btn.SelectedChanged -= On4kBtn;
        this.m_draft_btn.SelectedChanged -= OnDraftBtn;
        this.m_final_btn.SelectedChanged -= OnFinalBtn;

        this.m_control_hook = false;
      }
    }

    private void OnDraftBtn(Object sender, EventArgs e)
    {
      // Detaching first stops the change to m_final_btn.Selected from running OnFinalBtn, which
      // would overwrite AntialiasLevel.
      UnRegisterControlEvents();
      // The two quality buttons map to AntialiasLevel 1 and 3, the same values SetQuality reads
      // back.
      this.ViewModel.AntialiasLevel = 1;
      this.m_final_btn.Selected = false;
      RegisterControlEvents();
    }

    private void OnFinalBtn(Object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      this.ViewModel.AntialiasLevel = 3;
      this.m_draft_btn.Selected = false;
      RegisterControlEvents();
    }

    private void OnViewportBtn(Object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      // The resolution values 0, 7, 10 and 16 are indices into ViewModel.ResolutionList, as
      // SetResolution's tooltip lookups show. Clearing the three other buttons keeps one choice
      // selected.
      this.ViewModel.SelectedResolution = 0;
      this.m_hd_btn.Selected = false;
      this.m_full_hd_btn.Selected = false;
      this.m_4k_btn.Selected = false;
      RegisterControlEvents();
    }

    private void OnHDBtn(Object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      this.ViewModel.SelectedResolution = 7;
      this.m_viewport_btn.Selected = false;
      this.m_full_hd_btn.Selected = false;
      this.m_4k_btn.Selected = false;
      RegisterControlEvents();
    }

    private void OnFullHDBtn(Object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      this.ViewModel.SelectedResolution = 10;
      this.m_viewport_btn.Selected = false;
      this.m_hd_btn.Selected = false;
      this.m_4k_btn.Selected = false;
      RegisterControlEvents();
    }

    private void On4kBtn(Object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      this.ViewModel.SelectedResolution = 16;
      this.m_viewport_btn.Selected = false;
      this.m_hd_btn.Selected = false;
      this.m_full_hd_btn.Selected = false;
      RegisterControlEvents();
    }

    private void StartListeningToViewModel()
    {
      // The guard lets Hidden and HookListeners both call this without adding ViewModelChanged
      // twice.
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
      // Nothing is hooked while hidden; the Hidden getter subscribes again when the section
      // becomes visible.
      if(!m_internal_hidden)
      {
        RegisterControlEvents();
        if (!m_viewmodel_hook)
        {
          StartListeningToViewModel();

          // ViewModel.HookListeners is called only once per hook cycle because of
          // m_viewmodel_hook.
          ViewModel.HookListeners();
          m_viewmodel_hook = true;
        }
      }
    }

    public void UnHookListeners()
    {
      // Unlike HookListeners, this runs whether or not the section is hidden.
      UnRegisterControlEvents();
      if (m_viewmodel_hook)
      {
        StopListeningToViewModel();

        ViewModel.UnHookListeners();
        m_viewmodel_hook = false;
      }
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      // HiddenChanged only refreshes m_hidden; the new value takes effect the next time Hidden is
      // read.
      this.ViewModel.HiddenChanged += HiddenChanged;
      m_hidden = ViewModel.InteriorSectionHidden;
    }

    /// <summary>
    /// Display the viewmodel data
    /// </summary>
    public void DisplayData()
    {
      // The view model is refreshed first so the buttons and the hidden flag read current values.
      ViewModel.DisplayData();
      this.SetResolution();
      this.SetQuality();
      m_hidden = ViewModel.InteriorSectionHidden;
      EnableDisableControls();
    }

    public void SetQuality()
    {
      UnRegisterControlEvents();
      int quality = ViewModel.AntialiasLevel;
      // Any other AntialiasLevel leaves both quality buttons as they were.
      if (quality == 1)
      {
        m_draft_btn.Selected = true;
        m_final_btn.Selected = false;
      }
      else if (quality == 3)
      {
        m_draft_btn.Selected = false;
        m_final_btn.Selected = true;
      }
      RegisterControlEvents();
    }

    public void SetResolution()
    {
      UnRegisterControlEvents();
      int resolution = ViewModel.SelectedResolution;
      // A SelectedResolution other than 0, 7, 10 or 16 leaves all four buttons unchanged.
      if (resolution == 0)
      {
        m_viewport_btn.Selected = true;
        m_hd_btn.Selected = false;
        m_full_hd_btn.Selected = false;
        m_4k_btn.Selected = false;
      }
      else if (resolution == 7)
      {
        m_viewport_btn.Selected = false;
        m_hd_btn.Selected = true;
        m_full_hd_btn.Selected = false;
        m_4k_btn.Selected = false;
      }
      else if (resolution == 10)
      {
        m_viewport_btn.Selected = false;
        m_hd_btn.Selected = false;
        m_full_hd_btn.Selected = true;
        m_4k_btn.Selected = false;
      }
      else if (resolution == 16)
      {
        m_viewport_btn.Selected = false;
        m_hd_btn.Selected = false;
        m_full_hd_btn.Selected = false;
        m_4k_btn.Selected = true;
      }

      List<string> list = ViewModel.ResolutionList;
      // Index 16 is the highest one read, so the list needs at least 17 entries; with a shorter
      // list the tooltips keep their localized defaults.
      if (list.Count > 16)
      {
        m_viewport_btn.ToolTip = list[0];
        m_hd_btn.ToolTip = list[7];
        m_full_hd_btn.ToolTip = list[10];
        m_4k_btn.ToolTip = list[16];
      }

      // Handlers are attached again only after every Selected flag and tooltip is set, so none of
      // these updates reaches the view model.
      RegisterControlEvents();
    }

    private void HiddenChanged(object sender, PropertyChangedEventArgs e)
    {
      // Recheck if we are hidden
      m_hidden = ViewModel.InteriorSectionHidden;
    }

    private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only "ResolutionList", "SelectedResolution" and "AntialiasLevel" notifications refresh the
      // buttons.
      if (e.PropertyName.Equals("ResolutionList") || e.PropertyName.Equals("SelectedResolution"))
      {
        // A new ResolutionList can change the tooltips even when the selection stays the same, so
        // it also triggers SetResolution.
        SetResolution();
        return;
      }

      else if (e.PropertyName.Equals("AntialiasLevel"))
      {
        SetQuality();
        return;
      }
    }

    public override void EnableDisableControls()
    {

    }
    #endregion
  }
}
