// Stand-in for the host SDK's image button: a button showing an image in place of text (it draws nothing here).
namespace Rhino.UI.Controls
{
  public class ImageButton : Eto.Forms.Button
  {
    public ImageButton() { }

    /// <summary>A button showing the host's image of that resource id, with that tool tip.</summary>
    public ImageButton(string svgResourceId, string toolTip) : this(svgResourceId, svgResourceId, toolTip) { }

    /// <summary>The same, with the image it shows when disabled.</summary>
    public ImageButton(string svgResourceId, string svgResourceIdDisabled, string toolTip)
    {
      Image = Resources.Assets.Rhino.Eto.Icons.TryGet(svgResourceId, new Eto.Drawing.Size(16, 16));
      ToolTip = toolTip;
    }

    /// <summary>Whether a small plus is drawn over the image (this host draws nothing).</summary>
    public bool UseOverlayIcon { get; set; }

    public bool MaskImageWithBackgroundColorWhenDisabled { get; set; }
  }
}
