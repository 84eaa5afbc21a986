namespace RDK
{
  /// <summary>
  /// Where an object's material comes from (the numbering of Controls.Definitions.RhRdkMaterialSource).
  /// </summary>
  internal enum RhRdkMaterialSource
  {
    None = 0,
    FromLayer = 1,
    FromParent = 2,
    FromObject = 3,
  }
}
