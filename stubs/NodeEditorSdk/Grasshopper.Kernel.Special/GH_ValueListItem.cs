// Stand-in for the node editor's value list item: a name and the expression of its value.
namespace Grasshopper.Kernel.Special
{
  public class GH_ValueListItem
  {
    public GH_ValueListItem(string name, string expression)
    {
      Name = name;
      Expression = expression;
    }

    public string Name { get; set; }

    public string Expression { get; set; }
  }
}
