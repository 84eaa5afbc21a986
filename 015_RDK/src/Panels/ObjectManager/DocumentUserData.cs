/*
 * Draws highlights for the nodes selected in an object manager panel onto the viewport overlay,
 * finding that panel by the id given to the enabled conduit. Drawing stops for non-normal draw
 * contexts, for a hidden or unfocused panel, and for an empty selection. Two small data holders
 * follow: a versioned list of collapsed node strings, and a name, type and id record.
 */
using Rhino;
using Rhino.UI;
using Rhino.Commands;
using Rhino.Render;
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Linq;
using System.Collections.Generic;
using Rhino.ObjectManager;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace RDK.Panels.ObjectManager
{
  internal class ObjectManagerDisplayConduit : DisplayConduit
  {
    Guid m_panelId = Guid.Empty;
    public ObjectManagerDisplayConduit(Guid panelId)
    {
      Enabled = true;
      m_panelId = panelId;
    }

    protected override void DrawOverlay(DrawEventArgs e)
    {
      base.DrawOverlay(e);
      DrawObjects(e.RhinoDoc, e.Display);
    }

    protected override void PreDrawObjects(DrawEventArgs e)
    {
      base.PreDrawObjects(e);
    }

    void DrawObjects(RhinoDoc doc, DisplayPipeline dp)
    {
      if (doc == null || dp == null)
        return;

      // don't draw anything for anything other than normal draw events (and not gumball)
      if (dp.DisplayPipelineAttributes.ContextForDraw != DisplayPipelineAttributes.ContextsForDraw.Normal)
        return;

      // Passed unchanged to every node's HighlightInView together with the pen.
      const uint depth = 2048;
      var panel = Rhino.UI.Panels.GetPanel(m_panelId, doc) as ObjectManagerPanel;
      // The panel must resolve to an ObjectManagerPanel, be visible, report FocusAnyone and be
      // listed as visible by its type GUID; failing any check draws nothing.
      if (panel == null || !panel.Visible || !panel.FocusAnyone || !Rhino.UI.Panels.IsPanelVisible(panel.GetType().GUID, false))
        return;

      if (panel.ViewModel.SelectedNodes.Count() == 0)
        return;

      // One pen is built per draw and shared by all selected nodes.
      var highlightPen = new DisplayPen();
      highlightPen.Color = panel.HighlightColor.ToSystemDrawing();
      highlightPen.Thickness = 5;
      highlightPen.CapStyle = Rhino.DocObjects.LineCapStyle.Flat;
      highlightPen.JoinStyle = Rhino.DocObjects.LineJoinStyle.Bevel;

      foreach (var node in panel.ViewModel.SelectedNodes)
      {
        // Null entries are skipped so the remaining nodes still draw.
        if (node == null)
          continue;
        node.HighlightInView(dp, depth, highlightPen);
      }
    }
  }

  /// <summary>
  /// Saved to the Rhino document, this is the information about which object manager
  /// nodes are collapsed and which should show their properties.
  /// </summary>
  public class DocumentUserData
  {
    public uint Version {get; set;} = 1;

    /// <summary>
    /// Starts empty, so it is never null after construction.
    /// </summary>
    public List<string> Collapsed {get; set;} = new List<string>();
  }

  internal class QuickAccessPropertyInfo
  {
    public string Name { get; set; }
    public Variant.Types Type { get; set; }
    public Guid Id { get; set; }
  }
}
