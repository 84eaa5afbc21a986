// Stand-in for the host SDK's appearance settings: the host runs in English (United States, LCID 1033); colours kept.
namespace Rhino.ApplicationSettings
{
  public static class AppearanceSettings
  {
    public static int LanguageIdentifier => 1033;

    /// <summary>The colour new layers get.</summary>
    public static System.Drawing.Color DefaultLayerColor { get; set; } = System.Drawing.Color.Black;

    /// <summary>The colour prompts draw their feedback in.</summary>
    public static System.Drawing.Color FeedbackColor { get; set; } = System.Drawing.Color.Black;
  }
}
