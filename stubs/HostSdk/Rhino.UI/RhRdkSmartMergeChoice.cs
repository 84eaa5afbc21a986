// Stand-in for the host SDK's RhRdkSmartMergeChoice: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public enum RhRdkSmartMergeChoice
  {
    UseDialogToAsk,
    ReplaceExisting,
    AutoRenameIncoming,
    DiscardIncoming,
  }
}
