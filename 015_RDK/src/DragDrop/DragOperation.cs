/*
 * An empty internal class: it declares no members and carries no state.
 */
using System;
using System.Collections.Generic;

namespace RDK.DragDrop
{
  internal class DragOperation
  {
  }
}
