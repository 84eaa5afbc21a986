/*
 * Backs a property-panel control that shows and edits one named child slot (its amount, on/off
 * state, optional alpha transparency and the child's name) across every content in the current
 * selection. Reads go through GetData with a provider id, and writes go through the writer form of
 * a data source followed by Commit on the same provider id. Property setters raise PropertyChanged
 * through OnPropertyChanged, which also pushes the new value into each selected content unless
 * m_model_to_viewmodel_update is set. DisplayData pulls values the other way and unhooks listeners
 * while it runs, so its own setter calls only update the UI. HookListeners must be called before
 * DataChanged and undo/redo events refresh the control, and Dispose unhooks them and deletes the
 * two native data sources the constructor creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Rhino;
using Rhino.Geometry;
using RDK;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using Rhino.UI.Controls;
using System.ComponentModel;
using Rhino.Render.UICommands;
using RDK.Utilities;
using RDK.RenderContent;
using RDK.DragDrop;

#pragma warning disable 67

namespace RDK.Controls
{
    /// <summary>
    /// GetData and Commit come from GenericController; the Writer and Reader properties below
    /// differ only in the first boolean passed to GetData.
    /// </summary>
    internal class SubNodeCtrlViewModel : GenericController, INotifyPropertyChanged
    {
        /// <summary>
        /// Record an optional model-to-viewmodel message.
        /// When true this is a model-to-viewmodel only update and there is no need to trigger updates of the model.
        /// When false this is a viewmodel-to-model update.
        /// </summary>
        public bool m_model_to_viewmodel_update = false;

        /// <summary>
        /// Holds the selection collection most recently fetched by DisplayData.
        /// </summary>
        RenderContentCollection RenderContentCollectionReader;
        /// <summary>
        /// Holds the writable child-slot data source last fetched by ChangeChildClick or
        /// AddTextureFromFilename, just before they call Commit on ContentChildSlot.
        /// </summary>
        RdkContentChildSlot ContentChildSlotWriter;

        /// <summary>
        /// Guid.Empty acts as a wildcard: the type checks in TurnChildSlotOn_NoUndo and
        /// OnPropertyChanged accept any content type when it is empty.
        /// </summary>
        private Guid m_content_type = Guid.Empty;          // Focus on this type of content
        /// <summary>
        /// Native data source created in the constructor and owned by this object; Dispose deletes
        /// it and resets it to IntPtr.Zero.
        /// </summary>
        private IntPtr m_pChildSlotDataSource = IntPtr.Zero;
        /// <summary>
        /// Native drag-drop data source, also created in the constructor and deleted in Dispose;
        /// NotifyDropCompleted does nothing once it is zero.
        /// </summary>
        private IntPtr m_pDragDropDataSource = IntPtr.Zero;

        /// <summary>
        /// The same string is the key for ChildSlotAmount, ChildSlotOn, FindChild and
        /// SetChildSlotOn, and it is passed to the native data sources.
        /// </summary>
        string m_childslot_name; // Complete childslot name such as: "decal0 alpha"

        /// <summary>
        /// Id of the child shown last, so DisplayData raises "UpdatePreview" only when a different
        /// child appears; it is reset to Guid.Empty when a parent has no child.
        /// </summary>
        Guid old_content_id = Guid.Empty;

        #region Private
        /// <summary>
        /// Null means the selected contents disagree on the amount, or nothing has been displayed
        /// yet.
        /// </summary>
        double? m_numeric_up_down_value = null;
        /// <summary>
        /// Null means the selected contents disagree on the on/off state.
        /// </summary>
        bool? m_checkbox = null;
        EtoCollapsibleSection m_parent_section;

        /// <summary>
        /// Guards the event subscriptions so register and unregister can be called repeatedly
        /// without subscribing twice or removing a handler that was never added.
        /// </summary>
        bool m_hook = false;
        /// <summary>
        /// Set at the start of Dispose so a second Dispose call and any later NotifyDropCompleted
        /// return early.
        /// </summary>
        private bool bDisposed = false;
        #endregion

        #region Pullic
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Get/Set content type
        /// </summary>
        public RenderContentKind Kind { get { return m_content_kind; } set { m_content_kind = value; } }
        public string ChildSlotName { get { return m_childslot_name; } }
        public bool HasContent { get { return m_has_content; } set { m_has_content = value; } }
        public bool HasAlphaTransparency { get { return m_has_alpha_transparency; } set { m_has_alpha_transparency = value; } }

        /// <summary>
        /// Get our content lookup write datasource
        /// </summary>
        public RdkContentLookup RenderContentLookupWriter
        {
            get { return GetData(DataSource.ProviderIds.ContentLookup, true, true) as RdkContentLookup; }
        }

        /// <summary>
        /// Get our content lookup read datasource
        /// </summary>
        public RdkContentLookup RenderContentLookupReader
        {
            get { return GetData(DataSource.ProviderIds.ContentLookup, false, true) as RdkContentLookup; }
        }

        /// <summary>
        /// Get our content manipulator read datasource
        /// </summary>
        public RDK.DataSources.ContentManipulator ContentManipulatorReader
        {
            get { return GetData(DataSource.ProviderIds.ContentManipulator, false, true) as RDK.DataSources.ContentManipulator; }
        }

        /// <summary>
        /// Get our child content slot read datasource
        /// </summary>
        public RdkContentChildSlot ContentChildSlotReader
        {
            get { return GetData(DataSource.ProviderIds.ContentChildSlot, false, false) as RdkContentChildSlot; }
        }

        /// <summary>
        /// Get our selected content read datasource
        /// </summary>
        public RenderContentCollection RenderContentCollectionSelectionReader
        {
            get { return GetData(DataSource.ProviderIds.ContentSelection, false, false) as RenderContentCollection; }
        }

        /// <summary>
        /// Returns the first selected content and disposes the iterator before returning; returns
        /// null when the selection gives no iterator.
        /// </summary>
        public Rhino.Render.RenderContent FirstParent
        {
            get
            {
                // Get the data source
                var iterator = RenderContentCollectionSelectionReader.Iterator();
                if (iterator != null)
                {
                    var content = iterator.First();
                    iterator?.Dispose();
                    return content;
                }
                return null;
            }
        }

        public double? NumericUpDownValue
        {
            get { return m_numeric_up_down_value; }
            // When both the old and the new value are numbers, they are compared with
            // RdkUtilities.Equals4DigitPrecision. A difference that helper treats as equal raises
            // no notification, so nothing is written back to the contents.
            set
            {
                if (value != null && m_numeric_up_down_value != null)
                {
                    var value_is_diff = !RdkUtilities.Equals4DigitPrecision((double)value, (double)m_numeric_up_down_value);
                    if (value_is_diff)
                    {
                        m_numeric_up_down_value = value;
                        OnPropertyChanged();
                    }

                    return;
                }

                // Covers transitions involving null with nullable equality: null to 0.5 notifies,
                // and null to null does not.
                if (m_numeric_up_down_value != value)
                {
                    m_numeric_up_down_value = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Name
        {
            get { return m_name; }
            // Null on either side is compared with != so that Equals is never called on a null
            // m_name. A changed name only notifies the UI, because OnPropertyChanged writes back
            // just the amount, check box and alpha values.
            set
            {
                if (value == null || m_name == null)
                {
                    if (m_name != value)
                    {
                        m_name = value;
                        OnPropertyChanged();
                    }

                    return;
                }

                if (value.Equals(m_name) == false)
                {
                    m_name = value;
                    OnPropertyChanged();
                }
            }
        }

        public RDK.DragDrop.DragDrop DragDropRead
        {
            get { return GetData(DataSource.ProviderIds.DragDropSubNode, false, true) as RDK.DragDrop.DragDrop; }
        }
        public DragDropDataCollection DragDropDataCollection
        {
            // Unlike DragDropRead, this casts the data source and calls GetDragDataCollection on
            // it directly, with no null check.
            get { return (GetData(DataSource.ProviderIds.DragDropSubNode, false, true) as RDK.DragDrop.DragDrop).GetDragDataCollection(); }
        }

        public RenderContentCollection ParentRenderContentCollection { get { return RenderContentCollectionSelectionReader; } }

        /// <summary>
        /// Lists the contents currently in this child slot, as given by the child-slot data source;
        /// returns null when that data source is unavailable.
        /// </summary>
        public RenderContentCollection RenderContentCollection
        {
            get
            {
                RdkContentChildSlot child_content_slot = ContentChildSlotReader;
                if (child_content_slot != null)
                {
                    return child_content_slot.GetChildList();
                }
                return null;
            }
        }

        /// <summary>
        /// Null means the selected contents disagree; in that case OnPropertyChanged skips the
        /// write-back for this value.
        /// </summary>
        public bool? AlphaTransparency
        {
            get { return m_alpha_transparency; }
            set
            {
                if (value != m_alpha_transparency)
                {
                    m_alpha_transparency = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Null means a mixed on/off state; OnPropertyChanged writes nothing back while it is null.
        /// </summary>
        public bool? CheckBox
        {
            get { return m_checkbox; }
            set
            {
                if (value != m_checkbox)
                {
                    m_checkbox = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool m_has_alpha_transparency;
        private bool m_has_content;
        private string m_name;
        private RenderContentKind m_content_kind;
        private bool? m_alpha_transparency;

        #endregion

        // Constructors
        public SubNodeCtrlViewModel(System.Guid contentType, EtoCollapsibleSection parent_section, string childslotname)
        {
            // The parent section's native pointer is used below to build the child-slot data
            // source.
            m_parent_section = parent_section;
            m_content_type = contentType;
            m_childslot_name = childslotname;

            // The wrapper's pointer is only valid inside this using block, so both native data
            // sources are created here, each from this controller's pointer and the slot name.
            using (var wrapper = new StringWrapper(m_childslot_name))
            {
                var ptr = wrapper.ConstPointer;
                m_pChildSlotDataSource = UnsafeNativeMethods.RdkSubNodeChildSlotDatasource(parent_section.CppPointer, this.CppPointer, ptr);
                m_pDragDropDataSource = UnsafeNativeMethods.RdkSubNodeDragDropDatasource(this.CppPointer, ptr);
            }
        }

        // Set event priority. Returns the old priority value
        public InternalRdkViewModel.EventPriority SetEventPriority(InternalRdkViewModel.EventPriority ep)
        {
            // Returns the previous priority as reported by the native controller.
            int rc = UnsafeNativeMethods.IRhinoUiController_SetEventPriority(this.CppPointer, (int)ep);
            // An integer that matches none of the four known priorities is reported as Low.
            var ret = InternalRdkViewModel.EventPriority.Low;

            if (rc == (int)InternalRdkViewModel.EventPriority.Cleanup)
                ret = InternalRdkViewModel.EventPriority.Cleanup;
            if (rc == (int)InternalRdkViewModel.EventPriority.Low)
                ret = InternalRdkViewModel.EventPriority.Low;
            if (rc == (int)InternalRdkViewModel.EventPriority.Normal)
                ret = InternalRdkViewModel.EventPriority.Normal;
            if (rc == (int)InternalRdkViewModel.EventPriority.DragDrop)
                ret = InternalRdkViewModel.EventPriority.DragDrop;

            return ret;
        }

        public void NotifyDropCompleted(RDK.DragDrop.DragDrop.DragOperation operation)
        {
            // After Dispose, or when the constructor produced no drag-drop data source, a finished
            // drop is ignored.
            if (bDisposed || m_pDragDropDataSource == IntPtr.Zero)
                return;

            // Asks for the writable form so the notification can be committed on the same provider
            // id right after.
            var pDragDropDataSource = GetData(DataSource.ProviderIds.DragDropSubNode, true, true) as RDK.DragDrop.DragDrop;
            if (pDragDropDataSource == null)
                return;

            pDragDropDataSource.NotifyDropCompleted(operation);
            Commit(DataSource.ProviderIds.DragDropSubNode);
        }

        // IDisposable
        protected override void Dispose(bool isDisposing)
        {
            // The flag is set before any teardown, so re-entrant or repeated calls skip the whole
            // block.
            if (!bDisposed)
            {
                bDisposed = true;

                // Listeners come off first, so no DataChanged or undo handler runs while the
                // native data sources are being deleted.
                UnHookListeners();

                if (m_pDragDropDataSource != IntPtr.Zero)
                {
                    UnsafeNativeMethods.IRhinoUiDataSource_DeleteThis(m_pDragDropDataSource);
                    // Zeroing the pointer is what makes NotifyDropCompleted bail out after
                    // disposal.
                    m_pDragDropDataSource = IntPtr.Zero;
                }

                if (m_pChildSlotDataSource != IntPtr.Zero)
                {
                    UnsafeNativeMethods.IRhinoUiDataSource_DeleteThis(m_pChildSlotDataSource);
                    m_pChildSlotDataSource = IntPtr.Zero;
                }

                base.Dispose(isDisposing);
            }
        }

        /// <summary>
        /// Hands a dropped data collection to the writable drag-drop data source and commits it,
        /// all inside one undo record named "Content dropped". Returns false only when that data
        /// source cannot be obtained.
        /// </summary>
        public bool DropContents(RDK.DragDrop.DragDropDataCollection collection, RDK.DragDrop.DragDrop.DragOperation op)
        {
            var ret = false;

            // Add a new undo record
            using (NewUndoHelper(Localization.LocalizeString("Content dropped", 782)))
            {
                // Get the drag drop datasource
                if (!(GetData(DataSource.ProviderIds.DragDropSubNode, true, true) is RDK.DragDrop.DragDrop pDragDropDataSource))
                    return false;

                // This result is overwritten below, so the method's return value depends only on
                // whether the data source existed.
                ret = pDragDropDataSource.SetDragDataCollection(collection, IntPtr.Zero, op);
                Commit(DataSource.ProviderIds.DragDropSubNode);

                ret = true;
            }

            return ret;
        }

        public void HookListeners()
        {
            // Subscribes to DataChanged and undo/redo-ended events. Until this is called, model
            // changes do not refresh the control.
            RegisterControlEvents();
        }

        public void UnHookListeners()
        {
            // Also called from Dispose and, temporarily, while DisplayData and OnDataChanged set
            // values coming from the model.
            UnRegisterControlEvents();
        }

        private void RegisterControlEvents()
        {
            if (m_hook == false)
            {
                DataChanged += new EventHandler<DataSource.EventInfoArgs>(OnDataChanged);
                Rhino.Render.UndoRedo.UndoRedoEndedChanged += new EventHandler<RenderPropertyChangedEvent>(UndoRedoChanged);
                // Clearing the flag means that from now on a setter change is treated as user
                // input and written back to the contents.
                m_model_to_viewmodel_update = false;
                m_hook = true;
            }
        }

        private void UnRegisterControlEvents()
        {
            if (m_hook == true)
            {
                DataChanged -= new EventHandler<DataSource.EventInfoArgs>(OnDataChanged);
                Rhino.Render.UndoRedo.UndoRedoEndedChanged -= new EventHandler<RenderPropertyChangedEvent>(UndoRedoChanged);
                // While unhooked, setters only notify the UI, so values read from the model are
                // not written straight back to it.
                m_model_to_viewmodel_update = true;
                m_hook = false;
            }
        }


        /// <summary>
        /// Feeds the Locked flag of the task origins built by RemoveChildContent and
        /// SelectChildContent; reports unlocked when there is no child-slot data source.
        /// </summary>
        private bool IsChildLocked()
        {
            var pChildSlotDataSource = ContentChildSlotReader;
            if (pChildSlotDataSource == null)
                return false;
            return pChildSlotDataSource.IsChildLocked();
        }

        private void UndoRedoChanged(object sender, RenderPropertyChangedEvent e)
        {
            // Refreshes only when already on the UI thread; an undo/redo ending raised from
            // another thread is ignored here.
            if (!RhinoApp.InvokeRequired)
            {
                DisplayData();
            }
        }

        /// <summary>
        /// Routes data-source events by provider id. Selection and child-slot changes always
        /// refresh the display, content database events refresh with some filtering, and content
        /// parameter events are handled per child slot.
        /// </summary>
        private void OnDataChanged(object sender, DataSource.EventInfoArgs args)
        {
            if (args.DataType == DataSource.ProviderIds.ContentSelection)
            {
                DisplayData();
            }

            if (args.DataType == DataSource.ProviderIds.ContentDatabase)
            {
                using (var info = new ContentDatabaseEventInfo(args.EventInfoPtr))
                {
                    var content = info.Content();
                    if (content == null)
                        return;

                    var encType = info.Type();
                    // Before a content is inserted or removed, only contents of the kind this
                    // control shows (m_content_kind) are allowed to trigger a refresh.
                    if (encType == ContentDatabaseEventInfo.Types.PreInsert || encType == ContentDatabaseEventInfo.Types.PreRemove)
                    {
                        // Only pay attention to our top level content kind (PBR, TEXTURE, CHILD)
                        //TCID could be used but we do not know type sub_id.
                        if (RdkUtilities.GetKindFromContent(content) != m_content_kind)
                            return;
                    }

                    // After an insert, a top-level content whose event carries an Extra value of
                    // zero is skipped without refreshing.
                    if (encType == ContentDatabaseEventInfo.Types.PostInsert && (info.Extra() == 0) && content.TopLevel)
                    {
                        return;
                    }

                    DisplayData();
                }

                // No further handling in this sub-node control
                return;
            }

            if (args.DataType == DataSource.ProviderIds.ContentParam)
            {
                // Parameter events only matter when a child slot changed; other parameter event
                // types fall through without a refresh.
                using (var info = new ContentParamEventInfo(args.EventInfoPtr))
                {
                    if (info == null)
                    {
                        DisplayData();
                        return;
                    }

                    var content = info.Content();
                    if (info.Type() == ContentParamEventInfo.Types.ChildSlotChanged)
                    {
                        // Matches the changed content against each child in this slot. It either
                        // is one of those children, or it is the parent of one of them.
                        var contents = this.RenderContentCollection;
                        if (content != null && contents != null)
                        {
                            // Case one, the user pick a new texture
                            foreach (var tex_content in contents)
                            {
                                // The changed content is itself a child in this slot, so the
                                // preview is refreshed and the whole display is reloaded; the loop
                                // stops at the first match.
                                if (tex_content.Id.Equals(content.Id))
                                {
                                    m_has_content = true;
                                    OnPropertyChanged("UpdatePreview");
                                    DisplayData();
                                    break;
                                }

                                // Case two, the user is editing the texture and some parameter that will result a different texture to be created
                                else if (tex_content.Parent != null)
                                {
                                    // The changed content is the parent of a child in this slot.
                                    // Only the check box and amount are re-read, and the loop
                                    // carries on, so several children sharing that parent repeat
                                    // this step.
                                    if (tex_content.Parent.Id.Equals(content.Id))
                                    {
                                        m_has_content = true;

                                        // Set events of physically based material image property view, act on event from code and discard user events
                                        UnRegisterControlEvents();

                                        // set UI value                                       
                                        this.CheckBox = content.ChildSlotOn(m_childslot_name);
                                        // Because listeners were unhooked just above, these two
                                        // setters update the UI without writing the values back to
                                        // the content.
                                        this.NumericUpDownValue = content.ChildSlotAmount(m_childslot_name);

                                        // Reset event priority to allow user event to chnage values
                                        RegisterControlEvents();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Checked separately after the parameter block, since a ContentParam event has already
            // been handled above without returning.
            if (args.DataType == DataSource.ProviderIds.ContentChildSlot)
            {
                DisplayData();
            }
        }

        /// <summary>
        /// Reloads every displayed value from the selected contents. When all parents agree on a
        /// value it is shown, otherwise the value becomes null to show a mixed state. For example,
        /// amounts [0.5, 0.5] show 0.5, while [0.5, 1.0] show null.
        /// </summary>
        public void DisplayData()
        {
            // Unhooking sets m_model_to_viewmodel_update, so the setters called below notify the
            // UI but do not write back to the model.
            UnRegisterControlEvents();

            RenderContentCollectionReader = RenderContentCollectionSelectionReader;

            if (RenderContentCollectionReader == null)
            {
                // On this early exit listeners are restored, but "RenderContent" is not raised,
                // since the try/finally below has not been entered.
                RegisterControlEvents();
                return;
            }

            try
            {
                // Reset here and then overwritten per parent. The final value comes from the last
                // parent that has either a visible child (true) or no child at all (false); a
                // hidden child leaves it unchanged.
                m_has_content = false;
                var iterator = RenderContentCollectionReader.Iterator();
                using (var content_col = new RenderContentCollection())
                {
                    if (iterator != null)
                    {
                        var content = iterator.First();
                        using (var child_col = new RenderContentCollection())
                        {
                            var numeric_up_down_col = new List<double>();
                            var checkbox_col = new List<bool>();
                            var alpha_transparency_col = new List<bool>();
                            var name_col = new List<String>();

                            // The iterator is drained into content_col first, so the per-parent
                            // loop below works on a collection and the iterator can be disposed
                            // before it runs.
                            while (content != null)
                            {
                                content_col.Append(content);
                                content = iterator.Next();
                            }

                            iterator?.Dispose();

                            foreach (var parent_content in content_col)
                            {
                                double d = parent_content.ChildSlotAmount(m_childslot_name);
                                numeric_up_down_col.Add(d);

                                bool check_val = parent_content.ChildSlotOn(m_childslot_name);
                                checkbox_col.Add(check_val);
                                // The alpha flag is only collected when this slot was marked as
                                // having alpha transparency, so alpha_transparency_col stays empty
                                // otherwise.
                                if (m_has_alpha_transparency)
                                {
                                    var param = parent_content.GetParameter(RdkPBRMaterialViewModel.AlphTransparencyParamName);
                                    var alpha = Convert.ToBoolean(param);
                                    alpha_transparency_col.Add(alpha);
                                }

                                var render_content = parent_content.FindChild(m_childslot_name);
                                if (render_content != null)
                                {
                                    // A hidden child adds no entry to name_col, so the name list
                                    // can end up shorter than the number of parents.
                                    if (render_content.Hidden == false)
                                    {
                                        name_col.Add(render_content.DisplayName);
                                        this.m_has_content = true;
                                        // Compares against the previous child's id, so the preview
                                        // event fires only when the child actually changes, not on
                                        // every refresh.
                                        if (render_content.Id != old_content_id)
                                        {
                                            OnPropertyChanged("UpdatePreview");
                                            old_content_id = render_content.Id;
                                        }
                                    }
                                }
                                else
                                {
                                    // A parent with an empty slot always raises "UpdatePreview"
                                    // and adds a null name, so any mix of empty and filled slots
                                    // shows a null name.
                                    this.m_has_content = false;
                                    old_content_id = Guid.Empty;
                                    OnPropertyChanged("UpdatePreview");
                                    name_col.Add(null);
                                }
                            }
                            if (numeric_up_down_col.Count > 0)
                            {
                                // Distinct().Skip(1).Any() is true only when there are at least
                                // two different values. So this branch runs when every parent
                                // reports the same amount; [1.0, 1.0, 1.0] shows 1.0.
                                if (!numeric_up_down_col.Distinct().Skip(1).Any())
                                {
                                    NumericUpDownValue = numeric_up_down_col[0];//all numerical value are the same for the range of property grid selected object
                                }
                                else
                                {
                                    NumericUpDownValue = null;//numerical property grid value are different between objects
                                }
                            }

                            if (checkbox_col.Count > 0)
                            {
                                if (!checkbox_col.Distinct().Skip(1).Any())
                                {
                                    CheckBox = checkbox_col[0];//all checkbox value are the same 
                                }
                                else
                                {
                                    CheckBox = null;//checkbox value are different between objects
                                }
                            }
                            if (name_col.Count > 0)
                            {
                                if (!name_col.Distinct().Skip(1).Any())
                                {
                                    Name = name_col[0];//all names are the same 
                                }
                                else
                                {
                                    Name = null;//names are different between objects
                                }
                            }
                            // Alpha transparency is aggregated the same way, but only for slots
                            // flagged with m_has_alpha_transparency.
                            if (m_has_alpha_transparency)
                            {
                                if (alpha_transparency_col.Count > 0)
                                {
                                    if (!alpha_transparency_col.Distinct().Skip(1).Any())
                                    {
                                        AlphaTransparency = alpha_transparency_col[0];//all alpha transparency value are the same 
                                    }
                                    else
                                    {
                                        AlphaTransparency = null;//alpha transparency value are different between objects
                                    }
                                }
                            }
                        }
                    }
                }
                return;
            }
            catch
            {
                // Any exception while reading contents ends the refresh early; the finally block
                // still restores listeners.
                return;
            }
            finally
            {
                // Runs on success, on the early return and after an exception, so the UI always
                // gets a "RenderContent" notification and listeners are always re-registered.
                OnPropertyChanged("RenderContent");
                RegisterControlEvents();
            }
        }


        /// <summary>
        /// Runs the sub-node "remove" UI task on this slot. The task origin carries this
        /// controller, the slot name, the lock state and the id of the first child in the slot. It
        /// does nothing when there is no child-slot data source, no registered task or no origin.
        /// </summary>
        public void RemoveChildContent()
        {
            var contents = this.RenderContentCollection;
            if (contents != null)
            {
                var task_manager = new RDK.DataSources.TaskManager();
                using (var task = task_manager.Find(RdkUUIDs.uuidTaskSubNodeCtrlRemove))
                {
                    if (task == null)
                        return;

                    var content_ids = new RDK.DataSources.InstanceIdArray();
                    // An empty slot sends Guid.Empty as the only instance id rather than an empty
                    // array.
                    var id = contents.Count() > 0 ? contents.ContentAt(0).Id : Guid.Empty;
                    content_ids.Append(id);

                    using (var factory = new RDK.DataSources.MenuTaskOriginFactory())
                    {
                        factory.UserControl = RenderUICommandContext.SubNodeCtrlEvent;
                        factory.SetController(this.CppPointer);
                        factory.ChildSlotName = m_childslot_name;
                        factory.Locked = IsChildLocked();
                        factory.SetInstanceIdArray(content_ids);
                        using (var origin = factory.Origin())
                        {
                            if (origin == null)
                                return;

                            task.UserExecute(origin);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as RemoveChildContent, but it looks up and runs the sub-node "edit" task.
        /// </summary>
        public void SelectChildContent()
        {
            var contents = this.RenderContentCollection;
            if (contents != null)
            {
                var task_manager = new RDK.DataSources.TaskManager();
                using (var task = task_manager.Find(RdkUUIDs.uuidTaskSubNodeCtrlEdit))
                {
                    if (task == null)
                        return;

                    var content_ids = new RDK.DataSources.InstanceIdArray();
                    var id = contents.Count() > 0 ? contents.ContentAt(0).Id : Guid.Empty;
                    content_ids.Append(id);

                    using (var factory = new RDK.DataSources.MenuTaskOriginFactory())
                    {
                        factory.UserControl = RenderUICommandContext.SubNodeCtrlEvent;
                        factory.SetController(this.CppPointer);
                        factory.ChildSlotName = m_childslot_name;
                        factory.Locked = IsChildLocked();
                        factory.SetInstanceIdArray(content_ids);

                        using (var origin = factory.Origin())
                        {
                            if (origin == null)
                                return;

                            task.UserExecute(origin);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Records the selected parents' ids before running the change task, then commits the
        /// child-slot data source. When the task reports a change, the slot is switched on for
        /// those same parents.
        /// </summary>
        public void ChangeChildClick()
        {
            RenderContentCollection col = ParentRenderContentCollection;
            var parent_contents_id = new List<Guid>();
            foreach (var content in col)
            {
                parent_contents_id.Add(content.Id);
            }//to redisplay the newly selected texture in the picturebox

            ContentChildSlotWriter = GetData(DataSource.ProviderIds.ContentChildSlot, true, true) as RdkContentChildSlot;
            // The boolean result comes straight from the native change task, and it alone decides
            // whether the slot is switched on below.
            bool if_base_mat_chanaged = ContentChildSlotWriter.ExecuteChangeTask();
            Commit(DataSource.ProviderIds.ContentChildSlot);

            if (if_base_mat_chanaged == true)
            {
                //only for mesh node texture slot 
                TurnChildSlotOn(true, parent_contents_id);//to turn the new picked texture to be initially on by default
            }
        }

        /// <summary>
        /// Turn the child slot on/off
        /// </summary>
        /// <param name="bOn"></param>
        /// <param name="parent_contents_id"></param>
        public void TurnChildSlotOn(bool bOn, List<Guid> parent_contents_id)
        {
            var strHistory = Localization.LocalizeString("Childslot texture changed", 1376);
            using (NewUndoHelper(strHistory))
            {
                TurnChildSlotOn_NoUndo(bOn, parent_contents_id);
            }
        }

        /// <summary>
        /// Sets the slot on/off in every listed parent that matches m_content_type, then commits
        /// the content lookup once after the loop. Ids that can no longer be looked up are skipped,
        /// and nothing happens when the writable lookup is unavailable.
        /// </summary>
        public void TurnChildSlotOn_NoUndo(bool bOn, List<Guid> parent_contents_id)
        {
            var content_lookup = this.RenderContentLookupWriter;
            if (content_lookup != null)
            {
                foreach (var content_id in parent_contents_id)
                {
                    var parent_content = content_lookup.LookUpContent(content_id);
                    if (parent_content != null)
                    {
                        if (parent_content.TypeId.Equals(m_content_type) || m_content_type.Equals(Guid.Empty))
                        {
                            parent_content.SetChildSlotOn(m_childslot_name, bOn);
                            // Writes the field directly rather than through CheckBox, so no
                            // PropertyChanged is raised and OnPropertyChanged does not write the
                            // value a second time.
                            m_checkbox = bOn;
                        }
                    }
                }
                Commit(DataSource.ProviderIds.ContentLookup);
            }
        }


        /// <summary>
        /// Add a texture using file name
        /// </summary>
        /// <param name="filename">The file path of the texture</param>
        public void AddTextureFromFilename(string filename)
        {
            RenderContentCollection col = ParentRenderContentCollection;
            var parent_contents_id = new List<Guid>();
            foreach (var content in col)
            {
                parent_contents_id.Add(content.Id);
            }//to redisplay the newly selected texture in the picturebox

            ContentChildSlotWriter = GetData(DataSource.ProviderIds.ContentChildSlot, true, true) as RdkContentChildSlot;
            ContentChildSlotWriter.AddTextureFromFilename(filename);

            Commit(DataSource.ProviderIds.ContentChildSlot);
            TurnChildSlotOn(true, parent_contents_id);//to turn the new picked texture to be initially on by default
        }

        // OnPropertyChanged
        private void OnPropertyChanged([CallerMemberName] string memberName = null)
        {
            // Listeners are notified for every member name, including "UpdatePreview" and
            // "RenderContent", which are not property names of this class.
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(memberName));

            // Model-to-viewmodel updates (listeners unhooked) stop here, so only user edits reach
            // the contents.
            if (m_model_to_viewmodel_update)
                return;

            RenderContentCollection col = RenderContentCollectionSelectionReader;
            if (col == null)
                return;

            var iterator = col.Iterator();

            if (iterator == null)
                return;

            // Upate content parameter and content lookup if numeric up down value is modified
            if (memberName.ToString().CompareTo("NumericUpDownValue") == 0)
            {
                var content = iterator.First();
                string content_name = "";
                if (content != null)
                    content_name = content.TypeName;

                while (content != null)
                {
                    var content_lookup = RenderContentLookupWriter;
                    if (content_lookup != null)
                    {
                        var parent_content = content_lookup.LookUpContent(content.Id);
                        if (parent_content != null)
                        {
                            // The type filter uses the selected content's TypeId; a Guid.Empty
                            // m_content_type lets every content through.
                            if (content.TypeId.Equals(m_content_type) || m_content_type.Equals(Guid.Empty))
                            {
                                using (var undo = new ContentUndoHelper(parent_content.DocumentAssoc))
                                {
                                    undo.TweakContent(parent_content, "texture-amount");
                                    parent_content.SetChildSlotAmount(m_childslot_name, (double)this.NumericUpDownValue);
                                }
                            }
                            Commit(DataSource.ProviderIds.ContentLookup);
                        }
                    }
                    content = iterator.Next();
                }

                iterator?.Dispose();
            }
            // Upate content parameter and content lookup if checkbox value is modified
            if (memberName.ToString().Equals("CheckBox"))
            {
                var content = iterator.First();
                string content_name = "";
                if (content != null)
                    content_name = content.TypeName;

                using (NewUndoHelper(String.Format(Localization.LocalizeString("{0} texture on/off changed", 1377), content_name)))
                {
                    if (this.CheckBox != null)
                    {
                        while (content != null)
                        {
                            var content_lookup = RenderContentLookupWriter;
                            if (content_lookup != null)
                            {
                                var parent_content = content_lookup.LookUpContent(content.Id);
                                if (parent_content != null)
                                {
                                    if (content.TypeId.Equals(m_content_type) || m_content_type.Equals(Guid.Empty))
                                    {
                                        using (var undo = new ContentUndoHelper(parent_content.DocumentAssoc))
                                        {
                                            undo.TweakContent(parent_content, "texture-on");
                                            parent_content.SetChildSlotOn(m_childslot_name, (bool)this.CheckBox);
                                        }
                                    }
                                    Commit(DataSource.ProviderIds.ContentLookup);
                                }
                            }
                            content = iterator.Next();
                        }
                    }
                }

                iterator?.Dispose();
            }

            // Upate content parameter and content lookup if alpha transparency value is modified
            if (m_has_alpha_transparency && memberName.ToString().Equals("AlphaTransparency"))
            {
                var content = iterator.First();
                string content_name = "";
                if (content != null)
                    content_name = content.TypeName;

                using (NewUndoHelper(String.Format(Localization.LocalizeString("{0} texture alpha transparency changed", 1378), content_name)))
                {
                    if (this.AlphaTransparency != null)
                    {
                        while (content != null) {
                            var content_lookup = RenderContentLookupWriter;
                            if (content_lookup != null)
                            {
                                var parent_content = content_lookup.LookUpContent(content.Id);
                                if (parent_content != null)
                                {
                                    if (content.TypeId.Equals(m_content_type) || m_content_type.Equals(Guid.Empty))
                                    {
                                        using (var undo = new ContentUndoHelper(parent_content.DocumentAssoc))
                                        {
                                            undo.TweakContent(parent_content, RdkPBRMaterialViewModel.AlphTransparencyParamName);
                                            // Writes the same parameter name that DisplayData
                                            // reads, so a later refresh reads this value back.
                                            parent_content.SetParameter(RdkPBRMaterialViewModel.AlphTransparencyParamName, (bool)this.AlphaTransparency);
                                        }
                                    }
                                    Commit(DataSource.ProviderIds.ContentLookup);
                                }
                            }
                            content = iterator.Next();
                        }
                    }
                }

                iterator?.Dispose();
            }
        }
    }
}
