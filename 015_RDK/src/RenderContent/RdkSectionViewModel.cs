/*
 * Base view model for render-content sections: it reads the current content selection through
 * data-source getters, merges per-content parameter values in GetValue, and writes edits back
 * through UpdateDataSource. RegisterControlEvents subscribes to undo/redo and data-change
 * notifications, which are acted on only when raised on the UI thread; UnRegisterControlEvents
 * removes most of them and switches OnPropertyChanged from writing to the data source to only
 * raising PropertyChanged. Selection and database changes become string commands on
 * HookAndUnHookListenersChanged that the subscribed Section instances turn into hooking,
 * unhooking, enabling, disabling and redisplaying, with the section hidden when a selected
 * content's type differs from TypeId. Derived classes supply DisplayData and UpdateDataSource.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;

using Rhino;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    using RenderContent = Rhino.Render.RenderContent;

    internal abstract class RdkSectionViewModel : InternalRdkViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Content type this view model edits. Guid.Empty makes the selection and parameter-change
        /// handlers treat the selection as matching, while GetValue with check_type still compares
        /// each content's TypeId against it directly.
        /// </summary>
        protected Guid m_type_id = Guid.Empty;

        /// <summary>
        /// True while events are unregistered: OnPropertyChanged then only raises PropertyChanged
        /// instead of writing to the data source. It starts false, so writes also go to the data
        /// source before the first registration.
        /// </summary>
        protected bool m_model_to_viewmodel_update;
        private bool m_hidden;
        /// <summary>
        /// Set by the PropertiesPage setter; chooses whether UpdateDataSource runs inside the
        /// page's ModifyPage callback.
        /// </summary>
        private bool m_bPropertyPage;
        /// <summary>
        /// Together with the next field, marks the DisplayData broadcast started in
        /// OnSelectionDataChanged so LoadedEarlierInThisBroadcast can tell the first caller from
        /// later ones.
        /// </summary>
        private bool m_in_display_data_broadcast;
        private bool m_loaded_in_display_data_broadcast;
        private RDK.Panels.RdkPropertiesPage m_property_page;

        public RdkSectionViewModel()
        { }

        /// <summary>
        /// Raised by OnPropertyChanged only while m_model_to_viewmodel_update is true;
        /// Section.ViewModelChanged listens for its SectionState notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public abstract void DisplayData();
        /// <summary>
        /// Carries the command names "HookListeners", "UnHookListeners", "DisplayData",
        /// "EnableAllControls" and "DisableAllControls" to every subscribed Section.
        /// </summary>
        public event PropertyChangedEventHandler HookAndUnHookListenersChanged;
        protected virtual void OnUpdateDisplay(object sender, EventArgs e, string membername)
        {
        }

        /// <summary>
        /// Guards RegisterControlEvents and UnRegisterControlEvents so repeated calls neither
        /// subscribe twice nor remove handlers that are not attached.
        /// </summary>
        bool m_viewmodel_hook;
        /// <summary>
        /// Set once the selection handler is attached. UnRegisterControlEvents never detaches that
        /// handler, so selection changes still arrive while the view model is unhooked and can hook
        /// the sections again.
        /// </summary>
        bool only_once;
        public Guid TypeId
        {
            get { return m_type_id; }
            set { m_type_id = value; }
        }

        /// <summary>
        /// Written directly by OnSelectionDataChanged's type check; Section copies it into its own
        /// Hidden on hook, unhook and SectionState notifications.
        /// </summary>
        public bool Hidden
        {
            get { return m_hidden; }
            set
            {
                if (m_hidden != value)
                {
                    m_hidden = value;
                }
            }
        }

        /// <summary>
        /// A non-null page routes data-source writes through its ModifyPage; assigning null only
        /// clears the flag and keeps the last page reference.
        /// </summary>
        public RDK.Panels.RdkPropertiesPage PropertiesPage
        {
            set
            {
                if (value != null)
                {
                    m_property_page = value;
                    m_bPropertyPage = true;
                }
                else
                    m_bPropertyPage = false;
            }
            get { return m_property_page; }
        }

        /// <summary>
        /// Returns the native implementation wrapper held by the base class.
        /// </summary>
        internal CppImplBase<InternalRdkViewModel, IRdkViewModel> GetIMPL()
        {
            return m_cpp_impl;
        }

        /// <summary>
        /// Subscribes the undo/redo-ended and data-changed handlers and clears
        /// m_model_to_viewmodel_update so OnPropertyChanged writes to the data source.
        /// Section.HookViewModel calls this.
        /// </summary>
        public virtual void RegisterControlEvents()
        {
            if (!m_viewmodel_hook)
            {
                UndoRedo.UndoRedoEndedChanged += UndoRedoChanged;
                DataChanged += InternalDataChanged;
                if (!only_once)
                {
                    DataChanged += InternalSelectionDataChanged;
                    only_once = true;
                }
                m_model_to_viewmodel_update = false;
                m_viewmodel_hook = true;
            }
        }

        /// <summary>
        /// Reverses RegisterControlEvents except for the selection handler, and sets
        /// m_model_to_viewmodel_update so later property changes are only reported, not written.
        /// </summary>
        public virtual void UnRegisterControlEvents()
        {
            if (m_viewmodel_hook)
            {
                UndoRedo.UndoRedoEndedChanged -= UndoRedoChanged;
                DataChanged -= InternalDataChanged;
                m_model_to_viewmodel_update = true;
                m_viewmodel_hook = false;
            }
        }

        public virtual void CleanResources()
        {
        }

        /// <summary>
        /// Redisplays after an undo or redo; calls arriving off the UI thread are ignored rather
        /// than marshalled.
        /// </summary>
        public virtual void UndoRedoChanged(object sender, RenderPropertyChangedEvent e)
        {
            if (!RhinoApp.InvokeRequired)
                DisplayData();
        }

        private void InternalDataChanged(object sender, DataSource.EventInfoArgs args)
        {
            if (!RhinoApp.InvokeRequired)
                OnDataChanged(sender, args);
        }

        private void InternalSelectionDataChanged(object sender, DataSource.EventInfoArgs args)
        {
            if (!RhinoApp.InvokeRequired)
                OnSelectionDataChanged(sender, args);
        }

        /// <summary>
        /// Decides from selection and content-database changes whether the subscribed sections are
        /// enabled, shown, hooked and refreshed.
        /// </summary>
        public virtual void OnSelectionDataChanged(object sender, DataSource.EventInfoArgs args)
        {
            if (args.DataType == DataSource.ProviderIds.ContentSelection || args.DataType == DataSource.ProviderIds.ContentDatabase)
            {
                // Two database cases are ignored: a change or forced change whose Extra() is 3,
                // and the addition of a top-level content when Extra() is 0 or 2.
                if (args.DataType == DataSource.ProviderIds.ContentDatabase)
                {
                    using (ContentDatabaseEventInfo eventInfo = new ContentDatabaseEventInfo(args.EventInfoPtr))
                    {
                        ContentDatabaseEventInfo.Types type = eventInfo.Type();
                        UInt64 extra = eventInfo.Extra();
                        if ((type == ContentDatabaseEventInfo.Types.Changed || type == ContentDatabaseEventInfo.Types.ForcedChange) && extra == 3)
                        {
                            return;
                        }
                        if (type == ContentDatabaseEventInfo.Types.ContentAddition && (extra == 0 || extra == 2))
                        {
                            RenderContent content = eventInfo.Content();
                            if (content != null && content.TopLevel)
                            {
                                return;
                            }
                        }
                    }
                }
                
                // With a missing or empty selection both flags keep their defaults, so controls
                // are enabled and the section is hooked and refreshed.
                bool types_are_same = true;
                var view_model_selected = this.RenderContentCollectionReader;
                bool has_referece = false;
                if (view_model_selected != null)
                {
                    foreach (RenderContent item in view_model_selected)
                    {
                        // find if the selection has a reference
                        if (item.IsReference())
                            has_referece = true;
                        // An empty TypeId accepts the selection as soon as the first item is seen.
                        if (m_type_id.Equals(Guid.Empty))
                        {
                            types_are_same = true;
                            break;
                        }
                        // Example: TypeId X with selected types X and Y leaves this false, so the
                        // section is hidden and unhooked below.
                        if (!item.TypeId.Equals(m_type_id))
                            types_are_same = false;
                    }
                }
                // if the selection has a reference disable the controls
                if (has_referece)
                {
                    // The null-conditional call makes this a no-op when no section is subscribed.
                    HookAndUnHookListenersChanged?.Invoke(this, new PropertyChangedEventArgs("DisableAllControls"));
                }
                else
                {
                    HookAndUnHookListenersChanged?.Invoke(this, new PropertyChangedEventArgs("EnableAllControls"));
                }
                if (types_are_same)
                {
                    if (HookAndUnHookListenersChanged != null)
                    {
                        // Hidden is cleared before HookListeners so each Section reads the updated
                        // value when it copies Hidden.
                        m_hidden = false;
                        // hook the panel
                        HookAndUnHookListenersChanged.Invoke(this, new PropertyChangedEventArgs("HookListeners"));
                        // display the data
                        bool save_in_display_data_broadcast = m_in_display_data_broadcast;
                        bool save_loaded_in_display_data_broadcast = m_loaded_in_display_data_broadcast;
                        // Starts a fresh broadcast: during the DisplayData dispatch the first
                        // LoadedEarlierInThisBroadcast call returns false and later ones true.
                        m_in_display_data_broadcast = true;
                        m_loaded_in_display_data_broadcast = false;
                        try
                        {
                            HookAndUnHookListenersChanged.Invoke(this, new PropertyChangedEventArgs("DisplayData"));
                        }
                        finally
                        {
                            // Restoring in finally keeps a nested broadcast or an exception from
                            // leaving the flags in the inner state.
                            m_in_display_data_broadcast = save_in_display_data_broadcast;
                            m_loaded_in_display_data_broadcast = save_loaded_in_display_data_broadcast;
                        }
                    }
                }
                // if types are different the panel is unhook
                else
                    if (HookAndUnHookListenersChanged != null)
                    {
                        // Hidden is set before UnHookListeners so sections copy the new value
                        // while unhooking.
                        m_hidden = true;
                        HookAndUnHookListenersChanged.Invoke(this, new PropertyChangedEventArgs("UnHookListeners"));
                    }
            }
        }

        /// <summary>
        /// Redisplays when a parameter of a selected content of the edited type changes, or after
        /// an undo.
        /// </summary>
        public virtual void OnDataChanged(object sender, DataSource.EventInfoArgs args)
        {
            if (args.DataType == DataSource.ProviderIds.ContentParam)
            {
                using (ContentParamEventInfo eventInfo = new ContentParamEventInfo(args.EventInfoPtr))
                {
                    if (eventInfo == null)
                    {
                        DisplayData();
                        return;
                    }
                    RenderContent content = eventInfo.Content();
                    // Only Changed2 parameter events are acted on; other types reach the return
                    // below without redisplaying.
                    if (eventInfo.Type() == ContentParamEventInfo.Types.Changed2)
                    {
                        RenderContentCollection view_model_selected = this.RenderContentCollectionReader;
                        if (content != null && view_model_selected != null)
                        {
                            foreach (RenderContent item in view_model_selected)
                            {
                                // Example: with TypeId X, a change to a selected content of type
                                // X, or of any type when TypeId is empty, redisplays; a matching
                                // content of another type ends the search without redisplaying.
                                if (item.Id.Equals(content.Id))
                                {
                                    if (item.TypeId.Equals(m_type_id))
                                    {
                                        DisplayData();
                                        return;
                                    }
                                    else
                                    {
                                        Guid empty_guid = Guid.Empty;
                                        if (empty_guid.Equals(m_type_id))
                                        {
                                            DisplayData();
                                            return;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                return;
            }
            // Undo events redisplay regardless of the selection.
            if (args.DataType == DataSource.ProviderIds.Undo)
            {
                DisplayData();
            }
        }

        /// <summary>
        /// Asks every subscribed section to call DisplayData. It does not start a broadcast, so
        /// LoadedEarlierInThisBroadcast keeps whatever state is current.
        /// </summary>
        protected void RequestDisplayData()
        {
            HookAndUnHookListenersChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayData"));
        }

        private void OnHookAndUnHookListenersChanged([CallerMemberName] string memberName = null)
        {
            if (HookAndUnHookListenersChanged != null)
                HookAndUnHookListenersChanged(this, new PropertyChangedEventArgs(memberName));
        }

        /// <summary>
        /// Call from derived property setters after a change. While unhooked it only raises
        /// PropertyChanged; while hooked it writes through UpdateDataSource, wrapped in the
        /// property page's ModifyPage when a page has been set.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string memberName = null)
        {
            if (m_model_to_viewmodel_update && PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(memberName));
            if (m_model_to_viewmodel_update)
                return;
            if (!m_bPropertyPage)
                UpdateDataSource(memberName);
            else
            {
                m_property_page.ModifyPage((ObjectPropertiesPageEventArgs args) => { UpdateDataSource(memberName); });
            }
        }

        /// <summary>
        /// Derived classes write the value named by memberName to the selected content; the base
        /// does nothing.
        /// </summary>
        protected virtual void UpdateDataSource(string memberName) { }

        /// <summary>
        /// The data-source getters below differ only in provider id and the two flags passed to
        /// GetData; each returns null when the result is not of the requested type.
        /// </summary>
        protected RenderContentCollection RenderContentCollectionWriter
        {
            get { return base.GetData(DataSource.ProviderIds.ContentSelection, true, true) as RenderContentCollection; }
        }

        protected RdkContentLookup RenderContentLookupWriter
        {
            get { return base.GetData(DataSource.ProviderIds.ContentLookup, true, true) as RdkContentLookup; }
        }

        public RenderContentCollection RenderContentCollectionSelectionReader
        {
            get { return base.GetData(DataSource.ProviderIds.ContentSelection, false, true) as RenderContentCollection; }
        }

        public RenderContentCollection RenderContentCollectionReader
        {
            get { return base.GetData(DataSource.ProviderIds.ContentSelection, false, false) as RenderContentCollection; }
        }

        protected ImageFileInfo ImageFileInfoReader
        {
            get { return base.GetData(DataSource.ProviderIds.ImageFileInfo_V8, false, false) as ImageFileInfo; }
        }

        protected ImageFileInfo ImageFileInfoWriter
        {
            get { return base.GetData(DataSource.ProviderIds.ImageFileInfo_V8, true, false) as ImageFileInfo; }
        }


        protected RenderContentCollection ContentSelectionForSetParamsWriter
        {
            get { return base.GetData(DataSource.ProviderIds.ContentSelectionForSetParams, true, true) as RenderContentCollection; }
        }

        protected RenderContentCollection ContentSelectionForSetParamsReader
        {
            get { return base.GetData(DataSource.ProviderIds.ContentSelectionForSetParams, false, false) as RenderContentCollection; }
        }

        protected RenderContentCollection ContentSelectionForChangeTypeWriter
        {
            get { return base.GetData(DataSource.ProviderIds.ContentSelectionForChangeType, true, true) as RenderContentCollection; }
        }

        protected RenderContentCollection ContentSelectionForChangeTypeReader
        {
            get { return base.GetData(DataSource.ProviderIds.ContentSelectionForChangeType, false, false) as RenderContentCollection; }
        }

        /// <summary>
        /// Lets several sections share one load per broadcast. Outside a broadcast it returns
        /// false; inside one, the first call returns false and records it, later calls return true.
        /// Example: three sections refresh on one DisplayData broadcast; the first gets false and
        /// loads, the next two get true.
        /// </summary>
        protected bool LoadedEarlierInThisBroadcast()
        {
            if (!m_in_display_data_broadcast)
                return false;
            if (m_loaded_in_display_data_broadcast)
                return true;
            m_loaded_in_display_data_broadcast = true;
            return false;
        }

        /// <summary>
        /// Returns the document serial number of the first content in the set-params selection, or
        /// 0 when that content has no document or nothing is iterated. filename receives the first
        /// content's Filename, or null once any later content's differs, and stays unchanged when
        /// nothing is iterated. Example: "a","a" gives "a"; "a","b","a" gives null.
        /// </summary>
        protected UInt32 GetDocSerialAndFilename(ref string filename)
        {
            UInt32 doc_serial_number = 0;
            var selected_content = ContentSelectionForSetParamsReader;
            if (selected_content != null)
            {
                using (var it = selected_content.Iterator())
                {
                    if (it != null)
                    {
                        int count = 0;
                        RenderContent rc = it.First();
                        while (rc != null)
                        {
                            if (count++ == 0)
                            {
                                filename = rc.Filename;
                                if (rc.DocumentAssoc != null)
                                    doc_serial_number = rc.DocumentAssoc.RuntimeSerialNumber;
                            }
                            else
                            {
                                if (filename != rc.Filename)
                                    filename = null;
                            }
                            rc = it.Next();
                        }
                    }
                }
            }
            return doc_serial_number;
        }

        /// <summary>
        /// Returns the value of parameter type shared by all read contents, or null when none has
        /// it or their values differ. With check_type only contents whose TypeId equals TypeId are
        /// read; with child the content in the named child slot is read instead. Example: doubles
        /// 0.5 and 0.5 give 0.5; 0.5 and 0.7 give null.
        /// </summary>
        protected dynamic GetValue<T>(string type, bool child = false, string childslotname = "", bool check_type = true)
        {
            var vals = new List<object>();
            var selected_content = RenderContentCollectionReader;
            if (selected_content != null)
            {
                using (var it = selected_content.Iterator())
                {
                    RenderContent rc = it.First();
                    while (rc != null)
                    {
                        if (check_type)
                        {
                            if (!rc.TypeId.Equals(m_type_id))
                            {
                                rc = it.Next();
                                continue;
                            }
                        }
                        // The type check above applies to the parent; a missing child yields null
                        // and is skipped.
                        if (child)
                            rc = rc.FindChild(childslotname);
                        if (rc != null)
                        {
                            var v = rc.GetParameter(type);
                            if (v != null)
                            {
                                // Values are converted to T; a T other than the listed types adds
                                // nothing, so the result is null.
                                if (typeof(T) == typeof(int))
                                    vals.Add(Convert.ToInt32(v));
                                else
                                if (typeof(T) == typeof(double))
                                    vals.Add(Convert.ToDouble(v));
                                else
                                if (typeof(T) == typeof(bool))
                                    vals.Add(Convert.ToBoolean(v));
                                else
                                if (typeof(T) == typeof(string))
                                    vals.Add(Convert.ToString(v));
                                else
                                if (typeof(T) == typeof(Vector3d))
                                    vals.Add((v as Variant).ToVector3d());
                                else
                                if (typeof(T) == typeof(Vector2d))
                                    vals.Add((v as Variant).ToVector2d());
                                else
                                if (typeof(T) == typeof(Color))
                                {
                                    // Colors come from the content's Fields as Color4f rather than
                                    // from the parameter value; if TryGetValue fails, color keeps
                                    // its default value.
                                    Rhino.Display.Color4f color;
                                    rc.Fields.TryGetValue(type, out color);
                                    vals.Add(color.AsSystemColor());
                                }
                            }
                        }
                        rc = it.Next();
                    }
                }
                if (vals.Count > 0)
                {
                    // True when at least two different values were collected, compared with the
                    // boxed values' Equals.
                    var test = vals.Distinct().Skip(1).Any();
                    if (test)
                    {
                        return null;
                    }
                    else
                    {
                        return vals[0];
                    }
                }
            }
            return null;
        }
    }
}
