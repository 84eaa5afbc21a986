// Stand-in for the host SDK's time zones: the world's standard UTC offsets, each with a point on its meridian.
using System.Linq;

namespace Rhino.Render
{
  public class TimeZone
  {
    static readonly TimeZone[] g_zones = new double[] { -12, -11, -10, -9.5, -9, -8, -7, -6, -5, -4, -3.5, -3, -2, -1, 0, 1, 2, 3, 3.5, 4, 4.5, 5, 5.5, 5.75, 6, 6.5, 7, 8, 9, 9.5, 10, 10.5, 11, 12, 13, 14 }
      .Select(h => new TimeZone(h)).ToArray();

    TimeZone(double hours) { Hours = hours; }

    /// <summary>Hours from UTC.</summary>
    public double Hours { get; }

    public string Name => Hours == 0 ? "UTC" : $"UTC{(Hours > 0 ? "+" : "-")}{(int)System.Math.Abs(Hours)}:{(int)(System.Math.Abs(Hours) % 1 * 60):00}";

    /// <summary>A point on the zone's meridian (at the equator).</summary>
    public double Latitude => 0;

    public double Longitude => Hours * 15;

    public static int TimeZones() => g_zones.Length;

    /// <summary>The zone at an index; an index of no zone (none picked: -1) answers a zone of default values (UTC).</summary>
    public static TimeZone TimeZoneAt(int i) => i >= 0 && i < g_zones.Length ? g_zones[i] : new TimeZone(0);
  }
}
