/*
 * Holds a script's using, main and additional code plus its assembly reference paths. Write and
 * Read move these in and out of Grasshopper archives, Duplicate copies them, WriteHashData streams
 * them for hashing and CompareTo orders them. Read also repairs references whose files no longer
 * exist. FixBrokenReferences collects seed folders, and FixReference searches each seed downwards,
 * then up to three parent levels, and finally asks the user through a modal dialog. Folders where
 * a reference was found or chosen go into the static m_map, which every instance shares, so later
 * repairs in the session search them first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GH_IO.Serialization;
using Grasshopper;

namespace ScriptComponents
{
    /// <summary>
    /// Stores current script information.
    /// </summary>
    public class ScriptSource : GH_IO.GH_ISerializable, IComparable<ScriptSource>
    {
        #region members
        /// <summary>
        /// Set true to use the custom using clauses from the custom using clauses
        /// Set false to use the default using clauses
        /// </summary>
        public bool CustomUsing { get; set; } = true;

        /// <summary>
        /// Fixed using clauses for the script
        /// </summary>
        public string UsingCode { get; set; }
        /// <summary>
        /// Main bulk of script source code.
        /// </summary>
        public string ScriptCode { get; set; }
        /// <summary>
        /// Extra bits of source code to be added.
        /// </summary>
        public string AdditionalCode { get; set; }
        /// <summary>
        /// All assembly references for this script.
        /// </summary>
        public readonly List<string> References = new List<string>();
        #endregion

        #region I/O
        /// <summary>
        /// Serialization function.
        /// </summary>
        public bool Write(GH_IWriter writer)
        {
            // Null or empty code is not written at all. Read turns an absent item into an empty
            // string, so both come back as empty.
            if (!string.IsNullOrEmpty(ScriptCode))
                writer.SetString("ScriptSource", ScriptCode);
            if (!string.IsNullOrEmpty(AdditionalCode))
                writer.SetString("AdditionalSource", AdditionalCode);
            if (!string.IsNullOrEmpty(UsingCode))
                writer.SetString("UsingSource", UsingCode);

            // The count is written even when it is zero. Every path uses the same "Reference" name
            // plus its index, and Read pairs them back up that way.
            writer.SetInt32("ReferenceCount", References.Count);
            for (int i = 0; i < References.Count; i++)
                writer.SetString("Reference", i, References[i]);

            // Only true is stored. Read treats a missing item as false, so an absent flag and an
            // explicit false mean the same thing.
            if (CustomUsing)
                writer.SetBoolean("CustomUsing", true);

            return true;
        }
        /// <summary>
        /// Deserialization function.
        /// </summary>
        public bool Read(GH_IReader reader)
        {
            // Without a "ScriptSource" item, the code falls back to the "Source" item inside a
            // "UserCode" chunk, and failing that to an empty string.
            if (reader.ItemExists("ScriptSource"))
                ScriptCode = reader.GetString("ScriptSource");
            else if (reader.ChunkExists("UserCode"))
                ScriptCode = reader.FindChunk("UserCode").GetString("Source");
            else
                ScriptCode = string.Empty;

            if (reader.ItemExists("AdditionalSource"))
                AdditionalCode = reader.GetString("AdditionalSource");
            else
                AdditionalCode = string.Empty;

            if (reader.ItemExists("UsingSource"))
                UsingCode = reader.GetString("UsingSource");
            else
                UsingCode = string.Empty;

            // Clearing first stops a second Read on the same instance from appending to the
            // references it already holds.
            References.Clear();
            if (reader.ItemExists("ReferenceCount"))
            {
                int count = reader.GetInt32("ReferenceCount");
                for (int i = 0; i < count; i++)
                    References.Add(reader.GetString("Reference", i));

                var seeds = new List<string>();
                // The archive's own folder becomes a seed for repairs. A path that
                // GetDirectoryName rejects is ignored, so reading continues without that seed.
                if (reader.Archive != null && reader.Archive.IsPath)
                {
                    try
                    {
                        seeds.Add(Path.GetDirectoryName(reader.Archive.Path));
                    }
                    catch
                    {
                    }
                }
                // This can open a modal dialog for each unresolved reference, so Read may wait on
                // the user.
                FixBrokenReferences(seeds);
            }

            // The property starts out true, so it is reset here first; otherwise an archive
            // without the flag would leave it true.
            CustomUsing = false;
            if (reader.ItemExists("CustomUsing"))
                CustomUsing = true;              

            return true;
        }

        /// <summary>
        /// Duplicate instance.
        /// </summary>
        public ScriptSource Duplicate()
        {
            // The copy gets its own References list, so adding or removing paths on one instance
            // does not change the other.
            var rc = new ScriptSource()
            {
                CustomUsing = this.CustomUsing,
                UsingCode = this.UsingCode,
                ScriptCode = this.ScriptCode,
                AdditionalCode = this.AdditionalCode
            };
            rc.References.AddRange(this.References);
            return rc;
        }
        /// <summary>
        /// Checks if the script source has information.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Code made only of whitespace counts as empty, and UsingCode and References are
                // not consulted.
                if (!string.IsNullOrWhiteSpace(ScriptCode))
                    return false;
                if (!string.IsNullOrWhiteSpace(AdditionalCode))
                    return false;
                return true;
            }
        }
        /// <summary>
        /// Writes the script, additional code and references to 
        /// a binary bit of data.
        /// </summary>
        public void WriteHashData(BinaryWriter writer)
        {
            // Each section starts with a marker, and BinaryWriter length-prefixes every string, so
            // text cannot slide from one section into the next. Null and empty code produce the
            // same bytes. Example: ScriptCode "a", no additional code, CustomUsing false and no
            // references writes "Script", "a", "Additional", "References" and the Int32 0.
            writer.Write("Script");
            if (!string.IsNullOrEmpty(ScriptCode))
                writer.Write(ScriptCode);
            writer.Write("Additional");
            if (!string.IsNullOrEmpty(AdditionalCode))
                writer.Write(AdditionalCode);

            // Using code affects the hash only while CustomUsing is true, so switching the flag
            // changes the hash, and edits to UsingCode alone do not while the flag is false.
            if (CustomUsing)
            {
                writer.Write("Using");
                if (!string.IsNullOrEmpty(UsingCode))
                    writer.Write(this.UsingCode);
            }

            writer.Write("References");
            writer.Write(References.Count);
            foreach (var reference in References)
                writer.Write(reference);
        }
        #endregion

        #region file clutter

        /// <summary>
        /// Map that stores all the most recent folder paths.
        /// </summary>
        static List<string> m_map;

        /// <summary>
        /// Processes all reference paths (some of them might be broken).
        /// </summary>
        public void FixBrokenReferences(IEnumerable<string> seeds)
        {
            // Seed folders are gathered only when the first missing file turns up, so if every
            // reference exists, no folders are scanned.
            List<string> folders = null;
            for (int i = 0; i < References.Count; i++)
            {
                if (!File.Exists(References[i]))
                {
                    // An exception while repairing one reference leaves that path unchanged and
                    // moves on to the next.
                    try
                    {
                        if (folders == null)
                            folders = CollectSeedFolders(seeds);
                        References[i] = FixReference(References[i], folders);
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Tries to figure out the correct path to a broken reference.
        /// </summary>
        string FixReference(string reference, IEnumerable<string> seeds)
        {
            string folder = Path.GetDirectoryName(reference);
            string file = Path.GetFileName(reference);
            // One visited table is shared by all seeds and both search phases, so each folder is
            // scanned at most once for a given reference, even when an upward climb reaches a
            // subtree that was already covered.
            var table = new SortedDictionary<string, bool>();

            // Lookup search
            foreach (string s in seeds)
            {
                string rc = DownwardsFolderSearch(s, file, table);
                if (rc != null)
                    return rc;
            }
            // Upward search
            foreach (string s in seeds)
            {
                // The search climbs only after every seed's subtree has failed.
                string rc = UpwardsFolderSearch(s, file, 3, table);
                if (rc != null)
                    return rc;
            }

            // Open dialog.
            var dialog = new BrokenReferenceForm();
            dialog.SetupReferenceBrowser(reference);
            // Cancelling the dialog falls through and returns the original path unchanged.
            if (dialog.ShowModal(Instances.EtoDocumentEditor))
            {
                string path = dialog.NewPathBox.Path;
                string directory = Path.GetDirectoryName(path).ToUpperInvariant();
                if (m_map == null)
                    m_map = new List<string>();

                if (!m_map.Contains(directory))
                    m_map.Add(directory);
                return path;
            }

            return reference;
        }

        /// <summary>
        /// Collects all possible save folders that might be used as seeds for
        /// folder searching.
        /// </summary>
        List<string> CollectSeedFolders(IEnumerable<string> initialSeeds)
        {
            var ret = new List<string>();

            // Order matters because the first match wins: earlier successful folders, then the
            // given seeds, then the file paths of open documents, then the desktop. Everything is
            // uppercased so that duplicates are caught regardless of case.
            if (m_map != null)
                ret.AddRange(m_map);

            if (initialSeeds != null)
                foreach (string s in initialSeeds)
                    if (!ret.Contains(s.ToUpperInvariant()))
                        ret.Add(s.ToUpperInvariant());

            for (int i = 0; i < Instances.DocumentServer.DocumentCount; i++)
            {
                try
                {
                    // This is a file path, not a folder. Its downward search finds nothing because
                    // the directory calls throw and are caught, but its upward search starts from
                    // the containing folder.
                    string s = Instances.DocumentServer.get_Document(i).FilePath.ToUpperInvariant();
                    if (s.Length == 0)
                        continue;
                    if (!ret.Contains(s))
                        ret.Add(s);
                }
                catch
                {
                }
            }

            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop).ToUpperInvariant();
            if (!ret.Contains(desktop))
                ret.Add(desktop);

            return ret;
        }

        /// <summary>
        /// Search strategy - Performs a downwards search (in subfolders).
        /// </summary>
        string DownwardsFolderSearch(string folder, string file, SortedDictionary<string, bool> table)
        {
            if (table.ContainsKey(folder.ToUpperInvariant()))
                return null;
            table.Add(folder.ToUpperInvariant(), true);

            try
            {
                // The file name is used as a search pattern, and only this folder's own level is
                // checked before the depth-first descent into subfolders. If several files match,
                // the first one returned is used.
                string[] matches = Directory.GetFiles(folder, file, SearchOption.TopDirectoryOnly);
                if (matches != null && matches.Length > 0)
                {
                    // Recording the folder where the file was found puts it among the first seeds
                    // for later repairs.
                    if (m_map == null)
                        m_map = new List<string>();
                    if (!m_map.Contains(folder.ToUpperInvariant()))
                        m_map.Add(folder.ToUpperInvariant());

                    return matches[0];
                }
            }
            catch
            {
            }

            // Subfolders are still searched even if listing this folder's files failed, because
            // the two steps are in separate try blocks.
            try
            {
                string[] subfolders = Directory.GetDirectories(folder);
                if (subfolders != null && subfolders.Length > 0)
                {
                    foreach (string subfolder in subfolders)
                    {
                        string rc = DownwardsFolderSearch(subfolder, file, table);
                        if (rc != null)
                            return rc;
                    }
                }
            }
            catch
            {
            }

            return null;
        }
        /// <summary>
        /// Search strategy - Performs an upwards search (in parent folders).
        /// </summary>
        string UpwardsFolderSearch(string folder, string file, int depth, SortedDictionary<string, bool> table)
        {
            if (depth <= 0)
                return null;
            try
            {
                // Trimming the trailing separator makes GetParent return the real parent: for
                // "C:\A\B\" it gives "C:\A", not "C:\A\B". At a drive root GetParent returns null,
                // and the exception from FullName is caught, which ends the climb.
                DirectoryInfo parent = Directory.GetParent(folder.TrimEnd(Path.DirectorySeparatorChar));
                string rc = DownwardsFolderSearch(parent.FullName, file, table);
                if (rc != null)
                    return rc;
                // Example: from seed C:\X\Y\Z with depth 3, the folders C:\X\Y, C:\X and C:\ are
                // each searched downwards, skipping folders already in the table.
                return UpwardsFolderSearch(parent.FullName, file, depth - 1, table);
            }
            catch
            {
            }

            return null;
        }
        #endregion

        #region IComparable<ScriptSource> Members

        /// <summary>
        /// Orders by ScriptCode, then AdditionalCode, then reference count, then references pair by
        /// pair, with culture-sensitive string comparison. A null code sorts before any non-null
        /// code. UsingCode and CustomUsing play no part, so two sources that differ only in using
        /// code compare as equal.
        /// </summary>
        public int CompareTo(ScriptSource other)
        {
            if (ScriptCode == null)
            {
                if (other.ScriptCode != null)
                    return -1;
            }
            else if (other.ScriptCode == null)
                return 1;
            else // Both have values
            {
                int diffscriptcode = ScriptCode.CompareTo(other.ScriptCode);
                if (diffscriptcode != 0) {
                    return diffscriptcode;
                }
            }

            if (AdditionalCode == null)
            {
                if (other.AdditionalCode != null)
                    return -1;
            }
            else if (other.AdditionalCode == null)
                return 1;
            else // Both have values
            {
                int diffscriptcode = AdditionalCode.CompareTo(other.AdditionalCode);
                if (diffscriptcode != 0)
                    return diffscriptcode;
            }

            // A source with more references sorts after one with fewer, whatever the paths are;
            // only equal counts reach the pair-by-pair comparison.
            if (this.References.Count > other.References.Count)
                return 1;

            if (this.References.Count < other.References.Count)
                return -1;

            for (int i = 0; i < this.References.Count; i++)
            {
                int diffreferencecode = this.References[i].CompareTo(other.References[i]);
                if (diffreferencecode != 0)
                    return diffreferencecode;
            }

            return 0;
        }
        #endregion
    }
}
