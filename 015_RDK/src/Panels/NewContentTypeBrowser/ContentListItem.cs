/*
 * List item that pairs a content name, shown and editable as Text, with a uuid string as its
 * read-only Key.
 */
using Eto.Forms;

namespace RDK.Panels.NewContentTypeBrowser
{
  class ContentListItem : IListItem
  {
    public ContentListItem(string name, string uuid)
    {
      m_name = name;
      m_uuid = uuid;
    }

    string m_name;
    readonly string m_uuid;

    public string Text
    {
      get { return m_name; }
      set { m_name = value; }
    }

    public string Key
    {
      get { return m_uuid; }
    }
  }
}
