// Stand-in for the host SDK's object manager tree item: a row of an object manager panel's tree, for one node.
namespace Rhino.ObjectManager
{
  public class ObjectManagerTreeGridItem : Eto.Forms.TreeGridItem
  {
    public ObjectManagerNode Node { get; set; }

    public string Name { get; set; }

    /// <summary>The name the row shows; a name typed in its cell is the row's name.</summary>
    public string DisplayName
    {
      get => Node?.LocalizedName ?? Name;
      set => Name = value;
    }

    public string Tooltip => Node?.ToolTip ?? "";

    /// <summary>Whether the row's name is being edited.</summary>
    public bool Editing { get; set; }

    /// <summary>The row's decoration (a note drawn beside the name).</summary>
    public string Decoration { get; set; }
  }
}
