using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Rhino.UI.XML;
using RhinoWindows.Controls;

namespace Toolbars
{
  /// <summary>
  /// Where a toolbar group's dock bar shows: its dock bar placement, the side it docks at, and its
  /// floating size. Kept in the group's "dock_bar_info" element until the dock bar exists, and read
  /// back from the dock bar when the file is written.
  /// </summary>
  internal sealed class ToolBarGroupPlacement : DockBarInfo
  {
    public Size m_size_floating = Size.Empty;

    public static string RuiTag
    {
      get { return "dock_bar_info"; }
    }

    public ToolBarGroupPlacement Clone()
    {
      return (ToolBarGroupPlacement)MemberwiseClone();
    }

    /// <summary>The side the group docks at, kept as the dock bar's side id.</summary>
    public ToolBarGroup.DockLocation DockLocation
    {
      get { return ToolBarGroup.DockBarDockLocationToDockLocation(MruDockId); }
      set { MruDockId = (uint)ToolBarGroup.DockLocationToDockBarDockLocation(value); }
    }

    /// <summary>Where a floating dock bar is placed: the last floating position.</summary>
    public Point FloatPoint
    {
      get { return MruFloatPos; }
    }

    /// <summary>A size no larger than the virtual screen (all screens together).</summary>
    public static Size ClampToVirtualScreenSize(Size size)
    {
      Size screen = SystemInformation.VirtualScreen.Size;
      return new Size(Math.Min(size.Width, screen.Width), Math.Min(size.Height, screen.Height));
    }

    /// <summary>
    /// A legacy toolbar's placement is kept by the host's native toolbar manager, and no call of
    /// it hands the placement out, so a converted group keeps the default placement.
    /// </summary>
    public void GetBarInfo(IntPtr toolBar)
    {
    }

    /// <summary>Reads the attributes written by WriteItem; a missing attribute keeps its value.</summary>
    public void ParseDockBarInfo(XmlNode node)
    {
      string location = null;
      if (StringParse.GetNodeAttributeString(node, "dock_location", ref location))
      {
        foreach (ToolBarGroup.DockLocation value in Enum.GetValues(typeof(ToolBarGroup.DockLocation)))
        {
          if (string.Equals(ToolBarGroup.DockLocationToString(value), location, StringComparison.OrdinalIgnoreCase))
            DockLocation = value;
        }
      }
      bool b = Floating;
      if (StringParse.GetNodeAttributeBool(node, "floating", ref b))
        Floating = b;
      b = Visible;
      if (StringParse.GetNodeAttributeBool(node, "visible", ref b))
        Visible = b;
      uint style = MruFloatStyle;
      if (StringParse.GetNodeAttributeUInt(node, "mru_float_style", ref style))
        MruFloatStyle = style;
      Rectangle r = MruDockPos;
      if (StringParse.GetNodeAttributeRectangle(node, "mru_dock_pos", ref r))
        MruDockPos = r;
      Point pt = MruFloatPos;
      if (StringParse.GetNodeAttributePoint(node, "mru_float_pos", ref pt))
        MruFloatPos = pt;
      StringParse.GetNodeAttributeSize(node, "float_size", ref m_size_floating);
    }

    internal void WriteItem(XmlWriter writer)
    {
      writer.WriteStartElement(RuiTag);
      writer.WriteAttributeString("dock_location", ToolBarGroup.DockLocationToString(DockLocation));
      writer.WriteAttributeString("floating", Floating.ToString());
      writer.WriteAttributeString("visible", Visible.ToString());
      writer.WriteAttributeString("mru_float_style", MruFloatStyle.ToString());
      writer.WriteAttributeString("mru_dock_pos", Rhino.UI.XML.StringFormat.RectangleToString(MruDockPos));
      writer.WriteAttributeString("mru_float_pos", Rhino.UI.XML.StringFormat.PointToString(MruFloatPos));
      if (!m_size_floating.IsEmpty)
        writer.WriteAttributeString("float_size", Rhino.UI.XML.StringFormat.SizeToString(m_size_floating));
      writer.WriteEndElement();
    }
  }
}
