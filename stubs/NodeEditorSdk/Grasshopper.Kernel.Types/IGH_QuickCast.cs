// Stand-in for the node editor SDK's quick-cast interface: a primitive value read as any other primitive.
using System.Drawing;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public interface IGH_QuickCast
  {
    GH_QuickCastType QC_Type { get; }
    int QC_Hash();
    double QC_Distance(IGH_QuickCast other);
    int QC_CompareTo(IGH_QuickCast other);
    bool QC_Bool();
    int QC_Int();
    double QC_Num();
    string QC_Text();
    Color QC_Col();
    Point3d QC_Pt();
    Vector3d QC_Vec();
    Complex QC_Complex();
    Interval QC_Interval();
    Matrix QC_Matrix();
  }
}
