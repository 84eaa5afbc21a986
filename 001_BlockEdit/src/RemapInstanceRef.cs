/*
 * Pairs an original Guid with the Guid it is remapped to.
 */
using System;

namespace BlockEdit
{
  class RemapInstanceRef
  {
    public Guid Original { get; set; }
    public Guid Remap { get; set; }
  }
}
