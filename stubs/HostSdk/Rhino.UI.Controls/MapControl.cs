// Stand-in for the host SDK's world map control: a point on the map by latitude and longitude (degrees), changed by
// code or a click (it tells of a change only when the user clicks it); it draws nothing here.
using System;
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class MapControl : Drawable
  {
    double m_latitude, m_longitude;

    public double Latitude
    {
      get => m_latitude;
      set => Set(value, m_longitude);
    }

    public double Longitude
    {
      get => m_longitude;
      set => Set(m_latitude, value);
    }

    public event EventHandler ValueChanged;

    void Set(double latitude, double longitude)
    {
      m_latitude = Math.Max(-90, Math.Min(90, latitude));
      m_longitude = Math.Max(-180, Math.Min(180, longitude));
    }

    /// <summary>A click picks the point under the mouse on the whole world, longitude across and latitude up.</summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      Set(90 - 180.0 * e.Location.Y / Math.Max(1, Height), 360.0 * e.Location.X / Math.Max(1, Width) - 180);
      ValueChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Whether the map shades the night side (for the moment JulianDay and SetTimeInfo give); drawn nothing here.</summary>
    public bool DayNightDisplay { get; set; }

    public double JulianDay { get; set; }

    public void SetTimeInfo(DateTime localTime, double timeZone, int daylightSavingMinutes, bool daylightSavingOn) { }

    public MapControl() { }

    /// <summary>A map that shows (or not) where the night is.</summary>
    public MapControl(bool dayNightDisplay)
    {
      DayNightDisplay = dayNightDisplay;
    }

    /// <summary>Scrolls the map to show the point; the map draws nothing here.</summary>
    public void AutoScroll() { }

    public void AutoScroll(double latitude, double longitude) { }

    /// <summary>Marks the nearest city on the map; the map draws nothing here.</summary>
    public void SetNearest(double latitude, double longitude) { }
  }
}
