using System;
using System.Collections.Generic;
using System.IO;

using Rhino;
using Rhino.Runtime;


using Rhino.UI;
using Toolbars;

namespace Rhino.UI
{
	internal class RuiLibraryFileCollection : RuiFileCollection
	{
		/// <summary>
		/// This field is static and shared by all instances. It stays Guid.Empty until a
		/// Rhino.rui_lib loads.
		/// </summary>
		static Guid g_rhino_library_guid = Guid.Empty;
		public static Guid RhinoLibraryId { get { return g_rhino_library_guid; } }

		public RuiLibraryFileCollection() : base(true) { }

		/// <summary>
		/// Loads the library.  Note it may be best to only load this when 
		/// a combo box requires a list of the libraries available or a button
		/// must execute a command that exists in the library.  The constructor 
		/// is a bad choice as it should be quick to execute.
		/// </summary>
		internal bool LoadLibraries()
		{
			try
			{
				// A collection that already holds files is not reloaded.
				if (Count > 0)
					return true;
				LoadRhinoMacroLibrary();
			}
			catch (Exception ex)
			{ HostUtils.ExceptionReport(ex); }
			return (Count > 0);
		}

		/// <summary>
		/// Loads the specified list of libraries if possible
		/// </summary>
		/// <param name="libraryList"></param>
		internal void LoadLibraries(IEnumerable<string> libraryList)
		{
			if (libraryList != null)
			{
				foreach (var strLib in libraryList)
				{
					try
					{
						// Missing files are skipped, and a failure in one file does not stop the
						// rest.
						if (!string.IsNullOrEmpty(strLib) && System.IO.File.Exists(strLib))
							LoadFile(strLib, false, true, true);
					}
					catch (Exception ex)
					{ HostUtils.ExceptionReport(ex); }
				}
			}
		}

    protected bool LoadRhinoMacroLibrary()
    {
      var rc = false;
      try
      {
        // Assembly.Location can be empty, in which case no library is looked for.
        var strPath = Path.GetDirectoryName(GetType().Assembly.Location);
        if ( !string.IsNullOrEmpty(strPath) )
        {
          // Rhino.rui_lib is looked for in the directory holding this assembly.
          var strLibFile = Path.Combine(strPath, "Rhino.rui_lib");
          // nFile is -1 when the file is absent.
          var nFile = System.IO.File.Exists(strLibFile) ? LoadFile(strLibFile, false, true, false) : -1;
          if ( nFile >= 0 )	//load a rhino.rui_lib if it exists
          {
            var file = m_files[nFile];
            // The id is read from the file object, so it stays valid after the file moves to index
            // 0.
            g_rhino_library_guid = file.ID;
            //if rhino.rui_lib was not in the first position, move it there.
            if ( nFile > 0)
            {
              m_files.RemoveAt(nFile);
              m_files.Insert(0, file);
            }
            rc = true;
          }
        }

      }
      catch ( Exception ex )
      { HostUtils.ExceptionReport(ex); }
      return rc;
    }
  }
}
