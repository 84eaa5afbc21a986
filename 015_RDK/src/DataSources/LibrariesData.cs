using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace RDK.DataSources
{
  /// <summary>
  /// The libraries data source the host's libraries back end gives the libraries, block content and file explorer
  /// panels' view models: the folder shown (with the folders visited before and after it), the selected files, the
  /// search text and kind filter that decide which files show, the search history, and the thumbnail size and view
  /// mode. Its file objects report a file that the search or filter leaves out as hidden.
  /// </summary>
  internal class LibrariesData
  {
    public class ViewType
    {
    }

    [Flags]
    public enum KindFilterFlags
    {
      NoFilter = 0,
      Material = 1,
      Environment = 2,
      Texture = 4,
      Model = 8,
    }

    // The file extensions of each kind the filter picks.
    static readonly (KindFilterFlags Kind, string Extension)[] KindExtensions =
    {
      (KindFilterFlags.Material, ".rmtl"), (KindFilterFlags.Environment, ".renv"), (KindFilterFlags.Texture, ".rtex"), (KindFilterFlags.Model, ".3dm"),
    };

    // Thumbnails are square: 50 pixels at 0 percent, 250 at 100.
    const int MinThumbSize = 50, MaxThumbSize = 250, MaxSearchHistory = 10;

    readonly List<string> m_history = new List<string>();
    int m_history_index = -1;
    readonly List<string> m_selection = new List<string>();
    readonly List<string> m_search_history = new List<string>();
    readonly Rhino.UI.FileRename m_rename = new Rhino.UI.FileRename();
    string m_search_text = "";
    bool m_whole_word, m_regular_expressions;
    KindFilterFlags m_kind_filter = KindFilterFlags.NoFilter;
    int m_size_percentage;
    uint m_view_mode;

    public void SetViewMode(uint mode) => m_view_mode = mode;

    public uint GetViewMode() => m_view_mode;

    /// <summary>Puts the search text at the top of the search history (once; the oldest drop off).</summary>
    public void UpdateSearchHistory()
    {
      if (string.IsNullOrWhiteSpace(m_search_text))
        return;
      m_search_history.Remove(m_search_text);
      m_search_history.Insert(0, m_search_text);
      if (m_search_history.Count > MaxSearchHistory)
        m_search_history.RemoveAt(MaxSearchHistory);
    }

    public bool IsRegularExpressionBad() => m_regular_expressions && SearchExpression() == null;

    public bool SetSizePercentage(int percent)
    {
      if (percent < 0 || percent > 100)
        return false;
      m_size_percentage = percent;
      return true;
    }

    public int GetSizePercentage() => m_size_percentage;

    public System.Drawing.Size GetPixelSize() => new System.Drawing.Size(GetSize(), GetSize());

    public void ClearSearchHistory() => m_search_history.Clear();

    public void GetSearchHistory(out List<string> history) { history = new List<string>(m_search_history); }

    public void SetKindFilterFlags(RDK.DataSources.LibrariesData.KindFilterFlags value) => m_kind_filter = value;

    public RDK.DataSources.LibrariesData.KindFilterFlags GetKindFilterFlags() => m_kind_filter;

    public void SetUseRegularExpressions(bool value) => m_regular_expressions = value;

    public bool UseRegularExpressions() => m_regular_expressions;

    public void SetUseWholeWord(bool value) => m_whole_word = value;

    public bool UseWholeWord() => m_whole_word;

    public void SetSearchText(string value) => m_search_text = value ?? "";

    public string SearchText() => m_search_text;

    public bool GoForwards()
    {
      if (!CanGoForwards())
        return false;
      m_history_index++;
      return true;
    }

    public bool GoBackwards()
    {
      if (!CanGoBackwards())
        return false;
      m_history_index--;
      return true;
    }

    public bool CanGoForwards() => m_history_index < m_history.Count - 1;

    public bool CanGoBackwards() => m_history_index > 0;

    /// <summary>The edge of a thumbnail in pixels, from the size percentage.</summary>
    public int GetSize() => MinThumbSize + (MaxThumbSize - MinThumbSize) * m_size_percentage / 100;

    /// <summary>The file or folder at the path; null when there is none.</summary>
    public FileObject NewFileObject(string path) => File.Exists(path) || Directory.Exists(path) ? new FileObject(path, Shows) : null;

    public UserInterfaceCommandArray GetCommands(bool bMenuCheckSel) => new UserInterfaceCommandArray();

    public Rhino.UI.FileRename GetRename() => m_rename;

    public void GetSelection(ref Rhino.UI.FileNameCollection collection)
    {
      foreach (var path in m_selection)
        collection.Add(path);
    }

    /// <summary>Makes the folder the one shown; the folders shown after the current one are forgotten.</summary>
    public void SetCurrentFolder(string path)
    {
      if (string.IsNullOrEmpty(path) || path == CurrentFolder())
        return;
      m_history.RemoveRange(m_history_index + 1, m_history.Count - m_history_index - 1);
      m_history.Add(path);
      m_history_index = m_history.Count - 1;
    }

    public void SetSelection(Rhino.UI.FileNameCollection collection)
    {
      m_selection.Clear();
      m_selection.AddRange(collection);
    }

    public string CurrentFolder() => m_history_index >= 0 ? m_history[m_history_index] : "";

    /// <summary>Whether a file shows: its kind passes the filter and its name matches the search text.</summary>
    bool Shows(string path)
    {
      var extension = Path.GetExtension(path).ToLowerInvariant();
      if (m_kind_filter != KindFilterFlags.NoFilter && !KindExtensions.Any(k => (m_kind_filter & k.Kind) != 0 && k.Extension == extension))
        return false;
      if (string.IsNullOrEmpty(m_search_text))
        return true;
      var expression = SearchExpression();
      return expression == null || expression.IsMatch(Path.GetFileNameWithoutExtension(path));
    }

    /// <summary>The search text as an expression (a regular expression, or the text itself; a whole word where asked),
    /// ignoring case; null for a regular expression that does not parse.</summary>
    Regex SearchExpression()
    {
      var pattern = m_regular_expressions ? m_search_text : Regex.Escape(m_search_text);
      if (m_whole_word)
        pattern = @"\b(" + pattern + @")\b";
      try
      {
        return new Regex(pattern, RegexOptions.IgnoreCase);
      }
      catch (ArgumentException)
      {
        return null;
      }
    }
  }
}
