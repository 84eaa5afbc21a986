/*
 * kReflection is 0, and so it is the value of an unset Usage.
 */
using System;
using System.Collections.Generic;

namespace RDK.Controls.NewContentControl
{
  internal enum Usage
  {
    kReflection,
    kBackground,
    kAny,
    kSkylighting,
  }
}
