// Stand-in for the node editor SDK's type library: the goo types by field.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
  public static class GH_TypeLib
  {
    public static readonly Type t_gh_bool = typeof(GH_Boolean);
    public static readonly Type t_string = typeof(string);
    public static readonly Type t_gh_string = typeof(GH_String);
    public static readonly Type t_gh_int = typeof(GH_Integer);
    public static readonly Type t_gh_number = typeof(GH_Number);
    public static readonly Type t_gh_complexnumber = typeof(GH_ComplexNumber);
    public static readonly Type t_gh_matrix = typeof(GH_Matrix);
    public static readonly Type t_gh_interval = typeof(GH_Interval);
    public static readonly Type t_gh_colour = typeof(GH_Colour);
    public static readonly Type t_gh_point = typeof(GH_Point);
    public static readonly Type t_gh_vector = typeof(GH_Vector);
  }
}
