namespace ZooCommon
{
  public delegate void LogHandler(string message);

  /// <summary>
  /// The licence client's trace: each message goes to whoever listens on Logger.
  /// </summary>
  public static class Log
  {
    public static event LogHandler Logger;

    /// <summary>
    /// The parts are written one after the other as one message.
    /// </summary>
    public static void Message(params string[] parts)
    {
      Logger?.Invoke(string.Concat(parts));
    }
  }
}
