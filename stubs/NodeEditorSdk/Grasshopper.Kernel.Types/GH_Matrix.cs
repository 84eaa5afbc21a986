// Stand-in for the node editor SDK's matrix goo.
using System.Text;

namespace Grasshopper.Kernel.Types
{
  public class GH_Matrix : GH_QuickCastValue<Rhino.Geometry.Matrix>
  {
    public GH_Matrix() { }
    public GH_Matrix(Rhino.Geometry.Matrix value) : base(value) { }
    public GH_Matrix(GH_Matrix other) : base(CloneMatrix(other.m_value)) { }

    /// <summary>A deep copy (null stays null).</summary>
    public static Rhino.Geometry.Matrix CloneMatrix(Rhino.Geometry.Matrix matrix) => matrix?.Duplicate();

    public override bool IsValid => m_value != null && m_value.RowCount > 0 && m_value.ColumnCount > 0;
    public override string TypeName => "Matrix";
    public override string TypeDescription => "A matrix of numbers";
    public override IGH_Goo Duplicate() => new GH_Matrix(CloneMatrix(m_value));
    public override string ToString() => m_value == null ? "Null matrix" : $"Matrix ({m_value.RowCount}×{m_value.ColumnCount}) [{QC_Text().Replace(";", "; ")}]";
    public override GH_QuickCastType QC_Type => GH_QuickCastType.matrix;
    public override double QC_Num()
    {
      if (m_value != null && m_value.RowCount == 1 && m_value.ColumnCount == 1)
        return m_value[0, 0];
      throw new System.InvalidCastException("Only a 1×1 matrix can be read as a number");
    }
    public override string QC_Text()
    {
      if (m_value == null) return ToString();
      var sb = new StringBuilder();
      for (int r = 0; r < m_value.RowCount; r++)
      {
        if (r > 0) sb.Append(';');
        for (int c = 0; c < m_value.ColumnCount; c++)
          sb.Append(c > 0 ? "," : "").Append(Format(m_value[r, c]));
      }
      return sb.ToString();
    }
    public override int QC_Hash() => QC_Text().GetHashCode();
    public override int QC_CompareTo(IGH_QuickCast other) => string.CompareOrdinal(QC_Text(), other.QC_Text());
    public override Rhino.Geometry.Matrix QC_Matrix() => m_value;

    public override bool CastFrom(object source)
    {
      Rhino.Geometry.Matrix m;
      if (!GH_Convert.TryMatrix(source, out m))
        return false;
      m_value = m;
      return true;
    }

    public override bool CastTo<Q>(out Q target) => GH_Convert.CastValue(m_value, out target) || base.CastTo(out target);
  }
}
