/*
 * A tree grid row that also carries an entry's display name and full path.
 */
namespace RDK.Panels.LibsFileExp
{
  public class TreeGridItem : Eto.Forms.TreeGridItem
  {
    public string Name { get; set; }
    public string FullPath { get; set; }
  }
}
