/*
 * Defines the context-menu commands for one decal list entry, plus an event-args type that pairs a
 * ListItemEvent with the DecalListItem it concerns. Each command keeps the item it was built for
 * and, when executed, first runs the base handler and then passes its own ListItemEvent to that
 * item's HandleListItemEvent. The visibility command also writes its checked state back to the
 * item. The widget command picks its icon from the decal mapping.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.Resources;
using Rhino.UI;
using RDK.Utilities;

namespace RDK.Panels.DecalsPropertiesPage
{
  /// <summary>
  /// Pairs the event that occurred with the list item it applies to.
  /// </summary>
  public class ListItemEventArgs : EventArgs
  {
    public ListItemEvent EventValue;
    public DecalListItem Item;
  }

  public class VisibilityCommand : CheckCommand
  {
    public VisibilityCommand(DecalListItem item, bool _checked)
    {
      m_item = item;
      MenuText = Localization.LocalizeString("Visibility", 2215);
      Checked = _checked;
    }

    /// <summary>
    /// The item is told to toggle first, and only then is its Visibility set from Checked: 1 when
    /// checked, 0 when not.
    /// </summary>
    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      m_item.HandleListItemEvent(ListItemEvent.ToggleVisible);
      if (Checked)
        m_item.Visibility = 1;
      else
        m_item.Visibility = 0;
    }

    private DecalListItem m_item;
  }

  public class DeleteCommand : Command
  {
    public DeleteCommand(DecalListItem item)
    {
      m_item = item;
      MenuText = Localization.LocalizeString("Delete", 2216);
      Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_namedItemDeleteHotSvg, new Size(16, 16));
    }

    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      m_item.HandleListItemEvent(ListItemEvent.DeleteDecal);
    }

    private DecalListItem m_item;
  }

  public class CopyCommand : Command
  {
    public CopyCommand(DecalListItem item)
    {
      m_item = item;
      MenuText = Localization.LocalizeString("Copy", 2217);
      Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_CopySvg, new Size(16, 16));
    }

    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      m_item.HandleListItemEvent(ListItemEvent.DuplicateDecal);
    }

    private DecalListItem m_item;
  }

  public class ToggleWidgetCommand : Command
  {
    public ToggleWidgetCommand(DecalListItem item, DecalMapping mapping)
    {
      m_item = item;
      MenuText = Localization.LocalizeString("Toggle widget", 2218);
      // UV mapping gets the gray edit icon. Every other mapping gets the normal edit icon.
      if (mapping != DecalMapping.UV)
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_decalEditSvg, new Size(16, 16));
      else
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_decalEditGraySvg, new Size(16, 16));
    }

    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      m_item.HandleListItemEvent(ListItemEvent.ToggleWidget);
    }

    private DecalListItem m_item;
  }
}
