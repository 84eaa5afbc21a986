/*
 * Applies staged transforms to document objects. Other code fills Objects with ids, plus either
 * Xforms (one per object, local mode) or the single Xform (global mode), sets the copy flags, then
 * runs this hidden command through Instance. RunCommand transforms the listed objects and can move
 * the selection from the originals to the copies. Every staged field returns to its default only
 * on the path that ends in success.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;

// ReSharper disable once CheckNamespace
namespace Commands.Commands.BoxEdit
{

    /// <summary>
    /// Public so that other components can check the command's availability.
    /// </summary>
    [CommandStyle(Style.Hidden | Style.DoNotRepeat)]
    public class ApplyBoxEditCommand
        : TransformCommand
    {
        public List<Guid> Objects;
        public List<Transform> Xforms;
        public Transform Xform;
        public bool BLocal;
        public bool BCopy;
        public bool BSelectCopy;

        public ApplyBoxEditCommand()
        {
            Instance = this;
            const int capacity = 16;
            Objects = new List<Guid>(capacity);
            Xforms = new List<Transform>(capacity);
            Xform = Transform.Identity;
            BLocal = true;
            BCopy = false;
            BSelectCopy = false;
        }

        public static ApplyBoxEditCommand Instance { get; private set; }

        public override string EnglishName => LOC.COMMANDNAME("ApplyBoxEdit");

        private RhinoObject GetObjectAt(RhinoDoc doc, int index)
        {
            return doc?.Objects.Find(Objects[index]);
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The next runtime serial number is recorded before anything is copied, so objects
            // added by the transform can be found afterwards in the serial range from sn up to the
            // new NextRuntimeSerialNumber.
            uint sn = 0;
            if (BCopy && BSelectCopy)
                sn = RhinoObject.NextRuntimeSerialNumber;
            var cnt = Objects.Count;
            if (BLocal)
            {
                // Ids and transforms are paired by index, so mismatched counts abort. This return,
                // like the one in global mode, skips the reset at the end and leaves the staged
                // data in place.
                if (cnt != Xforms.Count)
                    return Result.Nothing;
                for (var i = 0; i < cnt; i++)
                {
                    // Each object gets its own one-item list, and invalid or identity transforms
                    // are skipped; e.g. with Xforms [T, Identity] only the first object moves.
                    if (Xforms[i].IsValid && !Xforms[i].IsIdentity)
                    {
                        var rhobj = GetObjectAt(doc, i);
                        if (null != rhobj)
                        {
                            var tol = new TransformObjectList {rhobj};
                            TransformObjects(tol, Xforms[i], BCopy, true);
                        }
                    }
                }
            }
            else
            {
                // Global mode needs at least one id and a valid, non-identity Xform; ids no longer
                // found are dropped and the rest move together in one call.
                if (0 == cnt || !Xform.IsValid || Xform.IsIdentity)
                    return Result.Nothing;
                var tol = new TransformObjectList();
                for (var i = 0; i < cnt; i++)
                {
                    var rhobj = GetObjectAt(doc, i);
                    if (null != rhobj)
                        tol.Add(rhobj);
                }
                TransformObjects(tol, Xform, BCopy, true);
            }
            // Only when copies were made and should be selected: the originals are deselected,
            // then every selectable object created during the run is selected.
            if (BCopy && BSelectCopy)
            {
                // deselect the original transformed objects
                for (var i = 0; i < cnt; i++)
                {
                    var rhobj = GetObjectAt(doc, i);
                    rhobj?.Select(false);
                }
                // select the copies
                for (var i = sn; i < RhinoObject.NextRuntimeSerialNumber; i++)
                {
                    var rhobj = doc.Objects.Find(i);
                    if (null != rhobj && rhobj.IsSelectable(true, false, false, false))
                        rhobj.Select(true);
                }
            }
            // reset after apply so next command run is fresh.
            Objects.Clear();
            Xforms.Clear();
            Xform = Transform.Identity;
            BLocal = true;
            BCopy = false;
            BSelectCopy = false;

            return Result.Success;
        }
    }
}
