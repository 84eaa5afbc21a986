// Stand-in for the host SDK's platform services: there is no native window to map, so no service is installed.
namespace Rhino.UI.Runtime
{
  public abstract class PlatformServiceProvider
  {
    public static PlatformServiceProvider Service => null;

    public abstract Eto.Forms.Window GetEtoWindow(System.IntPtr windowHandle);

    public abstract void BringCurrentProcessToForeground();
  }
}
