/*
 * The setters have no effect, CombineSimilarTextures returns false, and Dispose releases nothing.
 */
using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  internal class RendererSupportOptions : IDisposable
  {
    public void SetPreferredUnpackFolder(string path) { }
    public void SetCombineSimilarTextures(bool value) { }
    public bool CombineSimilarTextures() => default;

    public void Dispose() { }
  }
}
