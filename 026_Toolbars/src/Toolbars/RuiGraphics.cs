using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Toolbars
{
  /// <summary>
  /// The graphics a toolbar control paints with: smooth lines and text while it lives, and the
  /// caller's graphics state back when it is disposed.
  /// </summary>
  internal sealed class RuiGraphics : IDisposable
  {
    readonly GraphicsState m_state;

    public RuiGraphics(Graphics graphics)
    {
      Graphics = graphics;
      m_state = graphics.Save();
      graphics.SmoothingMode = SmoothingMode.AntiAlias;
      graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
    }

    public Graphics Graphics { get; }

    public void Dispose()
    {
      Graphics.Restore(m_state);
    }
  }
}
