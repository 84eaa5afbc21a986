/*
 * Creates the Transform Matrix parameter from the component server and feeds it a source holding a
 * null and then a translation. It checks that the parameter keeps the translation, lays itself out
 * 150 by 100 at its pivot, and paints inside those bounds when rendered through every canvas
 * channel.
 */
using System.Drawing;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;

namespace Tests.LinearXForms
{
  /// <summary>Part 028's Transform Matrix parameter takes the transform wired into it and draws it as a 4x4 grid with GDI+ (onto a bitmap here).</summary>
  public class MatrixDisplayTests
  {
    [Fact]
    public void TransformMatrixShowsTheFirstTransformItIsGiven()
    {
      HostSession.Run();
      var matrix = (IGH_Param)Instances.ComponentServer.FindObjectByName("Transform Matrix").CreateInstance();
      var source = new Param_Transform();
      // The null item comes first, so the parameter has to pass over it to reach the translation.
      source.AddVolatileData(new GH_Path(0), -1, null);
      source.AddVolatileData(new GH_Path(0), -1, new GH_Transform(Transform.Translation(new Vector3d(0, 0, 5))));
      matrix.Sources.Add(source);
      matrix.CollectData();
      // DisplayTransform is read by reflection because the object is typed only as IGH_Param here.
      Assert.Equal(Transform.Translation(new Vector3d(0, 0, 5)), (Transform)matrix.GetType().GetProperty("DisplayTransform").GetValue(matrix));

      matrix.Attributes.Pivot = new PointF(20, 20);
      matrix.Attributes.PerformLayout();
      Assert.Equal(new RectangleF(20, 20, 150, 100), matrix.Attributes.Bounds);
      using (var bitmap = new Bitmap(200, 150))
      {
        using (var graphics = Graphics.FromImage(bitmap))
        {
          graphics.Clear(Color.White);
          foreach (GH_CanvasChannel channel in System.Enum.GetValues(typeof(GH_CanvasChannel)))
            matrix.Attributes.RenderToCanvas(new GH_Canvas(), channel, graphics);
        }
        // 95,70 lies inside the bounds of 20 to 170 by 20 to 120, while 190,140 lies outside them.
        Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(95, 70).ToArgb());
        Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(190, 140).ToArgb());
      }
    }
  }
}
