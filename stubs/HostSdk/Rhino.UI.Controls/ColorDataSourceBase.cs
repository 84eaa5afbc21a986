// Stand-in for the host SDK's colour data source: a managed source of one colour (read and set) that the native side
// reaches by the serial number of its instance.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public abstract class ColorDataSourceBase : IDisposable
  {
    static int g_next_serial = 1;
    static readonly Dictionary<int, ColorDataSourceBase> g_sources = new Dictionary<int, ColorDataSourceBase>();

    protected ColorDataSourceBase()
    {
      SerialNumber = g_next_serial++;
      g_sources[SerialNumber] = this;
    }

    public int SerialNumber { get; }

    /// <summary>The source's native twin: the host makes none here.</summary>
    public IntPtr CppPointer => IntPtr.Zero;

    /// <summary>The source with that serial number, while it is alive.</summary>
    public static ColorDataSourceBase FromSerialNumber(int serial) => g_sources.TryGetValue(serial, out var source) ? source : null;

    public abstract Display.Color4f? GetColor();

    public abstract bool SetColor(Display.Color4f color);

    public virtual bool UsesAlpha() => false;

    public virtual void SupportedUuidData(ref Rhino.Runtime.InteropWrappers.SimpleArrayGuid aSimpleUuid) { }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    public virtual void Dispose(bool bDisposing) => g_sources.Remove(SerialNumber);
  }
}
