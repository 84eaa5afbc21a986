// Written from its callers in Utility.cs (no file of the part declares it); its integer value goes to the native side.
namespace PanelingTools
{
  public enum RoundMethod
  {
    Down
  }
}
