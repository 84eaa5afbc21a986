/*
 * Loads a PNG from a fixed path, converts the bitmap into a texture file reference with
 * BitmapAsTextureFileReference, and assigns it to a new Texture that the command does not store or
 * add anywhere.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using System.Drawing;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestBitmapAsTextureFileReference : Command
  {
    public override string EnglishName => "TestBitmapAsTextureFileReference";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var bmp = new Bitmap(@"C:\Users\testuser\Pictures\TorusGlow.png");
      var fr = bmp.BitmapAsTextureFileReference(12345);

      var tex = new Texture();
      tex.FileReference = fr;

      return Result.Success;
    }
  }
}
