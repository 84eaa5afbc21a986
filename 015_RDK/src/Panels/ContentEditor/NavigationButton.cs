/*
 * Back and forward buttons that step through a history of content selections kept by a selection
 * navigator in the view model's data. AddSelection pushes the current content selection onto the
 * navigator. The back and forward handlers pull a selection from it, write it into the content
 * selection and commit it. DisplayData enables each button from CanGoBackwards and CanGoForwards.
 * HookViewModel and UnHookViewModel, guarded by m_hook, attach and detach the data-changed
 * handler, so repeated calls never subscribe it twice.
 */
namespace RDK.Panels.ContentEditor
{
  using Rhino.UI;
  using Rhino.UI.Controls;
  using Rhino.Resources;
  using System;
  using Eto.Drawing;
  using Eto.Forms;
  using Rhino;
  using Rhino.Render;
  using Rhino.Render.DataSources;

  /// <summary>
  /// A control holding a navigation buttons used in RDK material,
  /// texture and environment UI panels.
  /// </summary>
  class NavigationButton : Panel
  {
    private NavigationButtonViewModel m_view_model;

    private ImageButton m_left_button;
    private ImageButton m_right_button;

    /// <summary>
    /// True while OnDataChanged is subscribed; it makes hooking and unhooking idempotent.
    /// </summary>
    private bool m_hook;

    /// <summary>
    /// The reader and writer properties differ only in the two flags passed to GetData; the writers
    /// are used where the data is changed and then committed.
    /// </summary>
    public RdkSelectionNavigator RdkSelectionNavigatorReader
    {
      get { return m_view_model.GetData(DataSource.ProviderIds.SelectionNavigator, false, false) as RdkSelectionNavigator; }
    }

    public RdkSelectionNavigator RdkSelectionNavigatorWriter
    {
      get { return m_view_model.GetData(DataSource.ProviderIds.SelectionNavigator, true, true) as RdkSelectionNavigator; }
    }

    public RenderContentCollection RenderContentCollectionSelectionReader
    {
      get { return m_view_model.GetData(DataSource.ProviderIds.ContentSelection, false, false) as RenderContentCollection; }
    }

    public RenderContentCollection RenderContentCollectionSelectionWriter
    {
      get { return m_view_model.GetData(DataSource.ProviderIds.ContentSelection, true, true) as RenderContentCollection; }
    }

    public NavigationButtonViewModel ViewModel
    {
      get { return m_view_model; }
    }

    public NavigationButton()
    {
      m_view_model = new NavigationButtonViewModel();

      InitializeControls();
      InitializeLayout();
    }

    public void HookViewModel()
    {
      if (!m_hook)
      {
        m_view_model.DataChanged += OnDataChanged;
        DisplayData();
        m_hook = true;
      }
    }

