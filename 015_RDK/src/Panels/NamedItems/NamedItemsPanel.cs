/*
 * Defines a tree-grid row that holds an image and a name, and five panel subclasses of
 * NamedItemsPanel. The panels differ in their GUID attribute, the icon resource passed to the base
 * constructor, the numeric code returned by NamedItemsType and the localized header returned by
 * the static Name method. The snapshots panel also adds a play button. That button is built on
 * first request, forwards clicks to ExecuteToolbarCommand with the same id stored in its Tag, and
 * is enabled only when exactly one item is selected.
 */
using System.Collections.Generic;
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using RDK.Controls;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI.Controls;
using Rhino;
using System.Runtime.InteropServices;
using Rhino.Render;
using Rhino.DocObjects;

namespace RDK.Panels.NamedItems
{
  /// <summary>
  /// Row type for a tree grid that adds a picture and a display name to TreeGridItem; each setter
  /// stores the value only when it differs from the current one.
  /// </summary>
  public class NamedItemElement : TreeGridItem
  {
    public Eto.Drawing.Image Image
    {
      get { return m_image; }
      set
      {
        if (value != m_image)
        {
          m_image = value;
        }
      }
    }

    public string Name
    {
      get { return m_name; }
      set
      {
        // CompareTo is a culture-sensitive comparison, so a string the current culture ranks equal
        // to the stored name leaves the field untouched; the new value must be non-null for the
        // call to succeed.
        if (value.CompareTo(m_name) != 0) m_name = value;
      }
    }

    #region private members
    private Eto.Drawing.Image m_image;
    private string m_name;
    #endregion
  }
  /// <summary>
  /// Named view item panel.
  /// </summary>
  [Guid("77d33034-194d-4cd5-957c-730d9a9eac50")]
  public class NamedViewsPanel : NamedItemsPanel
  {
    public NamedViewsPanel(uint serialnumber) :
      base(serialnumber, Rhino.Resources.ResourceIds.Tabs_TabNamedViewsSvg)
    { }

    /// <summary>
    /// Tells the shared base which item kind this panel shows; across the panels here the codes are
    /// 0 for views, 1 for CPlanes, 2 for positions, 3 for snapshots and 4 for markups.
    /// </summary>
    public override uint NamedItemsType()
    {
      return 0;
    }

    /// <summary>
    /// Reuses the static Name so the header matches the title that can be read without an instance.
    /// </summary>
    public override string NamedItemsHeader()
    {
      return Name();
    }

    public static string Name()
    {
      return Rhino.UI.Localization.LocalizeString("Named Views", 1069);
    }
  }
  /// <summary>
  /// Named C-plane item panel.
  /// </summary>
  [Guid("8f23551a-a05b-4a03-a8d5-3e2fc55e4d8a")]
  public class NamedCPlanesPanel : NamedItemsPanel
  {
    public NamedCPlanesPanel(uint serialnumber) :
      base(serialnumber, Rhino.Resources.ResourceIds.Tabs_TabNamedCPlanesSvg)
    { }

    public override uint NamedItemsType()
    {
      return 1;
    }

    public override string NamedItemsHeader()
    {
      return Name();
    }

    public static string Name()
    {
      return Rhino.UI.Localization.LocalizeString("Named CPlanes", 1070);
    }
  }
  /// <summary>
  /// Snapshot item panel.
  /// </summary>
  [Guid("f4424a46-8281-430a-b03d-911dc9b40294")]
  public class SnapshotsPanel : NamedItemsPanel
  {
    public SnapshotsPanel(uint serialnumber) :
      base(serialnumber, Rhino.Resources.ResourceIds.Tabs_TabSnapshotSvg)
    { }

    public override uint NamedItemsType()
    {
      return 3;
    }

    public override string NamedItemsHeader()
    {
      return Name();
    }

    public static string Name()
    {
      return Rhino.UI.Localization.LocalizeString("Snapshots", 820);
    }

    /// <summary>
    /// Overridable to get/try/create/etc buttons.
    /// </summary>
    /// <param name="buttons">List of buttons for this panel.</param>
    public override void NavigationButtons(ref List<Button> buttons)
    {
      // Built on the first call only; later calls add the same instance to the list, so the Click
      // handler is attached once.
      if(null == m_play)
      {
        m_play = new Button()
        {
          ToolTip = Rhino.UI.Localization.LocalizeString("Start Slideshow", 1207),
          Tag = 1005,
          Image = Eto.Drawing.Icon.FromResource("RDK.Resources.play_snapshot.ico").WithSize(iconSize, iconSize),
          ImagePosition = ButtonImagePosition.Above,
          Style = "mac-round-corner"
        };
        m_play.Click += OnStartSlideshowButtonClicked;
      }
      buttons.Add(m_play);
    }

    public override void EnableDisableNavigationControls(int selected_items)
    {
      // Requires NavigationButtons to have run first, since m_play is created only there; the
      // button is enabled for exactly one selected item and disabled for none or several.
      m_play.Enabled = (1 == selected_items);
    }

    private void OnStartSlideshowButtonClicked(object sender, EventArgs e)
    {
      // Same id as the play button's Tag.
      ExecuteToolbarCommand(1005U);
    }
    private Eto.Forms.Button m_play;
  }
  /// <summary>
  /// Markups item panel.
  /// </summary>
  [Guid("BBA911EC-3F6F-4024-BB33-24959DDF934B")]
  public class MarkupsPanel : NamedItemsPanel
  {
    public MarkupsPanel(uint serialnumber) :
      base(serialnumber, Rhino.Resources.ResourceIds.Svg_MarkupsPanelSvg)
    { }

    public override uint NamedItemsType()
    {
      return 4;
    }

    public override string NamedItemsHeader()
    {
      return Name();
    }

    public static string Name()
    {
      return Rhino.UI.Localization.LocalizeString("Markups (snapshot)", 2173);
    }
  }
  /// <summary>
  /// Named position item panel.
  /// </summary>
  [Guid("91799CF0-059A-46f8-854C-CC1C1419E29F")]
  public class NamedPositionsPanel : NamedItemsPanel
  {
    public NamedPositionsPanel(uint serialnumber) :
      base(serialnumber, Rhino.Resources.ResourceIds.Tabs_TabNamedPositionsSvg)
    { }

    public override uint NamedItemsType()
    {
      return 2;
    }

    public override string NamedItemsHeader()
    {
      return Name();
    }

    public static string Name()
    {
      return Rhino.UI.Localization.LocalizeString("Named Positions", 1071);
    }
  }
}
