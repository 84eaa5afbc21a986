// Stand-in for the host SDK's display material: colours, shine and transparency kept as given.
using System.Drawing;

namespace Rhino.Display
{
  public class DisplayMaterial
  {
    public DisplayMaterial() { }

    public DisplayMaterial(Color diffuse, Color specular, Color ambient, Color emission, double shine, double transparency)
    {
      Diffuse = diffuse;
      Specular = specular;
      Ambient = ambient;
      Emission = emission;
      Shine = shine;
      Transparency = transparency;
    }

    public Color Diffuse { get; set; }
    public Color Specular { get; set; }
    public Color Ambient { get; set; }
    public Color Emission { get; set; }
    public double Shine { get; set; }
    public double Transparency { get; set; }
  }
}
