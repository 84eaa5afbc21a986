using Eto.Drawing;
using Eto.Forms;
using Rhino;

namespace RDK.Panels
{
  /// <summary>
  /// A tree grid item that carries a name.
  /// </summary>
  internal class CustomTreeGridItem : TreeGridItem
  {
    private string m_name;
    /// <summary>
    /// Plain field-backed property: no validation, so null or empty names are stored unchanged.
    /// </summary>
    public string Name
    {
      get { return m_name; }
      set { m_name = value; }
    }
  }
}
