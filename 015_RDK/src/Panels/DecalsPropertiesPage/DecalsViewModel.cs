/*
 * Acts as the view model behind a decals properties panel, reading and editing the decals on a set
 * of Rhino objects through data sources fetched by provider id. Reads go through reader data
 * sources; edits take a writer, change one decal picked by its CRC, then call Commit, or Discard
 * when the write cannot proceed. Most property setters run inside an undo helper and hand the
 * decal's new CRC back to the caller, because the CRC changes once an edit is committed. A cached
 * list of DecalListItem rows is built by GetDecalList and then patched by UpdateList as decal
 * events arrive. Add-decal context menus are built from the platform's UI command tasks, and their
 * items add a decal after the task has run.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Render.UICommands;
using Rhino.Runtime.InteropWrappers;
using RDK.Controls;
using RDK.DataSources;
using RDK.Utilities;
using System;
using System.Collections.Generic;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using Rhino.Runtime;

namespace RDK.Panels.DecalsPropertiesPage
{
    using RenderContent = Rhino.Render.RenderContent;
    /// <summary>
    /// Panel controller whose data access and commit/discard handling come from GenericController;
    /// every public call takes the selected objects and wraps them in an InternalRhinoObjectArray
    /// for the native decal calls.
    /// </summary>
    class DecalsViewModel : GenericController
    {
        /// <summary>
        /// Row cache built by GetDecalList and then edited in place by UpdateList; it stays null
        /// until GetDecalList has run with a reader available.
        /// </summary>
        private List<DecalListItem> m_list;

        #region DataSource for UI Assets
        /// <summary>
        /// Content UI data source, fetched from the controller by its provider id on every access.
        /// </summary>
        public RdkContentUIs RdkContentUisReader => GetData(ProviderIds.ContentUIs) as RdkContentUIs;
        #endregion

        #region texture related methods

        /// <summary>
        /// Writer view of the content lookup data source (extra true flags), as opposed to the
        /// plain reader below.
        /// </summary>
        protected RdkContentLookup RenderContentLookupWriter => GetData(ProviderIds.ContentLookup, true, true) as RdkContentLookup;
        protected RdkContentLookup RenderContentLookupReader => GetData(ProviderIds.ContentLookup) as RdkContentLookup;

        #endregion

        /// <summary>
        /// Writer for decal edits; every edit through it is followed by Commit or Discard on
        /// ProviderIds.Decals.
        /// </summary>
        protected DecalDataSource DecalWriter => GetData(ProviderIds.Decals, true, true) as DecalDataSource;
        /// <summary>
        /// Read-only decal source; each property access fetches it again, so the getters below test
        /// it for null first.
        /// </summary>
        protected DecalDataSource DecalReader => GetData(ProviderIds.Decals, false, false) as DecalDataSource;

        /// <summary>
        /// Context-menu entry that runs one UI command task and then adds a decal textured with the
        /// first content the task produced.
        /// </summary>
        internal class MenuItem : Command
        {
            private readonly UICommand _task;
            private readonly UICommandOrigin _origin;
            private readonly RhinoObject[] _objects;
            private readonly DecalsViewModel _view_model;

            /// <summary>
            /// The origin passed in must be the one used to build the menu text and enabled state,
            /// since OnExecuted reads its content afterwards.
            /// </summary>
            public MenuItem(DecalsViewModel vm, UICommand t, UICommandOrigin o, string text, RhinoObject[] obs, System.Drawing.Bitmap icon, bool enabled)
            {
                _task = t;
                _origin = o;
                _objects = obs;
                _view_model = vm;
                MenuText = text;
                Enabled = enabled;
                Image = icon.ToEto();
            }

            /// <summary>
            /// Runs the task first so the origin can collect content; with no content (for example
            /// a cancelled task) nothing is added and nothing is committed or discarded.
            /// </summary>
            protected override void OnExecuted(EventArgs e)
            {
                base.OnExecuted(e);

                _task?.UserExecute(_origin);

                var content_from_user_command = _origin.GetContent();
                if (content_from_user_command.Count() > 0)
                {
                    // Only the first content's instance id is used, even if the task returned
                    // several.
                    var tex_instance_id = content_from_user_command.ContentAt(0).Id;
                    using (var arr = new InternalRhinoObjectArray(_objects))
                    {
                        // A failed add discards the pending writer changes, so a half-made decal
                        // is never committed.
                        if (_view_model.DecalWriter.AddDecal(arr.NonConstPointer(), tex_instance_id))
                        {
                            _view_model.Commit(ProviderIds.Decals);
                        }
                        else
                        {
                            _view_model.Discard(ProviderIds.Decals);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the decal with the given CRC from the objects and commits, inside an undo helper
        /// named for the deletion.
        /// </summary>
        public void DeleteDecal(RhinoObject[] aObjects, int crc)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal deleted", 736)))
            {
                var writer = DecalWriter;
                using (var arr = new InternalRhinoObjectArray(aObjects))
                {
                    writer.DeleteDecal(arr.NonConstPointer(), crc);
                    Commit(ProviderIds.Decals);
                }
            }
        }

        /// <summary>
        /// Copies the decal identified by crc on the objects and commits the result under its own
        /// undo label.
        /// </summary>
        public void DuplicateDecal(RhinoObject[] aObjects, int crc)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal duplicated", 2212)))
            {
                var writer = DecalWriter;
                using (var arr = new InternalRhinoObjectArray(aObjects))
                {
                    writer.DuplicateDecal(arr.NonConstPointer(), crc);
                    Commit(ProviderIds.Decals);
                }
            }
        }

        /// <summary>
        /// Reorders decals by moving the one with CRC crc_from relative to the one with _crc_to,
        /// then commits.
        /// </summary>
        public void Move(RhinoObject[] aObjects, int crc_from, int _crc_to)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal added", 737)))
            using (var arr = new InternalRhinoObjectArray(aObjects))
            {
                var writer = DecalWriter;
                writer.MoveDecal(arr.NonConstPointer(), crc_from, _crc_to);
                Commit(ProviderIds.Decals);
            }
        }

        /// <summary>
        /// Adds a decal with no texture chosen, unlike the overload below that asks the user
        /// through a context menu.
        /// </summary>
        public void AddDecal(RhinoObject[] aObjects)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal added", 737)))
            using (var arr = new InternalRhinoObjectArray(aObjects))
            {
                var writer = DecalWriter;
                writer.AddDecal(arr.NonConstPointer());
                Commit(ProviderIds.Decals);
            }
        }

        /// <summary>
        /// Builds and shows an add-decal context menu over the section: plugin-provided plain
        /// commands first, then a separator, then the predefined task types for the content kind.
        /// </summary>
        public void AddDecal(RhinoObject[] objects, DecalsSection section, RenderContentKind kind)
        {
            var menu = new ContextMenu();
            // OnItem = false marks the origins as coming from the panel rather than from an
            // existing list item.
            var origin_factory = new MenuTaskOriginFactory
            {
                UserControl = RenderUICommandContext.Decals,
                OnItem = false
            };
            using (origin_factory)
            {
                // The factory must know this controller before it creates origins, because each
                // origin is tied to it.
                origin_factory.SetController(CppPointer);
                using (var list = new MenuTaskCollection())
                {
                    // Create comprehensive list of commands.
                    using (var origin = origin_factory.NewAddDecalTaskOrigin(kind))
                    {
                        // The origin used only for building the collection is disposed here; menu
                        // items get fresh origins below.
                        list.Build(origin, false);// Newly added materials (textures) are not included 
                    }

                    // Add plugin menu tasks or submenus.
                    for (int i = 0; i < list.Count(); i++)
                    {
                        // Each task is either kept by a MenuItem or disposed, so no task from the
                        // collection is left undisposed in this loop.
                        var t = list.Task(i);
                        // Just a plain command.
                        if (t.SubMenu() == UICommandSubMenus.NoCommands)
                        {
                            // Each menu item gets its own origin, since the item keeps it and
                            // reads the chosen content from it when it runs.
                            var origin = origin_factory.NewAddDecalTaskOrigin(kind);
                            menu.Items.Add(new MenuItem(this, t, origin, t.MenuString(origin, kind), objects,
                                           t.IconOut(kind, 16, 16), t.IsEnabled(origin)));
                        }
                        else
                        {// Ignore submenus for now in this panel.
                            // Tasks that open submenus are dropped and disposed here, so they
                            // never appear in this panel's menu.
                            if (t != null) t.Dispose();
                        }
                    }

                    // Add separator.
                    menu.Items.AddSeparator();

                    // Add predefined menu tasks or submenus for render content kind.
                    using (var inst_id_arr = new InstanceIdArray())
                    {
                        // The builder fills inst_id_arr with the task ids for this content kind;
                        // ids not found in the task collection become separators.
                        using (var builder = new TaskTypeListBuilder(inst_id_arr, kind))
                        using (var content = new RenderContentCollection())
                        {
                            // Build must run before the loop, because it is the call that fills
                            // inst_id_arr.
                            builder.Build(content);
                            for (int i = 0; i < inst_id_arr.Count(); i++)
                            {
                                // Looks up each predefined id in the collection built above; a
                                // null result is treated as a separator slot.
                                var t = list.Find(inst_id_arr.At(i));
                                if (t != null)
                                {
                                    // The "More types" task is disposed and skipped rather than
                                    // shown.
                                    if (t.Id() == RdkUUIDs.uuidTaskMoreTypes) //Skip "More..." for now in this panel
                                    {
                                        t.Dispose();
                                        continue;
                                    }
                                    var origin = origin_factory.NewAddDecalTaskOrigin(kind);
                                    menu.Items.Add(new MenuItem(this, t, origin, t.MenuString(origin, kind),
                                        objects, t.IconOut(kind, 16, 16), t.IsEnabled(origin)));
                                }
                                else
                                {// Add separator.
                                    menu.Items.AddSeparator();
                                }
                            }
                        }
                    }
                }
            }

            // The menu is attached to the section before Show, and it is shown relative to that
            // section.
            section.ContextMenu = menu;
            section.ContextMenu.Show(section);
        }

        /// <summary>
        /// Turns a mapping type into the localized label used in the list row; any other mapping
        /// value gets an empty string.
        /// </summary>
        string GetMappingText(DecalMapping mapping)
        {
            switch (mapping)
            {
                case DecalMapping.Planar:
                    return Localization.LocalizeString("Planar map", 744);
                case DecalMapping.UV:
                    return Localization.LocalizeString("UV map", 745);
                case DecalMapping.Cylindrical:
                    return Localization.LocalizeString("Cylindrical map", 746);
                case DecalMapping.Spherical:
                    return Localization.LocalizeString("Spherical map", 747);
            }

            return "";
        }

        /// <summary>
        /// Returns null when the lookup data source is unavailable; otherwise the lookup decides
        /// what to return for an unknown id.
        /// </summary>
        public RenderContent LookUpRenderContent(Guid texture_id)
        {
            if (RenderContentLookupReader == null)
                return null;
            return RenderContentLookupReader.LookUpContent(texture_id);
        }

        /// <summary>
        /// Builds one list row: title and 18-pixel icon come from the decal's render content, and
        /// the text reads mapping label, "; ", then content name, for example "Planar map; "
        /// followed by the name.
        /// </summary>
        DecalListItem NewDecalListItem(RhinoDoc doc, Decal decal, IntPtr prhobjs, int row, bool bPropertiesSupported)
        {
            string sTitle = "";
            Image icon = null;
            var rc = RenderContent.FromId(doc, decal.TextureInstanceId);
            // If the texture content is not found, the title stays empty and the icon null, so the
            // text ends in "; ".
            if (rc != null)
            {
                sTitle = rc.Name;
                icon = RdkUtilities.ContentDynamicIcon(rc, 18, DynamicIconUsage.SubnodeControl);
            }

            var crc = decal.CRC;
            string message = GetMappingText(decal.Mapping) + "; " + sTitle;
            SimpleArrayInt array = new SimpleArrayInt();
            // Asks the reader which decal CRCs currently show their widget, so the row can start
            // with its widget toggle set correctly.
            DecalReader.GetDecalsWithShownWidgets(prhobjs, ref array);
            int visibility = DecalReader.GetDecalVisiblity(prhobjs, crc);
            bool bShow = ShowWidget(crc, array);
            return new DecalListItem(icon, message, crc, decal.TextureInstanceId, visibility, bShow, decal.Mapping, row, bPropertiesSupported);
        }

        /// <summary>
        /// Builds the row for one decal, identified by crc, so a single new decal can be added
        /// without rebuilding the whole list.
        /// </summary>
        public DecalListItem GetNewDecalsListItem(RhinoObject[] aObjects, RhinoDoc doc, int crc)
        {
            if (null == DecalReader)
                return null;

            var bPropertiesSupported = DecalReader.IsPropertiesSupported();

            List<int> list = new List<int>();
            using (var rhobjs = new InternalRhinoObjectArray(aObjects))
            {
                IntPtr prhobjs = rhobjs.NonConstPointer();

                // Collects every decal CRC on the objects first; the reader is walked with
                // First/Next, and the loop ends at the first null item.
                for (var decal_item = DecalReader.First(prhobjs); decal_item != null; decal_item = DecalReader.Next()) list.Add(decal_item.CRC());

                // Here row counts every CRC before the match, including ones whose decal could not
                // be read, so the row is the decal's index on the objects.
                int row = 0;
                foreach (var crc_in_list in list)
                {
                    if (crc_in_list == crc)
                    {
                        var decal = DecalReader.DecalForRead(aObjects, crc);
                        if (decal != null)
                            return NewDecalListItem(doc, decal, prhobjs, row++, bPropertiesSupported);
                    }

                    row++;
                }
            }
            // Null when there is no reader, crc is not among the objects' decals, or its decal
            // cannot be read.
            return null;
        }

        /// <summary>
        /// Rebuilds m_list from scratch and returns it; with no reader it returns the previous
        /// cache unchanged, which may still be null.
        /// </summary>
        public List<DecalListItem> GetDecalList(RhinoObject[] aObjects, RhinoDoc doc)
        {
            if (null == DecalReader)
                return m_list;

            // CRCs are gathered before any DecalForRead call, so the First/Next walk finishes
            // before the per-decal reads begin.
            List<int> list = new List<int>();
            m_list = new List<DecalListItem>();

            var bPropertiesSupported = DecalReader.IsPropertiesSupported();
            using (var rhobjs = new InternalRhinoObjectArray(aObjects))
            {
                IntPtr prhobjs = rhobjs.NonConstPointer();

                for (var decal_item = DecalReader.First(prhobjs); decal_item != null; decal_item = DecalReader.Next()) list.Add(decal_item.CRC());

                // Row advances only when a row is added, so each item's Row equals its index in
                // m_list; for example, with CRCs A, B and C where B cannot be read, A gets row 0
                // and C row 1.
                int row = 0;
                foreach (var crc in list)
                {
                    var decal = DecalReader.DecalForRead(aObjects, crc);
                    if (decal != null)
                        m_list.Add(NewDecalListItem(doc, decal, prhobjs, row++, bPropertiesSupported));
                }
            }
            return m_list;
        }

        /// <summary>
        /// Patches the cached rows from a decal event instead of rebuilding them; other operations
        /// leave the list unchanged.
        /// </summary>
        public List<DecalListItem> UpdateList(RhinoObject[] aObjects, RhinoDoc doc, DecalEventInfo dei)
        {

            var op = dei.Operation();
            // An edit gives the decal a new CRC, so the matching row is renamed to new_crc and
            // keeps its position.
            if (op == DecalEventInfo.Operations.Modify)
            {
                var old_crc = dei.OldCRC();
                var new_crc = dei.Decal().CRC;
                foreach (var di in m_list)
                {
                    if (di.CRC == old_crc)
                        di.CRC = new_crc;
                }
            }
            else if (op == DecalEventInfo.Operations.Delete)
            {
                // On delete, the matching row is removed and every row after it moves up by one,
                // so Row stays equal to list index.
                var crc = dei.OldCRC();
                int row = 0;
                DecalListItem item = null;
                foreach (var di in m_list)
                {
                    if (di.CRC == crc)
                    {
                        item = di;
                        // The indexed loop changes only Row values and breaks before the foreach
                        // continues, so the enumeration is not disturbed.
                        for (int i = row + 1; i < m_list.Count; i++)
                            m_list[i].Row--;
                        break;
                    }

                    row++;
                }

                if (item != null)
                    m_list.Remove(item);
            }

            return m_list;
        }

        /// <summary>
        /// Native offset that is added to the stored origin for display; it stays zero when there
        /// is no reader or the decal is not found.
        /// </summary>
        Vector3d GetOriginOffset(RhinoObject[] aObjects, int crc)
        {
            Vector3d rc = new Vector3d(0, 0, 0);
            var decal = DecalReader?.DecalForRead(aObjects, crc);
            if (decal != null)
            {
                UnsafeNativeMethods.ON_Decal_OriginOffset(decal.ConstPointer(), ref rc);
            }
            return rc;
        }

        /// <summary>
        /// The displayed origin is the stored origin plus the offset; SetOrigin subtracts the same
        /// offset, so reading a value back gives what was set.
        /// </summary>
        Point3d GetOrigin(RhinoObject[] aObjects, int crc)
        {
            Point3d rc = new Point3d(0, 0, 0);
            if (null != DecalReader)
            {
                var decal = DecalReader.DecalForRead(aObjects, crc);
                if (decal != null)
                {
                    // Example: stored origin (1,2,3) and offset (0,0,1) are shown as (1,2,4).
                    rc = decal.Origin + GetOriginOffset(aObjects, crc);
                }
            }

            return rc;
        }

        public double GetXValue(RhinoObject[] aObjects, int crc)
        {
            return GetOrigin(aObjects, crc).X;
        }

        public double GetYValue(RhinoObject[] aObjects, int crc)
        {
            return GetOrigin(aObjects, crc).Y;
        }

        public double GetZValue(RhinoObject[] aObjects, int crc)
        {
            return GetOrigin(aObjects, crc).Z;
        }

        /// <summary>
        /// Shown as a percentage: a stored 0.25 returns 25; SetTransparency divides by 100 again.
        /// Returns 0 when the decal is missing.
        /// </summary>
        public double GetTransparency(RhinoObject[] aObjects, int crc)
        {
            var decal = DecalReader?.DecalForRead(aObjects, crc);
            if (decal == null)
                return 0.0;
            return 100.0 * decal.Transparency;
        }

        /// <summary>
        /// All four bounds stay 0 when the decal cannot be read.
        /// </summary>
        public void GetUVBounds(RhinoObject[] aObjects, int crc, out double min_u, out double min_v, out double max_u, out double max_v)
        {
            min_u = min_v = max_u = max_v = 0.0;
            var decal = DecalReader?.DecalForRead(aObjects, crc);
            decal?.GetUVBounds(out min_u, out min_v, out max_u, out max_v);
        }

        /// <summary>
        /// False when there is no reader or the decal is not found.
        /// </summary>
        public bool GetMapToInside(RhinoObject[] aObjects, int crc)
        {
            var decal = DecalReader?.DecalForRead(aObjects, crc);
            return (decal != null) && decal.MapToInside;
        }

        /// <summary>
        /// Returns 0 when the decal is not found.
        /// </summary>
        public double GetRadius(RhinoObject[] aObjects, int crc)
        {
            var decal = DecalReader?.DecalForRead(aObjects, crc);
            if (decal == null)
                return 0.0;
            return decal.Radius;
        }

        /// <summary>
        /// Returns 0 when the decal is not found.
        /// </summary>
        public double GetHeight(RhinoObject[] aObjects, int crc)
        {
            var decal = DecalReader?.DecalForRead(aObjects, crc);
            if (decal == null)
                return 0.0;
            return decal.Height;
        }

        /// <summary>
        /// Sweep angles are returned in degrees: a stored π/2 gives 90. A missing decal gives 0 for
        /// both, since 0 converts to 0.
        /// </summary>
        public void GetHorzSweep(RhinoObject[] aObjects, int crc, out double sta, out double end)
        {
            sta = end = 0.0;
            var decal = DecalReader?.DecalForRead(aObjects, crc);
            decal?.HorzSweep(out sta, out end);
            sta = RadiansToDegrees(sta);
            end = RadiansToDegrees(end);
        }

        /// <summary>
        /// Same conversion as the horizontal sweep: a stored π gives 180, and a missing decal
        /// leaves both at 0.
        /// </summary>
        public void GetVertSweep(RhinoObject[] aObjects, int crc, out double sta, out double end)
        {
            sta = end = 0.0;
            var decal = DecalReader?.DecalForRead(aObjects, crc);
            decal?.VertSweep(out sta, out end);
            sta = RadiansToDegrees(sta);
            end = RadiansToDegrees(end);
        }

        /// <summary>
        /// Forward is the fallback projection when the decal cannot be read.
        /// </summary>
        public DecalProjection GetDirection(RhinoObject[] aObjects, int crc)
        {
            var decal = DecalReader?.DecalForRead(aObjects, crc);
            if (decal != null)
                return decal.Projection;
            return DecalProjection.Forward;
        }

        /// <summary>
        /// Switches the on-screen widget for one decal through the reader, with no commit; returns
        /// false when there is no reader.
        /// </summary>
        public bool ToggleDecalWidget(RhinoObject[] aObjects, int crc)
        {
            if (null == DecalReader)
                return false;

            using (var rhobjs = new InternalRhinoObjectArray(aObjects))
            { return DecalReader.ToggleDecalWidget(rhobjs.NonConstPointer(), crc); }
        }

        /// <summary>
        /// Turns off the decal widgets on the objects through the reader, and does nothing when
        /// there is no reader.
        /// </summary>
        public void DeactivateWidgets(RhinoObject[] aObjects)
        {
            if (null == DecalReader)
                return;

            using (var rhobjs = new InternalRhinoObjectArray(aObjects))
            {
                DecalReader.DeactivateWidgets(rhobjs.NonConstPointer());
            }
        }

        /// <summary>
        /// Returns true whenever a reader exists, whatever ShowProperties did; crc is passed by ref
        /// so the call can replace it.
        /// </summary>
        public bool ShowProperties(RhinoObject[] aObjects, ref int crc)
        {
            if (null != DecalReader)
            {
                using (var rhobjs = new InternalRhinoObjectArray(aObjects))
                { DecalReader.ShowProperties(rhobjs.NonConstPointer(), ref crc); }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Null stands for no reader, an empty value, or a value marked as varying, so the UI can
        /// show an indeterminate state.
        /// </summary>
        public double? WidgetTextureTransparency(RhinoObject[] aObjects)
        {
            if (null == DecalReader)
                return null;

            using (var rhobjs = new InternalRhinoObjectArray(aObjects))
            {
                var v = DecalReader.WidgetTextureTransparency(rhobjs.NonConstPointer());
                if (v.IsNull || v.Varies)
                    return null;
                return v.ToDouble(null);
            }
        }

        /// <summary>
        /// Writes the widget texture transparency for the objects and commits; it does nothing when
        /// no writer can be had.
        /// </summary>
        public void SetWidgetTextureTransparency(double trans, RhinoObject[] aObjects)
        {
            var decal = DecalWriter;
            if (null == decal)
                return;

            using (var rhobjs = new InternalRhinoObjectArray(aObjects))
            {
                decal.SetWidgetTextureTransparency(trans, rhobjs.NonConstPointer());
                Commit(ProviderIds.Decals);
            }
        }

        /// <summary>
        /// Returns true once a writer was obtained, whether or not the toggle found the decal.
        /// </summary>
        public bool ToggleDecalVisible(RhinoObject[] aObjects, int crc)
        {
            var decal = DecalWriter;
            if (null == decal)
                return false;

            using (var rhobjs = new InternalRhinoObjectArray(aObjects))
            {
                decal.ToggleDecalVisible(rhobjs.NonConstPointer(), crc);
                Commit(ProviderIds.Decals);
            }
            return true;
        }

        /// <summary>
        /// Linear search: true when crc is among the CRCs whose widgets are shown.
        /// </summary>
        bool ShowWidget(int crc, SimpleArrayInt array)
        {
            int[] crcs = array.ToArray();
            for (int i = 0; i < crcs.Length; i++)
            {
                if (crc == crcs[i])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets a writable decal for crc; when none is found the writer's pending changes are
        /// discarded here, so callers only Commit on non-null.
        /// </summary>
        WriteDecal GetDecalForWrite(InternalRhinoObjectArray rhobjs, int crc)
        {
            var decal = DecalWriter;
            if (null == decal)
                return null;

            var dec = decal.DecalForWrite(rhobjs.NonConstPointer(), crc);
            if (dec == null)
                Discard(ProviderIds.Decals);

            return dec;
        }

        /// <summary>
        /// Sets the decal's texture asset; like every setter below, it passes back the CRC after
        /// commit so later lookups by crc find the edited decal.
        /// </summary>
        public void SetAssetInstanceId(RhinoObject[] aObjects, ref int crc, Guid id)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal asset changed", 2213)))
            {
                using (var rhobjs = new InternalRhinoObjectArray(aObjects))
                {
                    var decal = GetDecalForWrite(rhobjs, crc);
                    if (decal != null)
                    {
                        decal.SetAssetInstanceId(id);
                        Commit(ProviderIds.Decals);

                        // UpdateList's Modify case maps old to new CRC for the same reason.
                        crc = decal.CRCAfterCommit();
                    }
                }
            }
        }

        /// <summary>
        /// Takes the displayed origin and stores it without the offset, the reverse of GetOrigin:
        /// shown (1,2,5) with offset (0,0,1) is stored as (1,2,4).
        /// </summary>
        public void SetOrigin(RhinoObject[] aObjects, ref int crc, Point3d point)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal origin changed", 749)))
            {
                // The offset is read with the old crc before the write, while that CRC still names
                // the decal.
                point -= GetOriginOffset(aObjects, crc);

                using (var rhobjs = new InternalRhinoObjectArray(aObjects))
                {
                    var decal = GetDecalForWrite(rhobjs, crc);
                    if (decal != null)
                    {
                        decal.SetOrigin(point);
                        Commit(ProviderIds.Decals);

                        crc = decal.CRCAfterCommit();
                    }
                }
            }
        }

        /// <summary>
        /// Input is a percentage: 25 is stored as 0.25.
        /// </summary>
        public void SetTransparency(RhinoObject[] aObjects, ref int crc, double transparency)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal transparency changed", 750)))
            {
                using (var rhobjs = new InternalRhinoObjectArray(aObjects))
                {
                    var decal = GetDecalForWrite(rhobjs, crc);
                    if (decal != null)
                    {
                        decal.SetTransparency(transparency / 100.0);
                        Commit(ProviderIds.Decals);

                        crc = decal.CRCAfterCommit();
                    }
                }
            }
        }

        /// <summary>
        /// Stores the radius value as given, then passes back the decal's post-commit CRC.
        /// </summary>
        public void SetRadius(RhinoObject[] aObjects, ref int crc, double value)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal radius changed", 754)))
            {
                using (var rhobjs = new InternalRhinoObjectArray(aObjects))
                {
                    var decal = GetDecalForWrite(rhobjs, crc);
                    if (decal != null)
                    {
                        decal.SetRadius(value);
                        Commit(ProviderIds.Decals);

                        crc = decal.CRCAfterCommit();
                    }
                }
            }
        }

        /// <summary>
        /// Stores the height value as given, then passes back the decal's post-commit CRC.
        /// </summary>
        public void SetHeight(RhinoObject[] aObjects, ref int crc, double value)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal height changed", 755)))
            {
                using (var rhobjs = new InternalRhinoObjectArray(aObjects))
                {
                    var decal = GetDecalForWrite(rhobjs, crc);
                    if (decal != null)
                    {
                        decal.SetHeight(value);
                        Commit(ProviderIds.Decals);

                        crc = decal.CRCAfterCommit();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the map-to-inside flag and returns the post-commit CRC through crc.
        /// </summary>
        public void SetMapToInside(RhinoObject[] aObjects, ref int crc, bool value)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal map to inside changed", 1779)))
            {
                using (var rhobjs = new InternalRhinoObjectArray(aObjects))
                {
                    var decal = GetDecalForWrite(rhobjs, crc);
                    if (decal != null)
                    {
                        decal.SetMapToInside(value);
                        Commit(ProviderIds.Decals);

                        crc = decal.CRCAfterCommit();
                    }
                }
            }
        }

        /// <summary>
        /// Parameters come in min_u, max_u, min_v, max_v order but are passed on as min_u, min_v,
        /// max_u, max_v.
        /// </summary>
        public void SetUVBounds(RhinoObject[] aObjects, ref int crc, double min_u, double max_u, double min_v, double max_v)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal U/V changed", 1780)))
            {
                using (var rhobjs = new InternalRhinoObjectArray(aObjects))
                {
                    var decal = GetDecalForWrite(rhobjs, crc);
                    if (decal != null)
                    {
                        decal.SetUVBounds(min_u, min_v, max_u, max_v);
                        Commit(ProviderIds.Decals);

                        crc = decal.CRCAfterCommit();
                    }
                }
            }
        }

        /// <summary>
        /// Angles arrive in degrees and are stored in radians: 90 becomes π/2.
        /// </summary>
        public void SetHorzSweep(RhinoObject[] aObjects, ref int crc, double sta, double end)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal horizontal sweep changed", 1781)))
            {
                using (var rhobjs = new InternalRhinoObjectArray(aObjects))
                {
                    var decal = GetDecalForWrite(rhobjs, crc);
                    if (decal != null)
                    {
                        decal.SetHorzSweep(DegreesToRadians(sta), DegreesToRadians(end));
                        Commit(ProviderIds.Decals);

                        crc = decal.CRCAfterCommit();
                    }
                }
            }
        }

        /// <summary>
        /// Same degree-to-radian conversion as the horizontal sweep, applied to the vertical sweep.
        /// </summary>
        public void SetVertSweep(RhinoObject[] aObjects, ref int crc, double sta, double end)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal vertical sweep changed", 1782)))
            {
                using (var rhobjs = new InternalRhinoObjectArray(aObjects))
                {
                    var decal = GetDecalForWrite(rhobjs, crc);
                    if (decal != null)
                    {
                        decal.SetVertSweep(DegreesToRadians(sta), DegreesToRadians(end));
                        Commit(ProviderIds.Decals);

                        crc = decal.CRCAfterCommit();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the projection direction and passes back the post-commit CRC.
        /// </summary>
        public void SetDirection(RhinoObject[] aObjects, ref int crc, DecalProjection projection)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal direction changed", 2167)))
            {
                using (var rhobjs = new InternalRhinoObjectArray(aObjects))
                {
                    var decal = GetDecalForWrite(rhobjs, crc);
                    if (decal != null)
                    {
                        decal.SetProjection(projection);
                        Commit(ProviderIds.Decals);

                        crc = decal.CRCAfterCommit();
                    }
                }
            }
        }

        /// <summary>
        /// Changes the mapping type; the list row text built from it changes accordingly the next
        /// time the row is built.
        /// </summary>
        public void SetMapping(RhinoObject[] aObjects, ref int crc, DecalMapping mapping)
        {
            using (NewUndoHelper(Localization.LocalizeString("Decal mapping changed", 2168)))
            {
                using (var rhobjs = new InternalRhinoObjectArray(aObjects))
                {
                    var decal = GetDecalForWrite(rhobjs, crc);
                    if (decal != null)
                    {
                        decal.SetMapping(mapping);
                        Commit(ProviderIds.Decals);

                        crc = decal.CRCAfterCommit();
                    }
                }
            }
        }

        /// <summary>
        /// Angle helpers shared by the sweep getters and setters; converting one way and back
        /// returns the input, for example 90 → π/2 → 90.
        /// </summary>
        static double DegreesToRadians(double deg) { return deg * System.Math.PI / 180.0; }
        static double RadiansToDegrees(double rad) { return rad / System.Math.PI * 180.0; }
    }
}
