using Rhino.UI;

namespace Commands.ViewModels
{
  /// <summary>
  /// The text of the Ruler test's wrap panel (written from WrapPanel, which binds its text area to it): empty until the
  /// user types.
  /// </summary>
  class TextWrapViewModel : ViewModel
  {
    string m_text = string.Empty;

    public string TextString
    {
      get => m_text;
      set => SetProperty(value, ref m_text);
    }
  }
}
