/*
 * Makes one entry of a child slot's add-content menu from a render UI command and runs that
 * command when the entry is picked. The constructor reads the text, enabled state and icon from
 * the command and keeps only its id. On execution the command is found again by that id in a task
 * collection rebuilt for the slot's first parent and child slot, and is run. The slot is then
 * switched on for every parent.
 */
using Rhino.Render.UICommands;
using Rhino.UI;
using System;
using System.Collections.Generic;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using RDK.DataSources;
using RDK.Utilities;
using Rhino.Render;

namespace RDK.Controls
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// A menu used by the SubnodeControl add new content button when clicked.
  /// </summary>
  internal class ContextMenuCommandAddButton : Command
  {
    /// <summary>
    /// Only this id of the command is kept, so OnExecuted must look the command up again by it.
    /// </summary>
    private Guid m_task_uuid = Guid.Empty;
    private RenderContentKind m_kind;
    private bool m_bOnItem = true;
    private SubNodeCtrl m_snc = null;
    private System.Drawing.Bitmap m_ImgOut = null;
    private System.Drawing.Bitmap m_ImgIn = null;
    private bool m_bIsSeparator = false;

    public bool IsSeparator { get { return m_bIsSeparator; } }

    /// <summary>
    /// Only this constructor makes a separator, and a separator has no command behind it.
    /// </summary>
    public ContextMenuCommandAddButton() : base() { m_bIsSeparator = true; }

    public ContextMenuCommandAddButton(UICommand task, UICommandOrigin origin, RenderContentKind kind, bool bOnItem, SubNodeCtrl snc, bool bAddButton)
        : base()
    {
      m_task_uuid = task.Id();
      m_kind = kind;
      m_bOnItem = bOnItem;
      m_snc = snc;

      MenuText = task.MenuString(origin, m_kind);

      using (var update = new Rhino.Render.UICommands.UICommandUpdate(origin))
      {
        task.Update(update);
        this.Enabled = update.IsEnabled();
        bool bChecked = update.IsChecked();
        // Icons are fetched only for enabled entries. Unchecked entries show the in icon and
        // checked ones the out icon, and a null icon leaves no image.
        if (this.Enabled)
        {
          m_ImgIn = task.IconIn(m_kind, 32, 32);
          m_ImgOut = task.IconOut(m_kind, 32, 32);

          if (bChecked == false)
          {
            if (m_ImgIn != null)
            {
              base.Image = m_ImgIn.ToEto();
            }
          }
          else
          {
            if (m_ImgOut != null)
            {
              base.Image = m_ImgOut.ToEto();
            }
          }       
        }
      }
    }

    /// <summary>
    /// Adds a child to the selected child slot on the selected parent.
    /// </summary>
    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);

      var firstParent = m_snc.ViewModel.FirstParent;

      if (firstParent == null)
        return;

      Rhino.Render.RenderContentCollection parentRCC = m_snc.ViewModel.ParentRenderContentCollection;
      var parentList = new List<Guid>();
      foreach (RenderContent rc in parentRCC)
        parentList.Add(rc.Id);

      using (var factory = m_snc.GetTaskOriginFactory())
        using (var tasks = new MenuTaskCollection())
          using (var origin = factory.SubNodeNewButtonTaskOrigin(RdkUtilities.GetKindFromContent(firstParent.TopLevelParent), firstParent.CppPointer, m_snc.ViewModel.ChildSlotName))
          {
            // If no task in the rebuilt collection matches the stored id, nothing is executed.
            tasks.Build(origin, m_bOnItem);
            using (var settings = tasks.Find(m_task_uuid))
            {
              // Add the content to the specified child slot of the parent
              if (settings != null) 
                settings.UserExecute(origin);

              // Switches the slot on for each parent, then raises a change event with the same
              // parent list and syncs the check box.
              m_snc.ViewModel.TurnChildSlotOn_NoUndo(true, parentList);
              ChildSlotEventArgs csEA = new ChildSlotEventArgs();
              csEA.Parents = parentList;
              csEA.On = true;
              m_snc.FlagPropertyChanged(csEA);
              m_snc.SetCheckBoxValue();
            }
          }
    }
  }
}
