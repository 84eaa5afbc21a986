// Stand-in for Eto.Serialization.Xaml's reader of .xeto markup (not served). Part 003 imports its namespace.
namespace Eto.Serialization.Xaml
{
  public static class XamlReader
  {
  }
}
