// Stand-in for the host SDK's IHasCppImplementation: a managed object with a native twin.
using System;

namespace Rhino.UI.Controls
{
  public interface IHasCppImplementation
  {
    IntPtr CppPointer { get; }
  }
}
