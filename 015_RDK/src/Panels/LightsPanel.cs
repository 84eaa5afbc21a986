using Rhino.Geometry;

namespace RDK.Panels
{
  /// <summary>
  /// The Lights panel's falloff choices: a light's attenuation vector (constant, linear, inverse squared
  /// terms) as the index of the falloff drop-down (0 Constant, 1 Linear, 2 Inverse Squared; -1 none of them).
  /// </summary>
  static class LightsPanel
  {
    public static int FallOffIndex(Vector3d attenuation)
    {
      if (attenuation.Z != 0)
        return 2;
      if (attenuation.Y != 0)
        return 1;
      return attenuation.X != 0 ? 0 : -1;
    }
  }
}
