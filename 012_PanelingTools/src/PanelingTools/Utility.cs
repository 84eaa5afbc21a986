/*
 * Wraps native PTC_ and PT_ functions so that Rhino geometry, point grids and weight grids can be
 * passed to them and their results come back as managed objects. Most methods follow the same
 * sequence: take const pointers to the input geometry, copy managed lists into InteropWrappers
 * arrays, create empty wrapper arrays for the outputs, call the native function, and read the
 * outputs only if it returns success. Grids are passed as List<Point3d[]> and weights as
 * List<double[]>. No state is kept between calls, because every call builds and disposes its own
 * native arrays. Methods that take a grid by ref replace the caller's list only on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.FileIO;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;

namespace PanelingTools
{
	/// <summary>
	/// Contains no fields and only static members, so calls can be made in any order without setup
	/// and no call affects a later one.
	/// </summary>
	public class Utility
	{
    #region Brep Curve Calculations
    /// <summary>
    /// Pulls or projects the given line segments onto the brep and returns the resulting curves.
    /// The mode is cast to int for the native call, and Vector3d.Unset is passed as the direction,
    /// so no direction vector is supplied from this overload.
    /// </summary>
    public static Curve[] CalculateEdges(Brep brep, IEnumerable<Line> lineEdges, PullMode mode)
    {
      // The const pointer refers to the brep's native geometry, which is only read, so the managed
      // brep must stay alive until the native call returns.
      IntPtr ptrBrep = Interop.NativeGeometryConstPointer(brep);
      // Materialises the sequence, so a lazy enumerable is enumerated exactly once, and the native
      // call gets a contiguous Line[] with a known length; an empty sequence becomes a zero-length
      // array.
      List<Line> lines = new List<Line>(lineEdges);
      Line[] inLines = lines.ToArray();
      SimpleArrayCurvePointer curves = new SimpleArrayCurvePointer();
      IntPtr ptr = curves.NonConstPointer();
      // The native function writes its curves into the wrapper array through ptr; the mode and
      // direction arguments are the only difference from CalculateProjectedEdges.
      UnsafeNativeMethods.PTC_CalcEdges(ptrBrep, inLines.Length, inLines, (int)mode, ptr, Vector3d.Unset);
      // The curves are read out of the native array before Dispose runs on the next line;
      // reversing these two steps would read a freed array.
      Curve[] outCrvs = curves.ToNonConstArray();
      curves.Dispose();
      return outCrvs;
    }

    /// <summary>
    /// Uses the same native entry point as CalculateEdges, but always with PullMode.Project and the
    /// caller's direction instead of Vector3d.Unset, so projection follows the supplied vector.
    /// </summary>
    public static Curve[] CalculateProjectedEdges(Brep brep, IEnumerable<Line> lineEdges,Vector3d direction)
    {
      IntPtr ptrBrep = Interop.NativeGeometryConstPointer(brep);
      List<Line> lines = new List<Line>(lineEdges);
      Line[] inLines = lines.ToArray();
      SimpleArrayCurvePointer curves = new SimpleArrayCurvePointer();
      IntPtr ptr = curves.NonConstPointer();
      UnsafeNativeMethods.PTC_CalcEdges(ptrBrep, inLines.Length, inLines, (int)PullMode.Project, ptr, direction);
      Curve[] outCrvs = curves.ToNonConstArray();
      curves.Dispose();
      return outCrvs; 
    }
    #endregion

    #region Mesh Functions
    /// <summary>
    /// Builds a native polyline array from managed polylines, asks native code for meshes, and
    /// returns them, or null if the native call reports failure.
    /// </summary>
    public static Mesh[] CalculateMeshes(IEnumerable<Polyline> polylines)
    {
      // Creates a native polyline container; it is freed by PT_PolylineArrayDelete further down,
      // after the mesh call has used it.
      IntPtr ptrPolylines = UnsafeNativeMethods.PT_PolylineArrayNew();
      foreach (Polyline pline in polylines)
      {
        // Each polyline is copied into a Point3d[] and added with its vertex count, so the native
        // side receives a count and its points for every polyline in input order.
        Point3d[] pts = pline.ToArray();
        UnsafeNativeMethods.PT_PolylineArrayAdd(ptrPolylines, pline.Count, pts);
      }
      // Stays null unless PT_CalcMeshes2 returns true, so callers must check for null rather than
      // for an empty array.
      Mesh[] m = null;
      SimpleArrayMeshPointer meshes = new SimpleArrayMeshPointer();
      IntPtr ptr = meshes.NonConstPointer();
      if (UnsafeNativeMethods.PT_CalcMeshes2(ptrPolylines, ptr))
      {
        m = meshes.ToNonConstArray();
      }
      // The polyline container is deleted only after the meshes have been read, because the native
      // mesh call needs it as input.
      UnsafeNativeMethods.PT_PolylineArrayDelete(ptrPolylines);
      meshes.Dispose();
      return m; 
    }
    #endregion

    #region Create Geometry
    /// <summary>
    /// Divides the curve into points spaced by distance, forwarding the rounding flags and
    /// tolerance unchanged; returns null when the native call fails.
    /// </summary>
    public static Point3d[] DivideCurveByDistance(Curve curve, double distance, bool round, bool roundMethod, double tolerance)
    {
      IntPtr ptrCrv = Interop.NativeGeometryConstPointer(curve);
      SimpleArrayPoint3d point3ds = new SimpleArrayPoint3d();
      IntPtr ptr = point3ds.NonConstPointer();
      Point3d[] pts = null; 
      if (UnsafeNativeMethods.PT_DivideCurveByDistance(ptrCrv, ptr, distance, round, roundMethod, tolerance))
        pts = point3ds.ToArray();
      point3ds.Dispose();
      return pts;
    }

    /// <summary>
    /// Copies a sequence of doubles into an array so it can be passed with an explicit length to
    /// native code; an empty sequence gives a zero-length array.
    /// </summary>
    static private double[] ArrayFromIEnumerable(IEnumerable<double> e)
    {
      List<double> l = new List<double>(e);
      return l.ToArray();
    }

    /// <summary>
    /// Divides the curve by a list of successive lengths instead of one fixed distance. The
    /// normalize flag is forwarded unchanged, and null is returned on failure.
    /// </summary>
    public static Point3d[] DivideCurveByVariableDistances(Curve curve, IEnumerable<double> p_list, bool normalize)
    {
      IntPtr pCurve = Interop.NativeGeometryConstPointer(curve);
      // The list is copied once here, and lens.Length is passed next to the array so the native
      // side knows how many values to read.
      double[] lens = ArrayFromIEnumerable(p_list);
      Point3d[] pts = null;
      // Unlike the neighbouring methods, this one uses a using block, so the native point array is
      // freed even if ToArray throws.
      using (SimpleArrayPoint3d p = new SimpleArrayPoint3d())
      {
        IntPtr ptr = p.NonConstPointer();
        if (UnsafeNativeMethods.PTC_DivideCurveByVariableDistance(pCurve, lens.Length, lens, ptr, normalize))
          pts = p.ToArray();
      }
      return pts;
    }

    /// <summary>
    /// Divides the curve by chord length rather than by arc length. The add_end flag is forwarded
    /// unchanged, and null is returned on failure.
    /// </summary>
    public static Point3d[] DivideCurveByChordLength(Curve curve, double distance, bool add_end)
    {
      IntPtr pCurve = Interop.NativeGeometryConstPointer(curve);
      SimpleArrayPoint3d point3ds = new SimpleArrayPoint3d();
      IntPtr ptr = point3ds.NonConstPointer();
      Point3d[] pts = null;
      if (UnsafeNativeMethods.PTC_DivideCurveByChordLength(pCurve, distance, ptr, add_end))
        pts = point3ds.ToArray();
      point3ds.Dispose();
      return pts;
    }

    /// <summary>
    /// Divides the surface into a point grid in both directions, by count or by distance. The two
    /// enums are turned into the bool flags the native function expects.
    /// </summary>
    public static List<Point3d[]> DivideSurfaceByNumberAndeDistances(
      Surface surface, DivideMethod uDivideMethod, DivideMethod vDivideMethod,
      int uNum, int vNum, double uDis, double vDis,
      bool uRound, bool vRound, RoundMethod uRoundMethod, RoundMethod vRoundMethod)
    {
      // Only the native pointer of the surface is used, and the surface itself is not modified.
      IntPtr pSrf = Interop.NativeGeometryConstPointer(surface);
      List<Point3d[]> grid = null;
      using(ClassArrayPointArray pts = new ClassArrayPointArray())
      {
        IntPtr ptr = pts.NonConstPointer();

        // True means divide by distance in that direction. Any DivideMethod other than Distance
        // leaves it false, for example uDivideMethod = Distance and vDivideMethod of another value
        // give uBool = true and vBool = false.
        bool uBool = false;
        bool vBool = false;

        if (uDivideMethod == DivideMethod.Distance) uBool = true;
        if (vDivideMethod == DivideMethod.Distance) vBool = true;

        // True selects rounding down. Any RoundMethod other than Down leaves the flag false; this
        // only has an effect when the matching uRound or vRound is true.
        bool uRoundDown = false;
        bool vRoundDown = false;
        if (uRoundMethod == RoundMethod.Down) uRoundDown = true;
        if (vRoundMethod == RoundMethod.Down) vRoundDown = true;

        // Both the counts and the distances are always passed. The uBool and vBool flags decide
        // which of the two the native side uses in each direction.
        if (UnsafeNativeMethods.PTC_DivideSurfaceByNymberAndDistance(pSrf, uBool, vBool, uNum, vNum, uDis, vDis,
                                                                  uRound, vRound, uRoundDown, vRoundDown, ptr))
            grid = pts.ToList();
        
      }
      return grid;
    }

    /// <summary>
    /// Builds a surface grid from lists of spacing values in u and v. Each list is copied to an
    /// array and passed with its own length, so the two lists may differ in size.
    /// </summary>
    public static List<Point3d[]> DivideSurfaceByVariableDistances(Surface surface, IEnumerable<double> uParameters, IEnumerable<double> vParameters, bool normalize)
    {
      IntPtr pSrf = Interop.NativeGeometryConstPointer(surface);
      double[] uLens = ArrayFromIEnumerable(uParameters);
      double[] vLens = ArrayFromIEnumerable(vParameters);
      List<Point3d[]> grid = null;
      using (ClassArrayPointArray pts = new ClassArrayPointArray())
      {
        IntPtr ptr = pts.NonConstPointer();
        if (UnsafeNativeMethods.PTC_DivideSurfaceByVariableDistances(pSrf, uLens.Length, uLens, vLens.Length, vLens, normalize, ptr))
          grid = pts.ToList();
      }
      return grid;
    }

    /// <summary>
    /// Divides the surface by chord distances uDis and vDis, starting from the parameters uParam
    /// and vParam.
    /// </summary>
    public static List<Point3d[]> DivideSurfaceByChordLength(Surface surface, double uDis, double vDis, bool extend, double uParam, double vParam)
    {
      IntPtr pSrf = Interop.NativeGeometryConstPointer(surface);

      List<Point3d[]> grid = null;
      using (ClassArrayPointArray pts = new ClassArrayPointArray())
      {
        IntPtr ptr = pts.NonConstPointer();
        // The sixth native argument is always false here. Only extend and the two parameters can
        // be set by the caller.
        if (UnsafeNativeMethods.PTC_DivideSurfaceByChordLength(pSrf, uDis, vDis, ptr, extend, false, uParam, vParam))
          grid = pts.ToList();
      }
      return grid;
    }
    #endregion

    #region Order Grid
    /// <summary>
    /// Sorts referenced point objects into a grid by their names through native code. It returns
    /// null when no references are given or when the native call fails.
    /// </summary>
    public static List<Point3d[]> OrderGridByName(IEnumerable<ObjRef> pointRefs)
    {
      // Copies the object references into a native array. The check below returns null right away
      // for an empty input and skips the native call.
      using (ClassArrayObjRef objRefs = new ClassArrayObjRef(pointRefs))
      {
        List<Point3d[]> grid = null;
        if (objRefs.Count > 0)
        {
          IntPtr pObjs = objRefs.ConstPointer();
          using (ClassArrayPointArray pts = new ClassArrayPointArray())
          {
            IntPtr ptr = pts.NonConstPointer();
            if (UnsafeNativeMethods.PTC_OrderPointsByName(pObjs, ptr))
              grid = pts.ToList();
          }
        }
        return grid;
      }
    }

    /// <summary>
    /// Sends the grid and a name prefix to native code, which adds the points to the current
    /// context, grouped or not. The native boolean result is returned as is, and false is returned
    /// without a native call when the grid is empty.
    /// </summary>
    public static bool AddOrderedGrid(List<Point3d[]> points, string prefex, bool group)
    {
      bool rc = false;
      if (points.Count > 0)
      {
        using(ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          // Wraps the prefix as a native string. Both wrappers are disposed after the call, so the
          // native side must not keep these pointers.
          using(StringWrapper name = new StringWrapper(prefex))
          {
            IntPtr pPoints = pts.NonConstPointer();
            IntPtr strPtr = name.NonConstPointer;
            rc = UnsafeNativeMethods.PTC_AddGridToContext(pPoints, strPtr, group);
          }
        }
      }
      return rc;
    }
    #endregion

    #region Surface Divisions
    #region Create & Extrude
    
    /// <summary>
    /// Generates a planar grid from a base point with u_num steps of u_dis along u_dir and v_num
    /// steps of v_dis along v_dir. It returns null on failure.
    /// </summary>
    public static List<Point3d[]> CreatePlanarGrid(Point3d base_pt, int u_num, double u_dis, Vector3d u_dir, int v_num, double v_dis, Vector3d v_dir)
    {
      List<Point3d[]> grid = null;
      using(ClassArrayPointArray pts = new ClassArrayPointArray())
      {
        IntPtr ptr = pts.NonConstPointer();
        // The structs are passed by ref to the native signature. Because the method's parameters
        // are value copies, any native write to them never reaches the caller's variables.
        if (UnsafeNativeMethods.PTC_GridByArray(ref base_pt, u_num, u_dis, ref u_dir, v_num, v_dis, ref v_dir, ptr))
          grid = pts.ToList();
        
      }
      return grid;
    }

    /// <summary>
    /// Generates a polar grid around the axis, with radial spacing r_dis over r_num steps and
    /// angular step p_angle over p_num steps. The full_circle flag is forwarded unchanged, and null
    /// is returned on failure.
    /// </summary>
    public static List<Point3d[]> CreateRadialGrid(Point3d base_pt, Point3d g_base_pt, Vector3d axis, Vector3d p_dir, 
                                                        double r_dis, double p_angle, int r_num, int p_num, bool full_circle)
    {
      List<Point3d[]> grid = null;
      using (ClassArrayPointArray pts = new ClassArrayPointArray())
      {
        IntPtr ptr = pts.NonConstPointer();
        if (UnsafeNativeMethods.PTC_GridByPolarArray(ref base_pt, ref g_base_pt, ref axis, ref p_dir, r_dis, p_angle, r_num, p_num, full_circle, ptr))
          grid = pts.ToList();

      }
      return grid;
    }

    /// <summary>
    /// Extrudes a row of points num times by dis along dir to form a planar grid. The number of
    /// points comes from points.Length, so a null array throws before the native call.
    /// </summary>
    public static List<Point3d[]> CreatePlanarExtrudeGrid(Point3d[] points, Vector3d dir, int num, double dis)
    {
      List<Point3d[]> grid = null;
      using (ClassArrayPointArray pts = new ClassArrayPointArray())
      {
        IntPtr ptr = pts.NonConstPointer();
        if (UnsafeNativeMethods.PTC_GridByExtrudePlanar(points.Length, points, ref dir, num, dis, ptr))
          grid = pts.ToList();

      }
      return grid;
    }

    /// <summary>
    /// Sweeps a row of points around base_pt and dir in p_num angular steps of p_angle. The
    /// full_circle flag is forwarded unchanged, and null is returned on failure.
    /// </summary>
    public static List<Point3d[]> CreateRadialExtrudeGrid(Point3d[] points, Point3d base_pt, Vector3d dir, int p_num, double p_angle, bool full_circle)
    {
      List<Point3d[]> grid = null;
      using (ClassArrayPointArray pts = new ClassArrayPointArray())
      {
        IntPtr ptr = pts.NonConstPointer();
        if (UnsafeNativeMethods.PTC_GridByExtrudePolar(points.Length, points, ref base_pt, ref dir, p_num, p_angle, full_circle, ptr))
          grid = pts.ToList();

      }
      return grid;
    }
    #endregion 

    #region Transform
    /// <summary>
    /// Reverses the grid in u and/or v as the flags request, working on a native copy. The caller's
    /// list is replaced only when the native call succeeds, and an empty grid returns false.
    /// </summary>
    public static bool ChangeGridDir(ref List<Point3d[]> points, bool u_reverse, bool v_reverse)
    {
      bool rc = false;
      if (points.Count > 0)
      {
        using(ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          IntPtr ptr = pts.NonConstPointer();
          if (UnsafeNativeMethods.PTC_GridDir(ptr, u_reverse, v_reverse))
          {
            // Rebuilds a new managed list from the changed native array and assigns it to the
            // caller's reference. The old list object is left as it was.
            points = pts.ToList();
            rc = true;
          }
        }
      }
      return rc;
    }

    /// <summary>
    /// Changes the number of grid points in u and v by u_change and v_change, with the brep passed
    /// for reference. On success the caller's list is replaced by the result, whose size can differ
    /// from the input.
    /// </summary>
    public static bool ChangeGridDensity(ref List<Point3d[]> points, Brep brep, int u_change, int v_change)
    {
      bool rc = false;
      if (points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          IntPtr ptr = pts.NonConstPointer();
          IntPtr pBrep = Interop.NativeGeometryConstPointer(brep);
          if (UnsafeNativeMethods.PTC_GridDensity(ptr, pBrep, u_change, v_change))
          {
            points = pts.ToList();
            rc = true;
          }
        }
      }
      return rc;
    }

    /// <summary>
    /// Computes a center grid from the input grid and the surface into a separate output array. The
    /// input list is never changed, and null is returned when the grid is empty or the native call
    /// fails.
    /// </summary>
    public static List<Point3d[]> ExtractCenterGrid(List<Point3d[]> points, Surface srf)
    {
      List<Point3d[]> grid = null;
      if(points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (ClassArrayPointArray cpts = new ClassArrayPointArray())
          {
            IntPtr ptr = pts.NonConstPointer();
            IntPtr cptr = cpts.NonConstPointer();
            IntPtr pSrf = Interop.NativeGeometryConstPointer(srf);
            if (UnsafeNativeMethods.PTC_ExtractCenterGrid(ptr, cptr, pSrf))
              grid = cpts.ToList();
          }
        }
      }
      return grid;
    }
    #endregion

    #region Operation
    /// <summary>
    /// Builds a NURBS surface from the grid, either through the points or using them as control
    /// points, as the through flag chooses. It returns null for an empty grid.
    /// </summary>
    public static NurbsSurface SurfaceFromGrid(List<Point3d[]> points, bool through)
    {
      if (points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          IntPtr ptr = pts.NonConstPointer();
          IntPtr pSrf = UnsafeNativeMethods.PTC_SurfaceByGrid(ptr, through);
          // Wraps the native pointer as managed geometry. The as cast yields null if the result is
          // not a NurbsSurface, so callers receive null rather than an exception.
          GeometryBase geom = Rhino.Runtime.Interop.CreateFromNativePointer(pSrf);
          return geom as NurbsSurface;
        }
      }
      return null;
    }
    #endregion

    #region Shuffle
    /// <summary>
    /// Moves grid points based on the given weight grid, scaled by magnitude and tied to srf.
    /// Unlike the other ShuffleGrid methods, the weights go in by value and only the points are
    /// returned.
    /// </summary>
    public static bool ShuffleGrid_Weights(ref List<Point3d[]> points, NurbsSurface srf, List<double[]> weights, double magnitude)
    {
      if (points.Count > 0)
      {
        using (ClassArrayPointArray p_pts = new ClassArrayPointArray(points))
        {
          // Copies the per-row weight arrays into a native array of arrays, so their layout
          // matches the outer list.
          using (ClassArrayDoubleArray weighting = new ClassArrayDoubleArray(weights))
          {
            IntPtr pPts = p_pts.NonConstPointer();
            IntPtr pWts = weighting.NonConstPointer();
            IntPtr pSrf = Interop.NativeGeometryConstPointer(srf);
            if (UnsafeNativeMethods.PTC_ShuffleGrid_Weights(pPts, pSrf, pWts, magnitude))
            {
              points = p_pts.ToList();
              return true;
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Moves grid points by a weighting that native code computes from the surface, toward or away
    /// as the towards flag chooses. On success both the points and the computed weights replace the
    /// caller's lists.
    /// </summary>
    public static bool ShuffleGrid_Gauss(ref List<Point3d[]> points, ref List<double[]> weights, NurbsSurface srf, double magnitude, bool towards)
    {
      if(points.Count > 0)
      {
        using(ClassArrayPointArray p_pt = new ClassArrayPointArray(points))
        {
          using(ClassArrayDoubleArray weighting = new ClassArrayDoubleArray(weights))
          {
            IntPtr pPts = p_pt.NonConstPointer();
            IntPtr pWts = weighting.NonConstPointer();
            IntPtr pSrf = Interop.NativeGeometryConstPointer(srf);
            if (UnsafeNativeMethods.PTC_ShuffleGrid_Gauss(pPts, pSrf, towards, magnitude, pWts))
            {
              points = p_pt.ToList();
              // The weights are read back, so the caller can reuse the weighting that native code
              // wrote, for example as input to MorphTo2DGrid_Mean.
              weights = weighting.ToList();
              return true;
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Does the same as ShuffleGrid_Gauss but calls the native mean variant. The magnitude and
    /// towards arguments are passed the same way, and both ref lists are replaced only on success.
    /// </summary>
    public static bool ShuffleGrid_Mean(ref List<Point3d[]> points, ref List<double[]> weights, NurbsSurface srf, double magnitude, bool towards)
    {
      if (points.Count > 0)
      {
        using (ClassArrayPointArray p_pt = new ClassArrayPointArray(points))
        {
          using (ClassArrayDoubleArray weighting = new ClassArrayDoubleArray(weights))
          {
            IntPtr pPts = p_pt.NonConstPointer();
            IntPtr pWts = weighting.NonConstPointer();
            IntPtr pSrf = Interop.NativeGeometryConstPointer(srf);
            if (UnsafeNativeMethods.PTC_ShuffleGrid_Mean(pPts, pSrf, towards, magnitude, pWts))
            {
              points = p_pt.ToList();
              weights = weighting.ToList();
              return true;
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Moves grid points relative to a set of attractor points. The attractor count comes from
    /// att_pts.Length, so a null array throws inside the using blocks and the wrappers are disposed
    /// first.
    /// </summary>
    public static bool ShuffleGrid_Points(ref List<Point3d[]> points, ref List<double[]> weights, NurbsSurface srf, double magnitude, bool towards, Point3d[] att_pts)
    {
      if (points.Count > 0)
      {
        using (ClassArrayPointArray p_pt = new ClassArrayPointArray(points))
        {
          using (ClassArrayDoubleArray weighting = new ClassArrayDoubleArray(weights))
          {
            int att_cnt = att_pts.Length;
            IntPtr pPts = p_pt.NonConstPointer();
            IntPtr pWts = weighting.NonConstPointer();
            IntPtr pSrf = Interop.NativeGeometryConstPointer(srf);
            if (UnsafeNativeMethods.PTC_ShuffleGrid_Points(pPts, pSrf, att_cnt, att_pts, towards, magnitude, pWts))
            {
              points = p_pt.ToList();
              weights = weighting.ToList();
              return true;
            }
          }
        }
      }
      return false; 
    }

    /// <summary>
    /// Computes a normalized weight grid from attractor points, with min and max passed as bounds.
    /// No surface is involved, and on success both the points and the weights are replaced from the
    /// native arrays.
    /// </summary>
    public static bool CalcWeights_Points(ref List<Point3d[]> points, ref List<double[]> weights, double min, double max, Point3d[] att_pts)
    {
      if (points.Count > 0)
      {
        using (ClassArrayPointArray p_pt = new ClassArrayPointArray(points))
        {
          using (ClassArrayDoubleArray weighting = new ClassArrayDoubleArray(weights))
          {
            int att_cnt = att_pts.Length;
            IntPtr pPts = p_pt.NonConstPointer();
            IntPtr pWts = weighting.NonConstPointer();
            if (UnsafeNativeMethods.PTC_FindNormalizedGrid_Points(pPts, pWts, att_cnt, att_pts, min, max))
            {
              points = p_pt.ToList();
              weights = weighting.ToList();
              return true;
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Computes a normalized weight grid like CalcWeights_Points, but uses attractor curves, which
    /// are copied into a native curve array.
    /// </summary>
    public static bool CalcWeights_Curves(ref List<Point3d[]> points, ref List<double[]> weights, double min, double max, Curve[] att_crvs)
    {
      if(points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (SimpleArrayCurvePointer crvs = new SimpleArrayCurvePointer(att_crvs))
          {
            using (ClassArrayDoubleArray wghts = new ClassArrayDoubleArray(weights))
            {
              IntPtr ptr = pts.NonConstPointer();
              IntPtr wptr = wghts.NonConstPointer();
              IntPtr cptr = crvs.NonConstPointer();
              if(UnsafeNativeMethods.PTC_FindNormalizedGrid_Curves(ptr, wptr, cptr, min, max))
              {
                points = pts.ToList();
                weights = wghts.ToList();
                return true;
              }
            }
          }
        }
      }
    return false;
    }

    /// <summary>
    /// Moves grid points relative to attractor curves on the NURBS surface. On success the points
    /// and the weights written by native code replace the caller's lists, and on failure both keep
    /// their values.
    /// </summary>
    public static bool ShuffleGrid_Curves(ref List<Point3d[]> points, ref List<double[]> weights,  NurbsSurface srf, double magnitude, bool towards, Curve[] curves)
    {
      if (points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (SimpleArrayCurvePointer crvs = new SimpleArrayCurvePointer(curves))
          {
            using (ClassArrayDoubleArray wghts = new ClassArrayDoubleArray(weights))
            {
              IntPtr ptr = pts.NonConstPointer();
              IntPtr wptr = wghts.NonConstPointer();
              IntPtr cptr = crvs.NonConstPointer();
              IntPtr pSrf = Interop.NativeGeometryConstPointer(srf);
              if(UnsafeNativeMethods.PTC_ShuffleGrid_Curves(ptr,pSrf,cptr, towards, magnitude, wptr))
              {
                points = pts.ToList();
                weights = wghts.ToList();
                return true;
              }
            }
          }
        }
      }
      return false;
     }

    /// <summary>
    /// Moves grid points based on a direction vector. The vector is passed by ref as a local copy,
    /// so the caller's Vector3d never changes.
    /// </summary>
    public static bool ShuffleGrid_Vector(ref List<Point3d[]> points, ref List<double[]> weights, NurbsSurface srf, double magnitude, bool towards, Vector3d dir)
    {
      if (points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (ClassArrayDoubleArray wghts = new ClassArrayDoubleArray(weights))
          {
            IntPtr ptr = pts.NonConstPointer();
            IntPtr wptr = wghts.NonConstPointer();
            IntPtr pSrf = Interop.NativeGeometryConstPointer(srf);
            if(UnsafeNativeMethods.PTC_ShuffleGrid_Vector(ptr,pSrf,ref dir, towards, magnitude, wptr))
            {
              points = pts.ToList();
              weights = wghts.ToList();
              return true;
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Moves grid points based on the draft angle relative to dir. Only the points, the surface,
    /// dir, magnitude and the weights reach the native call.
    /// </summary>
    public static bool ShuffleGrid_DraftAngle(ref List<Point3d[]> points, ref List<double[]> weights, NurbsSurface srf, double magnitude, bool towards, Vector3d dir)
    {
      if (points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (ClassArrayDoubleArray wghts = new ClassArrayDoubleArray(weights))
          {
            IntPtr ptr = pts.NonConstPointer();
            IntPtr wptr = wghts.NonConstPointer();
            IntPtr pSrf = Interop.NativeGeometryConstPointer(srf);
            if(UnsafeNativeMethods.PTC_ShuffleGrid_DraftAngle(ptr,pSrf,ref dir, magnitude, wptr))
            {
              points = pts.ToList();
              weights = wghts.ToList();
              return true;
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Moves grid points randomly on the surface, scaled by magnitude. On success the caller gets
    /// back the new points and the weights written by native code.
    /// </summary>
    public static bool ShuffleGrid_Random(ref List<Point3d[]> points, ref List<double[]> weights, NurbsSurface srf, double magnitude)
    {
      if (points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (ClassArrayDoubleArray wghts = new ClassArrayDoubleArray(weights))
          {
            IntPtr ptr = pts.NonConstPointer();
            IntPtr wptr = wghts.NonConstPointer();
            IntPtr pSrf = Interop.NativeGeometryConstPointer(srf);
            if (UnsafeNativeMethods.PTC_ShuffleGrid_Random(ptr, pSrf, magnitude, wptr))
            {
              points = pts.ToList();
              weights = wghts.ToList();
              return true;
            }
          }
        }
      }
      return false;
    }
    #endregion

    #region Cellulate
    /// <summary>
    /// Turns one grid into wire lines and cell corner-point arrays. Both ref outputs are assigned
    /// only on success, and otherwise keep whatever the caller passed in.
    /// </summary>
    public static bool CellulateGrid(List<Point3d[]> points, ref Line[] wires, ref List<Point3d[]> cells)
    {
      if (points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (SimpleArrayLine Lines = new SimpleArrayLine())
          {
            using (ClassArrayPointArray pn = new ClassArrayPointArray())
            {
              IntPtr ptr = pts.NonConstPointer();
              IntPtr wireptr = Lines.NonConstPointer();
              IntPtr cellPtr = pn.NonConstPointer();
              // The native call fills two separate output arrays, one with lines and one with cell
              // points, and both are read only after it returns true.
              if(UnsafeNativeMethods.PTC_BoxPaneling(ptr, wireptr, cellPtr))
              {
                wires = Lines.ToArray();
                cells = pn.ToList();
                return true;
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Cellulates the grid by connector pattern lists. Wire and cell output are always requested
    /// (both flags are true), and shift_x and shift_y are forwarded unchanged.
    /// </summary>
    public static bool ManagedPaneling(List<Point3d[]> points, ref Line[] wires, ref List<Point3d[]> cells, int shift_x, int shift_y, int[] x_list, int[] y_list)
    {
      if (points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (SimpleArrayLine Lines = new SimpleArrayLine())
          {
            using (ClassArrayPointArray pn = new ClassArrayPointArray())
            {
              IntPtr ptr = pts.NonConstPointer();
              IntPtr wireptr = Lines.NonConstPointer();
              IntPtr cellPtr = pn.NonConstPointer();
              // Each int list is passed with its own length, so x_list and y_list may differ in
              // size. A null list throws when its Length is read here.
              if(UnsafeNativeMethods.PTC_ConnectorPaneling(ptr, true, wireptr, true, cellPtr, shift_x, shift_y, x_list.Length, x_list, y_list.Length, y_list))
              {
                wires = Lines.ToArray();
                cells = pn.ToList();
                return true;
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Morphs the input pattern curves onto the grid cells, using shift and base offsets to choose
    /// the cells. On success out_crvs receives the new curves, and otherwise it is left unchanged.
    /// </summary>
    public static bool MorphTo2DGrid(List<Point3d[]> points, Curve[] in_crvs, int shift_x, int shift_y, int base_x, int base_y, ref Curve[] out_crvs)
    {
      if (points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (SimpleArrayCurvePointer crvs = new SimpleArrayCurvePointer(in_crvs))
          {
            using (SimpleArrayCurvePointer pcrvs = new SimpleArrayCurvePointer())
            {
              IntPtr ptr = pts.NonConstPointer();
              IntPtr cPtr = crvs.NonConstPointer();
              IntPtr pCrv = pcrvs.NonConstPointer();
              if(UnsafeNativeMethods.PTC_GenerateCustomPanels(ptr, cPtr, shift_x, shift_y, base_x, base_y, pCrv))
              {
                out_crvs = pcrvs.ToNonConstArray();
                return true;
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Morphs between a start pattern and an end pattern across the grid, using the weights. The
    /// start and end curves go into separate native arrays, which are passed next to each other.
    /// </summary>
    public static bool MorphTo2DGrid_Mean(List<Point3d[]> points, List<double[]> weights, Curve[] start_crvs, Curve[] end_crvs, int shift_x, int shift_y, int base_x, int base_y, ref Curve[] out_crvs)
    {
      if(points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (ClassArrayDoubleArray weighting = new ClassArrayDoubleArray(weights))
          {
            using (SimpleArrayCurvePointer ins_crvs = new SimpleArrayCurvePointer(start_crvs))
            {
              using (SimpleArrayCurvePointer ine_crvs = new SimpleArrayCurvePointer(end_crvs))
              {
                using (SimpleArrayCurvePointer out_crvs_ptr = new SimpleArrayCurvePointer())
                {
                  IntPtr pPts = pts.NonConstPointer();
                  IntPtr pWeights = weighting.NonConstPointer();
                  IntPtr pIns = ins_crvs.NonConstPointer();
                  IntPtr pIne = ine_crvs.NonConstPointer();
                  IntPtr pOuts = out_crvs_ptr.NonConstPointer();
                  if (UnsafeNativeMethods.PTC_GenerateCustomPanelsVar_Mean(pPts, pWeights, pIns, pIne, shift_x, shift_y, base_x, base_y, pOuts))
                  {
                    out_crvs = out_crvs_ptr.ToNonConstArray();
                    return true;
                  }
                }
              }
            }
          }
        }
      }
      return false;

    }

    /// <summary>
    /// Morphs a list of pattern variants onto the grid, using the weights. Each Curve[] in
    /// pattern_crvs becomes one entry of a native array of arrays, passed as a const pointer.
    /// </summary>
    public static bool MorphTo2DGrid_List(List<Point3d[]> points, List<double[]> weights, List<Curve[]> pattern_crvs, int shift_x, int shift_y, int base_x, int base_y, ref Curve[] out_crvs)
    {
      if (points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (ClassArrayDoubleArray weighting = new ClassArrayDoubleArray(weights))
          {
            using (ClassArrayCurveArray pCrvs = new ClassArrayCurveArray(pattern_crvs))
            {
              using(SimpleArrayCurvePointer mCrvs = new SimpleArrayCurvePointer())
              {
                IntPtr pPts = pts.NonConstPointer();
                IntPtr pWeights = weighting.NonConstPointer();
                IntPtr pInputs = pCrvs.ConstPointer();
                IntPtr pMorphed = mCrvs.NonConstPointer();
                if(UnsafeNativeMethods.PTC_GenerateCustomPanelsVar_List(pPts, pWeights, pInputs, shift_x, shift_y, base_x, base_y, pMorphed))
                {
                  out_crvs = mCrvs.ToNonConstArray();
                  return true;
                }
              }
            }
          }
        }
      }
      return false;
    }
    #endregion

    #region Match or Clean Grid
    /// <summary>
    /// Passes the grid to the native clean routine and, on success, replaces the caller's list with
    /// the result. An empty grid returns false without a native call.
    /// </summary>
    public static bool CleanGrid(ref List<Point3d[]> points)
    {
      if(points.Count > 0)
      {
        using(ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          IntPtr ptr = pts.NonConstPointer();
          if(UnsafeNativeMethods.PTC_CleanGrid(ptr))
          {
            points = pts.ToList();
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Makes the grid rectangular in native code and reports its size. The native result is both
    /// the success test and the column count.
    /// </summary>
    public static bool SquareTheGrid(ref List<Point3d[]> points, ref int col_count, ref int row_count)
    {
      if(points.Count > 0)
      {
        using(ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          IntPtr ptr = pts.NonConstPointer();
          // A positive value counts as success. Zero or a negative value returns false and leaves
          // points, col_count and row_count as they were.
          int UVal = UnsafeNativeMethods.PTC_SquareTheGrid(ptr);
          if (UVal > 0)
          {
            points = pts.ToList();
            // Row count comes from the reloaded list. For example, if the native call returns 5
            // and the list reads back with 3 arrays, then col_count = 5 and row_count = 3.
            col_count = UVal;
            row_count = points.Count;
            return true;
          }
        }
      }
      return false;
    }

    #region Create 3D
    /// <summary>
    /// Builds 3D cells between two grids and returns wires, cell points and box meshes. Both grids
    /// must be non-empty, and all three out values are set on every path.
    /// </summary>
    public static bool CellulateGrid3D(List<Point3d[]> points1, List<Point3d[]> points2, out Line[] wires, out List<Point3d[]> cells, out Mesh[] boxes)
    {
      bool rc = false;
      if(points1.Count > 0 && points2.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points1))
        {
          using (ClassArrayPointArray pts2 = new ClassArrayPointArray(points2))
          {
            using (SimpleArrayLine wireArray = new SimpleArrayLine())
            {
              using (SimpleArrayMeshPointer boxArray = new SimpleArrayMeshPointer())
              {
                using (ClassArrayPointArray cellArray = new ClassArrayPointArray())
                {
                  IntPtr p1 = pts.NonConstPointer();
                  IntPtr p2 = pts2.NonConstPointer();
                  IntPtr wires_ptr = wireArray.NonConstPointer();
                  IntPtr cell_ptr = cellArray.NonConstPointer();
                  IntPtr boxes_ptr = boxArray.NonConstPointer();
                  // All five native arrays are still alive inside the nested using blocks, which
                  // is why the outputs are read before the blocks close.
                  rc = UnsafeNativeMethods.PTC_Box3DPaneling(p1, p2, wires_ptr, cell_ptr, boxes_ptr);
                  if (rc)
                  {
                    wires = wireArray.ToArray();
                    cells = cellArray.ToList();
                    boxes = boxArray.ToNonConstArray();
                    return true;
                  }
                }
              }
            }
          }
        }
      }
      // Reached only when an input grid is empty or the native call fails. The out parameters get
      // empty values, so callers never see null, and rc is false here.
      wires = new Line[0];
      cells = new List<Point3d[]>();
      boxes = new Mesh[0];
      return rc;
    }

    /// <summary>
    /// Builds 3D connector cells between two grids from x, y and z pattern lists. Wire and cell
    /// output are always requested, and the ref outputs change only on success.
    /// </summary>
    public static bool ManagedPaneling3D(List<Point3d[]> points0, List<Point3d[]> points1, ref Line[] wires, ref List<Point3d[]> cells, int shift_x, int shift_y, int[] x_list, int[] y_list, int[] z_list)
    {
      if(points0.Count > 0 && points1.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points0))
        {
          using (ClassArrayPointArray ptz = new ClassArrayPointArray(points1))
          {
            using (SimpleArrayLine wireArray = new SimpleArrayLine())
            {
              using (ClassArrayPointArray cellArray = new ClassArrayPointArray())
              {
                IntPtr p1 = pts.NonConstPointer();
                IntPtr p2 = ptz.NonConstPointer();
                IntPtr wirez = wireArray.NonConstPointer();
                IntPtr cell = cellArray.NonConstPointer();
                if(UnsafeNativeMethods.PTC_Connector3DPaneling(p1, p2, true, wirez, true, cell, shift_x, shift_y, x_list.Length, x_list, y_list.Length, y_list, z_list.Length, z_list))
                {
                  wires = wireArray.ToArray();
                  cells = cellArray.ToList();
                  return true;
                }
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Morphs input objects, taken from the given bounding box, into the 3D cells between two
    /// grids. The pull flag and the two surfaces are forwarded unchanged, and out_objs is set only
    /// on success.
    /// </summary>
    public static bool MorphTo3DGrid_list(List<Point3d[]> grid1, List<Point3d[]> grid2, GeometryBase[] in_objs, BoundingBox bbox, bool pull, Surface srf1, Surface srf2, int shift_x, int shift_y, int base_x, int base_y, ref GeometryBase[] out_objs)
    {
      if(grid1.Count > 0 && grid2.Count > 0)
      {
        using (ClassArrayPointArray inputPts1 = new ClassArrayPointArray(grid1))
        {
          using (ClassArrayPointArray inputPts2 = new ClassArrayPointArray(grid2))
          {
            using (SimpleArrayGeometryPointer inputObjs = new SimpleArrayGeometryPointer(in_objs))
            {
              using (SimpleArrayGeometryPointer outputObjs = new SimpleArrayGeometryPointer())
              {
                IntPtr in1 = inputPts1.NonConstPointer();
                IntPtr in2 = inputPts2.NonConstPointer();
                IntPtr objz = inputObjs.NonConstPointer();
                IntPtr out_obj = outputObjs.NonConstPointer();
                IntPtr srfz = Interop.NativeGeometryConstPointer(srf1);
                IntPtr srf0 = Interop.NativeGeometryConstPointer(srf2);
                // The bounding box is passed by ref as a local copy, so native changes never reach
                // the caller's box.
                if (UnsafeNativeMethods.PTC_GenerateCustom3DPattern_List(objz,ref bbox,in1,in2,shift_x,shift_y,base_x,base_y,pull,srfz,srf0, out_obj))
                {
                  out_objs = outputObjs.ToNonConstArray();
                  return true;
                }
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Divides the surface domain by lengths uDis and vDis from the parameters u and v. It returns
    /// null on failure.
    /// </summary>
    public static List<Point3d[]> DivideSurfaceDomainByLength(Surface surface, double uDis, double vDis, double u, double v)
    {
      IntPtr pSrf = Interop.NativeGeometryConstPointer(surface);

      List<Point3d[]> grid = null;
      using (ClassArrayPointArray pts = new ClassArrayPointArray())
      {
        IntPtr ptr = pts.NonConstPointer();
        if (UnsafeNativeMethods.PTC_DivideSurfaceByDomainLength(pSrf, uDis, vDis, u, v, ptr))
          grid = pts.ToList();
      }
      return grid;
    }

    /// <summary>
    /// Works like DivideSurfaceDomainByLength but calls the native chord-distance variant with the
    /// same arguments.
    /// </summary>
    public static List<Point3d[]> DivideSurfaceDomainByChordDistance(Surface surface, double uDis, double vDis, double u, double v)
    {
      IntPtr pSrf = Interop.NativeGeometryConstPointer(surface);

      List<Point3d[]> grid = null;
      using (ClassArrayPointArray pts = new ClassArrayPointArray())
      {
        IntPtr ptr = pts.NonConstPointer();
        if (UnsafeNativeMethods.PTC_DivideSurfaceByDomainCordDistance(pSrf, uDis, vDis, u, v, ptr))
          grid = pts.ToList();
      }
      return grid;
    }

    /// <summary>
    /// Builds a grid from two families of curves, u and v. Both curve sets are copied to native
    /// arrays and passed as const pointers, and the result is null if the native call fails.
    /// </summary>
    public static List<Point3d[]> CreateGridByUVCurves(IEnumerable<Curve> u_crvs, IEnumerable<Curve> v_crvs)
    {
      SimpleArrayCurvePointer u_c = new SimpleArrayCurvePointer(u_crvs);
      SimpleArrayCurvePointer v_c = new SimpleArrayCurvePointer(v_crvs);
      List<Point3d[]> grid = null;
      using (ClassArrayPointArray grd_pts = new ClassArrayPointArray())
      {
        IntPtr ptrU = u_c.ConstPointer();
        IntPtr ptrV = v_c.ConstPointer();
        IntPtr ptrGrd = grd_pts.NonConstPointer();
        if (UnsafeNativeMethods.PTC_GridBy2DCurves(ptrU, ptrV, ptrGrd))
          grid = grd_pts.ToList();
      }
      return grid;
    }


    #endregion
    #endregion
    #endregion

    #region Curve Parameter Divisions
    /// <summary>
    /// Divides the curve by length measured from the reference parameter ref_t, with the tolerance
    /// passed last. It returns null on failure.
    /// </summary>
    public static Point3d[] DivideCurveByLength_ref(Curve curve, double distance, double ref_t, double tolerance)
    {
      IntPtr pCrvA = Interop.NativeGeometryConstPointer(curve);
      SimpleArrayPoint3d point3ds = new SimpleArrayPoint3d();
      IntPtr ptrRslt = point3ds.NonConstPointer();
      Point3d[] pts = null;
      if (UnsafeNativeMethods.PTC_DivideCurveByLength_ref(pCrvA, distance, ref_t, ptrRslt, tolerance))
        pts = point3ds.ToArray();
      point3ds.Dispose();
      return pts;
    }

    /// <summary>
    /// Divides the curve by chord distance from ref_t, with the same arguments as
    /// DivideCurveByLength_ref.
    /// </summary>
    public static Point3d[] DivideCurveByChord_ref(Curve curve, double distance, double ref_t, double tolerance)
    {
      IntPtr pCrv = Interop.NativeGeometryConstPointer(curve);
      SimpleArrayPoint3d point3ds = new SimpleArrayPoint3d();
      IntPtr ptrRslt = point3ds.NonConstPointer();
      Point3d[] pts = null;
      if (UnsafeNativeMethods.PTC_DivideCurveByChordDistance_ref(pCrv, distance, ref_t, ptrRslt, tolerance))
        pts = point3ds.ToArray();
      point3ds.Dispose();
      return pts;
    }
    #endregion

    #region Operations
    /// <summary>
    /// Trims the grid against the brep, with the mode enum cast to int. On success the caller's
    /// list is replaced by the native result, whose shape can differ from the input.
    /// </summary>
    public static bool TrimGrid(ref List<Point3d[]> points, Brep brep, TrimMode mode)
    {
      if(points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          IntPtr ptrPts = pts.NonConstPointer();
          IntPtr ptrBrep = Interop.NativeGeometryConstPointer(brep);
          if(UnsafeNativeMethods.PTC_TrimGrid(ptrPts,ptrBrep, (int)mode))
          {
            points = pts.ToList();
            return true;
          }
        }
      }
      return false;
    }
    #endregion

    #region Orient to Grid
    /// <summary>
    /// Places input objects into grid cells using the reference points base_pt, x_pt, y_pt and
    /// ref_pt. This method needs at least two arrays in the grid, while most others need only one.
    /// </summary>
    public static bool OrientToGrid(List<Point3d[]> grid, GeometryBase[] in_objs, Point3d base_pt, Point3d x_pt, Point3d y_pt, Point3d ref_pt, bool rigid, Brep brep, int shift_x, int shift_y, int base_x, int base_y, bool flip, int x_length, int y_length, ref GeometryBase[] out_objs)
    {
      if(grid.Count > 1)
      {
        using(ClassArrayPointArray gridPts = new ClassArrayPointArray(grid))
        {
          using(SimpleArrayGeometryPointer inputObjs = new SimpleArrayGeometryPointer(in_objs))
          {
            using(SimpleArrayGeometryPointer outputObjs = new SimpleArrayGeometryPointer())
            {
              IntPtr gptr = gridPts.NonConstPointer();
              IntPtr in_ptr = inputObjs.NonConstPointer();
              IntPtr out_ptr = outputObjs.NonConstPointer();
              IntPtr brep_ptr = Interop.NativeGeometryConstPointer(brep);
              // The native call returns an int, and only a positive value counts as success. Zero
              // or a negative value leaves out_objs untouched.
              int rint = UnsafeNativeMethods.PTC_OrientToGrid(in_ptr, out_ptr, ref base_pt, ref x_pt, ref y_pt, ref ref_pt, gptr, rigid, shift_x, shift_y, base_x, base_y, brep_ptr, flip, x_length, y_length);
              if (rint > 0)
              {
                out_objs = outputObjs.ToNonConstArray();
                return true;
              }
            }
          }
        }
      }
      return false;
    }
    #endregion
    #region Panel Grid
    /// <summary>
    /// Creates panel border curves from the grid, using panel_shape and the brep. A successful call
    /// returns true directly, while rc only carries the false result of the other paths.
    /// </summary>
    public static bool PanelGrid(List<Point3d[]> points, int panel_shape, Brep srf, ref Curve[] out_borders)
    {
      bool rc = false;
      if(points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (SimpleArrayCurvePointer bGrd = new SimpleArrayCurvePointer())
          {
            IntPtr ptrGrd = pts.NonConstPointer();
            IntPtr bPtr = Interop.NativeGeometryConstPointer(srf);
            IntPtr crPtr = bGrd.NonConstPointer();
            if(UnsafeNativeMethods.PTC_PanelGrid(ptrGrd, panel_shape, bPtr, crPtr))
            {
              out_borders = bGrd.ToNonConstArray();
              return true;
            }
          }
        }
      }
      return rc;
    }

    /// <summary>
    /// Builds flat face breps for the grid and returns one deviation list next to them. Both ref
    /// outputs are assigned together, and only on success.
    /// </summary>
    public static bool PanelGrid_FlatFaces(List<Point3d[]> points, int ff_method, Brep brep, ref Brep[] out_flat_faces, ref double[] out_deviation)
    {
      bool rc = false;
      if(points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (SimpleArrayBrepPointer flatFaces = new SimpleArrayBrepPointer())
          {
            using (SimpleArrayDouble devs = new SimpleArrayDouble())
            {
              IntPtr ptrPts = pts.NonConstPointer();
              IntPtr ptrBrep = Interop.NativeGeometryConstPointer(brep);
              IntPtr flatBreps = flatFaces.NonConstPointer();
              IntPtr devPtr = devs.NonConstPointer();
              // Here the native argument order puts the brep before the points, the reverse of
              // PTC_PanelGrid_Faces.
              if(UnsafeNativeMethods.PTC_PanelGrid_FlatFaces (ptrBrep, ptrPts, flatBreps, ff_method, devPtr))
              {
                out_flat_faces = flatFaces.ToNonConstArray();
                out_deviation = devs.ToArray();
                return true;
              }
            }
          }
        }
      }
      return rc;
    }

    /// <summary>
    /// Builds face breps for the grid panels with the chosen panel_shape and returns them in
    /// out_faces on success. An empty grid or a native failure returns false.
    /// </summary>
    public static bool PanelGrid_Faces(List<Point3d[]> points, int panel_shape, Brep srf, ref Brep[] out_faces)
    {
      bool rc = false;
      if(points.Count > 0)
      {
        using (ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          using (SimpleArrayBrepPointer finalBreps = new SimpleArrayBrepPointer())
          {
            IntPtr ptrPts = pts.NonConstPointer();
            IntPtr ptrBrep = Interop.NativeGeometryConstPointer(srf);
            IntPtr fb = finalBreps.NonConstPointer();
            if(UnsafeNativeMethods.PTC_PanelGrid_Faces(ptrPts, panel_shape, ptrBrep, fb))
            {
              out_faces = finalBreps.ToNonConstArray();
              return true;
            }
          }
        }
      }
      return rc;
    }
    #endregion

    #region CleanGrid Functions
    /// <summary>
    /// Turns the grid into a diamond arrangement in native code. On success the caller's list is
    /// replaced, and its row lengths can differ from the input.
    /// </summary>
    public static bool ConvertToDiamondGrid(ref List<Point3d[]> points)
    {
      if(points.Count > 0)
      {
        using(ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          IntPtr ptr = pts.NonConstPointer();
          if (UnsafeNativeMethods.PTC_ConvertToDiamondGrid(ptr))
          {
            points = pts.ToList();
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Passes dir, steps and start_index to the native close-grid routine. On success the caller's
    /// list is replaced with the wrapped grid.
    /// </summary>
    public static bool WrapGrid(ref List<Point3d[]> points, int dir, int steps, int start_index)
    {
      if(points.Count > 0)
      {
        using(ClassArrayPointArray pts = new ClassArrayPointArray(points))
        {
          IntPtr ptr = pts.NonConstPointer();
          if(UnsafeNativeMethods.PTC_CloseGrid(ptr, dir, steps, start_index))
          {
            points = pts.ToList();
            return true;
          }
        }
      }
      return false;
    }
    #endregion

    #region MorphTo2D_Calculations
    /// <summary>
    /// Morphs variant object lists into the 3D cells between two grids, choosing variants by
    /// weight. Each GeometryBase[] becomes one entry of a native array of arrays, and tol is the
    /// last native argument.
    /// </summary>
    public static bool MorphTo3DGridVar_list(List<Point3d[]> grid1, List<Point3d[]> grid2, List<double[]> weights, List<GeometryBase[]> in_objs, 
                                              IEnumerable<BoundingBox> bboxs, bool pull, Surface srf1, Surface srf2, int shift_x, int shift_y, int base_x, 
                                              int base_y, double tol, ref GeometryBase[] out_objs)
    {
      if(grid1.Count > 0 && grid2.Count > 0)
      {
        // The bounding boxes are materialised into an array before any wrapper is made, so a lazy
        // sequence is enumerated once, and its length is passed alongside.
        List<BoundingBox> bbx = new List<BoundingBox>(bboxs);
        BoundingBox[] bBx = bbx.ToArray();
        using (ClassArrayPointArray pts = new ClassArrayPointArray(grid1))
        {
          using (ClassArrayPointArray ptz = new ClassArrayPointArray(grid2))
          {
            using (ClassArrayGeometryArray in_geo = new ClassArrayGeometryArray(in_objs))
            {
              using (SimpleArrayGeometryPointer out_geo = new SimpleArrayGeometryPointer())
              {
                using (ClassArrayDoubleArray in_wgt = new ClassArrayDoubleArray(weights))
                {
                  IntPtr p1 = pts.NonConstPointer();
                  IntPtr p2 = ptz.NonConstPointer();
                  IntPtr i_geo = in_geo.NonConstPointer();
                  IntPtr o_geo = out_geo.NonConstPointer();
                  IntPtr s1 = Interop.NativeGeometryConstPointer(srf1);
                  IntPtr s2 = Interop.NativeGeometryConstPointer(srf2);
                  IntPtr w1 = in_wgt.NonConstPointer();
                  if (UnsafeNativeMethods.PTC_GenerateCustom3DPatternVar_List(i_geo, bBx.Length, bBx, p1, p2, w1, shift_x, shift_y, base_x, base_y, pull, s1, s2, o_geo, tol))
                  {
                    out_objs = out_geo.ToNonConstArray();
                    return true;
                  }
                }
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Morphs between start and end objects across the 3D cells, using the weights. The start and
    /// end bounding boxes are turned into separate arrays, each passed with its own length.
    /// </summary>
    public static bool MorphTo3DGridVar_mean(List<Point3d[]> grid1, List<Point3d[]> grid2, List<double[]> weights, GeometryBase[] inStartObjs, GeometryBase[] inEndObjs, 
                                        IEnumerable<BoundingBox> startBboxes, IEnumerable<BoundingBox> endBboxes, bool pull, Surface srf1, Surface srf2, int shift_x, 
                                        int shift_y, int base_x, int base_y, double tol, ref GeometryBase[] outObjs)
    {
      if(grid1.Count > 0 && grid2.Count > 0)
      {
        List<BoundingBox> bb1 = new List<BoundingBox>(startBboxes);
        BoundingBox[] sboxes = bb1.ToArray();
        List<BoundingBox> bb2 = new List<BoundingBox>(endBboxes);
        BoundingBox[] eboxes = bb2.ToArray();
        using (ClassArrayPointArray pts = new ClassArrayPointArray(grid1))
        {
          using (ClassArrayPointArray ptz = new ClassArrayPointArray(grid2))
          {
            using (SimpleArrayGeometryPointer in_obj = new SimpleArrayGeometryPointer(inStartObjs))
            {
              using (SimpleArrayGeometryPointer in_end = new SimpleArrayGeometryPointer(inEndObjs))
              {
                using (ClassArrayDoubleArray in_wgt = new ClassArrayDoubleArray(weights))
                {

                  using (SimpleArrayGeometryPointer out_objects = new SimpleArrayGeometryPointer())
                  {
                    IntPtr p1 = pts.NonConstPointer();
                    IntPtr p2 = ptz.NonConstPointer();
                    IntPtr i_obj = in_obj.NonConstPointer();
                    IntPtr i_end = in_end.NonConstPointer();
                    IntPtr w1 = in_wgt.NonConstPointer();
                    IntPtr o_obj = out_objects.NonConstPointer();
                    IntPtr s1 = Interop.NativeGeometryConstPointer(srf1);
                    IntPtr s2 = Interop.NativeGeometryConstPointer(srf2);

                    if (UnsafeNativeMethods.PTC_GenerateCustom3DPatternVar_Mean(i_obj, i_end, sboxes.Length, sboxes, eboxes.Length, eboxes, p1, p2, w1, shift_x, shift_y, base_x, base_y, pull, s1, s2, o_obj))
                    {
                      outObjs = out_objects.ToNonConstArray();
                      return true;
                    }
                  }
                }
              }
            }
          }
        }
      }
      return false;
    }
    #endregion

    #region OffsetGridVariable
    /// <summary>
    /// Offsets the grid from the brep by per-point distances taken from the weights. out_grid is
    /// always assigned, and it is an empty list when the input is empty or the native call fails.
    /// </summary>
    public static bool OffsetGridVariable(List<Point3d[]> grid, List<double[]> weights, Brep brep, out List<Point3d[]> out_grid)
    {
      if(grid.Count > 0)
      {
        using(ClassArrayPointArray inpt = new ClassArrayPointArray(grid))
        {
          using(ClassArrayDoubleArray wght = new ClassArrayDoubleArray(weights))
          {
            using(ClassArrayPointArray opt = new ClassArrayPointArray())
            {
              IntPtr input = inpt.NonConstPointer();
              IntPtr weight = wght.NonConstPointer();
              IntPtr bRep = Interop.NativeGeometryConstPointer(brep);
              IntPtr output = opt.NonConstPointer();
              if(UnsafeNativeMethods.PTC_OffsetGridVariable(input, bRep, weight, output))
              {
                out_grid = opt.ToList();
                return true;
              }
            }
          }
        }
      }
      // Gives the out parameter an empty list, so callers can iterate over it without a null check
      // even when false is returned.
      out_grid = new List<Point3d[]>();
      return false;
    }
    #endregion

    #region OffsetGridFixed
    /// <summary>
    /// Offsets every grid point by the fixed distance dis relative to the brep, into a new grid.
    /// The input list is not changed, and out_grid is an empty list on failure.
    /// </summary>
    public static bool OffsetGridFixed(List<Point3d[]> grid, Brep brep, double dis, out List<Point3d[]> out_grid)
    {
      if(grid.Count > 0)
      {
        using(ClassArrayPointArray inpt = new ClassArrayPointArray(grid))
        {
          using(ClassArrayPointArray opt = new ClassArrayPointArray())
          {
            IntPtr input = inpt.NonConstPointer();
            IntPtr bRep = Interop.NativeGeometryConstPointer(brep);
            IntPtr output = opt.NonConstPointer();
            if(UnsafeNativeMethods.PTC_OffsetGridFixed(input, bRep, dis, output))
            {
              out_grid = opt.ToList();
              return true;
            }
          }
        }
      }
      out_grid = new List<Point3d[]>();
      return false;
    }
    #endregion
  }
}
