using Rhino.UI;

namespace RDK.Panels.SafeFrameViewportPropertiesPage
{
  /// <summary>
  /// The viewport properties page of the safe frame, listed with the object properties pages.
  /// </summary>
  internal class SafeFrameViewportPropertiesPage : ObjectPropertiesPage
  {
    Eto.Forms.Panel m_panel;

    public override string EnglishPageTitle => "Safe Frame";

    public override PropertyPageType PageType => PropertyPageType.View;

    /// <summary>A viewport's page: shown for the active view while no object is selected.</summary>
    public override bool ShouldDisplay(ObjectPropertiesPageEventArgs e) => e.View != null && e.Objects.Length == 0;

    public override object PageControl => m_panel ?? (m_panel = new Eto.Forms.Panel());
  }
}
