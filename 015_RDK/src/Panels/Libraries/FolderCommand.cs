/*
 * Menu command that, when run, makes its folder both the view model's root and current folder. The
 * display name is used only as the menu text.
 */
using Eto.Forms;
using System;

namespace RDK.Panels.Libraries
{
  class FolderCommand : Command
  {
    readonly string m_FullPath;
    readonly LibrariesViewModel m_ViewModel;

    public FolderCommand(string fullPath, string displayName, LibrariesViewModel viewModel)
    {
      m_ViewModel = viewModel;
      m_FullPath = fullPath;
      MenuText = displayName;
    }

    protected override void OnExecuted(EventArgs e)
    {
      m_ViewModel.RootFolder = m_FullPath;
      m_ViewModel.CurrentFolder = m_FullPath;
    }
  }
}
