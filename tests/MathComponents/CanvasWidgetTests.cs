/*
 * Each test builds a named parameter and lays it out around a fixed pivot in the middle of a 400
 * by 400 white bitmap. It renders every canvas channel onto the bitmap, then checks the attribute
 * bounds and a few pixels. Draw returns both the bitmap and the parameter, so a test can also
 * collect the parameter's data after drawing. The caller owns the returned bitmap and disposes it.
 */
using System.Drawing;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Xunit;

namespace Tests.MathComponents
{
  /// <summary>The clock and calendar parameters of part 016 lay themselves out and draw with GDI+ (onto a bitmap here).</summary>
  public class CanvasWidgetTests
  {
    /// <summary>
    /// Optional init lets a test preset the parameter's value through IGH_InitCodeAware before
    /// layout. A parameter that does not implement that interface throws at the cast.
    /// </summary>
    static Bitmap Draw(string name, out IGH_Param param, string init = null)
    {
      // Called with no commands before the component server is used for the lookup.
      HostSession.Run();
      param = (IGH_Param)Instances.ComponentServer.FindObjectByName(name).CreateInstance();
      if (init != null)
        ((IGH_InitCodeAware)param).SetInitCode(init);
      param.CreateAttributes();
      // The pivot sits at the bitmap's centre, so a widget laid out around it lands inside the 400
      // by 400 image.
      param.Attributes.Pivot = new PointF(200, 200);
      // Layout must run after the pivot is set, because the bounds checked by the tests come from
      // it.
      param.Attributes.PerformLayout();
      var bitmap = new Bitmap(400, 400);
      using (var graphics = Graphics.FromImage(bitmap))
      {
        graphics.Clear(Color.White);
        // Every channel is rendered in enum order with a fresh GH_Canvas, so whatever a widget
        // draws on any channel reaches the bitmap.
        foreach (GH_CanvasChannel channel in System.Enum.GetValues(typeof(GH_CanvasChannel)))
          param.Attributes.RenderToCanvas(new GH_Canvas(), channel, graphics);
      }
      return bitmap;
    }

    [Fact]
    public void ClockDrawsItsFaceAroundThePivotAndGivesAPureTime()
    {
      IGH_Param clock;
      using (var bitmap = Draw("Clock", out clock))
      {
        // A 160 by 160 face centred on the pivot: 200 minus 80 gives 120 on both axes.
        Assert.Equal(new RectangleF(120, 120, 160, 160), clock.Attributes.Bounds);
        Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(200, 200).ToArgb());
        // The corner pixel must stay white, so the face does not spill beyond its bounds.
        Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(10, 10).ToArgb());
      }
      clock.CollectData();
      var time = FirstTime(clock);
      // Year one means the collected value carries only a time of day.
      Assert.Equal(1, time.Value.Year);
    }

    /// <summary>
    /// Returns the first item of the parameter's volatile data, or null when it holds none; an item
    /// that is not a GH_Time throws at the cast.
    /// </summary>
    static Grasshopper.Kernel.Types.GH_Time FirstTime(IGH_Param param)
    {
      foreach (var goo in param.VolatileData.AllData(true))
        return (Grasshopper.Kernel.Types.GH_Time)goo;
      return null;
    }

    [Fact]
    public void CalendarDrawsItsMonthGrid()
    {
      using (var bitmap = Draw("Calendar", out var calendar))
      {
        var bounds = calendar.Attributes.Bounds;
        Assert.True(bounds.Width > 100 && bounds.Height > 100);
        // The centre of the laid-out bounds must be painted, whatever size the grid ends up.
        var inside = bitmap.GetPixel((int)(bounds.Left + bounds.Width / 2), (int)(bounds.Top + bounds.Height / 2));
        Assert.NotEqual(Color.White.ToArgb(), inside.ToArgb());
      }
    }

    [Fact]
    public void CalendarDrawsJanuaryOfYearOne()
    {
      using (var bitmap = Draw("Calendar", out var calendar, "0001-01-15"))
      {
        var bounds = calendar.Attributes.Bounds;
        var inside = bitmap.GetPixel((int)(bounds.Left + bounds.Width / 2), (int)(bounds.Top + bounds.Height / 2));
        Assert.NotEqual(Color.White.ToArgb(), inside.ToArgb());
      }
    }
  }
}
