namespace RDK.Controls.NewContentControlUI
{
  /// <summary>
  /// A new-content control the native side places and shows (a window of its own), hands its view model and the
  /// contents to select.
  /// </summary>
  internal interface INewContentCtrl : Rhino.UI.Controls.IWindow
  {
    RdkNewContentCtrlViewModel ViewModel { get; }

    void ViewModelActivated();

    bool SetSelection(Rhino.Render.RenderContentCollection contents);
  }
}
