/*
 * Creates sun panel sections on request. The requested Guid is compared with each section class's
 * Guid attribute, and the matching section is constructed and its CppPointer returned. An
 * unrecognised id yields IntPtr.Zero.
 */
using System;

using Rhino.UI.Controls;

namespace RDK.Sun
{
  public class SunSectionFactory : Rhino.UI.Controls.CollapsibleSectionImpl.Factory
  {

    public override IntPtr Get(System.Guid id)
    {
      if (typeof(SunOptionsSection).GUID == id)
      {
        ICollapsibleSection section = new SunOptionsSection();
        return section.CppPointer;
      }

      if (typeof(SunPositionSection).GUID == id)
      {
        ICollapsibleSection section = new SunPositionSection();
        return section.CppPointer;
      }

      if (typeof(SunDateAndTimeSection).GUID == id)
      {
        ICollapsibleSection section = new SunDateAndTimeSection();
        return section.CppPointer;
      }

      if (typeof(SunLocationSection).GUID == id)
      {
        // This is the only section here built with constructor arguments.
        ICollapsibleSection section = new SunLocationSection(true, true);
        return section.CppPointer;
      }

      return IntPtr.Zero;
    }
  }

}
