// Stand-in for the host SDK's pair of an English string and its translation (this host runs in English: the same).
namespace Rhino.UI
{
  public class LocalizeStringPair
  {
    public LocalizeStringPair(string english, string local)
    {
      English = english;
      Local = local;
    }

    public string English { get; }

    public string Local { get; }

    /// <summary>Where a plain string is wanted, the pair stands for its English text.</summary>
    public static implicit operator string(LocalizeStringPair pair) => pair?.English;

    public override string ToString() => English;
  }
}
