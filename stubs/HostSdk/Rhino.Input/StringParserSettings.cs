// Stand-in for the host SDK's string parser settings: what the parser accepts (everything it knows, here).
namespace Rhino.Input
{
  public class StringParserSettings
  {
  }
}
