// Stand-in for the host SDK's collection a plug-in adds its object properties pages to.
using System.Collections.Generic;

namespace Rhino.UI
{
  public class ObjectPropertiesPageCollection
  {
    internal readonly List<ObjectPropertiesPage> Pages = new List<ObjectPropertiesPage>();

    internal ObjectPropertiesPageCollection() { }

    public void Add(ObjectPropertiesPage page)
    {
      if (page != null)
        Pages.Add(page);
    }
  }
}
