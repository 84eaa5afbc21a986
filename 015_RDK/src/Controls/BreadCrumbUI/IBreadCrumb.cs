namespace RDK.Controls.BreadCrumbUI
{
  /// <summary>
  /// A breadcrumb control the native side places and shows (a window of its own) and hands its view model.
  /// </summary>
  internal interface IBreadCrumb : Rhino.UI.Controls.IWindow
  {
    RdkBreadCrumbViewModel ViewModel { get; }

    System.Drawing.Color BackgroundColor { get; set; }

    void ViewModelActivated();

    void Dispose();
  }
}
