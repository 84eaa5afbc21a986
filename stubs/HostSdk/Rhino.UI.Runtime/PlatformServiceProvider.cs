// Stand-in for the host SDK's platform services: there is no native window here, so a window handle maps to no Eto
// window and the process is always in front; a page's document-properties window is the one the host shows it in.
namespace Rhino.UI.Runtime
{
  public abstract class PlatformServiceProvider
  {
    public static PlatformServiceProvider Service { get; } = new HostServices();

    public abstract Eto.Forms.Window GetEtoWindow(System.IntPtr windowHandle);

    /// <summary>The Eto control of a native window handle: there are no native windows here, so none.</summary>
    public Eto.Forms.Control ToEtoControl(System.IntPtr windowHandle) => null;

    public abstract void BringCurrentProcessToForeground();

    /// <summary>The document-properties window showing the page; null while the host shows it in none.</summary>
    public abstract Eto.Forms.Window GetRhinoDocumentPropertiesWindow(OptionsDialogPage page);

    sealed class HostServices : PlatformServiceProvider
    {
      public override Eto.Forms.Window GetEtoWindow(System.IntPtr windowHandle) => null;

      public override void BringCurrentProcessToForeground() { }

      public override Eto.Forms.Window GetRhinoDocumentPropertiesWindow(OptionsDialogPage page) => page?.HostWindow;
    }
  }
}
