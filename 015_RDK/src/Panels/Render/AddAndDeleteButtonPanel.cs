/*
 * A panel holding one image button that, when clicked, asks the owning post-effects panel to open
 * its add menu, passing itself. The parent enables or disables the button through
 * EnableDisableControls.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.Resources;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Runtime.InteropServices;

namespace RDK.Panels.Render
{
  class AddAndDeleteButtonPanel : Panel
  {
    private readonly PostEffectsPanel m_parent_panel;
    private ImageButton m_add_button;

    public AddAndDeleteButtonPanel(PostEffectsPanel parent_panel)
    {
      m_parent_panel = parent_panel;
      InitializeComponents();
      InitializeLayout();
    }

    private void InitializeComponents()
    {
      m_add_button = new ImageButton();
      m_add_button.Click += AddButtonClicked;
      m_add_button.UseOverlayIcon = true;
      m_add_button.ToolTip = Rhino.UI.Localization.LocalizeString("Add post effect", 2028);

      const int size = 16;

      // The image is requested at 32x32, twice the 16-pixel size, for high-density displays. If it
      // is missing, the button keeps no image, but its tooltip and click handler are already set.
      var bmp_svg = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(ResourceIds.Svg_postEffects16x16Svg, new Eto.Drawing.Size(size * 2, size * 2));
      if (bmp_svg is null)
        return;

      var bmp_1x = new Bitmap(bmp_svg, size, size, ImageInterpolation.Default);
      if (bmp_1x is null)
        return;

      // The frames are keyed by scale factor 1 and 2, so the icon can pick the frame that matches
      // the display scaling.
      var icon0 = new Eto.Drawing.IconFrame(1, bmp_1x);
      var icon1 = new Eto.Drawing.IconFrame(2, bmp_svg);

      m_add_button.Image = new Eto.Drawing.Icon(icon0, icon1);
    }

    private void InitializeLayout()
    {
      Content = m_add_button;
    }

    private void AddButtonClicked(object sender, EventArgs e)
    {
      m_parent_panel.ShowAddMenu(this);
    }

    /// <summary>
    /// The second flag is ignored because this panel has only an add button.
    /// </summary>
    public void EnableDisableControls(bool enable_add, bool _)
    {
      m_add_button.Enabled = enable_add;
    }
  }
}
