/*
 * Turns a named pipe into a cross-process lock: holding the lock means owning the only server
 * instance allowed for the name. Wait and WaitAsync retry creating that instance and pause for
 * PollingTimeSpan after each IOException, which comes when another owner has it. Set disposes the
 * instance so that the next waiter can succeed.
 */
using System.IO.Pipes;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace TelteRa.IPC
{
  public class NamedPipeEventHandle : AsyncEventHandle
  {
    NamedPipeServerStream _namedPipeServer;
    public TimeSpan PollingTimeSpan { get; private set; }
    public string Name { get; private set; }
    object _lockObject = new object();

    public NamedPipeEventHandle(string name, TimeSpan pollingTimeSpan)
    {
      Name = name;
      PollingTimeSpan = pollingTimeSpan;
    }

    public override void Wait()
    {
      while (true)
      {
        try
        {
          lock (_lockObject)
          {
            // maxNumberOfServerInstances is 1, so creation throws IOException while any other
            // instance with this name exists, in this process or another.
            _namedPipeServer = new NamedPipeServerStream(Name, PipeDirection.InOut, 1);
          }
        }
        catch (System.IO.IOException)
        {
          System.Threading.Thread.Sleep(PollingTimeSpan);
          continue;
        }
        break;
      }
    }

    public override async Task WaitAsync(CancellationToken cancelToken)
    {
      while (true)
      {
        try
        {
          lock (_lockObject)
          {
            _namedPipeServer = new NamedPipeServerStream(Name, PipeDirection.InOut, 1);
            break;
          }
        }
        catch (System.IO.IOException)
        {
          // Cancelling the token ends the delay with an OperationCanceledException, which leaves
          // the loop without taking the pipe.
          await Task.Delay(PollingTimeSpan, cancelToken).ConfigureAwait(false);
        }
      }
    }

    public override bool Set()
    {
      lock (_lockObject)
      {
        // Returns false when nothing is held, so Set and Dispose can be called even when the pipe
        // was never taken.
        if (_namedPipeServer != null)
        {
          _namedPipeServer.Dispose();
          _namedPipeServer = null;
          return true;
        }
        return false;
      }
    }

    public override void Dispose()
    {
      Set();
    }
  }
}
