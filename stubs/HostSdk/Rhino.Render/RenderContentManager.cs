// Stand-in for the host SDK's render content manager: the user's render content folder, which a restore fills with the
// host's own content files (this host ships none, so the folder is made and left empty).
using System.IO;

namespace Rhino.Render
{
  public static class RenderContentManager
  {
    /// <summary>The user's render content folder: Render Content in the host's data folder.</summary>
    public static string UserRenderContentPath => Path.Combine(ApplicationSettings.FileSettings.LocalProfileDataFolder, "Render Content");

    /// <summary>Copies the host's own render content files into the user's folder; false when the folder can't be made.</summary>
    public static bool RestoreRenderContent()
    {
      try
      {
        Directory.CreateDirectory(UserRenderContentPath);
        return true;
      }
      catch (IOException)
      {
        return false;
      }
      catch (System.UnauthorizedAccessException)
      {
        return false;
      }
    }
  }
}
