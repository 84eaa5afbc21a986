// Stand-in for the host SDK's RhRdkUiModalities: where a rendering-kit UI shows (modeless or modal; in a panel,
// a floating window, a document properties page). The synonyms the callers use share their value.
namespace Rhino.Render.Controls.Definitions
{
  public enum RhRdkUiModalities
  {
    Modeless = 0,
    Modal = 1,
    None = 2,
    Any = 3,
    General = 4,
    Panel = 5,
    Floating = 6,
    ModelessFloating = 7,
    Document = 8,
    RenderDocumentProperties = 9,
    RhRdkUiModality_ModeLess = Modeless,
    RdkModal_Modeless = Modeless,
    RhRdkUiModality_Modal = Modal,
    NormalModalDialog = Modal,
  }
}
