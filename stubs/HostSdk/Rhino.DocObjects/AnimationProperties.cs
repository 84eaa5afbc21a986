// Stand-in for the host SDK's animation settings of a document: what is captured (camera and target points per frame,
// along path curves or around a sun study), how many frames, into which folder and files, and the frames recorded.
using System;

namespace Rhino.DocObjects
{
  public class AnimationProperties
  {
    public enum CaptureTypes
    {
      path,
      turntable,
      flythrough,
      day_sun_study,
      seasonal_sun_study,
      none,
    }

    public AnimationProperties() { }

    /// <summary>The settings a native pointer holds: the host's native settings are not here, so a new set.</summary>
    public AnimationProperties(IntPtr pAnimationProperties) { }

    public CaptureTypes CaptureType { get; set; } = CaptureTypes.none;

    /// <summary>Where and when a sun study is: its place (degrees), north (degrees) and its first and last date and time.</summary>
    public double Latitude { get; set; }

    public double Longitude { get; set; }

    public double NorthAngle { get; set; }

    public int StartYear { get; set; } = 2000;

    public int StartMonth { get; set; } = 1;

    public int StartDay { get; set; } = 1;

    public int StartHour { get; set; }

    public int StartMinutes { get; set; }

    public int StartSeconds { get; set; }

    public int EndYear { get; set; } = 2000;

    public int EndMonth { get; set; } = 12;

    public int EndDay { get; set; } = 31;

    public int EndHour { get; set; }

    public int EndMinutes { get; set; }

    public int EndSeconds { get; set; }

    /// <summary>The step between a sun study's frames: days (seasonal) or minutes (one day).</summary>
    public int DaysBetweenFrames { get; set; } = 1;

    public int MinutesBetweenFrames { get; set; } = 60;

    public string AnimationName { get; set; } = "";

    public string FileExtension { get; set; } = "png";

    public string FolderName { get; set; } = "";

    /// <summary>The player page's file name: the animation's name with ".html".</summary>
    public string HtmlFileName => AnimationName + ".html";

    /// <summary>The player page in the target folder.</summary>
    public string HtmlFullPath => System.IO.Path.Combine(FolderName ?? "", HtmlFileName);

    public int FrameCount { get; set; }

    public int CurrentFrame { get; set; }

    public Geometry.Point3d[] CameraPoints { get; set; } = new Geometry.Point3d[0];

    public Geometry.Point3d[] TargetPoints { get; set; } = new Geometry.Point3d[0];

    public Guid CameraPathId { get; set; }

    public Guid TargetPathId { get; set; }

    public string ViewportName { get; set; } = "";

    /// <summary>The id of the display mode the frames are captured in.</summary>
    public Guid DisplayMode { get; set; }

    public bool RenderFull { get; set; }

    public bool RenderPreview { get; set; }

    /// <summary>The frames recorded so far (their file names).</summary>
    public string[] Images { get; set; } = new string[0];

    /// <summary>The days of a sun study's frames.</summary>
    public DateTime[] Dates { get; set; } = new DateTime[0];

    /// <summary>The index of the light a sun study adds; -1 for none.</summary>
    public int LightIndex { get; set; } = -1;
  }
}
