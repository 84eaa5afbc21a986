// Stand-in for the node editor SDK's help page formatter: a title, description, contact and remarks as an HTML page.
using System.Collections.Generic;
using System.Text;

namespace Grasshopper.GUI.HTML
{
  public class GH_HtmlFormatter
  {
    readonly List<string> m_remarks = new List<string>();

    public string Title { get; set; }
    public string Description { get; set; }
    public string ContactURI { get; set; }

    public void AddRemark(string remark) => m_remarks.Add(remark);

    /// <summary>A remark in those colours (the page stand-in writes it as a plain remark).</summary>
    public void AddRemark(string remark, GH_HtmlFormatterPalette background, GH_HtmlFormatterPalette foreground) => m_remarks.Add(remark);

    public string HtmlFormat()
    {
      var sb = new StringBuilder("<HTML><BODY>");
      sb.Append("<H1>").Append(Title).Append("</H1><P>").Append(Description).Append("</P>");
      foreach (var remark in m_remarks)
        sb.Append("<P>").Append(remark).Append("</P>");
      if (!string.IsNullOrEmpty(ContactURI))
        sb.Append("<P>").Append(ContactURI).Append("</P>");
      return sb.Append("</BODY></HTML>").ToString();
    }
  }
}
