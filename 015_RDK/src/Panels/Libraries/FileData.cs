/*
 * Copies a file object's name, path, folder flag and hidden flag into plain properties, with
 * HasParent true when Parent() is non-null; Image stays null until set. ImageUpdateEventArgs
 * carries one FileData to image listeners.
 */
using Eto.Drawing;
using RDK.DataSources;

namespace RDK.Panels.Libraries
{
  internal class FileData
  {
    public string Name { get; set; }
    public string FullPath { get; set; }
    public bool IsFolder { get; set; }
    public bool HasParent { get; set; }
    public Bitmap Image { get; set; }
    public bool IsHidden { get; set; }

    public FileData(FileObject fo)
    {
      Name = fo.Name();
      FullPath = fo.FullPath();
      IsFolder = fo.IsFolder();
      IsHidden = fo.IsHidden();

      var hasParent = fo.Parent() != null;
      HasParent = hasParent;
    }
  }

  internal class ImageUpdateEventArgs : System.EventArgs
  {
    public FileData FileData;
  }
}
