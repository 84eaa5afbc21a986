// Stand-in for the host SDK's CppImplBase: ties a managed implementation of a native UI interface to a serial
// number, and keeps the client properties the native side would hold for it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.UI.Controls
{
  public class CppImplBase<TImpl, TInterface> : IDisposable
    where TImpl : class, ICppImpl<TInterface>
    where TInterface : class
  {
    static readonly Dictionary<int, CppImplBase<TImpl, TInterface>> g_by_serial = new Dictionary<int, CppImplBase<TImpl, TInterface>>();
    static readonly Dictionary<(int, string), object> g_client_properties = new Dictionary<(int, string), object>();
    static int g_next_serial;

    readonly TImpl m_impl;
    readonly int m_serial;

    public CppImplBase(TImpl impl)
    {
      m_impl = impl;
      m_serial = ++g_next_serial;
      g_by_serial[m_serial] = this;
      CppPointer = impl.CreateCppImpl(m_serial);
    }

    public IntPtr CppPointer { get; private set; }

    /// <summary>The implementations tied now (made and not disposed).</summary>
    internal static List<TImpl> Implementations => g_by_serial.Values.Select(b => b.m_impl).ToList();

    public static TImpl FromSerialNumber(int serial) => g_by_serial.TryGetValue(serial, out var b) ? b.m_impl : null;

    /// <summary>The interface of the implementation with that native pointer; null for none (or a null pointer).</summary>
    public static TInterface Find(IntPtr cpp) =>
      cpp == IntPtr.Zero ? null : g_by_serial.Values.FirstOrDefault(b => b.CppPointer == cpp)?.m_impl.ToInterface();

    public static T GetClientProperty<T>(string name, int serial, T defaultValue) =>
      g_client_properties.TryGetValue((serial, name), out var value) && value is T t ? t : defaultValue;

    public static void SetClientProperty<T>(string name, int serial, T value) => g_client_properties[(serial, name)] = value;

    public void Dispose()
    {
      if (!g_by_serial.Remove(m_serial))
        return;
      m_impl.DeleteCppImpl(CppPointer);
      CppPointer = IntPtr.Zero;
    }
  }
}
