/*
 * Shows the render panel's post effects as rows in a tree grid and runs post-effect commands from
 * a button row, a right-click menu and double clicks. All reads go through the view model's
 * PostEffectsReader. Changes go through PostEffectsWriter and end in Commit, or in Discard when a
 * command's Execute returns false or a double click leaves the selection unchanged. Handlers are
 * hooked on LoadComplete and unhooked on UnLoad. DisplayData unhooks them while it rebuilds, so
 * refilling the grid does not write a selection back. The grid starts disabled and is enabled only
 * by OnRenderingChanged.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino.ApplicationSettings;
using Rhino.Render;
using Rhino.UI;
using RDK.Panels.NamedItems;

namespace RDK.Panels.Render
{
  /// <summary>
  /// PostEffectsPage class
  /// </summary>
  class PostEffectsPage : TabPage
  {
    private RenderPanel m_panel;
    TreeGridView m_peps;
    private List<Button> m_cmd_buttons;

    /// <summary>
    /// PostEffectsPage constructor
    /// </summary>
    /// <param name="panel">owner render panel</param>
    public PostEffectsPage(RenderPanel panel)
    {
      this.m_panel = panel;
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    private void InitializeComponents()
    {
      // Column 0 holds the on/off icon and column 1 the name. OnCellClicked relies on index 0
      // being the icon column to toggle an effect.
      m_peps = new TreeGridView() { Style = "no-keypress-editing" };
      m_peps.GridLines = GridLines.None;
      m_peps.RowHeight = 20;
      m_peps.AllowMultipleSelection = false;
      m_peps.ShowHeader = false;
      m_peps.AllowColumnReordering = false;
      m_peps.Border = BorderType.None;
      m_peps.Size = new Eto.Drawing.Size(150, 100);
      // Stays disabled until OnRenderingChanged sees the render session in the Idle state; no
      // other shown code changes Enabled.
      m_peps.Enabled = false;

      m_peps.Columns.Add(new GridColumn
      {
        DataCell = new ImageViewCell { Binding = Binding.Property((NamedItemElement r) => r.Image) },
        Width = 20,
        Editable = false,
        AutoSize = true
      });

      m_peps.Columns.Add(new GridColumn
      {
        DataCell = new TextBoxCell { Binding = Binding.Property((NamedItemElement r) => r.Name) },
        Width = 80,
        Editable = false,
        AutoSize = true
      });

      // Buttons are created once, here in the constructor; later refreshes only update them
      // through UpdateCmdButtons.
      InitializeCmdButtons();
    }

    private void InitializeLayout()
    {
      var buttonLayout = new TableLayout();

      var buttonRow = new TableRow { ScaleHeight = false };

      foreach (Button button in m_cmd_buttons)
      {
        buttonRow.Cells.Add(new TableCell(button, false));
      }
      // The empty trailing cell takes up the spare width, so the buttons stay packed at the left.
      buttonRow.Cells.Add(null);

      buttonLayout.Rows.Add(buttonRow);

      var layout = new TableLayout { Spacing = new Size(10, 10) };

      layout.Rows.Add(new TableRow(new TableCell(m_peps)) { ScaleHeight = true });
      layout.Rows.Add(buttonLayout);

      Content = layout;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
      DisplayData();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    // Call whenever a control's event handler should be connected to the source.
    private void RegisterControlEvents()
    {
      // Without a view model nothing is hooked, so the page shows no live data and ignores clicks.
      if (m_panel.ViewModel != null)
      {
        m_panel.ViewModel.PostEffectsChanged += OnPostEffectsChanged;
        m_panel.ViewModel.PropertyChanged += OnRenderingChanged;

        m_peps.SelectedRowsChanged += OnPepRowSelectionChanged;
        m_peps.MouseDoubleClick += OnMouseDoubleClick;
        m_peps.MouseUp += OnMouseUp;
        m_peps.CellClick += OnCellClicked;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_panel.ViewModel != null)
      {
        m_panel.ViewModel.PostEffectsChanged -= OnPostEffectsChanged;
        m_panel.ViewModel.PropertyChanged -= OnRenderingChanged;

        m_peps.SelectedRowsChanged -= OnPepRowSelectionChanged;
        m_peps.MouseDoubleClick -= OnMouseDoubleClick;
        m_peps.MouseUp -= OnMouseUp;
        m_peps.CellClick -= OnCellClicked;
      }
    }

    private void DisplayData()
    {
      // Assigning DataStore and SelectedRow would otherwise fire OnPepRowSelectionChanged, which
      // would write the selection back and commit during a rebuild.
      UnRegisterControlEvents();
      BuildPepList();
      UpdateCmdButtons();
      EnableDisableControls();
      RegisterControlEvents();
    }

    private void EnableDisableControls()
    {
    }

    private void BuildPepList()
    {
      RenderingPostEffects peps = m_panel.ViewModel.PostEffectsReader;
      if (peps == null)
        return;

      Guid guidSelection = peps.Selection;
      // Stays -1 (no row selected) when no effect's Id equals the stored selection. Example: with
      // three effects where the second matches, it becomes 1.
      int selected_row = -1;
      TreeGridItemCollection items = new TreeGridItemCollection();

      // Create on and off icons here once, then reuse them.
      var sz = new System.Drawing.Size(16, 16);
      var imgON = peps.GetOnOffImage(true, sz).ToEto();
      var imgOff = peps.GetOnOffImage(false, sz).ToEto();

      var it = peps.Iterator();
      for (RenderingPostEffect pep = it.First(); pep != null; pep = it.Next())
      {
        NamedItemElement item = new NamedItemElement
        {
          Name = pep.Name,
          Tag = pep.Id,
          Image = (pep.On) ? imgON : imgOff
        };

        // Tag carries the effect's Guid; the click, selection and double-click handlers cast it
        // back to find the effect.
        items.Add(item);
        if (pep.Id == guidSelection)
          selected_row = items.Count - 1;
      }

      // Releases the iterator once the walk ends; every loop over Iterator() in this class does
      // this.
      it.DeleteThis();

      m_peps.DataStore = items;
      m_peps.SelectedRow = selected_row;
    }
    // Button block

    private void InitializeCmdButtons()
    {
      m_cmd_buttons = new List<Button>();

      RenderingPostEffects peps = m_panel.ViewModel.PostEffectsReader;
      // If the reader is missing at construction, the list stays empty and UpdateCmdButtons later
      // finds no buttons to update.
      if (null == peps)
        return;

      var sz = new System.Drawing.Size(16, 16);

      // No context: enumerate all commands
      RenderingPostEffectsCommandArray cmds = peps.GetCommands();
      int cmds_count = cmds.Count();
      for (int i = 0; i < cmds_count; i++)
      {
        RenderingPostEffectCommand cmd = cmds.At(i);
        var cmd_button = new Button
        {
          ToolTip = cmd.ToolTipString(),
          Tag = cmd.Id,
          Enabled = cmd.Enabled,
          Size = new Size(20, 20),
          Image = cmd.Image(sz).ToEto(),
        };

        cmd_button.Click += OnCmdButtonClicked;

        m_cmd_buttons.Add(cmd_button);
      }
    }

    void ExecuteCommand(uint idCmd)
    {
      // The command is looked up again in the writer's list so that it runs against editable data.
      // The first matching Id wins. If none matches, nothing is committed or discarded.
      RenderingPostEffects peps = m_panel.ViewModel.PostEffectsWriter;
      if (null != peps)
      {
        RenderingPostEffectsCommandArray cmds = peps.GetCommands();
        int cmds_count = cmds.Count();
        for (int i = 0; i < cmds_count; i++)
        {
          RenderingPostEffectCommand cmd = cmds.At(i);
          if (cmd.Id == idCmd)
          {
            if (cmd.Execute())
              m_panel.ViewModel.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
            else
              m_panel.ViewModel.Discard(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
            break;
          }
        }
      }
    }

    private void OnCmdButtonClicked(object sender, EventArgs e)
    {
      Button cmdButton = (Button)sender;
      uint idCmd = (uint)cmdButton.Tag;
      ExecuteCommand(idCmd);
    }

    private void UpdateCmdButtons()
    {
      RenderingPostEffects peps = m_panel.ViewModel.PostEffectsReader;
      if (null == peps)
        return;

      // Refreshed icons are requested at 64x64, whereas InitializeCmdButtons requests 16x16. The
      // button keeps its 20x20 size.
      var sz = new System.Drawing.Size(64, 64);

      // No context: enumerate all commands
      RenderingPostEffectsCommandArray cmds = peps.GetCommands();
      int cmds_count = cmds.Count();
      for (int i = 0; i < cmds_count; i++)
      {
        RenderingPostEffectCommand cmd = cmds.At(i);
        // Commands with no matching button are skipped, so refreshing changes only Enabled and
        // Image and never adds buttons.
        Button cmd_button = m_cmd_buttons.Find(x => (uint)x.Tag == cmd.Id);

        if (null != cmd_button)
        {
          cmd_button.Enabled = cmd.Enabled;
          cmd_button.Image = cmd.Image(sz).ToEto();
        }
      }
    }
    // event handlers

    private void OnPostEffectsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      DisplayData();
    }

    private void OnRenderingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Only the Idle state enables the grid. Other states leave Enabled as it was.
      if (UnsafeNativeMethods.RdkRenderSession_GetState(m_panel.Session()) == UnsafeNativeMethods.RdkRenderSession_Status.Idle)
        m_peps.Enabled = true;
    }

    private void OnCellClicked(object sender, GridCellMouseEventArgs e)
    {
      // Only a primary-button click on the icon cell toggles an effect. Clicks on names or with
      // other buttons fall through to the selection and mouse handlers.
      if (e.Buttons != Eto.Forms.MouseButtons.Primary) return;
      NamedItemElement item = e.Item as NamedItemElement;

      if (item == null) return;

      if (e.Column != 0) return;

      RenderingPostEffects peps = m_panel.ViewModel.PostEffectsWriter;
      if (peps != null)
      {
        var it = peps.Iterator();
        for (RenderingPostEffect pep = it.First(); pep != null; pep = it.Next())
        {
          if (pep.Id == (Guid)item.Tag)
          {
            // Flips the effect's On flag, then also makes it the selection before one Commit
            // covers both changes.
            pep.On = !pep.On;
            break;
          }
        }
        it.DeleteThis();

        peps.Selection = (Guid)item.Tag;

        m_panel.ViewModel.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
      }
    }

    private void OnPepRowSelectionChanged(object sender, EventArgs e)
    {
      // With nothing selected, Guid.Empty is written, which clears the stored selection.
      Guid guid = Guid.Empty;
      var item = m_peps.SelectedItem as NamedItemElement;
      if (item != null)
        guid = (Guid)item.Tag;

      RenderingPostEffects peps = m_panel.ViewModel.PostEffectsWriter;
      if (peps != null)
      {
        peps.Selection = guid;
        m_panel.ViewModel.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
      }
    }

    /// <summary>
    /// A context-menu command that carries a command Id and hands it to ExecuteCommand on the
    /// owning page when chosen.
    /// </summary>
    public class MenuItem : Command
    {
      private PostEffectsPage m_page;
      private uint m_idCmd;
      
      public MenuItem(PostEffectsPage page, uint idCmd)
      {
        m_idCmd = idCmd;
        m_page = page;
      }

      protected override void OnExecuted(EventArgs e)
      {
        base.OnExecuted(e);
        m_page.ExecuteCommand(m_idCmd);
      }
    }

    void OnMouseUp(object sender, MouseEventArgs e)
    {
      if (Eto.Forms.MouseButtons.Alternate == e.Buttons)
      {
        RenderingPostEffects peps = m_panel.ViewModel.PostEffectsReader;
        if (null == peps)
          return;

        // With no selected effect, no menu is shown at all.
        if (Guid.Empty == peps.Selection)
          return;

        RenderingPostEffectsCommandArray cmds = peps.GetCommands();
        int cmds_count = cmds.Count();
        if (cmds_count <= 0)
          return;

        ContextMenu context_menu = new ContextMenu();
        for (int i = 0; i < cmds_count; i++)
        {
          RenderingPostEffectCommand cmd = cmds.At(i);
          Image menu_item_image = null;
          if (RenderingPostEffectCommand.States.Down == cmd.GetState)
            menu_item_image = Icon.FromResource("RDK.Resources.check.ico");

          var menu_item = new MenuItem(this, cmd.Id);
          menu_item.MenuText = cmd.MenuString();
          menu_item.Enabled = cmd.Enabled;
          menu_item.Image = menu_item_image;
          menu_item.ToolTip = cmd.ToolTipString();
          // Each item is inserted at index 0, so the menu lists commands in reverse order.
          // Example: for commands A (separator after) and B, the list goes [A], then [sep, A],
          // then [B, sep, A]. The separator still sits between them.
          context_menu.Items.Add(menu_item, 0);

          if (cmd.MenuSeparatorAfter)
            context_menu.Items.AddSeparator(0);
        }

        ContextMenu = context_menu;
        ContextMenu.Show(this);
      }
    }

    void OnMouseDoubleClick(object sender, MouseEventArgs e)
    {
      var item = m_peps.SelectedItem as NamedItemElement;

      if (item == null)
        return;

      Guid guidMouse = (Guid)item.Tag;

      RenderingPostEffects peps = m_panel.ViewModel.PostEffectsWriter;
      if (peps != null)
      {
        // Handlers are unhooked so that changing the selection here does not also run
        // OnPepRowSelectionChanged and commit a second time.
        UnRegisterControlEvents();

        // If our selection is changing, commit the change.
        if (peps.Selection != guidMouse)
        {
          peps.Selection = guidMouse;
          m_panel.ViewModel.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
        }
        else
          m_panel.ViewModel.Discard(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);

        RegisterControlEvents();
      }

      // Double click row here
      RenderingPostEffects peps_rdr = m_panel.ViewModel.PostEffectsReader;
      if (peps_rdr == null)
        return;

      // The default command runs only if the double-clicked effect still exists in the reader's
      // list.
      var it = peps_rdr.Iterator();
      for (RenderingPostEffect pep = it.First(); pep != null; pep = it.Next())
      {
        if (pep.Id == guidMouse)
        {
          ExecuteCommand(peps_rdr.DefaultCmd.Id);
          break;
        }
      }
      it.DeleteThis();
    }
  }
}

#pragma warning restore 1591
