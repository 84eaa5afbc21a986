/*
 * Builds a readable health report for one or more Rhino mesh objects and returns whether any of
 * them was judged bad. RhCheckMesh walks the object references and runs the mesh's own Check
 * against the option block held in a shared CRhCheckMeshOutput. Unless abbreviated mode is set, it
 * turns each enabled check's count into localized lines sorted into three groups: problems, things
 * to consider, and general information. Those counts come from totals already stored in the output
 * object rather than being computed here. CheckStoredMesh wraps the check with a fresh output, and
 * the private helpers count non-unit normals, unused vertices and faces whose normals disagree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;

namespace Commands.Commands
{
    /// <summary>
    /// Holds only static members, so no state is kept between calls; everything a run needs travels
    /// through the parameters, chiefly the CRhCheckMeshOutput passed by reference.
    /// </summary>
    public static class MeshRepairTools
    {

        //
        // SUMMARY
        //   Check several (or one) mesh(es) for typical mesh problems.
        //
        // REMARKS
        //   Objects that are not meshes are reported as such.
        //
        // PARAMETERS
        //   rhinoObjectRefs - [in] object references to check
        //   textLog - [out]  any checking information returned here
        //   output - [in/out]  check options and totals of checking information
        //
        //   RETURNS true if at least one bad mesh was found.
        //

        public static bool RhCheckMesh(ObjRef[] rhinoObjectRefs, out TextLog textLog, ref CRhCheckMeshOutput output)
        {
            // The whole per-object loop sits inside this try, so any exception ends the run with a
            // debug report instead of reaching the caller. The out log is assigned on both the
            // normal path and the catch path, as C# requires.
            try
            {
                // The log handed back to the caller gets an indent size of 2; the per-section
                // strings below also carry their own leading spaces.
                textLog = new TextLog {IndentSize = 2};

                // Once any object is judged bad, either by its itemized report or by
                // IsValidWithLog, this flag stays true and becomes the return value. With an empty
                // array the loop never runs and false is returned.
                bool atLeastOneBadMesh = false;

                foreach (ObjRef objRef in rhinoObjectRefs)
                {
                    // Null references, and references whose object cannot be resolved, are skipped
                    // with no log output, so they never make the run bad.
                    if (objRef?.Object() == null)
                        continue;

                    // The pattern test both filters and casts: pMesh is the mesh geometry used for
                    // the rest of this iteration. Any other geometry gets a one-line note and the
                    // loop moves on without marking the run bad.
                    if (!(objRef.Object()?.Geometry is Mesh pMesh))
                    {
                        // A non-mesh object gets only this note; it receives none of the validity
                        // text, object description or blank-line separators that meshes get.
                        textLog.Print(Rhino.UI.Localization.LocalizeString("Object is not a mesh.", 711));
                        continue;

                    }

                    MeshObject meshObjectPtr = objRef.Object() as MeshObject;
                    var meshPtrArray = new List<MeshObject>() { meshObjectPtr };

                    var checkMeshTextLog = new TextLog();
                    // Runs RhinoCommon's built-in mesh check with the option block held in output,
                    // passed by ref so the call can write into it. The boolean result seeds
                    // badButEasy, and the code treats true as meaning the mesh is bad. Each
                    // enabled section below may set it to true, but none resets it to false.
                    bool badButEasy = pMesh.Check(checkMeshTextLog, ref output.MeshCheckParameters);

                    // Filled by IsValidWithLog after the itemized report, and printed in both the
                    // full and the abbreviated mode.
                    string sConfirmText;
                    // In abbreviated mode the whole itemized report is skipped, and each mesh gets
                    // only the validity text and the object description printed further down.
                    if (!output.AbbreviatedVersion)
                    {
                        // Set only by the sections that write into considerationsFoundLine, and it
                        // decides whether that group is printed at all.
                        bool printedProblemStrings = false;

                        // Three text buffers build the report. Problem lines are printed only when
                        // the mesh ends up bad, consideration lines only when
                        // printedProblemStrings is set, and general information always in full
                        // mode.
                        string problemsFoundLines      = string.Empty;
                        string considerationsFoundLine = string.Empty;
                        string whatsInThatMesh         = string.Empty;


                        if (badButEasy)
                        {
                            // The empty-geometry line is added only when Check has already flagged
                            // the mesh. A mesh with zero faces but a false Check result gets no
                            // such line.
                            if ((0 == pMesh.Faces.Count) || (0 == pMesh.Vertices.Count))
                            {
                                problemsFoundLines += Rhino.UI.Localization.LocalizeString("Mesh has zero faces and/or zero vertices.\n", 2234);
                            }

                        }

                        // These counts are read once before the sections run because the
                        // non-manifold count is used twice: by its own section and as the gate for
                        // the face direction section further down.
                        int extremelyShortEdgesCt = output.TotalExtremelyShortEdgesCt;
                        int nakedEdgesCt          = output.TotalNakedEdgeCt;
                        int NonManifoldEdgesCt    = output.TotalNonManifoldEdgeCt;

                        // Scratch string shared by all sections. Every branch assigns it before
                        // appending it, so no text carries over from one section to the next.
                        string AddToCheckMeshString;
                        // Every section follows the same shape. If its option is on, a positive
                        // count appends a localized line and usually marks the mesh bad, while
                        // zero adds a "does not have any" line to general information. Counts 1 to
                        // 9 pick a fixed sentence and larger counts use the formatted default, so
                        // 12 degenerate faces gives "Mesh has 12 degenerate faces."
                        if (output.CheckForDegenerateFaces)
                        {
                            int degenerateFacesCt = output.TotalDegenerateFaceCt;
                            // Only strictly positive counts are reported as a problem; zero, or
                            // any negative value, falls to the else branch.
                            if (0 < degenerateFacesCt)
                            {
                                badButEasy = true;
                                // Each count from 1 to 9 has its own complete sentence for
                                // translation; only counts above 9 go through string.Format.
                                switch (degenerateFacesCt)
                                {
                                    case 1:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 1 degenerate face.\n", 712);
                                        break;
                                    case 2:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 2 degenerate faces.\n", 713);
                                        break;
                                    case 3:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 3 degenerate faces.\n", 714);
                                        break;
                                    case 4:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 4 degenerate faces.\n", 715);
                                        break;
                                    case 5:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 5 degenerate faces.\n", 716);
                                        break;
                                    case 6:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 6 degenerate faces.\n", 717);
                                        break;
                                    case 7:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 7 degenerate faces.\n", 718);
                                        break;
                                    case 8:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 8 degenerate faces.\n", 719);
                                        break;
                                    case 9:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 9 degenerate faces.\n", 720);
                                        break;
                                    default:
                                        AddToCheckMeshString = string.Format(Rhino.UI.Localization.LocalizeString("  Mesh has {0} degenerate faces.\n", 721), degenerateFacesCt);
                                        break;
                                }
                                // Degenerate faces go into the problem list, so this line appears
                                // only under the bad-mesh heading.
                                problemsFoundLines += AddToCheckMeshString;
                            }
                            else
                            {
                                whatsInThatMesh += Rhino.UI.Localization.LocalizeString("  Mesh does not have any degenerate faces.\n", 722);
                            }
                        }

                        // Degenerate ngons are counted from output.TotalInvalidNgonCt and handled
                        // like degenerate faces: a positive count marks the mesh bad and adds a
                        // problem line.
                        if (output.CheckForDegenerateNgons)
                        {
                            int ngonCount = 0;
                            int degenerateNgonCt = 0;

                            degenerateNgonCt = output.TotalInvalidNgonCt;
                            if (degenerateNgonCt > 0)
                            {
                                badButEasy = true;
                                switch (degenerateNgonCt)
                                {
                                    case 1:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 1 degenerate ngon.\n", 728);
                                        break;
                                    case 2:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString(" Mesh has 2 degenerate ngons.\n", 729);
                                        break;
                                    case 3:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 3 degenerate ngons.\n", 730);
                                        break;
                                    case 4:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 4 degenerate ngons.\n", 731);
                                        break;
                                    case 5:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 5 degenerate ngons.\n", 732);
                                        break;
                                    case 6:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 6 degenerate ngons.\n", 736);
                                        break;
                                    case 7:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 7 degenerate ngons.\n", 737);
                                        break;
                                    case 8:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 8 degenerate ngons.\n", 738);
                                        break;
                                    case 9:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 9 degenerate ngons.\n", 739);
                                        break;
                                    default:
                                        AddToCheckMeshString = string.Format(Rhino.UI.Localization.LocalizeString("  Mesh has {0} degenerate ngons.\n", 740), degenerateNgonCt);
                                        break;
                                }
                                problemsFoundLines += AddToCheckMeshString;
                            }
                            else if (ngonCount > 0)
                            {
                                whatsInThatMesh += Rhino.UI.Localization.LocalizeString("  Mesh does not have any degenerate ngons.\n", 741);
                            }
                            else
                            {
                                whatsInThatMesh += Rhino.UI.Localization.LocalizeString("  Mesh does not have any ngons.\n", 742);
                            }
                        }

                        // Extremely short edges use the count read before the sections. A positive
                        // value marks the mesh bad and joins the problem list.
                        if (output.CheckForExtremelyShortEdges)
                        {
                            if (0 < extremelyShortEdgesCt)
                            {
                                badButEasy = true;
                                switch(extremelyShortEdgesCt)
                                {
                                    case 1:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 1 extremely short edge.\n", 743);
                                        break;
                                    case 2:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 2 extremely short edges.\n", 744);
                                        break;
                                    case 3:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 3 extremely short edges.\n", 745);
                                        break;
                                    case 4:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 4 extremely short edges.\n", 746);
                                        break;
                                    case 5:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 5 extremely short edges.\n", 747);
                                        break;
                                    case 6:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 6 extremely short edges.\n", 748);
                                        break;
                                    case 7:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 7 extremely short edges.\n", 749);
                                        break;
                                    case 8:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 8 extremely short edges.\n", 750);
                                        break;
                                    case 9:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 9 extremely short edges.\n", 752);
                                        break;
                                    default:
                                        AddToCheckMeshString = string.Format(Rhino.UI.Localization.LocalizeString("  Mesh has {0} extremely short edges.\n" ,754), extremelyShortEdgesCt);
                                        break;
                                }
                                problemsFoundLines += AddToCheckMeshString;
                            }
                            else
                            {
                                whatsInThatMesh += Rhino.UI.Localization.LocalizeString("  Mesh does not have any extremely short edges.\n", 755);
                            }
                        }

                        // Non-manifold edges are listed only when this option is on. The same
                        // count still gates the face direction section, even when this option is
                        // off.
                        if (output.CheckForNonManifoldEdges)
                        {
                            if (0 < NonManifoldEdgesCt)
                            {
                                badButEasy = true;
                                switch (NonManifoldEdgesCt)
                                {
                                    case 1:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 1 non manifold edge.\n", 756);
                                        break;
                                    case 2:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 2 non manifold edges.\n", 757);
                                        break;
                                    case 3:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 3 non manifold edges.\n", 759);
                                        break;
                                    case 4:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 4 non manifold edges.\n", 792);
                                        break;
                                    case 5:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 5 non manifold edges.\n", 802);
                                        break;
                                    case 6:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 6 non manifold edges.\n", 806);
                                        break;
                                    case 7:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 7 non manifold edges.\n", 811);
                                        break;
                                    case 8:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 8 non manifold edges.\n", 812);
                                        break;
                                    case 9:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 9 non manifold edges.\n", 904);
                                        break;
                                    default:
                                        AddToCheckMeshString = string.Format(Rhino.UI.Localization.LocalizeString("  Mesh has {0} non manifold edges.\n", 905), NonManifoldEdgesCt);
                                        break;
                                }
                                // Non-manifold edges join the problem list, and the mesh was
                                // already marked bad at the start of this branch.
                                problemsFoundLines += AddToCheckMeshString;
                            }
                            else
                            {
                                whatsInThatMesh += Rhino.UI.Localization.LocalizeString("  Mesh does not have any non manifold edges.\n", 906);
                            }
                        }

                        // Naked edges are reported when either the naked-edge option or the
                        // duplicate-face option is on. A positive count is a consideration, not a
                        // problem: it sets printedProblemStrings but leaves badButEasy alone, so a
                        // mesh whose only finding is naked edges is still called good.
                        if (output.CheckForNakedEdges || output.CheckForDuplicateFaces)
                        {
                            if (nakedEdgesCt > 0)
                            {
                                printedProblemStrings = true;
                                string AddToCheckMeshString2;
                                switch (nakedEdgesCt)
                                {
                                    case 1:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 1 naked edge.", 907);
                                        break;
                                    case 2:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 2 naked edges.", 908);
                                        break;
                                    case 3:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 3 naked edges.", 909);
                                        break;
                                    case 4:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 4 naked edges.", 910);
                                        break;
                                    case 5:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 5 naked edges.", 911);
                                        break;
                                    case 6:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 6 naked edges.", 912);
                                        break;
                                    case 7:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 7 naked edges.", 913);
                                        break;
                                    case 8:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 8 naked edges.", 914);
                                        break;
                                    case 9:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 9 naked edges.", 937);
                                        break;
                                    default:
                                        AddToCheckMeshString2 = string.Format(Rhino.UI.Localization.LocalizeString("  Mesh has {0} naked edges.", 944), nakedEdgesCt);
                                        break;
                                }
                                // The count sentence has no newline of its own. This wrapper adds
                                // the STL caveat and the line break, so 3 naked edges prints "Mesh
                                // has 3 naked edges. Although this does not necessarily mean..."
                                // on one logical line.
                                AddToCheckMeshString = string.Format(Rhino.UI.Localization.LocalizeString("{0} Although this does not necessarily mean that the mesh is bad,\n    naked edges can cause problems if the ultimate goal is STL output.\n", 957), AddToCheckMeshString2);
                                considerationsFoundLine += AddToCheckMeshString;
                            }
                            else
                            {
                                whatsInThatMesh += Rhino.UI.Localization.LocalizeString("  Mesh does not have any naked edges.\n", 961);
                            }
                        }

                        // The normals section has three parts. Non-unit vertex normals become a
                        // consideration. Face normals are recomputed when their count differs from
                        // the face count, and a failure is a problem. Faces whose face normal
                        // differs from their vertex normals become a consideration.
                        if (output.CheckForBogusNormals)
                        {
                            int ZeroNormalCt   = 0;
                            int BogusNormalCt  = 0;
                            // CountBogusVertexNormals returns how many vertex normals have a
                            // squared length outside 0.985 to 1.015; it returns 0 when the mesh
                            // has no vertex normals.
                            BogusNormalCt = CountBogusVertexNormals(pMesh, ZeroNormalCt);
                            
                            // A positive count on either side prints the non-unit line. It is only
                            // a consideration and does not mark the mesh bad.
                            if ((0 < BogusNormalCt) || (0 < ZeroNormalCt))
                            {
                                printedProblemStrings = true;
                                string AddToCheckMeshString2;
                                switch (BogusNormalCt)
                                {
                                    case 1:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 1 normal that is not a unit vector", 962);
                                        break;
                                    case 2:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 2 normals that are not unit vectors", 963);
                                        break;
                                    case 3:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 3 normals that are not unit vectors", 964);
                                        break;
                                    case 4:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 4 normals that are not unit vectors", 965);
                                        break;
                                    case 5:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 5 normals that are not unit vectors", 966);
                                        break;
                                    case 6:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 6 normals that are not unit vectors", 972);
                                        break;
                                    case 7:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 7 normals that are not unit vectors", 973);
                                        break;
                                    case 8:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 8 normals that are not unit vectors", 974);
                                        break;
                                    case 9:
                                        AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 9 normals that are not unit vectors", 975);
                                        break;
                                    default:
                                        AddToCheckMeshString2 = string.Format(Rhino.UI.Localization.LocalizeString("  Mesh has {0} normals that are not unit vectors", 976), BogusNormalCt);
                                        break;
                                }
                                // The zero-length clause is joined onto the sentence built above
                                // through the {0} placeholder. Values 1 to 9 pick fixed text; any
                                // other value, 0 included, goes through the default format with
                                // the count as {1}.
                                switch (ZeroNormalCt)
                                {
                                    case 1:
                                        AddToCheckMeshString2 = string.Format(Rhino.UI.Localization.LocalizeString("{0}, 1 of which has zero length.", 978), AddToCheckMeshString2);
                                        break;
                                    case 2:
                                        AddToCheckMeshString2 = string.Format(Rhino.UI.Localization.LocalizeString("{0}, 2 of which have zero length.", 982), AddToCheckMeshString2);
                                        break;
                                    case 3:
                                        AddToCheckMeshString2 = string.Format(Rhino.UI.Localization.LocalizeString("{0}, 3 of which have zero length.", 998), AddToCheckMeshString2);
                                        break;
                                    case 4:
                                        AddToCheckMeshString2 = string.Format(Rhino.UI.Localization.LocalizeString("{0}, 4 of which have zero length.", 999), AddToCheckMeshString2);
                                        break;
                                    case 5:
                                        AddToCheckMeshString2 = string.Format(Rhino.UI.Localization.LocalizeString("{0}, 5 of which have zero length.", 1000), AddToCheckMeshString2);
                                        break;
                                    case 6:
                                        AddToCheckMeshString2 = string.Format(Rhino.UI.Localization.LocalizeString("{0}, 6 of which have zero length.", 1001), AddToCheckMeshString2);
                                        break;
                                    case 7:
                                        AddToCheckMeshString2 = string.Format(Rhino.UI.Localization.LocalizeString("{0}, 7 of which have zero length.", 1009), AddToCheckMeshString2);
                                        break;
                                    case 8:
                                        AddToCheckMeshString2 = string.Format(Rhino.UI.Localization.LocalizeString("{0}, 8 of which have zero length.", 1010), AddToCheckMeshString2);
                                        break;
                                    case 9:
                                        AddToCheckMeshString2 = string.Format(Rhino.UI.Localization.LocalizeString("{0}, 9 of which have zero length.", 1013), AddToCheckMeshString2);
                                        break;

                                    default:
                                        AddToCheckMeshString2 = string.Format(Rhino.UI.Localization.LocalizeString("{0}, {1} of which have zero length.", 1014), AddToCheckMeshString2, ZeroNormalCt);
                                        break;

                                }
                                // The rendering caveat and the final newline are added here, and
                                // the whole text goes into considerations.
                                AddToCheckMeshString = string.Format(Rhino.UI.Localization.LocalizeString("{0}\n    Although this does not necessarily mean that the mesh is bad,\n    these normals can cause problems if the ultimate goal is for rendering purposes.\n", 1054), AddToCheckMeshString2);
                                considerationsFoundLine += AddToCheckMeshString;
                            }

                            // Face normals are recomputed only when their count does not match the
                            // face count, so a mesh that already has one normal per face keeps its
                            // existing normals. The call changes the face normals stored on pMesh.
                            if (pMesh.Faces.Count != pMesh.FaceNormals.Count)
                            {
                                bool ret = pMesh.FaceNormals.ComputeFaceNormals();
                                // A failure to compute face normals is the only normal-related
                                // finding that marks the mesh bad, because its text goes into the
                                // problem list.
                                if (!ret)
                                {
                                    badButEasy = true;
                                    AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Unable to create face normals on mesh.\n    This will cause problems if the ultimate goal is boolean operations.\n", 1057);
                                    problemsFoundLines += AddToCheckMeshString;
                                }
                            }

                            // The count of faces whose face and vertex normals disagree is taken
                            // from output's totals rather than computed here. Any positive value
                            // becomes a rendering and boolean caveat under considerations.
                            int probNormalsCt = output.TotalVertexFaceNormalDifferCt;
                            if (0 < probNormalsCt)
                            {
                                printedProblemStrings = true;
                                string faceNormalDifferenceString;
                                switch (probNormalsCt)
                                {
                                    case 1:
                                        faceNormalDifferenceString = Rhino.UI.Localization.LocalizeString("  Mesh has 1 face where the face normal differs substantially from the vertex normals.", 1059);
                                        break;
                                    case 2:
                                        faceNormalDifferenceString = Rhino.UI.Localization.LocalizeString("  Mesh has 2 faces where the face normal differs substantially from the vertex normals.", 1072);
                                        break;
                                    case 3:
                                        faceNormalDifferenceString = Rhino.UI.Localization.LocalizeString("  Mesh has 3 faces where the face normal differs substantially from the vertex normals.", 1073);
                                        break;
                                    case 4:
                                        faceNormalDifferenceString = Rhino.UI.Localization.LocalizeString("  Mesh has 4 faces where the face normal differs substantially from the vertex normals.", 1130);
                                        break;
                                    case 5:
                                        faceNormalDifferenceString = Rhino.UI.Localization.LocalizeString("  Mesh has 5 faces where the face normal differs substantially from the vertex normals.", 1131);
                                        break;
                                    case 6:
                                        faceNormalDifferenceString = Rhino.UI.Localization.LocalizeString("  Mesh has 6 faces where the face normal differs substantially from the vertex normals.", 1141);
                                        break;
                                    case 7:
                                        faceNormalDifferenceString = Rhino.UI.Localization.LocalizeString("  Mesh has 7 faces where the face normal differs substantially from the vertex normals.", 1142);
                                        break;
                                    case 8:
                                        faceNormalDifferenceString = Rhino.UI.Localization.LocalizeString("  Mesh has 8 faces where the face normal differs substantially from the vertex normals.", 1145);
                                        break;
                                    case 9:
                                        faceNormalDifferenceString = Rhino.UI.Localization.LocalizeString("  Mesh has 9 faces where the face normal differs substantially from the vertex normals.", 1146);
                                        break;
                                    default:
                                        faceNormalDifferenceString = string.Format(Rhino.UI.Localization.LocalizeString("  Mesh has {0} faces where the face normal differs substantially from the vertex normals.", 1147), probNormalsCt);
                                        break;
                                }
                                AddToCheckMeshString = string.Format(Rhino.UI.Localization.LocalizeString("{0}\n    Although this does not necessarily mean that the mesh is bad,\n    these normals can cause problems if the ultimate goal is for rendering or boolean purposes.\n", 1148), faceNormalDifferenceString);
                                considerationsFoundLine += AddToCheckMeshString;
                            }
                        }

                        // Duplicate faces are a problem: a positive count marks the mesh bad. The
                        // zero test below is a separate if rather than an else, but the two
                        // conditions cannot both hold, so the effect is the same.
                        if (output.CheckForDuplicateFaces)
                        {
                            int duplicateFaces = output.TotalDuplicateFaceCt;
                            if (duplicateFaces > 0)
                            {
                                badButEasy = true;
                                switch (duplicateFaces)
                                {
                                    case 1:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 1 duplicate face.\n", 1149);
                                        break;
                                    case 2:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 2 duplicate faces.\n", 1150);
                                        break;
                                    case 3:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 3 duplicate faces.\n", 1151);
                                        break;
                                    case 4:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 4 duplicate faces.\n", 1152);
                                        break;
                                    case 5:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 5 duplicate faces.\n", 1153);
                                        break;
                                    case 6:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 6 duplicate faces.\n", 1154);
                                        break;
                                    case 7:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 7 duplicate faces.\n", 1155);
                                        break;
                                    case 8:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 8 duplicate faces.\n", 1156);
                                        break;
                                    case 9:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 9 duplicate faces.\n", 1157);
                                        break;
                                    default:
                                        AddToCheckMeshString = string.Format(Rhino.UI.Localization.LocalizeString("  Mesh has {0} duplicate faces.\n", 1158), duplicateFaces);
                                        break;
                                }
                                problemsFoundLines += AddToCheckMeshString;
                            }

                            if (duplicateFaces == 0)
                            {
                                whatsInThatMesh += Rhino.UI.Localization.LocalizeString("  Mesh does not have any duplicate faces.\n", 1159);
                            }
                        }

                        // The face direction check runs only when no non-manifold edges were
                        // counted. With any non-manifold edges, a skip notice is written to the
                        // problem list instead.
                        if (output.CheckForRandomFaceNormals)
                        {
                            if (NonManifoldEdgesCt == 0)
                            {
                                int mismatchedDirectionFaces = output.TotalRandomFaceNormalCt;
                                // Mismatched face directions mark the mesh bad and also set
                                // printedProblemStrings. The sentence itself goes under
                                // considerations, not into the problem list.
                                if (mismatchedDirectionFaces > 0)
                                {
                                    printedProblemStrings = true;
                                    badButEasy = true;
                                    string AddToCheckMeshString2;
                                    switch (mismatchedDirectionFaces)
                                    {
                                        case 1:
                                            AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString(" Mesh has 1 face with a direction different from the mesh as a whole.", 1160);
                                            break;
                                        case 2:
                                            AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 2 faces with directions different from the mesh as a whole.", 1161);
                                            break;
                                        case 3:
                                            AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 3 faces with directions different from the mesh as a whole.", 1162);
                                            break;
                                        case 4:
                                            AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 4 faces with directions different from the mesh as a whole.", 1163);
                                            break;
                                        case 5:
                                            AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 5 faces with directions different from the mesh as a whole.", 1164);
                                            break;
                                        case 6:
                                            AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 6 faces with directions different from the mesh as a whole.", 1165);
                                            break;
                                        case 7:
                                            AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 7 faces with directions different from the mesh as a whole.", 1166);
                                            break;
                                        case 8:
                                            AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 8 faces with directions different from the mesh as a whole.", 1167);
                                            break;
                                        case 9:
                                            AddToCheckMeshString2 = Rhino.UI.Localization.LocalizeString("  Mesh has 9 faces with directions different from the mesh as a whole.", 1168);
                                            break;
                                        default:
                                            AddToCheckMeshString2 = string.Format(Rhino.UI.Localization.LocalizeString("  Mesh has {0} faces with directions different from the mesh as a whole.", 1169), mismatchedDirectionFaces);
                                            break;
                                    }
                                    // As with naked edges, the count sentence has no newline and
                                    // is finished here by the boolean-operations caveat and a line
                                    // break.
                                    AddToCheckMeshString = string.Format(Rhino.UI.Localization.LocalizeString("{0} Although this does not\n    necessarily mean that the mesh is bad, it can cause problems if you're doing mesh boolean operations with it.\n", 1170), AddToCheckMeshString2);
                                    considerationsFoundLine += AddToCheckMeshString;
                                }
                                else
                                {
                                    whatsInThatMesh += Rhino.UI.Localization.LocalizeString("  Mesh does not have any faces with directions different from the mesh as a whole.\n", 1171);
                                }
                            }
                            else
                            {
                                badButEasy = true;
                                // The skip notice is a problem line, so a positive non-manifold
                                // count marks the mesh bad through this section even when the
                                // non-manifold option itself is off.
                                AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Skipping face direction check because of positive non manifold edge count.\n", 1172);
                                problemsFoundLines += AddToCheckMeshString;
                            }
                        }

                        // Self-intersecting face pairs are a problem. The count sentences have no
                        // newline, so the caveat that follows starts with one. For example, 2
                        // pairs prints "Mesh has 2 pairs of faces that intersect each other." and
                        // then the boolean caveat on the next line.
                        if (output.CheckForSelfIntersection)
                        {
                            int faceIntersections = output.TotalClashingPairsCt;
                            if (0 < faceIntersections)
                            {
                                switch (faceIntersections)
                                {
                                    case 1:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 1 pair of faces that intersect each other.", 2220);
                                        break;
                                    case 2:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 2 pairs of faces that intersect each other.", 2221);
                                        break;
                                    case 3:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 3 pairs of faces that intersect each other.", 2222);
                                        break;
                                    case 4:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 4 pairs of faces that intersect each other.", 2223);
                                        break;
                                    case 5:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 5 pairs of faces that intersect each other.", 2224);
                                        break;
                                    case 6:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 6 pairs of faces that intersect each other.", 2225);
                                        break;
                                    case 7:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 7 pairs of faces that intersect each other.", 2226);
                                        break;
                                    case 8:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 8 pairs of faces that intersect each other.", 2227);
                                        break;
                                    case 9:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 9 pairs of faces that intersect each other.", 2228);
                                        break;
                                    default:
                                        AddToCheckMeshString = string.Format(Rhino.UI.Localization.LocalizeString("  Mesh has {0} pairs of faces that intersect each other.", 2229), faceIntersections);
                                        break;
                                }
                                // Here the mesh is marked bad after the switch rather than before
                                // it; the order has no effect on the result.
                                badButEasy = true;
                                problemsFoundLines += AddToCheckMeshString;
                                problemsFoundLines += Rhino.UI.Localization.LocalizeString("\n  This can cause problems if you're doing mesh boolean operations with it.\n", 2230);
                            }
                            else
                            {
                                whatsInThatMesh += Rhino.UI.Localization.LocalizeString("Mesh does not have any self intersecting faces.\n", 2231);
                            }
                        }

                        // Disjoint pieces are informational only and never mark the mesh bad. Only
                        // counts above 1 are listed; 0 or 1 gives the "does not have any disjoint
                        // pieces" line.
                        if (output.CheckForDisjointMeshes)
                        {
                            int disjointMeshPieces = output.TotalDisjointMeshCt;
                            if (disjointMeshPieces > 1)
                            {
                                switch (disjointMeshPieces)
                                {
                                    case 1:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 1 disjoint piece.\n", 1185);
                                        break;
                                    case 2:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 2 disjoint pieces.\n", 1186);
                                        break;
                                    case 3:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 3 disjoint pieces.\n", 1187);
                                        break;
                                    case 4:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 4 disjoint pieces.\n", 1188);
                                        break;
                                    case 5:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 5 disjoint pieces.\n", 1189);
                                        break;
                                    case 6:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 6 disjoint pieces.\n", 1190);
                                        break;
                                    case 7:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 7 disjoint pieces.\n", 1191);
                                        break;
                                    case 8:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 8 disjoint pieces.\n", 1192);
                                        break;
                                    case 9:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 9 disjoint pieces.\n", 1193);
                                        break;
                                    default:
                                        AddToCheckMeshString = string.Format(Rhino.UI.Localization.LocalizeString("  Mesh has {0} disjoint pieces.\n", 1194), disjointMeshPieces);
                                        break;
                                }
                                whatsInThatMesh += AddToCheckMeshString;
                            }
                            else
                            {
                                whatsInThatMesh += Rhino.UI.Localization.LocalizeString("  Mesh does not have any disjoint pieces.\n", 1195);
                            }
                        }

                        // Unused vertices are informational as well: they go to general
                        // information and leave badButEasy untouched.
                        if (output.CheckForUnusedVertices)
                        {
                            int unusedVertices = output.TotalUnusedVertexCt;
                            if (0 < unusedVertices)
                            {
                                switch (unusedVertices)
                                {
                                    case 1:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 1 unused vertex.\n", 1196);
                                        break;
                                    case 2:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 2 unused vertices.\n", 1197);
                                        break;
                                    case 3:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 3 unused vertices.\n", 1198);
                                        break;
                                    case 4:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString(" Mesh has 4 unused vertices.\n", 1199);
                                        break;
                                    case 5:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 5 unused vertices.\n", 1200);
                                        break;
                                    case 6:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 6 unused vertices.\n", 1201);
                                        break;
                                    case 7:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 7 unused vertices.\n", 1202);
                                        break;
                                    case 8:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 8 unused vertices.\n", 1203);
                                        break;
                                    case 9:
                                        AddToCheckMeshString = Rhino.UI.Localization.LocalizeString("  Mesh has 9 unused vertices.\n", 1204);
                                        break;
                                    default:
                                        AddToCheckMeshString = string.Format(Rhino.UI.Localization.LocalizeString("  Mesh has {0} unused vertices.\n", 1205), unusedVertices);
                                        break;
                                }
                                whatsInThatMesh += AddToCheckMeshString;
                            }
                            else
                            {
                                whatsInThatMesh += Rhino.UI.Localization.LocalizeString("  Mesh does not have any unused vertices.\n", 1206);
                            }
                        }

                        // badButEasy now combines Check's result with every section that set it.
                        // When true, the problem list is printed under a bad-mesh heading and the
                        // run is marked bad.
                        if (badButEasy)
                        {
                            // The verdict heading comes before the problem list. The embedded
                            // newlines and the separate "\n" prints keep the groups apart in the
                            // log.
                            textLog.Print(Rhino.UI.Localization.LocalizeString("This is a bad mesh.\n\n", 1207));
                            textLog.Print(Rhino.UI.Localization.LocalizeString("Here is what is wrong with this mesh:\n", 1208));
                            textLog.Print(problemsFoundLines);
                            textLog.Print("\n");
                            atLeastOneBadMesh = true;
                        }
                        else
                        {
                            textLog.Print(Rhino.UI.Localization.LocalizeString("This is a good mesh.\n\n", 1209));
                        }


                        // Considerations are printed after the verdict and independently of it, so
                        // a mesh called good can still show naked-edge or normal caveats.
                        if (printedProblemStrings)
                        {
                            textLog.Print(Rhino.UI.Localization.LocalizeString("Important things to consider with this mesh:\n", 1210));
                            textLog.Print(considerationsFoundLine);
                            textLog.Print("\n");
                        }

                        // General information is always printed in full mode. When every check
                        // found nothing it holds only the "does not have any" lines, and it is
                        // empty when all options are off.
                        textLog.Print(Rhino.UI.Localization.LocalizeString("General information about this mesh:\n", 1211));
                        textLog.Print(whatsInThatMesh);
                    }

                    // Runs in both modes. A mesh that fails RhinoCommon's validity test marks the
                    // run bad even when the itemized report called it good.
                    if (!pMesh.IsValidWithLog(out sConfirmText))
                        atLeastOneBadMesh = true;

                    // sConfirmText is assigned by the out parameter of the validity call just
                    // above, so it is always set before this print.
                    textLog.Print(sConfirmText);
                    textLog.Print("\n");
                    // The object's own description follows the validity text, and the two blank
                    // lines after it separate this object from the next one in the log.
                    objRef.Object().Description(textLog);
                    textLog.Print("\n");
                    textLog.Print("\n");
                }

                // Reached after every reference has been handled. Returns true if any mesh was
                // judged bad by its report or by its validity test.
                return atLeastOneBadMesh;
            }
            catch (Exception ex)
            {
                // On any exception the partial log is replaced by an empty one and false is
                // returned. That is the same value a run that found no bad mesh returns.
                HostUtils.DebugString("Exception caught during RunCommand");
                HostUtils.ExceptionReport(ex);
                textLog = new TextLog();
                return false;
            }
        }


        //
        // Return the number of faces where the face normal and the summed vertex normals are opposite.
        // Returns 0 when the mesh has no face normals or no vertex normals.
        //
        private static int CountWeirdFace_VertexNormals(Mesh pMesh)
        {
            // For each face, the corner vertex normals are summed and unitized, then compared with
            // the unitized face normal by a dot product; a negative dot counts the face. Face
            // normals are indexed by face index, so one face normal per face is expected. Example:
            // a face normal of (0,0,1) with three corner normals of (0,0,-1) sums to (0,0,-3),
            // unitizes to (0,0,-1) and gives a dot of -1, so the face is counted. Returns 0 early
            // when either normal list is empty.
            if ((pMesh.FaceNormals.Count == 0) || (pMesh.Normals.Count == 0))
            {
                return 0;
            }

            int mIdx;
            int ct = 0;
            double min = 1.5;
            int faceMax = pMesh.Faces.Count;
            for (mIdx = 0; mIdx < faceMax; mIdx++)
            {
                MeshFace mf = pMesh.Faces[mIdx];

                Vector3d vFaceNorm = new Vector3d(pMesh.FaceNormals[mIdx]);
                // Triangles read corners 0 to 2 and quads read corners 0 to 3, so a triangle's
                // repeated fourth index is not added twice to the sum.
                int fvcount = mf.IsQuad ? 4 : 3;
                Vector3d vVertNormSum = Vector3d.Zero;
                
                int j;
                for (j = 0; j < fvcount; j++)
                {
                    Vector3d vert = new Vector3d(pMesh.Normals[mf[j]]);
                    vVertNormSum += vert;
                }

                // With both vectors unitized, the dot product is the cosine of the angle between
                // them. Its sign alone tells whether they are more than 90 degrees apart.
                vVertNormSum.Unitize();
                vFaceNorm.Unitize();

                double dot = Vector3d.Multiply(vFaceNorm, vVertNormSum);

                if (dot < min)
                {
                    min = dot;
                }
                if (dot < 0)
                {
                    ct++;
                }
            }


            // Returns the number of faces whose dot product was negative.
            return (ct);
        }

        //
        // return count of unused vertices in the mesh
        //
        private static int CountUnusedVertices(Mesh pMesh)
        {
            // Marks every vertex referenced by a valid face in a 0/1 list sized to the vertex
            // count, then counts the entries still at 0. Example: 5 vertices and a single triangle
            // 0,1,2 mark those three, and the method returns 2 for vertices 3 and 4.
            int i;
            int j;

            int     faceCt = pMesh.Faces.Count;
            int   vertices = pMesh.Vertices.Count;

            // Validity is tested before the face vertex indices are used to index the list, and an
            // invalid mesh returns 0 rather than a count.
            if (!pMesh.IsValid)
                return(0);

            // Enumerable.Repeat fills the list with one zero per vertex, indexed directly by
            // vertex index.
            List<int> List_intFaceUsagesPerVertex = Enumerable.ToList(Enumerable.Repeat(0, (vertices)));

            //
            // mark all vertices that are used
            //
            for (i = 0; i < faceCt; i++)
            {
                // Invalid faces add no marks, so a vertex used only by such faces is counted as
                // unused.
                if (pMesh.Faces[i].IsValid())
                {
                    MeshFace face = pMesh.Faces[i];
                    List_intFaceUsagesPerVertex[(face[0])] = 1;
                    List_intFaceUsagesPerVertex[(face[1])] = 1;
                    List_intFaceUsagesPerVertex[(face[2])] = 1;
                    // All four corner indices are written. A RhinoCommon triangle repeats its
                    // third index in the fourth slot, so for triangles this marks the same vertex
                    // again.
                    List_intFaceUsagesPerVertex[(face[3])] = 1;
                }
            }

            //
            // count unused vertices
            //
            int RetVal = 0;
            // Every slot still 0 after the marking loop belongs to a vertex that no valid face
            // references.
            for (j = 0; j < vertices; j++)
            {
                if (List_intFaceUsagesPerVertex[(j)] == 0)
                {
                    RetVal++;
                }
            }

            return(RetVal);
        }


        //--------------------------------------------------------------------
        //
        // return count of vertex normals in the mesh that are not unit length
        //
        private static int CountBogusVertexNormals(Mesh pMesh, int ZeroCt)
        {
            // Counts vertex normals whose squared length lies outside 0.985 to 1.015, which is
            // roughly a length between 0.9925 and 1.0075. The test uses float arithmetic on the
            // stored normal components. Returns 0 when the mesh has no vertex normals. A zero
            // normal has a squared length of 0, below the lower bound, so it also counts as bogus.
            int i;
            int vertexCt1 = pMesh.Normals.Count;

            if (!pMesh.Normals.Any())
            {
                return(0);
            }

            int bogusCt = 0;
            ZeroCt = 0;
            for (i = 0; i < (vertexCt1); i++)
            {
                // Using the squared length avoids a square root. For example, (0.6, 0.8, 0) gives
                // 1.0 and passes, while (0.5, 0.5, 0.5) gives 0.75 and is counted.
                float fLenSq = (pMesh.Normals[i].X * pMesh.Normals[i].X) + (pMesh.Normals[(i)].Y * pMesh.Normals[(i)].Y) + (pMesh.Normals[(i)].Z * pMesh.Normals[(i)].Z);
                if (fLenSq < 0.985 || fLenSq > 1.015)
                {
                    bogusCt++;
                }

                // The exact comparison catches only normals stored as exactly zero; very short but
                // nonzero normals count only as bogus.
                if (0.0f == fLenSq)
                {
                    ZeroCt++;
                }
            }

            return(bogusCt);
        }

        //
        // run the mesh check on the given objects and return the collected output
        //
        public static CRhCheckMeshOutput CheckStoredMesh(ObjRef[] objRefs, string logHeader)
        {
            // Runs RhCheckMesh with a freshly constructed output object and returns that object.
            // The text log and the bad-mesh result are not passed back, so callers read everything
            // from the returned output.
            TextLog textLog;
            var output = new CRhCheckMeshOutput();
            // output is passed by ref, so whatever RhCheckMesh or Check writes into it, such as
            // the check parameter block, is visible in the returned object.
            RhCheckMesh(objRefs, out textLog, ref output);
            // This is the same instance created above, now holding whatever the check run wrote
            // into it.
            return output;
        }
    }
}
