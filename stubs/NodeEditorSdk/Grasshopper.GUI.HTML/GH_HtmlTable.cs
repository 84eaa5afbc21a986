// Stand-in for the node editor SDK's HTML table: rows × columns of text written as an HTML table.
using System.Net;
using System.Text;

namespace Grasshopper.GUI.HTML
{
  public class GH_HtmlTable
  {
    readonly string[,] m_content;
    readonly bool m_header;

    public GH_HtmlTable(int rows, int columns, bool header)
    {
      m_content = new string[rows, columns];
      m_header = header;
    }

    // The indexed-property setter, as its callers spell it.
    public void set_Content(int row, int column, string value) => m_content[row, column] = value;

    public string FormatHtml()
    {
      var sb = new StringBuilder("<TABLE>");
      for (int r = 0; r < m_content.GetLength(0); r++)
      {
        sb.Append("<TR>");
        string cell = r == 0 && m_header ? "TH" : "TD";
        for (int c = 0; c < m_content.GetLength(1); c++)
          sb.Append('<').Append(cell).Append('>').Append(WebUtility.HtmlEncode(m_content[r, c] ?? "")).Append("</").Append(cell).Append('>');
        sb.Append("</TR>");
      }
      return sb.Append("</TABLE>").ToString();
    }
  }
}
