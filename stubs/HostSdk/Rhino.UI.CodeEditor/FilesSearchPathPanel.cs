// Stand-in for the host SDK's search path page: a panel (drawing nothing) over a list of folders, handing
// a changed list to its callback.
using System;
using System.Collections.Generic;

namespace Rhino.UI.CodeEditor
{
  public class FilesSearchPathPanel : Eto.Forms.Panel
  {
    public FilesSearchPathPanel(IList<string> searchPaths, Action<IList<string>> updateSearchPaths)
    {
      SearchPaths = new List<string>(searchPaths ?? new string[0]);
    }

    public List<string> SearchPaths { get; }
  }
}
