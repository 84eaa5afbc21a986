/*
 * A menu command labelled with a file entry's name that, when run, makes that entry's full path
 * the view model's current folder.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.Panels.LibrariesDlg;
using System;

namespace RDK.Panels.LibsFileExp
{
  class ContextMenuCommand : Command
  {
    readonly FileData m_file_data;
    readonly LibrariesViewModelOld m_view_model;

    public ContextMenuCommand(LibrariesViewModelOld view_model, FileData data)
    {
      m_file_data = data;
      m_view_model = view_model;

      MenuText = m_file_data.Name;
    }

    protected override void OnExecuted(EventArgs e)
    {
      // Base handler runs first, so Executed subscribers fire before the folder changes.
      base.OnExecuted(e);

      //Set the data on the view model
      m_view_model.SetCurrentFolder(m_file_data.FullPath);
    }
  }
}
