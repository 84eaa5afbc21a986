/*
 * Declares two nested types, ReadViewportPair and the generic CrossReference, both without
 * members.
 */
using System;
using System.Collections.Generic;

namespace RDK.Serializers
{
  internal class RenderingAdditionalData
  {
    public class ReadViewportPair
    {
    }
    public class CrossReference<T>
    {
    }
  }
}
