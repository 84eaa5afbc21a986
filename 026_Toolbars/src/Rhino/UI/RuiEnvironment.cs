using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Rhino.PlugIns;
using Toolbars;

namespace Rhino.UI
{
	/// <summary>
	/// Static class to encapsulate aspects of the RUI environment
	/// </summary>
	static class RuiEnvironment
	{
		#region Constructors
    /// <summary>
    /// The main collection is created eagerly. The library collection is loaded on first access to
    /// LibraryFileCollection.
    /// </summary>
    static readonly RuiFileCollection g_file_collection = new RuiFileCollection();
    static RuiLibraryFileCollection g_library_file_collection;
    #endregion

		#region Fields
    internal static readonly MRURuiFile MRUToolBarFile = new MRURuiFile();
		#endregion

		#region Properties
		/// <summary>
		/// The temporary folder for storing images used by the RUI manager
		/// </summary>
		public static string TempFolder
		{
			get
			{
				string folder = Rhino.ApplicationSettings.FileSettings.GetDataFolder(true);

				char slash = Path.DirectorySeparatorChar;
				// This gives a path such as <data folder>/UI/Temp.
				var temp_path = Path.Combine(folder, "UI" + slash + "Temp");

				if (!Directory.Exists(temp_path))
				{
					// A creation failure is only reported, so the returned path may not exist.
					try
					{ Directory.CreateDirectory(temp_path); }
					catch (Exception ex)
					{ Runtime.HostUtils.ExceptionReport(ex); }
				}

				return temp_path;
			}
		}
		/// <summary>
		/// A RUI file collection object which represents the main RUI file collection.
		/// </summary>
		public static RuiFileCollection FileCollection { get { return g_file_collection; } }
		/// <summary>
		/// Returns a library collection object which is used to access the main
		/// shared library data.
		/// </summary>
		public static RuiLibraryFileCollection LibraryFileCollection
		{
			get
			{
				if (g_library_file_collection == null)
				{
					// If construction throws, the field stays null and the next access retries. A
					// collection that loads no files is kept and not reloaded here.
					try
					{
						g_library_file_collection = new RuiLibraryFileCollection();
						g_library_file_collection.LoadLibraries();
					}
					catch (Exception ex)
					{ Runtime.HostUtils.ExceptionReport(ex); }
				}
				return g_library_file_collection;
			}
		}
		public static RuiFile GetRuiFile(Guid guid)
		{
			// A library file with the same id takes precedence over the main collection.
			return LibraryFileCollection.File(guid) ?? FileCollection.File(guid);
		}
		/// <summary>
		/// Returns true if the library file collection has already been loaded.
		/// </summary>
		public static bool LibraryFileCollectionIsLoaded { get { return g_library_file_collection != null; } }
		#endregion

		#region PlugIn Closed Rui Setting
		/// <summary>
		/// Returns the settings key for the closed plugin ruis list.
		/// </summary>
		static string ClosedPlugInRuiListEntry { get { return "ClosedPlugInRuiList"; } }
		/// <summary>
		/// Tests if a specified plugin id is in the closed plugin ruis list setting.
		/// </summary>
		/// <param name="plugInId"></param>
		/// <returns></returns>
		internal static bool InClosedPlugInRuiFileList(Guid plugInId)
		{
			// Guid.Empty is never treated as listed.
			if ( plugInId == Guid.Empty )
				return false;
			var list = GetClosedPlugInRuiFileList();
			return list.Any(id => id == plugInId);
		}
		/// <summary>
		/// Adds a plugin id to the closed plugin ruis list setting
		/// </summary>
		/// <param name="plugInId"></param>
		internal static void AddToClosedPlugInRuiFileList(Guid plugInId)
		{
			if ( plugInId == Guid.Empty )
				return;
			var list = GetClosedPlugInRuiFileList();
			// Duplicates are not added.
			if (list.Any(id => id == plugInId))
				return;
			list.Add(plugInId);
			SetClosedPlugInRuiFileList(list);
		}
		/// <summary>
		/// Removes a plugin id from the closed plugin ruis list setting
		/// </summary>
		/// <param name="fileName"></param>
		internal static void RemoveFromClosedPlugInRuiFileList(string fileName)
		{
			Guid plugInId;
			// Only file names registered in PlugInRuiFileNameDictionary map to a plugin id. Other
			// names are ignored.
			if ( !RhinoXmlUiRuiManager.PlugInRuiFileNameDictionary.TryGetValue(fileName, out plugInId) )
				return;
			var list = GetClosedPlugInRuiFileList();
			if ( !list.Contains(plugInId) )
				return;
			list.Remove(plugInId);
			SetClosedPlugInRuiFileList(list);
		}
		/// <summary>
		/// Resets the closed plugin ruis list setting
		/// </summary>
		internal static void ResetClosedPlugInRuiFileList()
		{
			SetClosedPlugInRuiFileList(new List<Guid>());
		}
		/// <summary>
		/// Gets the stored closed plugin ruis list setting from the plugin settings.
		/// </summary>
		/// <returns></returns>
		static List<Guid> GetClosedPlugInRuiFileList()
		{
			var rc = new List<Guid>();
			string[] str_ids = ToolbarsPlugIn.ThePlugIn.Settings.GetStringList(ClosedPlugInRuiListEntry, new string[0]);
			// The entry is hidden after each read, so it stays out of the settings UI even when
			// first created.
			ToolbarsPlugIn.ThePlugIn.Settings.HideSettingFromUserInterface(ClosedPlugInRuiListEntry);
			if ( null == str_ids )
				return rc;
			var dict = PlugIn.GetInstalledPlugIns();

			foreach ( string str_id in str_ids )
			{
				try
				{
					Guid id = new Guid(str_id);
					// Unparsable strings and ids of plugins no longer installed are dropped, so
					// the next write prunes them.
					if ( dict.ContainsKey(id) )
						rc.Add(id);
				}
				catch{}
			}

			return rc;
		}
		/// <summary>
		/// Sets the plugin ruis list setting in the plugin settings.
		/// </summary>
		/// <param name="value"></param>
		static void SetClosedPlugInRuiFileList(IReadOnlyList<Guid> value)
		{
			var str_ids = new string[value == null ? 0 : value.Count];

			if ( value != null )
			{
				var dict = PlugIn.GetInstalledPlugIns();

				for ( int i = 0; i < value.Count; ++i )
				{
					if ( dict.ContainsKey(value[i]) )
						str_ids[i] = value[i].ToString();
				}
			}

			ToolbarsPlugIn.ThePlugIn.Settings.SetStringList(ClosedPlugInRuiListEntry, str_ids);
			ToolbarsPlugIn.ThePlugIn.Settings.HideSettingFromUserInterface(ClosedPlugInRuiListEntry);
		}
    #endregion
  }
}
