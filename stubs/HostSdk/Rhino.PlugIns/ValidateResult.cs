// Stand-in for the host SDK's answer of a product's key verifier.
namespace Rhino.PlugIns
{
  public enum ValidateResult
  {
    Success,
    ErrorShowMessage,
    ErrorHideMessage,
  }
}
