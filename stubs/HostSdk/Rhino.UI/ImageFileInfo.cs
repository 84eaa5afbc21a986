// Stand-in for the host SDK's ImageFileInfo: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class ImageFileInfo
  {
    public void SetSaturation(uint docSerial, string filename, double arg2) { }
    public void SetMultiplier(uint docSerial, string filename, double arg2) { }
    public void SetHueShift(uint docSerial, string filename, double arg2) { }
    public void SetGain(uint docSerial, string filename, double arg2) { }
    public void SetGamma(uint docSerial, string filename, double arg2) { }
    public void SetGrayScale(uint docSerial, string filename, bool arg2) { }
    public void SetInvert(uint docSerial, string filename, bool arg2) { }
    public void SetClampMax(uint docSerial, string filename, double arg2) { }
    public void SetClampMin(uint docSerial, string filename, double arg2) { }
    public void SetScaleToClamp(uint docSerial, string filename, bool arg2) { }
    public void SetClamp(uint docSerial, string filename, bool arg2) { }
    public void SetPreviewLocalMapping(uint sn, string filename, bool value) { }
    public void SetMappingChannel(uint sn, string filename, int value) { }
    public void SetEnvMappingMode(uint sn, string filename, int arg2) { }
    public void SetProjectionMode(uint sn, string filename, int arg2) { }
    public void SetRepeat(uint sn, string filename, bool value) { }
    public void SetRotation(uint sn, string filename, Rhino.Geometry.Vector3d value) { }
    public void SetRepeatOrSize(uint sn, string filename, Rhino.Geometry.Vector3d value) { }
    public void SetOffset(uint sn, string filename, Rhino.Geometry.Vector3d value) { }
    public string GetImageInfo(uint doc_serial, string filename) => default;
    public System.Drawing.Bitmap GetPreviewImage(uint doc_serial, string filename) => default;
    public void SetTransparentColor(uint doc_serial, string file_name, Rhino.Display.Color4f new_color) { }
    public void SetUseAlphaChannel(uint docSerial, string filename, bool arg2) { }
    public void SetTransparentColorSensitivity(uint docSerial, string filename, double arg2) { }
    public void SetHasTransparentColor(uint docSerial, string filename, bool arg2) { }
    public void SetTreatAsLinear(uint docSerial, string filename, bool arg2) { }
    public void SetEnableFiltering(uint docSerial, string filename, bool arg2) { }
    public void SetMirrorAlternateTiles(uint docSerial, string filename, bool arg2) { }
    public void SetOriginalImage(uint docSerial, string filename, bool original_image) { }
    public string FoundFileName(uint doc_serial, string originalFileName) => default;
  }
}
