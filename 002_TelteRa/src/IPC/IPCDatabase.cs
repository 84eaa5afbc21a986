using System;

namespace TelteRa.IPC
{
  /// <summary>
  /// One T kept where several processes can read and write it. Every write stamps a new version
  /// Guid, so a reader can tell that the data changed without reading it.
  /// </summary>
  public abstract class IPCDatabase<T> : IDisposable
  {
    public abstract Guid GetVersion();

    /// <summary>
    /// Stores data and returns the version stamped with it.
    /// </summary>
    public abstract Guid SetData(T data);

    /// <summary>
    /// Reads the data together with the version it was stamped with.
    /// </summary>
    public abstract T GetData(out Guid version);

    public abstract T GetData();

    public abstract void Dispose();
  }
}
