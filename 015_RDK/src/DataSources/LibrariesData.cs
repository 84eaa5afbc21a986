using System;
using System.Collections.Generic;
using System.IO;

namespace RDK.DataSources
{
  internal class LibrariesData
  {
    public class ViewType
    {
    }
    public enum KindFilterFlags
    {
      Texture,
      Environment,
      Material,
      NoFilter,
      Model,
    }

    public void SetViewMode(uint mode) { }

    public uint GetViewMode() => default;

    public void UpdateSearchHistory() { }

    public bool IsRegularExpressionBad() => default;

    public bool SetSizePercentage(int percent) => default;

    public int GetSizePercentage() => default;

    public System.Drawing.Size GetPixelSize() => default;

    public void ClearSearchHistory() { }

    public void GetSearchHistory(out List<string> history) { history = default; }

    public void SetKindFilterFlags(RDK.DataSources.LibrariesData.KindFilterFlags value) { }

    public RDK.DataSources.LibrariesData.KindFilterFlags GetKindFilterFlags() => default;

    public void SetUseRegularExpressions(bool value) { }

    public bool UseRegularExpressions() => default;

    public void SetUseWholeWord(bool value) { }

    public bool UseWholeWord() => default;

    public void SetSearchText(string value) { }

    public string SearchText() => default;

    public bool GoForwards() => default;

    public bool GoBackwards() => default;

    public bool CanGoForwards() => default;

    public bool CanGoBackwards() => default;

    public int GetSize() => default;

    /// <summary>The file or folder at the path; null when there is none.</summary>
    public FileObject NewFileObject(string path) => File.Exists(path) || Directory.Exists(path) ? new FileObject(path) : null;

    public UserInterfaceCommandArray GetCommands(bool bMenuCheckSel) => new UserInterfaceCommandArray();

    public Rhino.UI.FileRename GetRename() => default;

    public void GetSelection(ref Rhino.UI.FileNameCollection collection) { }

    public void SetCurrentFolder(string path) { }

    public void SetSelection(Rhino.UI.FileNameCollection arg0) { }

    public string CurrentFolder() => default;
  }
}
