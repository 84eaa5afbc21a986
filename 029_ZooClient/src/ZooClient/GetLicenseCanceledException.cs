using System;
using System.Runtime.Serialization;

namespace ZooClient
{
  /// <summary>
  /// The protected serialization constructor lets this exception cross serialization boundaries.
  /// </summary>
  [Serializable]
  public class GetLicenseCanceledException : Exception
  {
    public GetLicenseCanceledException()
    {
    }

    public GetLicenseCanceledException(string message)
      : base(message)
    {
    }

    public GetLicenseCanceledException(string message, Exception inner)
      : base(message, inner)
    {
    }

    protected GetLicenseCanceledException(
        SerializationInfo info,
        StreamingContext context)
      : base(info, context)
    {
    }
  }
}
