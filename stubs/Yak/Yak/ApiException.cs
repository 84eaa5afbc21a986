// Stand-in for the package client's repository error, with the status a server would answer (404: not found).
namespace Yak
{
  public class ApiException : YakException
  {
    public ApiException(int statusCode, string message) : base(message)
    {
      StatusCode = statusCode;
    }

    public int StatusCode { get; }
  }
}
