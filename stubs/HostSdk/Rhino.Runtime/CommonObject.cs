// Stand-in for the host SDK's common object base: only its switch for corruption testing (the host's geometry here is
// managed code, with nothing native to corrupt).
namespace Rhino.Runtime
{
  public abstract class CommonObject
  {
    public static bool PerformCorruptionTesting { get; set; }
  }
}
