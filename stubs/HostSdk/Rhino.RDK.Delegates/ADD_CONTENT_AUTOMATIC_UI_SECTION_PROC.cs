// Stand-in for the host SDK's ADD_CONTENT_AUTOMATIC_UI_SECTION_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate void ADD_CONTENT_AUTOMATIC_UI_SECTION_PROC(int serial, IntPtr pUI, Guid uuidPlugIn, IntPtr localCaption, IntPtr englishCaption, int identifier, IntPtr pCon, IntPtr pDS);
}
