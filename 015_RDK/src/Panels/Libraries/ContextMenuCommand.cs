/*
 * Menu command labelled with a file's name. Running it sets the view model's current folder to
 * that file's full path, so picking the entry navigates there.
 */
using System;
using Eto.Forms;

namespace RDK.Panels.Libraries
{
  internal class ContextMenuCommand : Command
  {
    private readonly FileData m_file_data;
    private readonly LibrariesViewModel m_view_model;

    public ContextMenuCommand(LibrariesViewModel view_model,FileData data)
    {
      m_file_data = data;
      m_view_model = view_model;
      MenuText = m_file_data.Name;
    }


    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      m_view_model.CurrentFolder = m_file_data.FullPath;
    }
  }
}
