using Eto.Forms;

namespace Commands.ViewModels
{
  /// <summary>
  /// A row of the named selections panel's tree, written from its callers: a named selection (a top row) or one kind
  /// of its objects (a child row), with its icon.
  /// </summary>
  public class NsGridItem : TreeGridItem
  {
    public NamedSelection NamedSelection { get; set; }

    public Eto.Drawing.Image Bitmap { get; set; }
  }
}
