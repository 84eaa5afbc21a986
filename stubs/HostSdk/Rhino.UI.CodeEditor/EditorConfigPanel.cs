// Stand-in for the host SDK's code editor settings page: a panel (drawing nothing) that holds the settings it
// shows and tells when they change.
using System;

namespace Rhino.UI.CodeEditor
{
  public class EditorConfigPanel : Eto.Forms.Panel
  {
    public EditorConfigPanel(WhichEditor editor, EditorConfig defaults)
    {
      Config = new PersistentEditorSettings(editor).ReadEditorConfig(defaults);
    }

    public EditorConfig Config { get; }

    public event EventHandler<EditorConfig> EditorConfigChanged;
  }
}
