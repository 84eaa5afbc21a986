// Stand-in for the node editor SDK's variant: the value type of expressions (empty, bool, int, double, complex, text, point, vector, plane).
using System;
using System.Globalization;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Expressions
{
  public class GH_Variant
  {
    object m_value;

    public GH_Variant() { Type = GH_VariantType.@null; }
    public GH_Variant(bool value) { Set(GH_VariantType.@bool, value); }
    public GH_Variant(int value) { Set(GH_VariantType.@int, value); }
    public GH_Variant(double value) { Set(GH_VariantType.@double, value); }
    public GH_Variant(Complex value) { Set(GH_VariantType.complex, value); }
    public GH_Variant(string value) { Set(value == null ? GH_VariantType.@null : GH_VariantType.@string, value); }
    public GH_Variant(Point3d value) { Set(GH_VariantType.point, value); }
    public GH_Variant(Vector3d value) { Set(GH_VariantType.vector, value); }
    public GH_Variant(Plane value) { Set(GH_VariantType.plane, value); }

    internal static GH_Variant CreateInvalid()
    {
      var v = new GH_Variant();
      v.Type = GH_VariantType.invalid;
      return v;
    }

    void Set(GH_VariantType type, object value)
    {
      Type = type;
      m_value = value;
    }

    public GH_VariantType Type { get; private set; }

    /// <summary>The value as a plain object (null when empty).</summary>
    internal object Raw => m_value;

    public bool IsNumeric => Type == GH_VariantType.@bool || Type == GH_VariantType.@int || Type == GH_VariantType.@double;

    public bool _Bool
    {
      get
      {
        switch (Type)
        {
          case GH_VariantType.@bool: return (bool)m_value;
          case GH_VariantType.@int: return (int)m_value != 0;
          case GH_VariantType.@double: return (double)m_value != 0;
          case GH_VariantType.@string:
            bool b;
            if (bool.TryParse(((string)m_value).Trim(), out b)) return b;
            break;
        }
        throw new InvalidCastException($"{TypeText} cannot be used as a boolean");
      }
    }

    public int _Int
    {
      get
      {
        switch (Type)
        {
          case GH_VariantType.@bool: return (bool)m_value ? 1 : 0;
          case GH_VariantType.@int: return (int)m_value;
          case GH_VariantType.@double: return Convert.ToInt32(Math.Round((double)m_value));
        }
        return Convert.ToInt32(Math.Round(_Double));
      }
    }

    public double _Double
    {
      get
      {
        switch (Type)
        {
          case GH_VariantType.@bool: return (bool)m_value ? 1 : 0;
          case GH_VariantType.@int: return (int)m_value;
          case GH_VariantType.@double: return (double)m_value;
          case GH_VariantType.complex:
            var c = (Complex)m_value;
            if (c.Imaginary == 0) return c.Real;
            break;
          case GH_VariantType.@string:
            double d;
            if (double.TryParse((string)m_value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
            break;
        }
        throw new InvalidCastException($"{TypeText} cannot be used as a number");
      }
    }

    public Complex _Complex
    {
      get
      {
        if (Type == GH_VariantType.complex) return (Complex)m_value;
        return new Complex(_Double, 0);
      }
    }

    public string _String => ToString();

    public Point3d _Point
    {
      get
      {
        switch (Type)
        {
          case GH_VariantType.point: return (Point3d)m_value;
          case GH_VariantType.vector: var v = (Vector3d)m_value; return new Point3d(v.X, v.Y, v.Z);
          case GH_VariantType.plane: return ((Plane)m_value).Origin;
        }
        throw new InvalidCastException($"{TypeText} cannot be used as a point");
      }
    }

    internal Vector3d _Vector
    {
      get
      {
        switch (Type)
        {
          case GH_VariantType.vector: return (Vector3d)m_value;
          case GH_VariantType.point: var p = (Point3d)m_value; return new Vector3d(p.X, p.Y, p.Z);
        }
        throw new InvalidCastException($"{TypeText} cannot be used as a vector");
      }
    }

    public Plane _Plane
    {
      get
      {
        if (Type == GH_VariantType.plane) return (Plane)m_value;
        throw new InvalidCastException($"{TypeText} cannot be used as a plane");
      }
    }

    internal string TypeText => Type.ToString();

    public GH_Variant Duplicate()
    {
      var v = new GH_Variant();
      v.Type = Type;
      v.m_value = m_value;
      return v;
    }

    /// <summary>The value as node-editor goo; null when empty.</summary>
    public IGH_Goo ToGoo()
    {
      switch (Type)
      {
        case GH_VariantType.@bool: return new GH_Boolean((bool)m_value);
        case GH_VariantType.@int: return new GH_Integer((int)m_value);
        case GH_VariantType.@double: return new GH_Number((double)m_value);
        case GH_VariantType.complex: return new GH_ComplexNumber((Complex)m_value);
        case GH_VariantType.@string: return new GH_String((string)m_value);
        case GH_VariantType.point: return new GH_Point((Point3d)m_value);
        case GH_VariantType.vector: return new GH_Vector((Vector3d)m_value);
        case GH_VariantType.plane: return new GH_ObjectWrapper(m_value);
      }
      return null;
    }

    public override string ToString()
    {
      switch (Type)
      {
        case GH_VariantType.@null: return "Null";
        case GH_VariantType.invalid: return "Invalid";
        case GH_VariantType.@bool: return (bool)m_value ? "True" : "False";
        case GH_VariantType.@double: return ((double)m_value).ToString(CultureInfo.InvariantCulture);
        case GH_VariantType.@int: return ((int)m_value).ToString(CultureInfo.InvariantCulture);
        case GH_VariantType.@string: return (string)m_value;
        case GH_VariantType.point: var p = (Point3d)m_value; return $"{{{p.X.ToString(CultureInfo.InvariantCulture)}, {p.Y.ToString(CultureInfo.InvariantCulture)}, {p.Z.ToString(CultureInfo.InvariantCulture)}}}";
        case GH_VariantType.vector: var v = (Vector3d)m_value; return $"{{{v.X.ToString(CultureInfo.InvariantCulture)}, {v.Y.ToString(CultureInfo.InvariantCulture)}, {v.Z.ToString(CultureInfo.InvariantCulture)}}}";
      }
      return m_value?.ToString() ?? "Null";
    }
  }
}
