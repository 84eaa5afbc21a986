/*
 * Builds a fixed-size options window with two tabs, for editor settings and file search paths,
 * plus a Close button; changes leave through the forwarded EditorConfigChanged event and the
 * updateSearchPaths callback.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.CodeEditor;

namespace UI
{
  public class OptionsForm : Form
  {
    readonly EditorConfigPanel ecPanel;

    /// <summary>
    /// Access to EditorConfigChanged event
    /// </summary>
    public event EventHandler<EditorConfig> EditorConfigChanged
    {
      // Subscribers attach straight to the panel's event, so the form raises nothing itself.
      add {ecPanel.EditorConfigChanged += value;}
      remove {ecPanel.EditorConfigChanged -= value;}
    }

    /// <summary>
    /// Construct with the default editor scheme, and the search paths for language files.
    /// </summary>
    /// <param name="defaultConfig"></param>
    /// <param name="searchPaths"></param>
    /// <param name="updateSearchPaths"></param>
    public OptionsForm(EditorConfig defaultConfig, IList<string> searchPaths, Action<IList<string>> updateSearchPaths)
    {
      var closeBtn = new Button { Text = LOC.STR("Close")};
      closeBtn.Click += (s, e) => { Close(); };
      ecPanel = new EditorConfigPanel(WhichEditor.PythonEditor, defaultConfig);
      // The editor panel is the first page, and the search path panel, which receives the list and
      // the update callback, is the second.
      var tabs = new TabControl
      {
        Pages =
        {
          new TabPage(ecPanel){Text = LOC.STR("Editor")},
          new TabPage(new FilesSearchPathPanel(searchPaths, updateSearchPaths)){Text = LOC.STR("Search Paths")},
        }
      };

      // The tab row takes all extra height, and the null cell beside Close absorbs extra width so
      // the button stays at the left.
      Content = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(5, 5),
        Padding = new Padding(5),
        Rows =
        {
          new TableRow(tabs) { ScaleHeight = true },
          new TableLayout
          {
            Rows =
            {
              new TableRow(closeBtn, null)
            }
          }
        }
      };
      Resizable = false;
    }
  }
}
