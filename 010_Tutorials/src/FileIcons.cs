/*
 * Maps a file name to its shell icon and caches one result per upper-cased extension, so each file
 * type is fetched from Shell32 only once per cache instance.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;

namespace Tutorials
{
  class FileIcons
  {
    private readonly Dictionary<string, ImageSource> m_icons = new Dictionary<string, ImageSource>(); 

    public ImageSource IconFromFilename(string filename)
    {
      if( string.IsNullOrEmpty(filename) )
        return null;
      
      string extension = Path.GetExtension(filename);
      if( string.IsNullOrWhiteSpace(extension) )
        return null;

      extension = extension.ToUpperInvariant();
      
      if(!m_icons.ContainsKey(extension) )
      {
        ImageSource icon;
        try
        {
          icon = Shell32.GetFileIcon(filename);
        }
        catch(System.Exception)
        {
          icon = null;
        }
        // A failed lookup is cached as null too, so that extension is not retried.
        m_icons.Add(extension, icon);
      }
      return m_icons[extension];
    }
  }
}
