// Stand-in for the host SDK's icon assets: the host's icons are not here, so none is found (null).
namespace Rhino.Resources
{
  public static class Assets
  {
    public static class Rhino
    {
      public static class Eto
      {
        public static class Icons
        {
          public static global::Eto.Drawing.Icon Get(string resourceId) => null;
        }
      }
    }
  }
}
