/*
 * Event data naming an RUI file collection and a file ID; File looks the file up in that
 * collection each time it is read.
 */
namespace Toolbars
{
  using Rhino.UI;
  using System;

  class RuiFileCollectionEventArgs : EventArgs
  {
    public RuiFileCollectionEventArgs(RuiFileCollection collection, Guid fileId)
    {
      Collection = collection;
      FileId = fileId;
    }

    public RuiFileCollection Collection { get; }

    public Guid FileId { get; }

    // ReadOnly
    public RuiFile File
    {
      get { return Collection.File(FileId); }
    }
  }
}
