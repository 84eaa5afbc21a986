// Stand-in for the host SDK's variant: one value of the kinds render contents and their user interfaces pass around
// (bool, integer, float, double, colour, 2-D and 3-D vectors, text, date and time), or none; it converts between them
// where the conversion has a plain meaning, and can be marked as varying (for a selection of differing values).
using System;
using System.Globalization;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.Render
{
  public class Variant : IDisposable
  {
    public enum VariantTypes
    {
      Null,
      Bool,
      Integer,
      Float,
      Double,
      Color,
      Vector2d,
      Vector3d,
      String,
      Time,
      Enumeration,
      Boolean = Bool,
      Color4f = Color,
    }

    /// <summary>The kinds under their other names (a kind of its own, which stands for a VariantTypes value).</summary>
    public struct Types
    {
      readonly VariantTypes m_type;

      Types(VariantTypes type) { m_type = type; }

      public static readonly Types None = new Types(VariantTypes.Null);
      public static readonly Types Bool = new Types(VariantTypes.Bool);
      public static readonly Types Int = new Types(VariantTypes.Integer);
      public static readonly Types Integer = new Types(VariantTypes.Integer);
      public static readonly Types Float = new Types(VariantTypes.Float);
      public static readonly Types Double = new Types(VariantTypes.Double);
      public static readonly Types Color = new Types(VariantTypes.Color);
      public static readonly Types Point2d = new Types(VariantTypes.Vector2d);
      public static readonly Types Point3d = new Types(VariantTypes.Vector3d);
      public static readonly Types String = new Types(VariantTypes.String);
      public static readonly Types DateTime = new Types(VariantTypes.Time);
      public static readonly Types Enumeration = new Types(VariantTypes.Enumeration);

      public static implicit operator VariantTypes(Types type) => type.m_type;

      public static bool operator ==(Types a, Types b) => a.m_type == b.m_type;

      public static bool operator !=(Types a, Types b) => a.m_type != b.m_type;

      public override bool Equals(object obj) => obj is Types t && t.m_type == m_type;

      public override int GetHashCode() => m_type.GetHashCode();
    }

    object m_value;

    public Variant() { }

    public Variant(bool value) => Set(value, VariantTypes.Bool);

    public Variant(bool? value)
    {
      if (value.HasValue)
        Set(value.Value, VariantTypes.Bool);
    }

    public Variant(int value) => Set(value, VariantTypes.Integer);

    public Variant(float value) => Set(value, VariantTypes.Float);

    public Variant(double value) => Set(value, VariantTypes.Double);

    public Variant(string value) => Set(value, value == null ? VariantTypes.Null : VariantTypes.String);

    public Variant(Color4f value) => Set(value, VariantTypes.Color);

    public Variant(System.Drawing.Color value) => Set(new Color4f(value), VariantTypes.Color);

    public Variant(System.Drawing.Color? value)
    {
      if (value.HasValue)
        Set(new Color4f(value.Value), VariantTypes.Color);
    }

    public Variant(Vector2d value) => Set(value, VariantTypes.Vector2d);

    public Variant(Vector3d value) => Set(value, VariantTypes.Vector3d);

    public Variant(DateTime value) => Set(value, VariantTypes.Time);

    /// <summary>A native variant: the value the host's variant at the pointer holds (a pointer to a variant here); none for none.</summary>
    public Variant(IntPtr pVariant) => Set(pVariant == IntPtr.Zero ? null : System.Runtime.InteropServices.GCHandle.FromIntPtr(pVariant).Target as Variant);

    /// <summary>A value of any of the kinds (by what it is); none for anything else.</summary>
    public Variant(object value)
    {
      switch (value)
      {
        case Variant v: m_value = v.m_value; Type = v.Type; Varies = v.Varies; break;
        case bool b: Set(b, VariantTypes.Bool); break;
        case int i: Set(i, VariantTypes.Integer); break;
        case float f: Set(f, VariantTypes.Float); break;
        case double d: Set(d, VariantTypes.Double); break;
        case string s: Set(s, VariantTypes.String); break;
        case Color4f c: Set(c, VariantTypes.Color); break;
        case System.Drawing.Color c: Set(new Color4f(c), VariantTypes.Color); break;
        case Vector2d v2: Set(v2, VariantTypes.Vector2d); break;
        case Point2d p2: Set(new Vector2d(p2.X, p2.Y), VariantTypes.Vector2d); break;
        case Vector3d v3: Set(v3, VariantTypes.Vector3d); break;
        case Point3d p3: Set(new Vector3d(p3), VariantTypes.Vector3d); break;
        case DateTime t: Set(t, VariantTypes.Time); break;
        case Enum e: Set(Convert.ToInt32(e, CultureInfo.InvariantCulture), VariantTypes.Integer); break;
      }
    }

    /// <summary>Takes the value (and kind) of another variant; none for null.</summary>
    internal void Set(Variant other)
    {
      Set(other?.m_value, other?.Type ?? VariantTypes.Null);
      Varies = other?.Varies ?? false;
    }

    void Set(object value, VariantTypes type)
    {
      m_value = value;
      Type = type;
    }

    public VariantTypes Type { get; private set; } = VariantTypes.Null;

    /// <summary>Whether there is no value; setting it true empties the variant.</summary>
    public bool IsNull
    {
      get => Type == VariantTypes.Null;
      set
      {
        if (value)
          Set(null, VariantTypes.Null);
      }
    }

    /// <summary>Whether the value stands for several differing values.</summary>
    public bool Varies { get; set; }

    /// <summary>The value itself; null for none.</summary>
    public object AsObject() => m_value;

    public bool ToBoolean() => ToBoolean(null);

    public bool ToBoolean(IFormatProvider provider) => m_value is string s ? bool.TryParse(s, out var b) && b : m_value is IConvertible && Convert.ToBoolean(m_value, provider ?? CultureInfo.InvariantCulture);

    public int ToInt32() => ToInt32(null);

    public int ToInt32(IFormatProvider provider) => m_value is IConvertible && !(m_value is DateTime) ? Convert.ToInt32(m_value, provider ?? CultureInfo.InvariantCulture) : 0;

    public double ToDouble() => ToDouble(null);

    public double ToDouble(IFormatProvider provider) => m_value is IConvertible && !(m_value is DateTime) ? Convert.ToDouble(m_value, provider ?? CultureInfo.InvariantCulture) : 0.0;

    public float ToSingle() => (float)ToDouble();

    public override string ToString() => ToString(null);

    public string ToString(IFormatProvider provider) => m_value == null ? "" : Convert.ToString(m_value, provider ?? CultureInfo.InvariantCulture);

    public Color4f ToColor4f() => m_value is Color4f c ? c : Color4f.Black;

    public System.Drawing.Color ToSystemColor() => ToColor4f().AsSystemColor();

    public Vector2d ToVector2d() => m_value is Vector2d v ? v : m_value is Vector3d v3 ? new Vector2d(v3.X, v3.Y) : new Vector2d(0, 0);

    public Vector3d ToVector3d() => m_value is Vector3d v ? v : m_value is Vector2d v2 ? new Vector3d(v2.X, v2.Y, 0) : Vector3d.Zero;

    public DateTime ToDateTime() => m_value is DateTime t ? t : DateTime.MinValue;

    public void Dispose() { }
  }
}
