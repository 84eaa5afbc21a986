using Eto.Forms;

namespace RDK.RenderContent
{
  /// <summary>
  /// Check box that carries the name of the parameter it edits, so one handler can write the parameter of the box that
  /// changed.
  /// </summary>
  class CustomCheckBox : CheckBox
  {
    public string Param { get; set; }
  }
}
