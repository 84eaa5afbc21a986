// Stand-in for the host SDK's ICppImpl: a managed implementation the native side creates and deletes by serial number.
using System;

namespace Rhino.UI.Controls
{
  public interface ICppImpl<T>
  {
    IntPtr CreateCppImpl(int serial);

    void DeleteCppImpl(IntPtr cpp);

    T ToInterface();
  }
}
