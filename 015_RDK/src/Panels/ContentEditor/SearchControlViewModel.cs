using Rhino;
using Rhino.Render;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using RDK.Controls;

namespace RDK.Panels.ContentEditor
{
  class SearchControlViewModel : GenericController
  {
    /// <summary>
    ///   This private getter must cast data to the expected type, public to help testing.
    /// </summary>
    public RenderContentCollection RenderContentCollectionReader
    {
      // Any data that is not a RenderContentCollection comes back as null, which callers treat as
      // "nothing to show".
      get { return GetData(ProviderIds.ContentDisplayCollection, false, false) as RenderContentCollection; }
    }
  }
}
