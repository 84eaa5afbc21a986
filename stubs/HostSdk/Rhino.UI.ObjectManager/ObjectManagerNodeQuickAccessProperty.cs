// Stand-in for the host SDK's quick access property of an object manager node: a node parameter shown in a column.
namespace Rhino.UI.ObjectManager
{
  public class ObjectManagerNodeQuickAccessProperty
  {
    public System.Guid Id { get; set; }

    public string ParameterName { get; set; } = "";

    public string DisplayName { get; set; } = "";

    public bool Editable { get; set; }

    public System.Drawing.Bitmap Image(System.Drawing.Size size, Rhino.ObjectManager.ObjectManagerImageUsage usage) => null;
  }
}
