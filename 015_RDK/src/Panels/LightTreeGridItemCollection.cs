using Eto.Forms;
using System.Collections.Generic;

namespace RDK.Panels
{
  /// <summary>
  /// Collection for <see cref="LightElement"/> items
  /// </summary>
  public class LightTreeGridItemCollection : DataStoreCollection<LightElement>, ITreeGridStore<LightElement>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="LightTreeGridItemCollection"/> class.
    /// </summary>
    public LightTreeGridItemCollection()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LightTreeGridItemCollection"/> class with the specified items
    /// </summary>
    /// <param name="items">Items to initialize with</param>
    public LightTreeGridItemCollection(IEnumerable<LightElement> items)
        : base(items)
    {
    }
  }
}
