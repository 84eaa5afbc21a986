// Stand-in for the host SDK's command run mode: a leading '-' on the command line runs it scripted.
namespace Rhino.Commands
{
  public enum RunMode
  {
    Interactive = 0,
    Scripted = 1,
    Script = Scripted
  }
}
