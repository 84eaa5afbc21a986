// Stand-in for the host SDK's part of an annotation an edit starts on.
namespace Rhino.UI.ViewModels
{
  public enum Cep
  {
    CurrentEditPart,
    Cpt,
    Endpoint
  }
}
