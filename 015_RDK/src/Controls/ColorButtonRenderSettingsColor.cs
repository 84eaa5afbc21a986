/*
 * Lists render-settings colour choices (top, bottom, ambient), with None as value zero.
 */
namespace RDK.Controls
{
  public enum ColorButtonRenderSettingsColor
  {
    None = 0,
    RenderSettingsColorTop = 1,
    RenderSettingsColorBottom = 2,
    RenderSettingsAmbient = 3
  }
}
