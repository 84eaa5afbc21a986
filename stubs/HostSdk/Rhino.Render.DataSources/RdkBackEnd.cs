// Stand-in for the host SDK's RdkBackEnd: holds a back end the host made for a panel's view models, and ends it.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class RdkBackEnd
  {
    IntPtr m_back_end;

    /// <summary>The host's back end the pointer points to (none for no pointer).</summary>
    public RdkBackEnd(IntPtr pBackEnd) { m_back_end = pBackEnd; }

    /// <summary>Ends the host's back end: it stops giving its view models data and events.</summary>
    public void Dispose()
    {
      if (m_back_end == IntPtr.Zero)
        return;
      var handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(m_back_end);
      (handle.Target as IDisposable)?.Dispose();
      handle.Free();
      m_back_end = IntPtr.Zero;
    }

    public RdkBackEnd(object p) { }
  }
}
