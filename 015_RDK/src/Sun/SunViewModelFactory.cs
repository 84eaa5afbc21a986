/*
 * Returns a new SunViewModel's CppPointer for SunViewModel's Guid, the id both sun sections report
 * as ViewModelId; any other id gives IntPtr.Zero.
 */
using System;

using Rhino.UI.Controls;

namespace RDK.Sun
{
  public class SunViewModelFactory : InternalRdkViewModelFactory
  {

    public override IntPtr Get(System.Guid id)
    {
      if (typeof(SunViewModel).GUID == id)
      {
        IRdkViewModel viewModel = new SunViewModel();
        return viewModel.CppPointer;
      }

      return IntPtr.Zero;
    }
  }
}
