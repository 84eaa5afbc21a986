/*
 * Finds macros in the toolbar file at index 0 of RuiEnvironment.FileCollection whose scripts match
 * after normalization, lists each matching group, and lets the user keep one macro of a group,
 * deleting the others and pointing their menu and toolbar references at the kept one. OnLoad
 * starts a BackgroundWorker whose DoWork fills the two dictionaries; the completion handler reads
 * the duplicate groups into the list box. Selecting a group builds one user control per macro in
 * the panel, and a control's callback to OnUseThisMacro does the removal, reference rewriting and
 * deletion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using RhinoWindows;

namespace Toolbars.Commands.FindDuplicateMacros
{
  partial class FindDuplicateMacrosForm : Form
  {
    /// <summary>
    /// OFFSET is the pixel margin above the first control and the gap between stacked controls;
    /// SHRINK_WIDTH is taken off the panel's client width to size each control.
    /// </summary>
    const int OFFSET = 2;
    const int SHRINK_WIDTH = 4;

    #region statics

    /// <summary>
    /// Maps the dialog result to a command result: OK gives Success, Cancel gives Cancel, and
    /// anything else or an exception leaves Failure. The close button returns OK and also serves as
    /// the cancel button, so closing with it or with Escape yields Success.
    /// </summary>
    public static Result DoModal(IWin32Window owner)
    {
      Result rc = Result.Failure;
      try
      {
        using (FindDuplicateMacrosForm dialog = new FindDuplicateMacrosForm(RuiEnvironment.FileCollection.File(0)))
        {
          if (null == owner)
            owner = RhinoWinApp.MainWindow;

          DialogResult result = dialog.ShowDialog(owner);
          if (DialogResult.OK == result)
            rc = Result.Success;
          else if (DialogResult.Cancel == result)
            rc = Result.Cancel;
        }
      }
      catch (Exception ex)
      {
        // The exception is reported rather than rethrown, so callers just see Failure.
        HostUtils.ExceptionReport(ex);
      }
      return rc;
    }

    #endregion statics

    #region members

    readonly InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent = new InitializeFormOrUserControlComponent();

    // Dictionary that only contains the first macro of it's kind
    readonly Dictionary<string, Macro> m_macros = new Dictionary<string, Macro>();

    // Dictionary that only contains macros of which the script is already
    // known from within another macro.
    readonly Dictionary<string, List<Macro>> m_duplicate_macros = new Dictionary<string, List<Macro>>();

    /// <summary>
    /// Created in OnLoad and disposed and nulled on completion; it stays null when no scan is
    /// started.
    /// </summary>
    BackgroundWorker m_worker;
    readonly RuiFile m_file;
    #endregion members

    #region construction

    FindDuplicateMacrosForm()
    {
      InitializeComponent();
    }

    /// <summary>
    /// The file may be null, in which case OnLoad starts no scan and the list stays empty.
    /// </summary>
    protected FindDuplicateMacrosForm(RuiFile file)
      : this()
    {
      this.m_file = file;
      m_InitializeFormOrUserControlComponent.AttachToForm(this, ToolbarsPlugIn.ThePlugIn);
    }

    #endregion construction

    #region overrides

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      if (!DesignMode && File != null)
      {
        // Placeholder text that stays until the completion handler clears the list.
        listBox1.Items.Add("Processing macro list");

        m_worker = new BackgroundWorker();
        m_worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
        m_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
        m_worker.RunWorkerAsync();
      }
    }

    /// <summary>
    /// If no script occurred twice, the list is left empty once the placeholder is cleared.
    /// </summary>
    private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      m_worker.Dispose();
      m_worker = null;
      
      listBox1.Items.Clear();
      foreach (var dupes in m_duplicate_macros)
      {
        listBox1.Items.Add(new DuplicateMacroListBoxItem(dupes.Key, dupes.Value));
      }
    }

    /// <summary>
    /// Example: four macros whose keys are K, X, K, K in file order. The first K goes into
    /// m_macros, the second creates the group [first, second], and the third is appended, giving
    /// [first, second, third], while X never reaches m_duplicate_macros.
    /// </summary>
    private void Worker_DoWork(object sender, DoWorkEventArgs e)
    {
      foreach (Macro macro in File.Macros)
      {
        String key = KeyFromScript(macro.Script);

        if (m_macros.ContainsKey(key))
        {
          // Present, present, so now we found a duplicate.
          if (m_duplicate_macros.ContainsKey(key))
          {
            // We already had this one, just add
            m_duplicate_macros[key].Add(macro);
          }
          else
          {
            // First time we found a duplicate of this script, so add the original as well.
            List<Macro> temp = new List<Macro>();
            // Add the original first.
            temp.Add(m_macros[key]);
            // Add the current one.
            temp.Add(macro);
            m_duplicate_macros.Add(key, temp);
          }
        }
        else
        {
          // Add the macro to the dictionary.
          m_macros.Add(key, macro);
        }
      }
    }

    /// <summary>
    /// Builds the comparison key by turning LF into a space, dropping underscores, hyphens,
    /// exclamation marks, CR and apostrophes, then uppercasing. For example "!_Line" and "-line"
    /// both become "LINE", but " Line" keeps its space and does not match.
    /// </summary>
    private string KeyFromScript(string s)
    {
      string key = "";
      s = s.Replace((char)0xA, ' ');
      foreach (char c in s)
      {
        switch(c)
        {
          case '_':
          case '-':
          case '!':
          case (char)0xD:
          case '\'':
            break;
          default:
            key += c.ToString();
            break;
        }
      }
      return key.ToUpper();
    }

    #endregion overrides

    #region control events

    /// <summary>
    /// Rebuilds the panel from scratch on each selection, disposing the old controls first.
    /// </summary>
    private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Delete the existing controls.
      foreach (var control in panelDuplicateMacros.Controls)
      {
        ((Control)control).Dispose();
      }
      panelDuplicateMacros.Controls.Clear(); // Panel.Clear() seems to not properly dispose controls.

      // From the list box item, get's the macros that we need to show,
      // and re-instantiate the panel.
      DuplicateMacroListBoxItem item = listBox1.SelectedItem as DuplicateMacroListBoxItem;
      if (item != null)
      {
        int width = panelDuplicateMacros.ClientRectangle.Width - (SHRINK_WIDTH);
        Point loc = new Point(OFFSET, OFFSET);

        for (int i = 0; i < item.Macros.Count; i++)
        {
          var control = new DuplicateMacroUserControl(new DuplicateMacroItem(item.Macros[i]),
            new EventHandler(OnUseThisMacro));
          // Stacks controls top to bottom; with a control height of 40 the tops are 2, 44, 86.
          loc.Y = OFFSET + (i * (control.Height + OFFSET));
          control.Location = loc;
          control.Width = width;
          control.Visible = true;
          control.BackColor = SystemColors.Control;
          panelDuplicateMacros.Controls.Add(control);
        }

        this.ResizeDuplicateMacroUserControls();
      }
    }

    /// <summary>
    /// Removes every other control in the group whose MacroItem is not marked Keep. It walks
    /// indexes from last to first so that removing index i never skips an unvisited one, and it
    /// moves each control after i up by the removed control's height plus OFFSET to close the gap.
    /// </summary>
    private void OnUseThisMacro(object sender, EventArgs e)
    {
      var control = sender as DuplicateMacroUserControl;
      if (control != null)
      {
        List<Guid> to_be_deleted_macros = new List<Guid>();

        // Suspend drawing while we delete all macros.
        panelDuplicateMacros.SuspendLayout();
        // Delete from the bottom, other controls below it need to be re-located.
        for (int i = panelDuplicateMacros.Controls.Count - 1; i >= 0; i--)
        {
          var other_control = panelDuplicateMacros.Controls[i] as DuplicateMacroUserControl;
          if (other_control != null)
          {
            if (other_control != control
              && !other_control.MacroItem.Keep)
            {
              // Relocate the ones that are below the control we are going to remove

              for (int j = i + 1; j < panelDuplicateMacros.Controls.Count; j++)
              {
                var adjust_control = panelDuplicateMacros.Controls[j] as DuplicateMacroUserControl;
                if (adjust_control != null)
                {
                  adjust_control.Location = new Point(adjust_control.Location.X, 
                    adjust_control.Top - (other_control.Height + OFFSET));
                }
              }

              // Remove the control
              panelDuplicateMacros.Controls.RemoveAt(i);
              to_be_deleted_macros.Add(other_control.Macro.ID);
              other_control.Dispose();
            }
          }
        }
        panelDuplicateMacros.ResumeLayout(true);

        // For each removed macro, MacroReferenceCount collects the menu items and toolbar items
        // that use it; each is replaced through its parent's ModifyItem with a copy pointing at
        // the kept macro before the macro itself is deleted from the file.
        Guid good_macro_id = control.Macro.ID;
        foreach (var id in to_be_deleted_macros)
        {
          // Firstly, let's get all references to the macros that we are deleting...
          var menu_items = new List<MenuItem>();
          var lmb_items = new List<ToolBarItem>();
          var rmb_items = new List<ToolBarItem>();
          control.Macro.File.Macros.MacroReferenceCount(Guid.Empty, id, ref menu_items, ref lmb_items,
            ref rmb_items);

          // Second, relocate those references to the macro we keep.
          for (int i = 0; i < 2; i++)
          {
            // Pass 0 handles items found through the left button and pass 1 those found through
            // the right button.
            var items = (i < 1) ? lmb_items : rmb_items;
            foreach (var toolbar_item in items)
            {
              // Both buttons are checked against the whole deletion list, so a button whose left
              // and right macros are both being removed is fixed in one modification.
              bool relocate_lmb = to_be_deleted_macros.Contains(toolbar_item.LeftMacroId);
              bool relocate_rmb = to_be_deleted_macros.Contains(toolbar_item.RightMacroId);
              if (relocate_lmb || relocate_rmb)
              {
                ToolBarItem adjusted_item = new ToolBarItem(toolbar_item);
                if (relocate_lmb)
                  adjusted_item.LeftMacroId = good_macro_id;
                if (relocate_rmb)
                  adjusted_item.RightMacroId = good_macro_id;
                toolbar_item.ParentItem.ModifyItem(toolbar_item.ID, adjusted_item);
                adjusted_item.Dispose();
              }
            }
          }
          foreach (var menu_item in menu_items)
          {
            if (menu_item.MacroId == id)
            {
              MenuItem adjusted_item = new MenuItem(menu_item);
              adjusted_item.MacroId = good_macro_id;
              menu_item.ParentItem.ModifyItem(menu_item.ID, adjusted_item);
            }
          }

          // Lastly, DELETE!
          control.Macro.File.Macros.DeleteItem(id);
        }

        // Fewer than two controls means this group no longer has duplicates, so its list entry is
        // dropped.
        if (panelDuplicateMacros.Controls.Count < 2)
        {
          // There are no more duplicates. Delete this item from the list.
          if (listBox1.SelectedIndex >= 0)
            listBox1.Items.RemoveAt(listBox1.SelectedIndex);
        }
      }
    }

    private void panelDuplicateMacros_Resize(object sender, EventArgs e)
    {
      ResizeDuplicateMacroUserControls();
    }

    /// <summary>
    /// Called on panel resize and after building the controls; it gives every child the panel's
    /// client width minus SHRINK_WIDTH.
    /// </summary>
    private void ResizeDuplicateMacroUserControls()
    {
      int width = panelDuplicateMacros.ClientRectangle.Width - (SHRINK_WIDTH);

      foreach (var control in panelDuplicateMacros.Controls)
      {
        ((Control)control).Width = width;
      }
    }

    #endregion control events

    #region properties

    /// <summary>
    /// Hidden from designer serialization; returns the file given at construction, which gates the
    /// scan in OnLoad.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public RuiFile File
    {
      get { return this.m_file; }
    }
    #endregion properties
  }
}
