// Stand-in for the host SDK's stored code editor settings: kept in memory per editor.
using System.Collections.Generic;

namespace Rhino.UI.CodeEditor
{
  public class PersistentEditorSettings
  {
    internal static readonly Dictionary<WhichEditor, EditorConfig> Stored = new Dictionary<WhichEditor, EditorConfig>();
    readonly WhichEditor m_editor;

    public PersistentEditorSettings(WhichEditor editor) => m_editor = editor;

    /// <summary>The settings stored for this editor; the defaults when none are.</summary>
    public EditorConfig ReadEditorConfig(EditorConfig defaults) => Stored.TryGetValue(m_editor, out var config) ? config : defaults;
  }
}
