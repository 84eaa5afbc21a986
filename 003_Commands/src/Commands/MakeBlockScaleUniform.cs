/*
 * Rescales selected block instances in one of two persisted modes. In "One" mode, every axis of an
 * instance is brought to length one. In "Automatic" mode, an instance whose axes differ in length
 * gets a single common scale. The scale is measured by pushing the world unit axes through each
 * instance's transform. The helpers that test an instance also hand those transformed axes to the
 * methods that build the correcting transform. The correction scales about a plane at the
 * insertion point, built from the instance's x and y axes. RunCommand reads Mode only after
 * GetBlocks, so a mode picked at the selection prompt applies to that same run.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;

namespace Commands.Commands
{
    public class MakeBlockScaleUniform : Command
    {
        public override string EnglishName => LOC.COMMANDNAME("BlockResetScale");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var rc = GetBlocks(out ObjRef[] items);
            if (rc != Result.Success) return rc;
            // Mode 0 is "One"; any other stored value runs the automatic mode.
            if (Mode == 0)
                rc = SetScaleToOne(items);
            else
                rc = AutoScale(items);
            doc.Views.Redraw();
            return rc;
        }

        private Result AutoScale(ObjRef[] items)
        {
            // cnt1 counts instances already uniform and left alone; cnt2 counts instances actually
            // rescaled.
            var cnt1 = 0; var cnt2 = 0;
            foreach (var objref in items)
            {
                if (objref.Object() is InstanceObject iref)
                {
                    // The axes come back from the check even when it fails, so they are reused
                    // rather than recomputed.
                    if (IsUniformlyScaled(iref, out Vector3d xaxis, out Vector3d yaxis, out Vector3d zaxis))
                    {
                        cnt1++; continue;
                    }
                    else
                    {
                        if (AutoScale(iref, xaxis, yaxis, zaxis))
                            cnt2++;
                    }
                }
            }
            if (cnt1 == 1)
                RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("One block already uniformly scaled and not changed", 1906));
            else if (cnt1 > 1)
                RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("{0} Blocks already uniformly scaled and not changed", 1907), cnt1);
            if (cnt2 == 1)
                RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("One block rescaled", 1908));
            else if (cnt2 > 1)
                RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("{0} Blocks rescaled", 1909), cnt2);
            else
                RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("Nothing changed", 1910));
            // Nothing is returned when no instance changed, including when every selected instance
            // was already uniform.
            return cnt2 > 0 ? Result.Success : Result.Nothing;
        }

        /// <summary>
        /// Picks a target length and scales each axis to it. If two axes already agree, their
        /// length is used, so only the odd axis changes; otherwise the mean is used. Lengths 2, 2,
        /// 5 give target 2 and factors 1, 1, 0.4. Lengths 1, 2, 3 give target 2 and factors 2, 1,
        /// 0.667.
        /// </summary>
        private bool AutoScale(InstanceObject iref, Vector3d xaxis, Vector3d yaxis, Vector3d zaxis)
        {
            var lenx = xaxis.Length;
            var leny = yaxis.Length;
            var lenz = zaxis.Length;

            // The tolerance is relative to the overall size, plus an absolute floor so tiny
            // instances still compare sensibly.
            var tol = 1e-10 * (lenx + leny + lenz) + RhinoMath.SqrtEpsilon;

            var scale = 1.0;
            if (Math.Abs(lenx - leny) < tol)
            {
                scale = lenx;
            }
            else if (Math.Abs(lenx - lenz) < tol)
            {
                scale = lenx;
            }
            else if (Math.Abs(leny - lenz) < tol)
            {
                scale = leny;
            }
            else
            {
                scale = (lenx + leny + lenz) / 3.0;
            }

            // Centering the plane on the insertion point keeps that point fixed while the instance
            // is rescaled along its own axes.
            var plane = new Plane(iref.InsertionPoint, xaxis, yaxis);

            // Dividing the target by each length gives the factor that brings that axis to the
            // target length.
            var xf = Transform.Scale(plane, scale / lenx, scale / leny, scale / lenz);
#pragma warning disable CS0612 // Type or member is obsolete
            // Transform replaces the object with a transformed copy; the returned id is empty only
            // when that failed.
            return (iref.Document.Objects.Transform(iref.Id, xf, true) != Guid.Empty);
#pragma warning restore CS0612 // Type or member is obsolete
        }

        private Result SetScaleToOne(ObjRef[] items)
        {
            // The counter roles are the reverse of AutoScale: cnt2 counts instances already at
            // one, and cnt1 counts those rescaled.
            var cnt1 = 0; var cnt2 = 0;
            foreach (var objref in items)
            {
                if (objref.Object() is InstanceObject iref)
                {
                    if (IsScaledToOne(iref, out Vector3d xaxis, out Vector3d yaxis, out Vector3d zaxis))
                    {
                        cnt2++; continue;
                    }
                    else
                    {
                        if (SetScaleToOne(iref, xaxis, yaxis, zaxis))
                            cnt1++;
                    }
                }
            }

            if (cnt2 == 1)
                RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("One block already scaled to one and not changed", 1911));
            else if (cnt2 > 1)
                RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("{0} Blocks already scaled to one and not changed", 1912), cnt2);
            if (cnt1 == 1)
                RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("One block rescaled to one", 1913));
            else if (cnt1 > 1)
                RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("{0} Blocks rescaled to one", 1914), cnt1);
            else
                RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("Nothing changed", 1915));
            // Unlike AutoScale, this always reports Success, even when nothing changed.
            return Result.Success;
        }

        private bool SetScaleToOne(InstanceObject iref, Vector3d xaxis, Vector3d yaxis, Vector3d zaxis)
        {
            var plane = new Plane(iref.InsertionPoint, xaxis, yaxis);
            // Each factor is the reciprocal of that axis length. Lengths 2, 2, 0.5 give factors
            // 0.5, 0.5, 2, so every axis ends at length one.
            var xf = Transform.Scale(plane, 1.0 / xaxis.Length,
                                            1.0 / yaxis.Length,
                                            1.0 / zaxis.Length);

#pragma warning disable CS0612 // Type or member is obsolete
            return (iref.Document.Objects.Transform(iref.Id, xf, true) != Guid.Empty);
#pragma warning restore CS0612 // Type or member is obsolete
        }

        private Result GetBlocks(out ObjRef[] blocks)
        {
            // Set first so the out parameter holds an empty array on every cancel path.
            blocks = new ObjRef[0];
            var go = new GetObject { GeometryFilter = ObjectType.InstanceReference };
            go.AcceptNothing(false);
            go.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Select blocks to scale", 1916));
            // The list option starts on the stored Mode, so the last choice is shown again.
            var optIndex = go.AddOptionList(Rhino.UI.Localization.LocalizeCommandOptionName("Mode", 1917), new LocalizeStringPair[]
                {
                    Rhino.UI.Localization.LocalizeCommandOptionValue("One", 1918),
                    Rhino.UI.Localization.LocalizeCommandOptionValue("Automatic", 1919)
                }, Mode);

            while (true)
            {
                // At least one object is required, and there is no upper limit.
                var rc = go.GetMultiple(1, 0);
                if (rc == GetResult.Option)
                {
                    var opt = go.Option();
                    if (opt != null)
                    {
                        if (opt.Index == optIndex)
                            Mode = opt.CurrentListOptionIndex;
                    }
                    continue;
                }
                else if (rc == GetResult.Object)
                {
                    blocks = go.Objects();
                    return Result.Success;
                }
                // Any other result, such as cancel, ends the prompt and reports Cancel.
                break;
            }
            return Result.Cancel;
        }

        private int Mode
        {
            get
            {
                return Settings.GetInteger("Mode", 0);
            }
            set
            {
                // Clamps into the two valid modes: 5 becomes 1 and -3 becomes 0.
                value = Math.Min(Math.Max(0, value), 1);
                Settings.SetInteger("Mode", value);
            }
        }
        /// <summary>
        /// True when every transformed unit axis has length one within a size-relative tolerance.
        /// The axes are returned through the out parameters either way.
        /// </summary>
        static bool IsScaledToOne(InstanceObject iobj, out Vector3d x, out Vector3d y, out Vector3d z)
        {
            var xf = iobj.InstanceXform;
            x = Vector3d.XAxis; x.Transform(xf);
            y = Vector3d.YAxis; y.Transform(xf);
            z = Vector3d.ZAxis; z.Transform(xf);

            var xx = x.Length;
            var yy = y.Length;
            var zz = z.Length;
            var tol = 1e-10 * (xx + yy + zz) + RhinoMath.SqrtEpsilon;
            return (Math.Abs(xx - 1.0) < tol && Math.Abs(yy - 1.0) < tol && Math.Abs(zz - 1.0) < tol);
        }

        static bool IsUniformlyScaled(InstanceObject iobj, out Vector3d x, out Vector3d y, out Vector3d z)
        {
            var xf = iobj.InstanceXform;
            x = Vector3d.XAxis; x.Transform(xf);
            y = Vector3d.YAxis; y.Transform(xf);
            z = Vector3d.ZAxis; z.Transform(xf);

            var xx = x.Length;
            var yy = y.Length;
            var zz = z.Length;
            var tol = 1e-10 * (xx + yy + zz) + RhinoMath.SqrtEpsilon;
            // All three pairwise differences must be within tolerance for the instance to count as
            // uniform.
            return (Math.Abs(xx - yy) < tol && Math.Abs(yy - zz) < tol && Math.Abs(zz - xx) < tol);
        }
    }
}