    public void UnHookViewModel()
    {
      if (m_hook)
      {
        m_view_model.DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    /// <summary>
    /// Records the selection current at startup, so the history has a first entry.
    /// </summary>
    public void InitializeNavigationButton()
    {
      AddSelection();
    }

    private void InitializeControls()
    {
      Height = ContentEditor.TopBarHeight;

      // Both buttons start disabled until DisplayData finds history to move through.
      m_left_button = new ImageButton(ResourceIds.BackSvg, ResourceIds.BackGraySvg, "")
      {
        Width = ContentEditor.TopBarHeight,
        Height = ContentEditor.TopBarHeight,
        Enabled = false
      };

      m_right_button = new ImageButton(ResourceIds.ForwardSvg, ResourceIds.ForwardGraySvg, "")
      {
        Width = ContentEditor.TopBarHeight,
        Height = ContentEditor.TopBarHeight,
        Enabled = false
      };

      m_left_button.MouseUp += OnBackClick;
      m_right_button.MouseUp += OnForwardClick;
    }

    private void InitializeLayout()
    {
      Content = new TableLayout()
      {
        Rows =
        {
          new TableRow(new TableCell(m_left_button, false), new TableCell(m_right_button, false))
        }
      };
    }

    void OnBackClick(object sender, EventArgs e)
    {
      if (!m_left_button.Enabled)
        return;

      var rdkSelectionNavigator = RdkSelectionNavigatorReader;
      RenderContentCollection rccSelection = new RenderContentCollection();

      if (null == rdkSelectionNavigator)
        return;

      // Replaces rccSelection with the earlier selection held by the navigator.
      rdkSelectionNavigator.GoBackwards(ref rccSelection);

      // The live content selection is cleared and refilled, so it ends up holding exactly the
      // navigated entry.
      RenderContentCollection rccContentSelectionWriter = RenderContentCollectionSelectionWriter;
      rccContentSelectionWriter.Clear();
      foreach (RenderContent rc in rccSelection)
        rccContentSelectionWriter.Append(rc);

      // The handler is detached around Commit so the resulting ContentSelection change does not
      // reach AddSelection and push the navigated selection as a new history entry. DisplayData
      // then refreshes the buttons itself.
      m_view_model.DataChanged -= OnDataChanged;
      m_view_model.Commit(DataSource.ProviderIds.ContentSelection);
      m_view_model.DataChanged += OnDataChanged;

      DisplayData();
    }

    void OnForwardClick(object sender, EventArgs e)
    {
      if (!m_right_button.Enabled)
        return;

      var rdkSelectionNavigator = RdkSelectionNavigatorReader;
      RenderContentCollection rccSelection = new RenderContentCollection();

      if (null == rdkSelectionNavigator)
        return;

      // Mirrors the back handler, moving one step forward in the history instead.
      rdkSelectionNavigator.GoForwards(ref rccSelection);

      RenderContentCollection rccContentSelectionWriter = RenderContentCollectionSelectionWriter;
      rccContentSelectionWriter.Clear();
      foreach (RenderContent rc in rccSelection)
        rccContentSelectionWriter.Append(rc);

      m_view_model.DataChanged -= OnDataChanged;
      m_view_model.Commit(DataSource.ProviderIds.ContentSelection);
      m_view_model.DataChanged += OnDataChanged;

      DisplayData();
    }

    /// <summary>
    /// Navigator changes only refresh the buttons, while both kinds of content selection change
    /// record a new history entry.
    /// </summary>
    private void OnDataChanged(object sender, Rhino.UI.Controls.DataSource.EventInfoArgs args)
    {
      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.SelectionNavigator)
      {
        DisplayData();
      }

      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection)
      {
        AddSelection();
      }

      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams)
      {
        AddSelection();
      }
    }

    private void AddSelection()
    {
      var rdkSelectionNavigator = RdkSelectionNavigatorWriter;
      if (null != rdkSelectionNavigator)
      {
        var rcc = RenderContentCollectionSelectionReader;

        if (null != rcc)
        {
          // The selection is copied into a new collection before it is handed to the navigator.
          var rccSelection = new RenderContentCollection();
          foreach (RenderContent rc in rcc)
            rccSelection.Append(rc);

          rdkSelectionNavigator.Add(rccSelection);
        }

        // Commit runs even when there was no selection to add.
        m_view_model.Commit(DataSource.ProviderIds.SelectionNavigator);
      }

      DisplayData();
    }

    private void DisplayData()
    {
      // Without navigator data the buttons keep whatever enabled state they already have.
      var rdkSelectionNavigator = RdkSelectionNavigatorReader;
      if (null == rdkSelectionNavigator)
        return;

      bool bCanGoBackwards = rdkSelectionNavigator.CanGoBackwards();
      bool bCanGoForwards = rdkSelectionNavigator.CanGoForwards();

      m_left_button.Enabled = bCanGoBackwards;
      m_right_button.Enabled = bCanGoForwards;
    }
  }
}
