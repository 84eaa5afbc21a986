// Stand-in for the node editor SDK's complex number goo.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_ComplexNumber : GH_QuickCastValue<Complex>
  {
    public GH_ComplexNumber() { }
    public GH_ComplexNumber(Complex value) : base(value) { }
    public GH_ComplexNumber(double real, double imaginary) : base(new Complex(real, imaginary)) { }
    public GH_ComplexNumber(GH_ComplexNumber other) : base(other.m_value) { }

    public override bool IsValid => m_value.IsValid;
    public override string TypeName => "Complex";
    public override string TypeDescription => "A complex number";
    public override IGH_Goo Duplicate() => new GH_ComplexNumber(m_value);
    public override string ToString() => m_value.ToString();
    public override GH_QuickCastType QC_Type => GH_QuickCastType.complex;
    public override double QC_Num() => m_value.Real;
    public override int QC_Hash() => m_value.GetHashCode();
    public override double QC_Distance(IGH_QuickCast other) => (m_value - other.QC_Complex()).Modulus();
    public override int QC_CompareTo(IGH_QuickCast other)
    {
      var o = other.QC_Complex();
      int c = m_value.Real.CompareTo(o.Real);
      return c != 0 ? c : m_value.Imaginary.CompareTo(o.Imaginary);
    }
    public override Complex QC_Complex() => m_value;
    public override Point3d QC_Pt() => new Point3d(m_value.Real, m_value.Imaginary, 0);
    public override Vector3d QC_Vec() => new Vector3d(m_value.Real, m_value.Imaginary, 0);
    public override Interval QC_Interval() => new Interval(m_value.Real, m_value.Imaginary);

    public override bool CastFrom(object source)
    {
      Complex c;
      if (!GH_Convert.TryComplex(source, out c))
        return false;
      m_value = c;
      return true;
    }

    public override bool CastTo<Q>(out Q target) => GH_Convert.CastValue(m_value, out target) || base.CastTo(out target);
  }
}
