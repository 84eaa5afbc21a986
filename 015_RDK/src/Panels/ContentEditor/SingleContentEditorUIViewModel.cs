/*
 * Reads and writes content editor settings, and reaches the drag-drop data, through
 * GenericController data providers. Each getter falls back to a default or to null when its
 * provider gives nothing, so callers get a value without checking. Splitter writes use the writer
 * accessor and then commit the settings provider.
 */
using Eto.Forms;
using Eto.Drawing;
using Rhino.Render;
using Rhino.Render.UICommands;
using Rhino.UI;
using RDK.Controls;
using RDK.DataSources;
using Rhino.Render.DataSources;
using static RDK.Controls.GenericController;

namespace RDK.Panels.ContentEditor
{
  class SingleContentEditorUIViewModel:GenericController
  {
    /// <summary>
    /// Reader and writer ask for the same provider and differ only in GetData's second argument;
    /// SetSplitterPos uses the writer.
    /// </summary>
    public ContentEditorSettings ContentEditorSettingsReader { get { return this.GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentEditorSettings, false, true) as ContentEditorSettings; } }
    public ContentEditorSettings ContentEditorSettingsWriter { get { return this.GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentEditorSettings, true, true) as ContentEditorSettings; } }

    public RDK.DragDrop.DragDropDataCollection DragDropDataCollection
    {
      get
      {
        // Null when the top-level drag-drop provider is missing or is not a DragDrop.
        DragDrop.DragDrop drag_drop = this.GetData(Rhino.UI.Controls.DataSource.ProviderIds.DragDropTopLevel, false, true) as DragDrop.DragDrop;
        return (drag_drop != null ? drag_drop.GetDragDataCollection()  : null);
      }
    }

    public ContentEditorSettings.Layouts Layout()
    {
      var settings = ContentEditorSettingsReader;
      return (settings != null ? settings.Layout() : ContentEditorSettings.Layouts.Simple);
    }
    public int SplitterPos(ContentEditorSettings.Splitters splitter)
    {
      var settings = ContentEditorSettingsReader;
      // Without settings, every splitter reports 50.
      return (settings != null ? settings.SplitterPos(splitter) : 50);
    }
    public void SetSplitterPos(ContentEditorSettings.Splitters splitter, int pos)
    {
      var settings = ContentEditorSettingsWriter;
      // No writer means the position is dropped and nothing is committed.
      if (settings == null) return;
      settings.SetSplitterPos(splitter, pos);
      this.Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentEditorSettings);
    }

  }
}
