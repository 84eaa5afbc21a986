/*
 * Image button that shows a forward arrow for the Right type and a back arrow for any other type,
 * switching to a gray variant of the same arrow while disabled. Icons come from the application's
 * SVG resources, sized to the panel button size in the toolbar settings.
 */
#pragma warning disable 1591

using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;
using Rhino.UI;

namespace RDK.Controls
{
// Eto button that draws the back/forward SVG icons
internal class NavigationImageButton : ImageButton
{
  private readonly NavigationButtonType m_type;

  public NavigationImageButton(NavigationButtonType type)
  {
    m_type = type;
    if (m_type == NavigationButtonType.Right)
    {
      Image = SvgImageFromResource(Rhino.Resources.ResourceIds.ForwardSvg);
      return;
    }

    Image = SvgImageFromResource(Rhino.Resources.ResourceIds.BackSvg);
  }

  private Image SvgImageFromResource(string resource)
  {
    // If reading the toolbar setting throws, the size stays 16 and the icon is still loaded.
    int size = 16; // 16 is default, but may be larger if user changed toolbar size
    try
    {
      size = Rhino.UI.Internal.TabPanels.ToolbarSettings.Instance.Buttons.PanelButtonSize;
    }
    catch
    {
      // Ignore exception if something went wrong
    }

    return Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(resource, new Size(size, size));
  }

  public override bool Enabled
  {
    get => base.Enabled;
    // Each change reloads the icon, so m_type fixes the arrow direction and only its color follows
    // the enabled state.
    set
    {
      base.Enabled = value;

      if (value)
      {
        if (m_type == NavigationButtonType.Right)
        {
          Image = SvgImageFromResource(Rhino.Resources.ResourceIds.ForwardSvg);
          return;
        }

        Image = SvgImageFromResource(Rhino.Resources.ResourceIds.BackSvg);
      }
      else
      {
        if (m_type == NavigationButtonType.Right)
        {
          Image = SvgImageFromResource(Rhino.Resources.ResourceIds.ForwardGraySvg);
          return;
        }

        Image = SvgImageFromResource(Rhino.Resources.ResourceIds.BackGraySvg);
      }
    }
  }
}
}
