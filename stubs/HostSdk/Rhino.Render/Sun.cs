// Stand-in for the host SDK's sun: a document's sun light, on or off, placed by hand (azimuth, altitude) or by its
// place and local date and time (the sun's position from the standard low-precision solar formulas). Where this
// computer is is not known here (no location service), so "here" is latitude 0, longitude 0.
using System;

namespace Rhino.Render
{
  public class Sun : RenderContent
  {
    internal Sun() { }

    public bool Enabled { get; set; }

    public bool ManualControlOn { get; set; }

    public double Intensity { get; set; } = 1.0;

    /// <summary>The angle (degrees) from the world's Y axis to north, counter-clockwise.</summary>
    public double North { get; set; } = 90.0;

    public double Latitude { get; set; }

    public double Longitude { get; set; }

    /// <summary>Hours from UTC of the local time.</summary>
    public double TimeZone { get; set; }

    public bool DaylightSavingOn { get; set; }

    public int DaylightSavingMinutes { get; set; } = 60;

    DateTime m_local = new DateTime(2000, 6, 21, 12, 0, 0, DateTimeKind.Local);
    double m_azimuth, m_altitude;

    /// <summary>The sun's date and time, local (of its time zone and daylight saving) or UTC.</summary>
    public DateTime GetDateTime(DateTimeKind kind) =>
      kind == DateTimeKind.Utc ? DateTime.SpecifyKind(m_local.AddHours(-TimeZone).AddMinutes(DaylightSavingOn ? -DaylightSavingMinutes : 0), DateTimeKind.Utc) : m_local;

    public void SetDateTime(DateTime time, DateTimeKind kind) =>
      m_local = kind == DateTimeKind.Utc ? DateTime.SpecifyKind(time.AddHours(TimeZone).AddMinutes(DaylightSavingOn ? DaylightSavingMinutes : 0), DateTimeKind.Local) : DateTime.SpecifyKind(time, DateTimeKind.Local);

    /// <summary>Degrees clockwise from north: as set under manual control, else where the sun stands at the place and time.</summary>
    public double Azimuth
    {
      get => ManualControlOn ? m_azimuth : Position().Item1;
      set => m_azimuth = value;
    }

    /// <summary>Degrees above the horizon: as set under manual control, else where the sun stands at the place and time.</summary>
    public double Altitude
    {
      get => ManualControlOn ? m_altitude : Position().Item2;
      set => m_altitude = value;
    }

    /// <summary>The Julian day of a local date and decimal hour in a time zone, with daylight saving minutes (0 when off).</summary>
    public static double JulianDay(double timeZoneHours, int daylightSavingMinutes, DateTime localDate, double localHours)
    {
      var utc = localDate.Date.AddHours(localHours - timeZoneHours).AddMinutes(-daylightSavingMinutes);
      return utc.ToOADate() + 2415018.5;
    }

    /// <summary>The sun's colour at that altitude (degrees): orange at the horizon, white from 30 degrees up.</summary>
    public static System.Drawing.Color ColorFromAltitude(double altitude)
    {
      var t = Math.Max(0.0, Math.Min(1.0, altitude / 30.0));
      return System.Drawing.Color.FromArgb(255, 255, (int)(140 + 115 * t), (int)(60 + 195 * t));
    }

    Tuple<double, double> Position()
    {
      const double rad = Math.PI / 180.0;
      var n = JulianDay(TimeZone, DaylightSavingOn ? DaylightSavingMinutes : 0, m_local, m_local.TimeOfDay.TotalHours) - 2451545.0;
      var mean = (280.460 + 0.9856474 * n) % 360.0;
      var anomaly = ((357.528 + 0.9856003 * n) % 360.0) * rad;
      var ecliptic = (mean + 1.915 * Math.Sin(anomaly) + 0.020 * Math.Sin(2 * anomaly)) * rad;
      var obliquity = (23.439 - 0.0000004 * n) * rad;
      var ascension = Math.Atan2(Math.Cos(obliquity) * Math.Sin(ecliptic), Math.Cos(ecliptic));
      var declination = Math.Asin(Math.Sin(obliquity) * Math.Sin(ecliptic));
      var sidereal = ((18.697374558 + 24.06570982441908 * n) % 24.0) * 15.0;
      var hourAngle = (sidereal + Longitude) * rad - ascension;
      var latitude = Latitude * rad;
      var altitude = Math.Asin(Math.Sin(latitude) * Math.Sin(declination) + Math.Cos(latitude) * Math.Cos(declination) * Math.Cos(hourAngle));
      var azimuth = Math.Atan2(-Math.Sin(hourAngle), Math.Tan(declination) * Math.Cos(latitude) - Math.Sin(latitude) * Math.Cos(hourAngle));
      return Tuple.Create((azimuth / rad + 360.0) % 360.0, altitude / rad);
    }

    public static void Here(out double latitude, out double longitude)
    {
      latitude = 0;
      longitude = 0;
    }
  }
}
