using System;
using System.Collections.Generic;
using Rhino.UI.Controls;

namespace RDK.DataSources
{
  /// <summary>
  /// The sections handed to the host's native side together (as the render-settings script does). The host keeps them in
  /// a native array; here they are kept in a list and the native pointer is none.
  /// </summary>
  internal class RhinoUiSectionsArray : IDisposable
  {
    readonly List<ICollapsibleSection> m_sections = new List<ICollapsibleSection>();

    public IntPtr CppPointer => IntPtr.Zero;

    public IReadOnlyList<ICollapsibleSection> Sections => m_sections;

    public void Append(ICollapsibleSection section) => m_sections.Add(section);

    public void Dispose() => m_sections.Clear();
  }
}
