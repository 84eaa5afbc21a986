namespace RDK.Rendering
{
  /// <summary>
  /// The first entries of the resolution drop-down (RdkRenderingViewModel.ResolutionFromComboIndex): the viewport's size,
  /// then a size of the user's own (the only one whose width and height are edited). Presets follow from index 2.
  /// </summary>
  internal enum ResolutionMode
  {
    Viewport = 0,
    WindowSize = 1,
  }
}
