/*
 * A table layout that stores a thumbnail mode, a thumbnail size, an observable collection of
 * thumbnail data and an array list given to its constructor, without adding any cells itself.
 */
using RDK.Controls.ThumbnailUI;
using System.Collections;
using System.Collections.ObjectModel;
using Eto;
using Eto.Drawing;
using Eto.Forms;


namespace RDK.Controls.NewContentControl
{
  class GridLayout : TableLayout
  {
    IRhRdkThumbnailList_Modes m_mode;
    Size m_thumbnail_size;

    public IRhRdkThumbnailList_Modes Mode
    {
      get { return this.m_mode; }
      set
      {
        // Assigns only when the mode differs, and no other work follows the change.
        if (value != this.m_mode)
        {
          this.m_mode = value;
        }
      }
    }

    ObservableCollection<InternalThumbData> m_collection = null;
    private ArrayList m_collection_items;

    /// <summary>
    /// Keeps references to the caller's collection and list rather than copies, so later changes by
    /// the caller show up here.
    /// </summary>
    public GridLayout(ObservableCollection<InternalThumbData> collection, IRhRdkThumbnailList_Modes m, Size size, ArrayList list)
    {
      m_collection_items = list;
      m_collection = collection;
      m_thumbnail_size = size;
      this.m_mode = m;
    }

  }
}
