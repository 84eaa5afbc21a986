// Stand-in for the host SDK's ADD_TEXTURE_SUMMARY_SECTION_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate IntPtr ADD_TEXTURE_SUMMARY_SECTION_PROC(int serial, IntPtr pIRhRdkExpandableContentUI, Guid uuidPlugIn, IntPtr pController, IntPtr pDS);
}
