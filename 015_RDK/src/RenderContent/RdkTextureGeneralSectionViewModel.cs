namespace RDK.RenderContent
{
  /// <summary>
  /// The general section of a texture slot: the child slot whose texture it shows (the basic environment's
  /// background texture).
  /// </summary>
  static class RdkTextureGeneralSectionViewModel
  {
    public const string TextureKey = "texture";
  }
}
