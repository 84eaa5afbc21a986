// Stand-in for the host SDK's help-topic interface.
namespace Rhino.UI
{
  public interface IHelp
  {
    string HelpUrl { get; }
  }
}
