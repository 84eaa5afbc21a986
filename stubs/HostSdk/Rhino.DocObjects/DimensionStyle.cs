// Stand-in for the host SDK's annotation style; this host keeps no annotation styles.
namespace Rhino.DocObjects
{
  public class DimensionStyle
  {
    public DimensionStyle() { }
  }
}
