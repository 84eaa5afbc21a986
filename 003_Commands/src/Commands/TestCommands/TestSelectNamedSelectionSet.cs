/*
 * Selects the objects and grips saved in a named selection set. Callers put the set in
 * SelectionSetItem on the shared Instance and run the command, which passes the set's object ids
 * to a native selection routine. Constructing the command also registers ObjectSelectionHook as a
 * named callback under that routine's name. The hook turns on and selects the saved grips from the
 * same Instance.SelectionSetItem.
 */
using Commands.ViewModels;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using System;
using System.Linq;
using Result = Rhino.Commands.Result;

namespace Commands.Commands.TestCommands
{
    [CommandStyle(Style.Hidden | Style.Transparent | Style.DoNotRepeat)]
    public class TestSelectNamedSelectionSet : Command
    {
        public TestSelectNamedSelectionSet()
        {
            Instance = this;

            // The static handler field limits registration to once per process even if the command
            // is constructed again, and it keeps the delegate referenced.
            if (g_object_selection_hook == null)
                HostUtils.RegisterNamedCallback("RHC_RhSeletObjectList", g_object_selection_hook = ObjectSelectionHook);
        }

        public NamedSelection SelectionSetItem { get; set; }

        public static TestSelectNamedSelectionSet Instance { get; private set; }

        public override string EnglishName => "TestSelectNamedSelectionSet";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var namedSelection = SelectionSetItem;
            if (namedSelection == null)
                return Result.Cancel;

            // Redraw is suspended while selecting and restored afterwards with a single redraw.
            doc.Views.RedrawEnabled = false;

            // An empty grip list selects nothing but still returns Success.
            if (namedSelection.Grips.GripList.Any())
            {
                var uniqueIds = namedSelection.Grips.GripList.ToList().Distinct().Select(i => i.Id);
                SelectObjectsFromGuids(doc.RuntimeSerialNumber, uniqueIds);
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }

        void SelectObjectsFromGuids(uint documentRuntimeSerial, System.Collections.Generic.IEnumerable<Guid> guidList)
        {
            // The ids are copied into a native-backed Guid array, and the native call receives
            // that array's const pointer.
            var guid_list = new SimpleArrayGuid();
            foreach (Guid id in guidList)
                guid_list.Append(id);
            var it = guid_list.ConstPointer();

            UnsafeNativeMethods.RHC_RhSeletObjectList(documentRuntimeSerial, it, false, true, true, true, true, false, false);
        }

        private static EventHandler<Rhino.Runtime.NamedParametersEventArgs> g_object_selection_hook;

        internal static void ObjectSelectionHook(object sender, Rhino.Runtime.NamedParametersEventArgs args)
        {
            try
            {
                // rc keeps the result of the last grip Select call and stays 0 when nothing is
                // selected or the document is not found.
                int rc = 0;
                bool persistent_select;
                args.TryGetUnsignedInt("doc", out var doc_sn);

                RhinoDoc doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(doc_sn);
                if (doc != null)
                {
                    args.TryGetBool("persistentSelect", out persistent_select);
                    args.TryGetBool("ignoreGripsState", out var bIgnoreGripsState);
                    args.TryGetBool("ignoreLayerLocking", out var ignore_layer_locking);
                    args.TryGetBool("ignoreLayerVisibility", out var ignore_layer_visibility);
                    args.TryGetUnsignedInt("objectId", out var object_id);

                    // Reads the set stored on the shared Instance rather than anything passed in
                    // args.
                    if (Instance.SelectionSetItem.Grips.GripList.Any())
                    {
                        var uniqueIds = Instance.SelectionSetItem.Grips.GripList.ToList().Distinct().Select(i => i.Id);

                        foreach (var obj_id in uniqueIds)
                        {
                            var rh_obj = doc.Objects.Find(obj_id);
                            if (rh_obj != null)
                            {
                                rh_obj.GripsOn = true;
                                // Deleted grip entries are skipped, and GripIndex indexes into the
                                // object's grips as returned after GripsOn is set.
                                var grips = Instance.SelectionSetItem.Grips.GripList.Where(i => i.Id == obj_id && !i.IsDeleted).ToArray();
                                var rhobj_grips = rh_obj.GetGrips();
                                foreach (var grip in grips)
                                {
                                    rc = rhobj_grips[grip.GripIndex].Select(true);
                                }
                            }
                        }
                    }
                }

                // The caller reads the outcome from the "success" parameter; an exception is
                // swallowed before this point and leaves it unset.
                args.Set("success", rc);
            }
            catch (Exception) { }
        }
    }
}
