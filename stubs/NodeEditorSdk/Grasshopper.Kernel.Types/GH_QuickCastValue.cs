// Stand-in helper for the node editor SDK's quick casts: the shared rules by which one primitive reads as another.
using System;
using System.Drawing;
using System.Globalization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  /// <summary>Base of the primitive goo types: each gives its value as a number, text, point, … by these plain rules.</summary>
  public abstract class GH_QuickCastValue<T> : GH_Goo<T>, IGH_QuickCast
  {
    protected GH_QuickCastValue() { }
    protected GH_QuickCastValue(T value) : base(value) { }
    protected GH_QuickCastValue(GH_QuickCastValue<T> other) : base(other) { }

    public abstract GH_QuickCastType QC_Type { get; }
    public virtual int QC_Hash() => m_value == null ? 0 : m_value.GetHashCode();
    public virtual double QC_Distance(IGH_QuickCast other) => Math.Abs(QC_Num() - other.QC_Num());
    public virtual int QC_CompareTo(IGH_QuickCast other) => QC_Num().CompareTo(other.QC_Num());
    public virtual bool QC_Bool() => QC_Num() != 0;
    public virtual int QC_Int() => Convert.ToInt32(Math.Round(QC_Num(), MidpointRounding.AwayFromZero));
    public abstract double QC_Num();
    public virtual string QC_Text() => ToString();
    public virtual Color QC_Col()
    {
      int v = Math.Max(0, Math.Min(255, QC_Int()));
      return Color.FromArgb(255, v, v, v);
    }
    public virtual Point3d QC_Pt() { double v = QC_Num(); return new Point3d(v, v, v); }
    public virtual Vector3d QC_Vec() { double v = QC_Num(); return new Vector3d(v, v, v); }
    public virtual Complex QC_Complex() => new Complex(QC_Num(), 0);
    public virtual Interval QC_Interval() { double v = QC_Num(); return new Interval(v, v); }
    public virtual Matrix QC_Matrix() { var m = new Matrix(1, 1); m[0, 0] = QC_Num(); return m; }

    protected static string Format(double value) => value.ToString(CultureInfo.InvariantCulture);
  }
}
