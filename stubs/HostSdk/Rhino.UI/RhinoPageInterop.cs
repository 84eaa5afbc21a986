// Stand-in for the host SDK's page interop: the page object a pointer the host hands out stands for.
using System;

namespace Rhino.UI
{
  public static class RhinoPageInterop
  {
    /// <summary>The page that pointer (from Runtime.Interop) stands for; null for any other pointer.</summary>
    public static OptionsDialogPage StackedDialogPageFromUnmanagedPointer(IntPtr pointer) => Rhino.Runtime.Interop.FromPointer(pointer) as OptionsDialogPage;
  }
}
