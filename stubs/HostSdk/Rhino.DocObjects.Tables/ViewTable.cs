// Stand-in for the host SDK's view table: the document's views, at first one, "Top", a plan view of the world XY plane,
// and the page views (layouts) added to it; one is active. This host draws nothing, so a redraw does nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;

namespace Rhino.DocObjects.Tables
{
  public class ViewTable : IEnumerable<RhinoView>
  {
    readonly List<RhinoView> m_views = new List<RhinoView>();
    readonly RhinoDoc m_doc;
    RhinoView m_active;

    internal ViewTable(RhinoDoc doc)
    {
      m_doc = doc;
      m_active = new RhinoView { Title = "Top" };
      m_active.ActiveViewport.Document = doc;
      m_views.Add(m_active);
    }

    /// <summary>The view being worked in; making another active raises its SetActive event.</summary>
    public RhinoView ActiveView
    {
      get => m_active;
      set
      {
        if (value == null || value == m_active || !m_views.Contains(value))
          return;
        m_active = value;
        value.OnSetActive();
      }
    }

    public void Redraw() { }

    /// <summary>The view whose main viewport has that title; null when there is none.</summary>
    public RhinoView Find(string mainViewportTitle, bool compareCaseSensitive) =>
      m_views.FirstOrDefault(v => string.Equals(v.Title, mainViewportTitle, compareCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));

    /// <summary>Whether the views redraw; no view draws here, so it is only kept.</summary>
    public bool RedrawEnabled { get; set; } = true;

    /// <summary>The model views (standard views) and the layouts (page views) asked for.</summary>
    public RhinoView[] GetViewList(bool includeStandardViews, bool includePageViews) =>
      m_views.Where(v => v is RhinoPageView ? includePageViews : includeStandardViews).ToArray();

    /// <summary>The model views (not the layouts).</summary>
    public RhinoView[] GetStandardRhinoViews() => GetViewList(true, false);

    /// <summary>The view with a viewport of that id; null when there is none.</summary>
    public RhinoView Find(Guid mainViewportId) => m_views.FirstOrDefault(v => v.ActiveViewportID == mainViewportId);

    public IEnumerator<RhinoView> GetEnumerator() => m_views.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>The document's layouts, in page order.</summary>
    public RhinoPageView[] GetPageViews() => m_views.OfType<RhinoPageView>().OrderBy(p => p.PageNumber).ToArray();

    /// <summary>Adds a layout of that name and size (in the document's page units) after the others, and makes it active.</summary>
    public RhinoPageView AddPageView(string title, double pageWidth, double pageHeight)
    {
      var page = new RhinoPageView(m_doc, string.IsNullOrWhiteSpace(title) ? $"Page {GetPageViews().Length + 1}" : title, pageWidth, pageHeight)
      {
        PageNumber = GetPageViews().Length
      };
      m_views.Add(page);
      page.OnCreate();
      ActiveView = page;
      return page;
    }
  }
}
