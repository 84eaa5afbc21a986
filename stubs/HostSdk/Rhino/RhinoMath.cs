// Stand-in for the host SDK's math constants and checks.
using System;

namespace Rhino
{
  public static class RhinoMath
  {
    public const double UnsetValue = -1.23432101234321e+308;
    public const double ZeroTolerance = 2.3283064365386963e-10;
    /// <summary>The square root of the double's machine epsilon (2^-52).</summary>
    public const double HalfPI = System.Math.PI / 2;
    public const double TwoPI = System.Math.PI * 2;

    public const double SqrtEpsilon = 1.490116119384765625e-8;

    public static int Clamp(int value, int bound1, int bound2) => System.Math.Max(System.Math.Min(bound1, bound2), System.Math.Min(System.Math.Max(bound1, bound2), value));

    public static double ToRadians(double degrees) => degrees * System.Math.PI / 180;

    public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);

    public static double ToDegrees(double radians) => radians * 180.0 / System.Math.PI;

    public static double Clamp(double value, double bound1, double bound2) => System.Math.Max(System.Math.Min(bound1, bound2), System.Math.Min(System.Math.Max(bound1, bound2), value));

    /// <summary>Whether the numbers differ by at most epsilon.</summary>
    public static bool EpsilonEquals(double x, double y, double epsilon) => System.Math.Abs(x - y) <= epsilon;

    /// <summary>How many of the "to" units make one "from" unit; 1 where either has no length (None).</summary>
    public static double UnitScale(UnitSystem from, UnitSystem to) => MetersPer(from) / MetersPer(to);

    static double MetersPer(UnitSystem units)
    {
      switch (units)
      {
        case UnitSystem.Millimeters: return 0.001;
        case UnitSystem.Centimeters: return 0.01;
        case UnitSystem.Decimeters: return 0.1;
        case UnitSystem.Meters: return 1;
        case UnitSystem.Inches: return 0.0254;
        case UnitSystem.Feet: return 0.3048;
        case UnitSystem.Yards: return 0.9144;
        case UnitSystem.PrinterPoints: return 0.0254 / 72;
        case UnitSystem.PrinterPicas: return 0.0254 / 6;
        default: return 1;
      }
    }

    public static uint CRC32(uint crc, int value) => CRC32(crc, BitConverter.GetBytes(value));

    /// <summary>The CRC-32 of the bytes, going on from a CRC of the bytes before them (0 to start).</summary>
    public static uint CRC32(uint crc, byte[] buffer)
    {
      crc = ~crc;
      foreach (var b in buffer ?? new byte[0])
      {
        crc ^= b;
        for (int k = 0; k < 8; k++)
          crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
      }
      return ~crc;
    }

  }
}
