/*
 * Declares the managed entry points for native paneling routines: building grids, dividing curves
 * and surfaces, shuffling grids, paneling, and mapping patterns. Every routine is resolved from
 * "__Internal" with the C calling convention. Most calls take and fill native objects passed as
 * IntPtr, so the managed side never sees their layout. Results come back through those pointers or
 * through arrays marked [In, Out], and the bool return carries only a one-byte status. The list
 * wrappers at the end create, fill, read and delete the native array-of-arrays containers that
 * several calls take. Each such handle must outlive the last call that uses it and then go to its
 * matching Delete.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Geometry;

using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Display;

/// <summary>
/// Static holder for the P/Invoke declarations. Every member is an extern, so the class has no
/// state of its own and the calls share nothing except the native handles the caller passes between
/// them.
/// </summary>
internal class UnsafeNativeMethods
{
    /// <summary>
    /// Private so the class is never instantiated; the members are reached only through the type
    /// name.
    /// </summary>
    private UnsafeNativeMethods()
    {
    }

    /// <summary>
    /// The native side reports success as a single byte, so the I1 return marshalling is required.
    /// The default bool marshalling reads four bytes and would misread the result. The Line[]
    /// marked [In, Out] lets native writes into lineEdges reach the managed array; lineCount must
    /// not exceed its length, since the native side gets only a pointer. The dir vector is passed
    /// by value, not by reference.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_CalcEdges(IntPtr pConstBrep, int lineCount, [In, Out] Line[] lineEdges,
      int pullMode, IntPtr edges, Vector3d dir);

    /// <summary>
    /// Both arguments are native handles, so any meshes produced arrive through pMeshArray rather
    /// than the return value, which is only the one-byte status.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PT_CalcMeshes2(IntPtr lineFaces, IntPtr pMeshArray);

    /// <summary>
    /// Returns a plain int with no MarshalAs attribute, because a 32-bit integer needs no
    /// conversion. Its meaning is set by the native routine and is not a bool status.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static int PTC_SquareTheGrid(IntPtr grid);

    /// <summary>
    /// The two flags are each marshalled as one byte to match the native signature. Without the I1
    /// attribute on a bool parameter, four bytes would be pushed and the later distance and
    /// tolerance arguments could be read at the wrong offsets.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PT_DivideCurveByDistance(IntPtr pConstCurve, IntPtr pDividePoints, double distance,
      [MarshalAs(UnmanagedType.I1)] bool round, [MarshalAs(UnmanagedType.I1)] bool roundMethod, double tolerance);

    /// <summary>
    /// Shares its argument order with the chord-distance variant below: curve, distance, the u
    /// value, output points, tolerance. That lets a caller switch between the two without
    /// reordering arguments.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_DivideCurveByLength_ref(IntPtr pConstCurve, double distance, double u,
      IntPtr pDividePoints, double tolerance);

    /// <summary>
    /// Same signature as the length-based call above, so only the entry point differs between the
    /// two.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_DivideCurveByChordDistance_ref(IntPtr pConstCurve, double distance, double u,
      IntPtr pDividePoints, double tolerance);

    /// <summary>
    /// The parameters array reaches native code as a bare pointer, so listLength is the only length
    /// it knows. With listLength 3 and an array of 2, the native side would read one element past
    /// the end.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_DivideCurveByVariableDistance(IntPtr pConstCurve, int listLength, double[] parameters,
      IntPtr dividePoints, [MarshalAs(UnmanagedType.I1)] bool normalize);

    /// <summary>
    /// Same rule as the curve version, once per direction: uListLength must match uParameters and
    /// vListLength must match vParameters. Unlike the curve call, dividePoints comes last here,
    /// after the normalize flag.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_DivideSurfaceByVariableDistances(IntPtr pConstSurface, int uListLength, double[] uParameters,
      int vListLength, double[] vParameters, [MarshalAs(UnmanagedType.I1)] bool normalize, IntPtr dividePoints);

    /// <summary>
    /// The addEnd flag is marshalled as a single byte like the other bool arguments. The output
    /// points are written through the dividePoints handle.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_DivideCurveByChordLength(IntPtr pConstCurve, double dis, IntPtr dividePoints,
      [MarshalAs(UnmanagedType.I1)] bool addEnd);

    /// <summary>
    /// Takes a mode, count, distance and two round flags for each direction, all passed by
    /// position. Swapping a u and a v argument compiles without error, so callers must keep the
    /// u-then-v order shown.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_DivideSurfaceByNymberAndDistance(IntPtr srf, [MarshalAs(UnmanagedType.I1)] bool uMode,
      [MarshalAs(UnmanagedType.I1)] bool vMode, int uNum, int vNum,
      double uDis, double vDis, [MarshalAs(UnmanagedType.I1)] bool uRound, [MarshalAs(UnmanagedType.I1)] bool vRound,
      [MarshalAs(UnmanagedType.I1)] bool uRoundMethod,
      [MarshalAs(UnmanagedType.I1)] bool vRoundMethod, IntPtr dividePoints);

    /// <summary>
    /// The trailing u and v doubles follow the two byte-sized flags. Their position must match the
    /// native signature exactly, because Cdecl arguments carry no names.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_DivideSurfaceByChordLength(IntPtr pConstSurface,
      double udis, double vdis, IntPtr grid, [MarshalAs(UnmanagedType.I1)] bool extend,
      [MarshalAs(UnmanagedType.I1)] bool preview, double u, double v);

    /// <summary>
    /// Works in place on the single grid handle it receives; there is no separate output argument.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_CleanGrid(IntPtr inGrid);

    /// <summary>
    /// Has the same shape as the cord-distance call below: surface, two distances, u and v, then
    /// the output grid handle.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_DivideSurfaceByDomainLength(IntPtr srf, double udis, double vdis,
      double u, double v, IntPtr grid);

    /// <summary>
    /// Differs from the domain-length call above only in the entry point name; argument order and
    /// types are identical.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_DivideSurfaceByDomainCordDistance(IntPtr srf, double udis, double vdis,
      double u, double v, IntPtr grid);

    /// <summary>
    /// Both arguments are handles, so the point references must already be held in a native
    /// container before the call.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_OrderPointsByName(IntPtr ptsRefs, IntPtr grid);

    /// <summary>
    /// The shift and base integers are passed by value in the order shiftX, shiftY, baseX, baseY.
    /// That same order recurs in every panel and pattern call below.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GenerateCustomPanels(IntPtr grid, IntPtr custom2dCrvs,
        int shiftX, int shiftY, int baseX, int baseY, IntPtr mapped3dCrvs);

    /// <summary>
    /// Adds a weight grid after the main grid; the curves go in as a native handle, not a managed
    /// array.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GenerateCustomPanelsVar_List(IntPtr grid, IntPtr weightGrid, IntPtr crvs3d,
        int shiftX, int shiftY, int baseX, int baseY, IntPtr mapped3dCrvs);

    /// <summary>
    /// Takes separate start and end curve handles alongside the weight grid; the remaining integer
    /// arguments keep the shared shift and base order.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GenerateCustomPanelsVar_Mean(IntPtr grid, IntPtr weightGrid, IntPtr startCrvs, IntPtr endCrvs,
        int shiftX, int shiftY, int baseX, int baseY, IntPtr mapped3dCrvs);

    /// <summary>
    /// Reads from grid and writes into centerGrid; the caller supplies both handles plus the base
    /// surface.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_ExtractCenterGrid(IntPtr grid, IntPtr centerGrid, IntPtr baseSrf);

    /// <summary>
    /// The points array is passed as input only, and count tells native code how many entries to
    /// read. The prefix text is passed as a native pointer, so it must already exist as a native
    /// object rather than as a managed string.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_AddPanelingPoints(int count, Point3d[] points, IntPtr constPrefexString);

    /// <summary>
    /// The group flag is marshalled as one byte, and the prefix again arrives as a native pointer.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_AddGridToContext(IntPtr grid, IntPtr constPrefexString, [MarshalAs(UnmanagedType.I1)] bool group);

    /// <summary>
    /// Point and vectors are passed by ref, so native code receives their addresses. Callers must
    /// pass variables, not expressions, and any native writes to them would be visible afterwards.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GridByArray(ref Point3d basePt, int uNum, double uSpacing,
      ref Vector3d uDir, int vNum, double vSpacing, ref Vector3d vDir, IntPtr grid);

    /// <summary>
    /// Unlike the fixed-spacing call above, the per-step distances and the z offsets arrive as
    /// native handles. Those must be filled, for example through the double-list wrappers, before
    /// the call.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GridByVarDisArray(ref Point3d basePt, int uNum,
      IntPtr uDis, ref Vector3d uDir, int vNum,
      IntPtr vDis, ref Vector3d vDir, IntPtr zoffset, IntPtr grid);

    /// <summary>
    /// Takes two points and two vectors by ref, then distance, angle and the two counts by value.
    /// fullCircle is marshalled as a single byte.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GridByPolarArray(ref Point3d basePt, ref Point3d gBasePt, ref Vector3d axis, ref Vector3d pDir,
      double rDis, double pAngle, int rNum, int pNum, [MarshalAs(UnmanagedType.I1)] bool fullCircle, IntPtr grid);

    /// <summary>
    /// count must match the length of points, because the array reaches native code as a pointer
    /// with no length attached.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GridByExtrudePlanar(int count, Point3d[] points, ref Vector3d dir,
      int num, double dis, IntPtr grid);

    /// <summary>
    /// Mirrors the planar extrusion call, with an added base point and an angle in place of a
    /// distance, plus a single-byte fullCircle flag.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GridByExtrudePolar(int count, Point3d[] points, ref Point3d basePt,
      ref Vector3d dir, int num, double angle, [MarshalAs(UnmanagedType.I1)] bool fullCircle, IntPtr grid);

    /// <summary>
    /// Both curve sets arrive as native containers, so they must be built, for example with the
    /// curve-list wrapper, before this call.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GridBy2DCurves(IntPtr uCurves, IntPtr vCurves, IntPtr grid);

    /// <summary>
    /// Returns a raw unmanaged pointer instead of a status. The garbage collector does not track
    /// it, so whatever it points to must be owned and released on the managed side by other code.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static IntPtr PTC_SurfaceByGrid(IntPtr grid, [MarshalAs(UnmanagedType.I1)] bool through);

    /// <summary>
    /// Outputs go to the wires and cells handles; the return value is only the one-byte status.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_BoxPaneling(IntPtr grid, IntPtr wires, IntPtr cells);

    /// <summary>
    /// Takes two grids and three output handles for wires, cells and meshes.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_Box3DPaneling(IntPtr grid1, IntPtr grid2, IntPtr wires, IntPtr cells, IntPtr meshes);

    /// <summary>
    /// Each count must match its int array, since native code sees only pointers. With countZ 2,
    /// zList needs at least two entries. The [In, Out] arrays also let native writes to xList,
    /// yList and zList reach the caller.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_Connector3DPaneling(IntPtr grid0, IntPtr grid1, [MarshalAs(UnmanagedType.I1)] bool bCalcEdges,
      IntPtr lineEdges, [MarshalAs(UnmanagedType.I1)] bool bCalcFaces, IntPtr lineFaces, int shiftX, int shiftY,
      int countX, [In, Out] int[] xList, int countY, [In, Out] int[] yList, int countZ, [In, Out] int[] zList);

    /// <summary>
    /// count must equal the points array length. disMin and disMax are passed by value after the
    /// array.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_FindNormalizedGrid_Points(IntPtr inGrid, IntPtr weightGrid, int count,
        Point3d[] points, double disMin, double disMax);

    /// <summary>
    /// Same as the points version, except the attractor curves come in as one native handle with no
    /// count.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_FindNormalizedGrid_Curves(IntPtr inGrid, IntPtr weightGrid, IntPtr crvs,
        double disMin, double disMax);

    /// <summary>
    /// Every shuffle call below starts with the grid and surface handles. The magnitude and wGrid
    /// arguments sit in different positions between them.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_ShuffleGrid_Weights(IntPtr grid, IntPtr srf, IntPtr wGrid, double magnitude);

    /// <summary>
    /// Here towards comes before magnitude, and wGrid is last. In the weights call above, wGrid
    /// comes before magnitude instead.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_ShuffleGrid_Gauss(IntPtr grid, IntPtr srf, [MarshalAs(UnmanagedType.I1)] bool towards,
        double magnitude, IntPtr wGrid);

    /// <summary>
    /// Same argument layout as the Gauss variant above.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_ShuffleGrid_Mean(IntPtr grid, IntPtr srf, [MarshalAs(UnmanagedType.I1)] bool towards,
        double magnitude, IntPtr wGrid);

    /// <summary>
    /// Inserts count and a points array before the towards flag; count must not exceed the array
    /// length.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_ShuffleGrid_Points(IntPtr grid, IntPtr srf, int count, Point3d[] points,
        [MarshalAs(UnmanagedType.I1)] bool towards, double magnitude, IntPtr wGrid);

    /// <summary>
    /// Takes the attractor curves as a native handle, so no count is passed.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_ShuffleGrid_Curves(IntPtr grid, IntPtr srf, IntPtr aCrvs,
        [MarshalAs(UnmanagedType.I1)] bool towards, double magnitude, IntPtr wGrid);

    /// <summary>
    /// The direction vector is passed by ref, so the caller must supply a variable.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_ShuffleGrid_Vector(IntPtr grid, IntPtr srf, ref Vector3d dir,
        [MarshalAs(UnmanagedType.I1)] bool towards, double magnitude, IntPtr wGrid);

    /// <summary>
    /// Has no towards flag, unlike most of the shuffle calls above.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_ShuffleGrid_Random(IntPtr grid, IntPtr srf, double magnitude, IntPtr wGrid);

    /// <summary>
    /// Takes a direction by ref and no towards flag.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_ShuffleGrid_DraftAngle(IntPtr grid, IntPtr srf, ref Vector3d dir,
        double magnitude, IntPtr wGrid);

    /// <summary>
    /// The bounding box is passed by ref, so native code receives its address. The pull flag is one
    /// byte, and the results are written into the outGeoms handle.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GenerateCustom3DPattern(IntPtr geom, ref BoundingBox bbox, IntPtr grid0, IntPtr grid1,
        int shiftX, int shiftY, int baseX, int baseY, [MarshalAs(UnmanagedType.I1)] bool pull, IntPtr srf0, IntPtr srf1,
        IntPtr outGeoms);

    /// <summary>
    /// Identical to the single-geometry call except the first argument is a list handle, such as
    /// one built with the geometry-list wrapper.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GenerateCustom3DPattern_List(IntPtr geomList, ref BoundingBox bbox,
        IntPtr grid0, IntPtr grid1, int shiftX, int shiftY, int baseX, int baseY, [MarshalAs(UnmanagedType.I1)] bool pull,
        IntPtr srf0, IntPtr srf1, IntPtr outGeoms);

    /// <summary>
    /// boxCount must match the bboxs length, and the [In, Out] marking lets native writes to the
    /// boxes return to the caller. The tolerance is the final argument.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GenerateCustom3DPatternVar_List(IntPtr geomTree, int boxCount, [In, Out] BoundingBox[] bboxs,
        IntPtr grid0, IntPtr grid1, IntPtr wGrid, int shiftX, int shiftY, int baseX, int baseY,
        [MarshalAs(UnmanagedType.I1)] bool pull, IntPtr srf0, IntPtr srf1, IntPtr outGeoms, double tol);

    /// <summary>
    /// Two arrays come with two counts. sboxCount must match startBboxs and eboxCount must match
    /// endBboxs; mixing them up would make native code read the wrong number of boxes.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GenerateCustom3DPatternVar_Mean(IntPtr geomStartList, IntPtr geomEndList,
        int sboxCount, [In, Out] BoundingBox[] startBboxs, int eboxCount, [In, Out] BoundingBox[] endBboxs, IntPtr grid0, IntPtr grid1,
        IntPtr wGrid, int shiftX, int shiftY, int baseX, int baseY, [MarshalAs(UnmanagedType.I1)] bool pull,
        IntPtr srf0, IntPtr srf1, IntPtr outGeoms);

    /// <summary>
    /// The two reverse flags are each marshalled as one byte.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GridDir(IntPtr grid, [MarshalAs(UnmanagedType.I1)] bool uReverse,
      [MarshalAs(UnmanagedType.I1)] bool vReverse);

    /// <summary>
    /// unum and vnum are plain ints passed after the brep handle.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_GridDensity(IntPtr grid, IntPtr baseBrep, int unum, int vnum);

    /// <summary>
    /// The planar counterpart of the 3D connector call: only x and y lists, each sized by its
    /// count, with [In, Out] so native writes return to the caller.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_ConnectorPaneling(IntPtr grid, [MarshalAs(UnmanagedType.I1)] bool bCalcEdges,
      IntPtr lineEdges, [MarshalAs(UnmanagedType.I1)] bool balcFaces, IntPtr lineFaces, int shiftX, int shiftY,
      int countX, [In, Out] int[] xList, int countY, [In, Out] int[] yList);

    /// <summary>
    /// mode is a plain int whose accepted values are set by the native routine.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_TrimGrid(IntPtr grid, IntPtr srfBrep, int mode);

    /// <summary>
    /// Returns an int, not a bool status. The four reference points are passed by ref, and regid
    /// and flip are single-byte flags. xLength and yLength close the argument list after the base
    /// brep handle.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static int PTC_OrientToGrid(IntPtr objs, IntPtr outObjs, ref Point3d basePt, ref Point3d xPt,
        ref Point3d yPt, ref Point3d refPt, IntPtr grid, [MarshalAs(UnmanagedType.I1)] bool regid,
        int shiftX, int shiftY, int baseX, int baseY, IntPtr baseBrep, [MarshalAs(UnmanagedType.I1)] bool flip, int xLength, int yLength);

    /// <summary>
    /// panelShape is an int selector passed by value, with the borders output handle last.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_PanelGrid(IntPtr grid, int panelShape, IntPtr srf, IntPtr borders);

    /// <summary>
    /// The flat faces and the deviation values are written through the flatFaces and devArr
    /// handles.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_PanelGrid_FlatFaces(IntPtr brep, IntPtr grid, IntPtr flatFaces, int method, IntPtr devArr);

    /// <summary>
    /// Same shape as the panel-borders call above, but the output handle collects faces instead of
    /// borders.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_PanelGrid_Faces(IntPtr grid, int panelShape, IntPtr srf, IntPtr faces);

    /// <summary>
    /// Works in place on the grid handle, with no separate output.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_ConvertToDiamondGrid(IntPtr grid);

    /// <summary>
    /// The direction, overlap and start ints are passed in that order after the grid.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_CloseGrid(IntPtr grid, int direction, int overlap, int start);

    /// <summary>
    /// Reads a per-point distance grid handle and writes into a separate output grid.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_OffsetGridVariable(IntPtr grid, IntPtr brep, IntPtr disGrid, IntPtr outGrid);

    /// <summary>
    /// The fixed-distance counterpart: one double replaces the distance grid, and the output still
    /// goes to outGrid.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal extern static bool PTC_OffsetGridFixed(IntPtr grid, IntPtr brep, double dis, IntPtr outGrid);

    #region ON_ClassArray<Point3d> data wrapper

    /// <summary>
    /// Returns a fresh native container handle. The runtime does not track it, so it stays
    /// allocated until passed to the Delete call below.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static IntPtr PT_PolylineArrayNew();

    /// <summary>
    /// count must not exceed the points length. Each call appends one polyline built from those
    /// points.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static void PT_PolylineArrayAdd(IntPtr pClassArrayPolylines, int count, [In, Out] Point3d[] points);

    /// <summary>
    /// Releases the container; the handle must not be used after this call.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static void PT_PolylineArrayDelete(IntPtr pClassArrayPolylines);

    #endregion

    #region ON_CLASS_ARRAY<ON_SIMPLE_ARRAY<POINT3D>> WRAPPER

    /// <summary>
    /// Creates a native list of point arrays and returns its handle. It must be released with the
    /// Delete call below.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static IntPtr PT_PointList_New();

    /// <summary>
    /// Appends one point array of count entries as a new item, so calling it three times gives a
    /// list of three items.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static void PT_PointList_Append(IntPtr pClassArrayPointArray, int count, Point3d[] points);

    /// <summary>
    /// Frees the list; any later Count or CopyValues on the same handle would read freed memory.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static void PT_PointList_Delete(IntPtr pClassArrayPointArray);

    /// <summary>
    /// Gives the number of items, so valid item indexes run from 0 to Count minus 1.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static int PT_PointList_Count(IntPtr pConstClassArrayPointArray);

    /// <summary>
    /// Gives the point count of one item, used to size the managed array before CopyValues.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static int PT_PointList_ItemCount(IntPtr pConstClassArrayPointArray, int index);

    /// <summary>
    /// valueLength must fit the points array. For example, if ItemCount(h, 1) returns 5, allocate
    /// Point3d[5] and call CopyValues(h, 1, 5, arr); [In, Out] makes the copied points visible in
    /// arr.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static void PT_PointList_CopyValues(IntPtr pConstClassArrayPointArray, int index,
        int valueLength, [In, Out] Point3d[] points);

    #endregion

    #region ON_CLASS_ARRAY<ON_SIMPLE_ARRAY<DOUBLE>> WRAPPER

    /// <summary>
    /// The double-valued counterpart of the point list, following the same New, Append, read,
    /// Delete order.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static IntPtr PT_DoubleList_New();

    /// <summary>
    /// Appends count doubles as one item; here the array is also marked [In, Out].
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static void PT_DoubleList_Append(IntPtr pClassArrayDoubleArray, int count, [In, Out] double[] values);

    /// <summary>
    /// Frees the list created by PT_DoubleList_New.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static void PT_DoubleList_Delete(IntPtr pClassArrayDoubleArray);

    /// <summary>
    /// Returns the number of appended items.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static int PT_DoubleList_Count(IntPtr pConstClassArrayDoubleArray);

    /// <summary>
    /// Returns the number of doubles in one item, for sizing the destination array.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static int PT_DoubleList_ItemCount(IntPtr pConstClassArrayDoubleArray, int index);

    /// <summary>
    /// Copies valueLength doubles of one item into values, which must hold at least that many.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static void PT_DoubleList_CopyValues(IntPtr pConstClassArrayDoubleArray,
      int index, int valueLength, [In, Out] double[] values);

    #endregion

    #region ON_CLASS_ARRAY<ON_SIMPLE_ARRAY<ON_Curve*>> WRAPPER
    /// <summary>
    /// Creates a native list whose items are themselves native curve arrays.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static IntPtr PT_CurveList_New();

    /// <summary>
    /// Takes an existing native curve array handle as the new item rather than managed curves.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static void PT_CurveList_Append(IntPtr pClassArrayCurveArray, IntPtr pConstSimpleArrayCurves);

    /// <summary>
    /// Frees the curve list handle.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static void PT_CurveList_Delete(IntPtr pClassArrayCurveArray);

    #endregion

    #region ON_CLASS_ARRAY<ON_SIMPLE_ARRAY<const ON_Geometry*>> WRAPPER
    /// <summary>
    /// Creates a native list whose items are native arrays of geometry pointers.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static IntPtr PT_GeometryList_New();

    /// <summary>
    /// Appends a handle to an existing native geometry array as one item.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static void PT_GeometryList_Append(IntPtr pClassArrayConstGeometryArray, IntPtr pConstSimpleArrayConstGeometry);

    /// <summary>
    /// Releases the geometry list created by PT_GeometryList_New.
    /// </summary>
    [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl)]
    internal extern static void PT_GeometryList_Delete(IntPtr pClassArrayConstGeometryArray);

    #endregion
}
