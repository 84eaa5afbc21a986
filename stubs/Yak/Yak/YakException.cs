// Stand-in for the package client's own error.
namespace Yak
{
  public class YakException : System.Exception
  {
    public YakException(string message) : base(message) { }
  }
}
