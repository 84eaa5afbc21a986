using Rhino.Render;
using static Rhino.UI.Controls.DataSource;

namespace RDK.Controls.NewContentControlUI
{
  using RenderContentCollection = Rhino.Render.RenderContentCollection;

  internal partial class RdkNewContentCtrlViewModel
  {
    /// <summary>
    /// Whether the selection shows as varying (its contents differ), forced on or off by the control.
    /// </summary>
    public bool Varies
    {
      get => RenderContentCollectionSelectionReader?.GetForcedVaries() ?? false;
      set
      {
        var selection = RenderContentCollectionSelectionWriter;
        if (selection == null)
          return;
        selection.SetForcedVaries(value);
        Commit(ProviderIds.ContentSelection);
      }
    }

    /// <summary>
    /// Puts the contents in the selection override (the one the preview draws its check mark for).
    /// </summary>
    public void SelectContentsSelectionOverride(RenderContentCollection ui_selected_contents)
    {
      var override_selected_contents = GetData(ProviderIds.ContentSelectionOverride, true, true) as RenderContentCollection;
      if (override_selected_contents != null)
      {
        override_selected_contents.Clear();
        override_selected_contents.Set(ui_selected_contents);
        Commit(ProviderIds.ContentSelectionOverride);
      }
    }
  }
}
