using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelteRa.IPC
{
  /// <summary>
  /// A lock that can be waited on with or without blocking: Wait or WaitAsync takes it, Set gives
  /// it back.
  /// </summary>
  public abstract class AsyncEventHandle : IDisposable
  {
    public abstract void Wait();

    public abstract Task WaitAsync(CancellationToken cancelToken);

    public abstract bool Set();

    public abstract void Dispose();
  }
}
