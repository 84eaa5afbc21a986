// Stand-in for the host SDK's LengthExtension (origin unknown; the Python engine host only loads the assembly
// that holds it into the engine, so it is declared here, in the SDK's assembly, with no members).
namespace Rhino
{
  public static class LengthExtension
  {
  }
}
