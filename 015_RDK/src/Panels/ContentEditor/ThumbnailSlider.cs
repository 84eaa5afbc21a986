/*
 * Wraps a Rhino slider that sets the preview thumbnail size. Value1, SetMinMax and PropertyChanged
 * subscriptions all pass straight through to the inner slider. The constructor gives the slider a
 * 12 pixel high ball-marker style with no number and no bar colour. It places the slider between
 * two empty table rows, which center it vertically in the panel.
 */
namespace RDK.Panels.ContentEditor
{
  using Slider = Rhino.UI.Controls.Slider;
  using Rhino.UI;
  using Rhino.UI.Controls;
  using Eto.Drawing;
  using Eto.Forms;
  using Rhino;
  using System.ComponentModel;

  /// <summary>
  /// A control holding a thumbnail size slider used in RDK material,
  /// texture and environment UI panels.
  /// </summary>
  class ThumbnailSlider : Panel
  {
    private Slider m_thumb_size_slider;

    public double? Value1
    {
      get { return m_thumb_size_slider.Value1; }
      set { m_thumb_size_slider.Value1 = value; }
    }

    public void SetMinMax(double min, double max)
    {
      m_thumb_size_slider.SetMinMax(min, max);
    }

    /// <summary>
    /// Handlers are stored on the inner slider, so they fire for that slider's property changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add    { m_thumb_size_slider.PropertyChanged += value; }
      remove { m_thumb_size_slider.PropertyChanged -= value; }
    } 

    /// <summary>
    /// Constructs thumbnail slider object.
    /// </summary>
    public ThumbnailSlider()
    {
      m_thumb_size_slider = new Slider(null, false);
      m_thumb_size_slider.DrawNumberUnderPoint = false;
      m_thumb_size_slider.ToolTip = Localization.LocalizeString("Preview size slider", 393);
      m_thumb_size_slider.Height = 12;
      m_thumb_size_slider.DrawBarColor = false;
      m_thumb_size_slider.NewUIStyle = true;
      m_thumb_size_slider.BallMarker = true;

      Content = new TableLayout
      {
        Spacing = new Size(2, 2),
        Rows =
        {
          null,
          new TableRow(m_thumb_size_slider),
          null
        }
      };
    }
  }
}
