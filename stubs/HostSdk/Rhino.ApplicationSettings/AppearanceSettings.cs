// Stand-in for the host SDK's appearance settings: the host runs in English (United States, LCID 1033); the
// colours are the host's defaults, kept for the session.
namespace Rhino.ApplicationSettings
{
  public static class AppearanceSettings
  {
    public static int LanguageIdentifier => 1033;

    public static System.Drawing.Color SelectedObjectColor { get; set; } = System.Drawing.Color.Yellow;

    public static System.Drawing.Color DefaultObjectColor { get; set; } = System.Drawing.Color.Black;

    public static System.Drawing.Color FeedbackColor { get; set; } = System.Drawing.Color.Black;

    public static System.Drawing.Color TrackingColor { get; set; } = System.Drawing.Color.White;
  }
}
