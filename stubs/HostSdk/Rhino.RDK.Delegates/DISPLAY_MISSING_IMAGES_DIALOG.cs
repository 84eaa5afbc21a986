// Stand-in for the host SDK's DISPLAY_MISSING_IMAGES_DIALOG: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int DISPLAY_MISSING_IMAGES_DIALOG(int serial, uint doc_serial, int initialFilter, int bAllowAbort, int bForceDisplayIfEmpty, int goodReturn);
}
