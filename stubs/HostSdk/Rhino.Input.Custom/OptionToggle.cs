// Stand-in for the host SDK's on/off command-line option.
namespace Rhino.Input.Custom
{
  public class OptionToggle
  {
    public OptionToggle(bool initialValue, string offValue, string onValue)
    {
      CurrentValue = initialValue;
      OffValue = offValue;
      OnValue = onValue;
    }

    public bool CurrentValue { get; set; }

    internal string OffValue { get; }

    internal string OnValue { get; }

    public override string ToString() => CurrentValue ? OnValue : OffValue;

    /// <summary>
    /// Dispose does nothing in this stub, while the SDK's toggle implements IDisposable to release
    /// the native value behind the option.
    /// </summary>
    public void Dispose() { }
  }
}
