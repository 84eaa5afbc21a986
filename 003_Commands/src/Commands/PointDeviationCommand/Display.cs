/*
 * Draws point-deviation markers in the viewport of a single document. Callers clear the list, then
 * add entries that carry either a line and its end point or a point alone, each tagged with a
 * HairColor slot whose color is set through SetColor. On each redraw of the matching document,
 * PostDrawObjects draws all lines first and then all points on top. GetHairs hands back only the
 * line entries and their color tags.
 */
using System.Collections.Generic;
using Rhino.Display;
using Rhino.Geometry;
using SysColor = System.Drawing.Color;

namespace Commands.Commands.PointDeviationCommand
{
  class Display : DisplayConduit
  {
    private uint DocumentSeriailNumber { get; }

    class Hair
    {
      public HairColor ColorIndex { get; set; }
      public bool DrawLine { get; set; }
      public Point3d Point { get; set; }
      public Line Line { get; set; }
    }
    /// <summary>
    /// One color slot per HairColor value up to and including Unknown, indexed by casting the enum,
    /// so sizing relies on Unknown having the highest value used.
    /// </summary>
    readonly SysColor[] m_colors = new SysColor[(int)HairColor.Unknown + 1];
    readonly List<Hair> m_hairs = new List<Hair>();

    public Display(uint documentSerialNumber)
    {
      DocumentSeriailNumber = documentSerialNumber;
    }

    /// <summary>
    /// Only entries added through AddHair are returned, since AddPoint entries have DrawLine false;
    /// the two arrays are parallel, so colors[i] is the tag of lines[i].
    /// </summary>
    public Line[] GetHairs(out HairColor[] colors )
    {
      var lines = new List<Line>();
      var hc = new List<HairColor>();
      foreach (var hair in m_hairs)
      {
        if (hair.DrawLine)
        {
          lines.Add(hair.Line);
          hc.Add(hair.ColorIndex);
        }
      }
      colors = hc.ToArray();
      return lines.ToArray();
    }

    public void SetColor(HairColor which, Eto.Drawing.Color color)
    {
      // The Unknown slot is never written here, so entries tagged Unknown draw with the array's
      // default color.
      if(which != HairColor.Unknown)
        m_colors[(int) which] = PointDeviationViewModel.ConvertEtoColor(color);
    }

    public void ClearHairs()
    {
      m_hairs.Clear();
    }

    public void AddHair(Line l, Point3d p, HairColor which)
    {
      var hair = new Hair
      {
        Line = l,
        DrawLine = true,
        Point = p,
        ColorIndex = which
      };
      m_hairs.Add(hair);
    }

    public void AddPoint(Point3d p, HairColor which)
    {
      var hair = new Hair
      {
        DrawLine = false,
        Point = p,
        ColorIndex = which
      };
      m_hairs.Add(hair);
    }

    protected override void PostDrawObjects(DrawEventArgs e)
    {
      // A null document maps to serial 0, so drawing happens only when the event's document
      // matches the serial given to the constructor.
      var id = e.RhinoDoc?.RuntimeSerialNumber ?? 0;
      if(id != DocumentSeriailNumber)
        return;

      foreach (var hair in m_hairs)
      {
        var color = m_colors[(int)hair.ColorIndex];
        if (hair.DrawLine)
        {
          e.Display.DrawLine(hair.Line, color);
        }
      }

      // Points are drawn in a second pass after every line, with a z-bias toward the camera so
      // they stay visible over the lines; the previous bias mode is restored so later drawing is
      // unaffected.
      var zbiasmode = e.Display.ZBiasMode;
      e.Display.ZBiasMode = ZBiasMode.TowardsCamera;
      foreach (var hair in m_hairs)
      {
        var color = m_colors[(int)hair.ColorIndex];
        e.Display.DrawPoint(hair.Point, PointStyle.ControlPoint, 3, color);
      }
      e.Display.ZBiasMode = zbiasmode;
    }
  }
}
