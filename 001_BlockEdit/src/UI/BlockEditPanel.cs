/*
 * Holds the block-edit controls: Add, Remove, Set Base Point, a tree of edit items, and OK or
 * Apply plus Help. They sit either inside a BlockEditForm or in a Rhino panel that is registered
 * on first use. Panels are kept in a static dictionary by document runtime serial number, and
 * static handlers for active-document changes and panel closing look them up there. While watchers
 * are enabled, command begin and end, Rhino idle and, off Windows, a UITimer re-evaluate whether
 * the controls are enabled. Tree selection drives the editor's collection through SetEditItem.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.UI;
using Rhino.Input;
using Rhino.Input.Custom;
using Eto.Forms;
using Eto.Drawing;

namespace BlockEdit.UI
{
  /// <summary>
  /// The type's Guid identifies this panel to Panels.FloatPanel and is matched in OnPanelClosed.
  /// </summary>
  [Guid("60eae2f6-30a1-4ee9-bfff-81d4f2dd25d4")]
  public class BlockEditPanel : Panel, Rhino.UI.IHelp
  {
    uint m_doc_serial_number;
    BlockEditForm m_form;
    /// <summary>
    /// Document runtime serial number to panel; Construct overwrites any earlier panel for the same
    /// document.
    /// </summary>
    readonly static Dictionary<uint, BlockEditPanel> g_panels = new Dictionary<uint, BlockEditPanel>();
    /// <summary>
    /// Static handlers subscribed once for all panels; a non-null value means the subscription
    /// already exists.
    /// </summary>
    private static EventHandler<DocumentEventArgs> g_active_document_changed;
    private static EventHandler<PanelEventArgs> g_panel_closed;
    /// <summary>
    /// True until the panel type has been registered with Rhino by ShowAsPanel.
    /// </summary>
    private static bool g_register_panel = true;
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      // Only form-hosted panels drop their dictionary entry here; docked panels are removed in
      // OnPanelClosed.
      if (m_form != null)
      {
        if (g_panels.ContainsKey(m_doc_serial_number))
          g_panels.Remove(m_doc_serial_number);
      }
    }
    /// <summary>
    /// Builds a docked panel with no form; it starts disabled without an editor, hooks
    /// Panels.Closed once for all panels, then computes its enabled state.
    /// </summary>
    public BlockEditPanel(uint runtimeSerialNumber)
    {
      Construct(runtimeSerialNumber, null);

      // Disable all controls while we wait for the document loaded event
      var editor = Editor.TryGet(m_doc_serial_number);
      Enabled = editor != null;

      if (g_panel_closed == null)
        Panels.Closed += g_panel_closed = OnPanelClosed;

      UpdateInCommandState(runtimeSerialNumber);
    }
    internal BlockEditPanel(uint documentSerialNumber, BlockEditForm form)
    {
      Construct(documentSerialNumber, form);
    }

    private void Construct(uint documentSerialNumber, BlockEditForm form)
    {
      m_doc_serial_number = documentSerialNumber;
      m_form = form;
      g_panels[m_doc_serial_number] = this;

      InitializeComponent();

      if (Editor.TryGet(m_doc_serial_number) != null)
        EnableCommandEventWatchers();
      
      // The active-document handler is shared and hooked on the first construction only.
      if (g_active_document_changed != null)
        return;
      g_active_document_changed = ActiveDocumentChanged;
      RhinoDoc.ActiveDocumentChanged += g_active_document_changed;
    }
    static BlockEditPanel TryGet(uint documentSerialNumber)
    {
      BlockEditPanel panel;
      g_panels.TryGetValue(documentSerialNumber, out panel);
      return panel;
    }

    static void ActiveDocumentChanged(object sender, DocumentEventArgs e)
    {
      // A null document maps to serial 0, which no panel is expected to use, so nothing is
      // refreshed.
      uint sn = e.Document == null ? 0 : e.Document.RuntimeSerialNumber;
      BlockEditPanel panel;
      if (!(g_panels.TryGetValue(sn, out panel) && panel != null))
        return;
      panel.UpdateInCommandState(sn);
    }

    internal static void ShowAsPanel(RhinoDoc doc)
    {
      // Registration happens once per session; later calls only float the panel.
      if (g_register_panel)
      {
        Panels.RegisterPanel(BlockEditPlugIn.Instance, typeof(BlockEditPanel), Localization.LocalizeString("Block Edit", 47), null);
        g_register_panel = false;
      }
      Panels.FloatPanel(typeof(BlockEditPanel).GUID, Panels.FloatPanelMode.Show);

      //required on OSX
      var panel = TryGet(doc.RuntimeSerialNumber);
      // After floating, the panel for this document is bound to its editor's collection so the
      // tree shows the current edit items.
      if (panel != null)
        panel.AttchToTree(panel.CurrentEditor);

    }

    internal static void ClosePanel()
    {
      Panels.ClosePanel(typeof(BlockEditPanel));
    }

    static void OnPanelClosed(object sender, PanelEventArgs e)
    {
      // Ignores other panels and closures that carry no document serial number.
      if (e.PanelId != typeof(BlockEditPanel).GUID)
        return;
      if (e.DocumentSerialNumber == 0)
        return;
      BlockEditPanel panel;
      if (!(g_panels.TryGetValue(e.DocumentSerialNumber, out panel) && panel != null))
        return;
      panel.PanelClosed();
      g_panels.Remove(e.DocumentSerialNumber);
      if (!Rhino.Commands.Command.InCommand())
        RhinoApp.SetCommandPrompt("");
    }

    /// <summary>
    /// Form-hosted panels return at once because their form makes these calls. A docked panel stops
    /// its watchers and sends the editor the same closing and closed calls a form would, passing
    /// whether OK was used. It then detaches the tree and disables the controls.
    /// </summary>
    internal void PanelClosed()
    {
      if (m_form != null)
        return;

      DisableCommandEventWatchers();

      var editor = Editor.TryGet(m_doc_serial_number);
      if (editor == null)
        return;

      editor.BlockEditFormClosing(OkButtonClosed);
      editor.BlockEditFormClosed(OkButtonClosed);
      // The docked panel stays open after Apply: the next edit in it starts as not applied.
      m_ok_button_closed = false;

      AttchToTree(null);
      EnableControls(false);
    }

    /// <summary>
    /// Example: a panel for document 5 while document 7 is active returns false without a message;
    /// with document 5 active and any command running, it prints the cancel message and returns
    /// false.
    /// </summary>
    public bool OkayToDoButton()
    {
      if ((RhinoDoc.ActiveDoc == null ? 0 : RhinoDoc.ActiveDoc.RuntimeSerialNumber) != m_doc_serial_number)
        return false;
      if (!Rhino.Commands.Command.InCommand())
        return true;
      Editor.DisplayMessage(Localization.LocalizeString("You must cancel currently running command first.\n", this, 48));
      return false;
    }
    Editor CurrentEditor
    {
      get { return Editor.TryGet(m_doc_serial_number); }
    }
    /// <summary>
    /// Guarded by m_command_event_watchers_enabled so handlers are never added twice, and
    /// DisableCommandEventWatchers never removes handlers that were not added.
    /// </summary>
    public void EnableCommandEventWatchers()
    {
      if (m_command_event_watchers_enabled)
        return;
      m_command_event_watchers_enabled = true;
      Rhino.Commands.Command.BeginCommand += CommandBeginCommand;
      Rhino.Commands.Command.EndCommand += CommandEndCommand;
      RhinoApp.Idle += RhinoAppIdle;
      StartMacIdleTimer();
    }
    public void DisableCommandEventWatchers()
    {
      if (!m_command_event_watchers_enabled)
        return;
      m_command_event_watchers_enabled = false;
      Rhino.Commands.Command.BeginCommand -= CommandBeginCommand;
      Rhino.Commands.Command.EndCommand -= CommandEndCommand;
      RhinoApp.Idle -= RhinoAppIdle;
      StopMacIdleTimer();
    }
    
    void RhinoAppIdle(object sender, EventArgs e)
    {
      // Passing 0 makes UpdateInCommandState use the active document.
      UpdateInCommandState(0);
    }

    private bool m_command_event_watchers_enabled;
    private UITimer m_timer;

    /// <summary>
    /// Off Windows a repeating UITimer also refreshes the state; it is created once and torn down
    /// by StopMacIdleTimer.
    /// </summary>
    void StartMacIdleTimer()
    {
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
        return;
      if (m_timer != null)
        return;
      m_timer = new UITimer { Interval = 1000.0 };
      m_timer.Elapsed += (sender, e) =>
      {
        UpdateInCommandState(0);
      };
      m_timer.Start();
    }

    void StopMacIdleTimer()
    {
      if (m_timer == null)
        return;
      m_timer.Stop();
      m_timer.Dispose();
      m_timer = null;
    }

    void CommandBeginCommand(object sender, CommandEventArgs e)
    {
      UpdateInCommandState(e.DocumentRuntimeSerialNumber);
    }

    void CommandEndCommand(object sender, CommandEventArgs e)
    {
      // Enables only if the ending command belongs to this document, an edit is running and fewer
      // than two commands remain on the stack; a null stack counts as empty.
      bool enable = false;
      bool editing = IsEditing();
      if (e.DocumentRuntimeSerialNumber == m_doc_serial_number && editing)
      {
        Guid[] command_stack = Rhino.Commands.Command.GetCommandStack();
        enable = null == command_stack || command_stack.Length < 2;
      }
      EnableControls(enable);
    }

    /// <summary>
    /// Example: with this panel's document active and an edit running, a stack of [BlockEdit] or an
    /// empty stack enables the controls, while [BlockEdit, Move] disables them.
    /// </summary>
    void UpdateInCommandState(uint documentSerialNumber)
    {
      // Make sure BlockEdit controls are enabled & disabled correctly

      if (documentSerialNumber < 1)
      {
        var doc = RhinoDoc.ActiveDoc;
        documentSerialNumber = doc == null ? 0 : doc.RuntimeSerialNumber;
      }
      bool enable = false;
      if (documentSerialNumber == m_doc_serial_number && IsEditing())
        enable = !InCommandOtherThanBlockEdit();
      EnableControls(enable);
    }

    bool IsEditing()
    {
      var editor = Editor.TryGet(m_doc_serial_number);
      return editor != null && editor.InPlaceEditIsRunning;
    }

    static bool InCommandOtherThanBlockEdit()
    {
      Guid[] command_stack = Rhino.Commands.Command.GetCommandStack();
      // Only the top of the stack is compared, so BlockEdit on top counts as not being in another
      // command.
      return null != command_stack && command_stack.Length > 0 && command_stack[command_stack.Length-1] != typeof(Commands.BlockEditCommand).GUID;
    }

    void EnableControls(bool enable)
    {
      // The panel, each button or tree that exists (HelpButton is null off Windows) and the
      // hosting form are switched together.
      Enabled = enable;
      foreach (var ctrl in new Control[]{AddButton, RemoveButton, BasePoint, Tree, OkButton, HelpButton})
      {
        if (ctrl != null)
          ctrl.Enabled = enable;
      }
      if (m_form != null)
        m_form.Enabled = enable;
    }

    /// <summary>
    /// Set while TreeSelectionChanged runs, so selection changes it causes itself are ignored.
    /// </summary>
    bool m_suspend_tree_selection_changed;

    void TreeSelectionChanged(object sender, EventArgs e)
    {
      if (m_suspend_tree_selection_changed)
        return;
      var editor = CurrentEditor;
      if (editor == null)
        return;
      if (!editor.InPlaceEditIsRunning)
        return;
      m_suspend_tree_selection_changed = true;
      var item = Tree.SelectedItem as EditItem;
      if (item == null)
        SelectNothing(editor);
      else
      {
        Guid next_layout_id;
        // A changed nested list or a deleted item re-selects the item the collection returns in
        // next_layout_id. A change from linked to embedded clears the edit item and then sets the
        // same item again.
        var return_code = editor.Collection.SetEditItem(item.Id, false, true, this, out next_layout_id);
        switch (return_code)
        {
          case EditItemCollection.SetEditItemReturnCode.ChangedPrviousNestedListUpdated:
          case EditItemCollection.SetEditItemReturnCode.SelectedItemWasDeleted:
            SelectItem(editor, next_layout_id);
            break;
          case EditItemCollection.SetEditItemReturnCode.ChangedFromLinkedToEmbedded:
            editor.Collection.SetEditItem(Guid.Empty, true, false, this, out next_layout_id);
            editor.Collection.SetEditItem(item.Id, false, true, this, out next_layout_id);
            break;
        }
        if (editor.Doc != null)
          editor.Doc.Views.Redraw();
      }
      m_suspend_tree_selection_changed = false;
    }

    /// <summary>
    /// Clears the edit item, then calls Edit on a new EditItem built from only the document serial
    /// and redraws if it reports true; it also clears the reentry guard itself.
    /// </summary>
    void SelectNothing(Editor editor)
    {
      Guid next_layout_id;
      editor.Collection.SetEditItem(Guid.Empty, false, false, this, out next_layout_id);
      var base_node =  new EditItem(editor.DocSerialNumber);
      bool changed = false;
      if (base_node.Edit(ref changed) && editor.Doc != null)
        editor.Doc.Views.Redraw();
      m_suspend_tree_selection_changed = false;
    }

    void SelectItem(Editor editor, Guid id)
    {
      // Ids not found in the collection fall back to selecting nothing.
      var item = editor.Collection.ItemFromUuid(id);
      if (item == null)
      {
        SelectNothing(editor);
        return;
      }

      Guid next_layout_id;
      editor.Collection.SetEditItem(id, false, true, this, out next_layout_id);
    }

    void OnOkButtonClicked(object sender, EventArgs e)
    {
      // The order matters: the form is hidden, the edit is applied, the OK flag is set, then the
      // panel or form is closed, and the closing calls read that flag.
      if (!OkayToDoButton())
        return;
      if (m_form != null)
        m_form.Visible = false;

      var editor = CurrentEditor;
      if (editor != null)
        editor.ApplyInPlaceEditItemChanges(false);

      m_ok_button_closed = true;
      if (m_form == null)
        PanelClosed();
      else
        m_form.Close();
      if (editor != null && editor.Doc != null)
        editor.Doc.Views.Redraw();
    }

    /// <summary>
    /// Set only by the OK button and reset in PanelClosed once a docked panel has passed it on.
    /// </summary>
    private bool m_ok_button_closed;
    public bool OkButtonClosed
    {
      get { return m_ok_button_closed; }
    }
    /// <summary>
    /// Stacks the Add, Remove and Set Base Point buttons, the tree (the only row with ScaleHeight)
    /// and the OK/Help row; OSX uses zero row spacing.
    /// </summary>
    void InitializeComponent()
    {
      bool running_on_osx = Rhino.Runtime.HostUtils.RunningOnOSX;

      MinimumSize = new Size(200, 340);

      CreaetEditButtons();
      CreaetTree();
      CreateStandardButtons();

      var layout = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(0, running_on_osx ? 0 : 5)
      };
      
      layout.Rows.Add(new TableRow(AddButton));
      layout.Rows.Add(new TableRow(RemoveButton));
      layout.Rows.Add(new TableRow(BasePoint));
      layout.Rows.Add(new TableRow(Tree){ScaleHeight = true});
      layout.Rows.Add(OkHelpLayout);

      MainLayout = layout;
      Content = MainLayout;

      Tree.Focus();
    }

    /// <summary>
    /// Each button runs its editor command and does nothing while no editor exists for the
    /// document.
    /// </summary>
    void CreaetEditButtons()
    {
      AddButton = new Button
      {
        Text = Localization.LocalizeString("Add Object...", 49)
      };
      AddButton.Click += (sender, args) =>
      {
        if (CurrentEditor != null)
          CurrentEditor.RunCommand(CommandToRun.AddObject);
      };

      RemoveButton = new Button
      {
        Text = Localization.LocalizeString("Remove Object...", 50)
      };
      RemoveButton.Click += (sender, args) =>
      {
        var editor = CurrentEditor;
        if (editor != null)
          editor.RunCommand(CommandToRun.RemoveObject);
      };

      BasePoint = new Button
      {
        Text = Localization.LocalizeString("Set Base Point...", 51)
      };
      BasePoint.Click += (sender, args) =>
      {
        var editor = CurrentEditor;
        if (editor != null)
          editor.RunCommand(CommandToRun.BasePoint);
      };
    }
    /// <summary>
    /// One editable column shows each EditItem's Text and Image; the tree is bound to the current
    /// editor, if any.
    /// </summary>
    void CreaetTree()
    {
      var editor = CurrentEditor;
      Tree = new TreeGridView { ShowHeader = false };
      var c = Tree.Columns;
      c.Add(new GridColumn
      {
        Editable = true,
        DataCell = new ImageTextCell
        {
          TextBinding = Binding.Property<EditItem, string>(m => m.Text),
          ImageBinding = Binding.Property<EditItem, Image>(m => m.Image)
        }
      });

      Tree.SelectionChanged += TreeSelectionChanged;
      AttchToTree(editor);
    }
    /// <summary>
    /// A null editor detaches the tree, clearing its DataStore and selection. With an editor, it
    /// enables the watchers, binds the collection and selects its root both in the collection and
    /// in the tree.
    /// </summary>
    void AttchToTree(Editor editor)
    {
      if (editor != null)
        EnableCommandEventWatchers();
      Tree.DataStore = editor == null ? null : editor.Collection;
      if (editor != null)
        SelectItem(editor, editor.Collection.RootItem.Id);
      Tree.SelectedItem = editor == null ? null : editor.Collection.RootItem;
    }
    /// <summary>
    /// OK reads "OK" on Windows and "Apply" elsewhere, and Help exists only on Windows; the button
    /// row starts with an empty cell and leaves Help out on OSX.
    /// </summary>
    void CreateStandardButtons()
    {
      OkButton = new Button
      {
        Text = Rhino.Runtime.HostUtils.RunningOnWindows ? Localization.LocalizeString("OK", 52) : Localization.LocalizeString("Apply", 53)
      };
      OkButton.Click += OnOkButtonClicked;

      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        HelpButton = new Button
        {
          Text = Localization.LocalizeString("Help", 54)
        };
        HelpButton.Click += (sender, e) => Commands.BlockEditCommand.DoHelp();
      }

      OkHelpLayout = new TableRow(new TableCell
      {
        Control = new TableLayout
        {
          Padding = 0,
          Spacing = new Size(Rhino.Runtime.HostUtils.RunningOnOSX ? 0 : 5, 0),
          Rows =
          {
            Rhino.Runtime.HostUtils.RunningOnOSX ?
            new TableRow(null, OkButton) :
            new TableRow(null, OkButton, HelpButton)
          }
        }
      });
    }

    #region controls
    Button AddButton { get; set; }
    Button RemoveButton { get; set; }
    Button BasePoint { get; set; }
    public TreeGridView Tree { get; private set; }
    Button OkButton { get; set; }
    Button HelpButton { get; set; }
    TableLayout MainLayout { get; set; }
    TableRow OkHelpLayout { get; set; }
    #endregion

    #region helpers
    /// <summary>
    /// Relative help page path reported through IHelp.
    /// </summary>
    public string HelpUrl
    {
      get
      {
        return "commands/boxedit.htm";
      }
    }
    #endregion
  }
}
