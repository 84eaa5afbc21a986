// Stand-in for the host SDK's RenderWindow: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderWindow
  {
    
    /// <summary>The id of a standard render channel, which the host's renderer defines; empty, as it has none.</summary>
    public static Guid ChannelId(StandardChannels channel) => Guid.Empty;
    public enum StandardChannels
    {
      Actual,
      Red,
      Green,
      Blue,
      DistanceFromCamera,
      ObjectId,
      MaterialId,
    }
    public IntPtr ConstPointer() => IntPtr.Zero;
    public bool IsChannelAvailable(Guid req) => default;
    public RenderWindow(Guid session_id) { }
    public System.Drawing.Size Size() => default;
    /// <summary>The render window of that rendering session; null, as the host renders nothing.</summary>
    public static RenderWindow FromSessionId(Guid sessionId) => null;

    public System.Drawing.Bitmap GetBitmap() => default;

    /// <summary>The image adjustments the window applies to what it shows.</summary>
    public class ImageAdjust
    {
      /// <summary>The gamma the image is shown with: 1, no correction, until set.</summary>
      public float Gamma { get; set; } = 1.0f;
    }

    readonly ImageAdjust m_adjust = new ImageAdjust();

    public ImageAdjust GetAdjust() => m_adjust;
  }
}
