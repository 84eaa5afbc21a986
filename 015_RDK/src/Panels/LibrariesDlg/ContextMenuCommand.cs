/*
 * A menu command for one FileData: its menu text is the file's name, and running it asks the view
 * model to make that file's full path the current folder.
 */
using System;
using Eto.Forms;

namespace RDK.Panels.LibrariesDlg
{
  internal class ContextMenuCommand : Command
  {
    private readonly FileData m_file_data;
    private readonly LibrariesViewModel m_view_model;

    public ContextMenuCommand(LibrariesViewModel view_model, FileData data)
    {
      m_file_data = data;
      m_view_model = view_model;
      MenuText = m_file_data.Name;
    }
    
    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      m_view_model.SetCurrentFolder(m_file_data.FullPath);
    }
  }
}
