// Stand-in for the package client's product header: the name (and version) of the program that asks.
namespace Yak
{
  public class ProductHeaderValue
  {
    public ProductHeaderValue(string name, string version = null)
    {
      Name = name;
      Version = version;
    }

    public string Name { get; }

    public string Version { get; }
  }
}
