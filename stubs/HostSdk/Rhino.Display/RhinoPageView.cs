// Stand-in for the host SDK's page view (a layout): a named, numbered page of a size in the document's page units. Its
// preview is a blank bitmap (nothing draws pages here); it has no details unless a caller adds some, which none does.
using System;
using System.Drawing;

namespace Rhino.Display
{
  public class RhinoPageView : RhinoView
  {
    string m_name;

    internal RhinoPageView(RhinoDoc doc, string name, double width, double height)
    {
      ActiveViewport.Document = doc;
      m_name = Title = name;
      PageWidth = width;
      PageHeight = height;
    }

    public string PageName
    {
      get => m_name;
      set
      {
        if (string.IsNullOrWhiteSpace(value) || value == m_name)
          return;
        m_name = Title = value;
        OnRename();
      }
    }

    /// <summary>Its place among the document's layouts (0 first).</summary>
    public int PageNumber { get; set; }

    public double PageWidth { get; set; }

    public double PageHeight { get; set; }

    /// <summary>A picture of the page: blank here, as nothing draws pages.</summary>
    public Bitmap GetPreviewImage(Size size, bool grayScale) => new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));

    /// <summary>Raised when a page view changes between working on the page and in a detail; this host has no details.</summary>
    public static event EventHandler<PageViewSpaceChangeEventArgs> PageViewSpaceChange;
  }
}
