namespace ZooClient
{
  /// <summary>
  /// Empty placeholder type with no members.
  /// </summary>
  class IWin32Window
  {
    public IWin32Window()
    {

    }
  }
}
