// Stand-in for the host SDK's display texture: an image file and how it blends, kept as set.
using System;

namespace Rhino.DocObjects
{
  public class Texture
  {
    double m_constant = 1, m_a0, m_a1, m_a2, m_a3;

    public string FileName { get; set; }

    public FileIO.FileReference FileReference
    {
      get => string.IsNullOrEmpty(FileName) ? null : FileIO.FileReference.CreateFromFullPath(FileName);
      set => FileName = value?.FullPath;
    }

    public bool Enabled { get; set; } = true;

    public void GetAlphaBlendValues(out double constant, out double a0, out double a1, out double a2, out double a3)
    {
      constant = m_constant;
      a0 = m_a0;
      a1 = m_a1;
      a2 = m_a2;
      a3 = m_a3;
    }

    public void SetAlphaBlendValues(double constant, double a0, double a1, double a2, double a3)
    {
      m_constant = constant;
      m_a0 = a0;
      m_a1 = a1;
      m_a2 = a2;
      m_a3 = a3;
    }
  }
}
