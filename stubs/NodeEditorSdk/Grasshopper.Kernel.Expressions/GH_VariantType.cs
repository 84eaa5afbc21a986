// Stand-in for the node editor SDK's variant type tags (with the alternative names its callers spell).
namespace Grasshopper.Kernel.Expressions
{
  public enum GH_VariantType
  {
    @null = 0,
    Null = @null,
    Empty = @null,
    Unset = @null,
    invalid = 1,
    unknown = invalid,
    @bool = 2,
    @int = 3,
    rational = @int,
    @double = 4,
    real = @double,
    complex = 5,
    @string = 6,
    point = 7,
    vector = 8,
    plane = 9,
    matrix = 10,
  }
}
