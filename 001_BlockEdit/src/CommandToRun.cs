namespace BlockEdit
{
  /// <summary>The editing step a panel button asks for; the editor runs it as a scripted command.</summary>
  public enum CommandToRun
  {
    None,
    AddObject,
    RemoveObject,
    BasePoint,
    ApplyInPlaceEditItemChanges
  }
}
