// Stand-in for the host SDK's icon assets: the host's icons are not here, so none is found (null).
namespace Rhino.Resources
{
  public static class Assets
  {
    public static class Rhino
    {
      /// <summary>The resource id of an icon named at run time: its name.</summary>
      public static string RuntimeResourceId(string name) => name;

      public static class SystemDrawing
      {
        public static class Icons
        {
          public static System.Drawing.Icon TryGet(string resourceId) => null;

          public static System.Drawing.Icon TryGet(string resourceId, System.Drawing.Size size) => null;
        }

        public static class Bitmaps
        {
          public static System.Drawing.Bitmap TryGet(string resourceId, System.Drawing.Size size) => null;
        }
      }

      public static class Eto
      {
        public static class Icons
        {
          public static global::Eto.Drawing.Icon Get(string resourceId) => null;

          public static global::Eto.Drawing.Icon TryGet(string resourceId) => null;

          public static global::Eto.Drawing.Icon TryGet(string resourceId, global::Eto.Drawing.Size size) => null;
        }

        public static class Bitmaps
        {
          public static global::Eto.Drawing.Bitmap TryGet(string resourceId) => null;

          public static global::Eto.Drawing.Bitmap TryGet(string resourceId, global::Eto.Drawing.Size size) => null;
        }

        public static global::Eto.Drawing.Icon CreateScaledIcon(string resourceId, global::Eto.Drawing.Size size) => null;
      }
    }
  }
}
