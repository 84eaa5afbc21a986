/*
 * Icon button that toggles the decal widget and shows whether it is on. Setting Mapping swaps
 * between the normal and gray edit icon and repaints. Setting On stores the shown state and
 * repaints. DrawPre then paints a selected-style background behind the icon.
 */
using Eto.Drawing;
using Rhino;
using Rhino.Render;
using Rhino.Resources;
using Rhino.UI;
using RDK.Utilities;

namespace RDK.Panels.DecalsPropertiesPage
{
  internal class DecalToggleWidgetIconButton : DecalIconButton
  {
    public DecalMapping Mapping
    {
      set
      {
        m_mapping = value;
        if (value != DecalMapping.UV)
          Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_decalEditSvg, new Size(16, 16));
        else
          Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_decalEditGraySvg, new Size(16, 16));
        Invalidate();
      }
    }

    public bool On
    {
      get => m_widget_shown;
      set
      {
        m_widget_shown = value;
        Invalidate();
      }
    }

    public DecalToggleWidgetIconButton()
    {
      // Starting as UV means no highlight is drawn until a non-UV mapping is assigned.
      m_mapping = DecalMapping.UV;
      ToolTip = Localization.LocalizeString("Toggle widget", 1236);
    }

    protected override void DrawPre(Graphics g)
    {
      // The highlight needs all three conditions: a non-UV mapping, the widget shown, and the
      // button not hot.
      if (m_mapping != DecalMapping.UV && !IsHot && m_widget_shown)
      {
        Color backgroundColor = RdkUtilities.SelectedBackgroundColor_MacWin();
        SolidBrush brush = new SolidBrush(backgroundColor);
        g.FillRectangle(brush, 0, 0, Width, Height);
      }
    }

    private bool m_widget_shown;
    private DecalMapping m_mapping;
  }
}
