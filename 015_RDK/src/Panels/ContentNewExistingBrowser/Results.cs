/*
 * Reference is 0, so an unset Results value reads as Reference.
 */
using System;
using System.Collections.Generic;

namespace RDK.Panels.ContentNewExistingBrowser
{
  internal enum Results
  {
    Reference,
    Instance,
    Copy,
    Import,
    New,
  }
}
