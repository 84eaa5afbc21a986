#pragma warning disable 1591

using System;
using Rhino.UI.Controls;

namespace RDK.Rendering
{
  ///<summary>Creates the view models of the rendering sections.</summary>
  public class RenderingViewModelFactory : InternalRdkViewModelFactory
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RenderingViewModelFactory"/> class.
    /// </summary>
    public RenderingViewModelFactory()
    {
    }

    /// <summary>
    /// Factory for given section view model Id.
    /// </summary>
    /// <param name="id">ID of the section.</param>
    /// <returns>Pointer to the view model implementation if available; IntPtr.Zero otherwise.</returns>
    public override IntPtr Get(Guid id)
    {
      // Only the rendering view model id is served; the section classes return the same id from
      // ViewModelId.
      if (typeof(RdkRenderingViewModel).GUID == id)
      {
        IRdkViewModel viewModel = new RdkRenderingViewModel();
        // The caller receives the native pointer of the new view model, not the managed object.
        return ((IHasCppImplementation)viewModel).CppPointer;
      }

      return IntPtr.Zero;
    }
  }
}
#pragma warning restore 1591
