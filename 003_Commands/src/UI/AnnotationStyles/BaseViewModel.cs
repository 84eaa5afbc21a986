/*
 * Base view model for the annotation style pages. It keeps the native window handle and resolves
 * an Eto parent window from that handle lazily. It shows warning and yes/no message boxes that are
 * task modal to that handle. It tracks a Modified flag that raises its own event on change, and it
 * gives a RunScript default that reports Nothing. Properties raise change notices through
 * ViewModel.SetProperty.
 */
using Rhino.UI;

namespace Commands.UI.AnnotationStyles
{
  class BaseViewModel : Rhino.UI.ViewModel
  {
    public nint WindowHandle
    {
      get { return m_window_handle; }
      set { SetProperty(value, ref m_window_handle, nameof(WindowHandle)); }
    }
    private nint m_window_handle;

    public Eto.Forms.Window EtoParentWindow
    {
      get
      {
        // The window is looked up at most once, only when nothing is cached and the handle is
        // nonzero. A window assigned through the setter takes priority, and a later change to the
        // handle does not refresh it.
        if (m_eto_window == null && WindowHandle != System.IntPtr.Zero)
        {
          m_eto_window = Rhino.UI.Runtime.PlatformServiceProvider.Service.GetEtoWindow(m_window_handle);
        }
        return m_eto_window;
      }
      internal set
      {
        m_eto_window = value;
      }
    }
    Eto.Forms.Window m_eto_window = null;

    // Warning: Rhino specific implementation
    public void ErrorMessage(string message, string title = null)
    {
      // A null or empty title falls back to a localized default title.
      Rhino.UI.Dialogs.ShowMessage(WindowHandle, message, string.IsNullOrEmpty(title) ? Rhino.UI.Localization.LocalizeString("Annotation Style Error", this, 751) : title,
                              Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Warning, ShowMessageDefaultButton.Button1,
                              ShowMessageOptions.None, ShowMessageMode.TaskModal);
    }

    // Warning: Rhino specific implementation
    public bool QuestionMessageBox(bool defaultToYes, string message, string title = null)
    {
      // defaultToYes makes Button1, which is Yes, the default, and otherwise Button2, which is No,
      // becomes the default.
      var result = Rhino.UI.Dialogs.ShowMessage(WindowHandle, message, string.IsNullOrEmpty(title) ? Rhino.UI.Localization.LocalizeString("Annotation Style", this, 1108) : title,
                                           Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question, defaultToYes ? ShowMessageDefaultButton.Button1 : ShowMessageDefaultButton.Button2,
                                           ShowMessageOptions.None, ShowMessageMode.TaskModal);
      // Every result other than Yes, including closing the box, counts as false.
      return result == Rhino.UI.ShowMessageResult.Yes;
    }

    public event System.EventHandler<System.EventArgs> ModifiedChanged;

    public bool Modified
    {
      get => m_modified;
      set
      {
        // ModifiedChanged fires only when SetProperty reports a real change, so assigning the same
        // value twice raises it once.
        if (SetProperty(value, ref m_modified))
          ModifiedChanged?.Invoke(this, System.EventArgs.Empty);
      }
    }
    bool m_modified;


    /// <summary>
    /// Derived view models override this method to handle scripted changes.
    /// </summary>
    public virtual Rhino.Commands.Result RunScript(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      return Rhino.Commands.Result.Nothing;
    }
  }
}
