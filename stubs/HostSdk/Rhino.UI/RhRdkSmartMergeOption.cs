// Stand-in for the host SDK's RhRdkSmartMergeOption: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public enum RhRdkSmartMergeOption
  {
    AlwaysForDocument,
    AlwaysDoNotShowAgain,
    ForDurationOfSession,
    ThisTimeOnly,
  }
}
