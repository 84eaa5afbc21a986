using System.Threading;
using System.Threading.Tasks;

namespace TelteRa.IPC
{
  public class NativeEventHandle : AsyncEventHandle
  {
    EventWaitHandle _eventHandle;

    public NativeEventHandle(bool initialState, string name)
    {
      // A named system event is shared by every process using the same name. initialState applies
      // only when this call creates the event.
      _eventHandle = new EventWaitHandle(initialState, EventResetMode.AutoReset, name);
    }

    public override void Wait()
    {
      _eventHandle.WaitOne();
    }

    public override Task WaitAsync(CancellationToken cancelToken)
    {
      return Task.Run(() =>
      {
        // Returns when the event is taken or the token fires. If the token fired without the event
        // being taken, throws OperationCanceledException.
        int index = WaitHandle.WaitAny(new WaitHandle[] { _eventHandle, cancelToken.WaitHandle });
        if (index != 0)
          cancelToken.ThrowIfCancellationRequested();
      });
    }

    public override bool Set()
    {
      return _eventHandle.Set();
    }

    public override void Dispose()
    {
      _eventHandle.Dispose();
    }
  }
}
