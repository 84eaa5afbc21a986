/*
 * An empty internal class that declares no members and holds no state.
 */
using System;
using System.Collections.Generic;

namespace RDK.Controls
{
  internal class UserControl
  {
  }
}
