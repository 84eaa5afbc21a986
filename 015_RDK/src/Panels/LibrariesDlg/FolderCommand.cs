/*
 * Menu command that displays a folder's name and, when run, makes the view model navigate to the
 * stored full path.
 */
using System;
using Eto.Forms;

namespace RDK.Panels.LibrariesDlg
{
  class FolderCommand : Command
  {
    readonly string m_path;
    readonly LibrariesViewModelOld m_view_model;
    public FolderCommand (string full_path, string display_name, LibrariesViewModelOld view_model)
    {
      m_view_model = view_model;
      m_path = full_path;
      MenuText = display_name;
    }
    protected override void OnExecuted (EventArgs e)
    {
      m_view_model.SetCurrentFolder (m_path);
    }
  }
}
