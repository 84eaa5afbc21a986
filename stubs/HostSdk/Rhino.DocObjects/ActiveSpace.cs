// Stand-in for the host SDK's spaces a view shows: the model, or a layout's page.
namespace Rhino.DocObjects
{
  public enum ActiveSpace
  {
    None = 0,
    ModelSpace = 1,
    PageSpace = 2
  }
}
