using Rhino.UI.Controls;
using System;

namespace RDK.Controls.BreadCrumbUI
{
  /// <summary>
  /// Creates bread crumb view models
  /// </summary>
  public class BreadCrumbViewModelFactory : InternalRdkViewModelFactory
  {
    public BreadCrumbViewModelFactory()
    {
    }

    /// <summary>
    /// Return a specified view model
    /// </summary>
    /// <param name="id">view model Id</param>
    public override IntPtr Get(System.Guid id)
    {
      // Only this view model's Guid is recognized. Any other id returns IntPtr.Zero, meaning
      // nothing was created.
      if (typeof(RdkBreadCrumbViewModel).GUID == id)
      {
        RdkBreadCrumbViewModel myTabViewModel = new RdkBreadCrumbViewModel();

        return myTabViewModel.CppPointer;
      }
      return IntPtr.Zero;
    }
  }
}
