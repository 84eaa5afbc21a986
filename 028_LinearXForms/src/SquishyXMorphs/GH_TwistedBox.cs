/*
 * Stores a deformable box as eight corner points in a Grasshopper goo, where each corner can move
 * on its own, and converts it to Brep, mesh or preview wires on demand. The constructors and Set
 * overloads fill the corner list in a fixed order, and every other member indexes into that order.
 * PointAt blends the corners trilinearly. TBoxToBRep builds six faces from the corners, drops
 * collapsed ones and joins the rest. Transform and Morph move the corners in place, and Write/Read
 * store them in a "Corners" chunk.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using GH_IO.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Collections;
using System;
using System.Collections.Generic;


namespace SquishyXMorphs
{
  /// <summary>
  /// Most members index m_value[0] to m_value[7] directly, so they rely on exactly eight corners in
  /// the order the default constructor sets up.
  /// </summary>
  public class GH_TwistedBox : GH_GeometricGoo<Point3dList>, IGH_BakeAwareData, IGH_PreviewData
  {
    #region Constructors
    public GH_TwistedBox()
    {
      // Unit cube at the origin: indices 0-3 go round the z=0 face, and 4-7 repeat that loop at
      // z=1, so corner i+4 sits above corner i.
      m_value = new Point3dList(8);

      m_value.Add(new Point3d(0, 0, 0));
      m_value.Add(new Point3d(1, 0, 0));
      m_value.Add(new Point3d(1, 1, 0));
      m_value.Add(new Point3d(0, 1, 0));
      m_value.Add(new Point3d(0, 0, 1));
      m_value.Add(new Point3d(1, 0, 1));
      m_value.Add(new Point3d(1, 1, 1));
      m_value.Add(new Point3d(0, 1, 1));
    }

    /// <summary>
    /// Points are taken in the given order, which must match the corner order; any count other than
    /// eight throws.
    /// </summary>
    public GH_TwistedBox(IEnumerable<Point3d> corners)
    {
      m_value = new Point3dList();
      m_value.AddRange(corners);
      if (m_value.Count != 8)
        throw new Exception("Cannot set an GH_TwistedBox instance with less than 8 corners");
    }

    /// <summary>
    /// Copies the eight corners through Set(GH_Box).
    /// </summary>
    public GH_TwistedBox(GH_Box nBox)
    {
      Set(nBox);
    }

    public GH_TwistedBox(GH_TwistedBox nBox)
    {
      Set(nBox);
    }
    #endregion

    #region Methods
    /// <summary>
    /// An invalid bounding box leaves the current corners unchanged.
    /// </summary>
    public void Set(BoundingBox box)
    {
      if (!box.IsValid) return;
      Set(new GH_Box(box));
    }
    /// <summary>
    /// Corners are stored in the order Box.GetCorners returns them.
    /// </summary>
    public void Set(GH_Box box)
    {
      if (box == null) return;

      m_value = new Point3dList();
      m_value.AddRange(box.Value.GetCorners());
    }
    /// <summary>
    /// Point3d is a struct, so the new list holds copies, and later edits to the source do not
    /// reach this instance.
    /// </summary>
    public void Set(GH_TwistedBox box)
    {
      if (box == null) return;

      m_value = new Point3dList();
      m_value.AddRange(box.Value);
    }
    /// <summary>
    /// A null sequence leaves the current corners in place.
    /// </summary>
    public void Set(IEnumerable<Point3d> corners)
    {
      if (corners == null) return;

      m_value = new Point3dList();
      m_value.AddRange(corners);
      if (m_value.Count != 8)
        throw new Exception("Cannot set an GH_TwistedBox instance with less than 8 corners");
    }

    public override IGH_GeometricGoo DuplicateGeometry()
    {
      // A new instance with its own corner list, through the copy constructor.
      return new GH_TwistedBox(this);
    }

    /// <summary>
    /// No proxy is offered for this type.
    /// </summary>
    public override IGH_GooProxy EmitProxy()
    {
      return null;
    }

    #endregion

    #region Properties
    public override BoundingBox Boundingbox
    {
      get
      {
        // Axis-aligned box around the eight corner points.
        return m_value.BoundingBox;
      }
    }
    public override BoundingBox GetBoundingBox(Transform xform)
    {
      // Transforms a copy, so the stored corners are untouched.
      Point3dList list = new Point3dList(m_value);
      list.Transform(xform);
      return list.BoundingBox;
    }
    #endregion
    #region Methods
    public Point3d Corner(int i)
    {
      // Bounds are checked only by the list indexer.
      return m_value[i];
    }
    public Point3d Corner(int x, int y, int z)
    {
      // Each 0/1 triple maps to one index, e.g. (1,1,0) gives 2 and (0,1,1) gives 7. Any value
      // other than 0 or 1 throws.
      if ((x == 0) && (y == 0) && (z == 0)) return m_value[0];
      else if ((x == 1) && (y == 0) && (z == 0)) return m_value[1];
      else if ((x == 1) && (y == 1) && (z == 0)) return m_value[2];
      else if ((x == 0) && (y == 1) && (z == 0)) return m_value[3];
      else if ((x == 0) && (y == 0) && (z == 1)) return m_value[4];
      else if ((x == 1) && (y == 0) && (z == 1)) return m_value[5];
      else if ((x == 1) && (y == 1) && (z == 1)) return m_value[6];
      else if ((x == 0) && (y == 1) && (z == 1)) return m_value[7];

      throw new IndexOutOfRangeException("Corner index out of range");
    }
    public void Corner(int i, Point3d pt)
    {
      m_value[i] = pt;
    }
    public void Corner(int x, int y, int z, Point3d pt)
    {
      // Same index mapping as the getter; an unmatched triple throws without changing any corner.
      if ((x == 0) && (y == 0) && (z == 0)) m_value[0] = pt;
      else if ((x == 1) && (y == 0) && (z == 0)) m_value[1] = pt;
      else if ((x == 1) && (y == 1) && (z == 0)) m_value[2] = pt;
      else if ((x == 0) && (y == 1) && (z == 0)) m_value[3] = pt;
      else if ((x == 0) && (y == 0) && (z == 1)) m_value[4] = pt;
      else if ((x == 1) && (y == 0) && (z == 1)) m_value[5] = pt;
      else if ((x == 1) && (y == 1) && (z == 1)) m_value[6] = pt;
      else if ((x == 0) && (y == 1) && (z == 1)) m_value[7] = pt;
      else 
        throw new IndexOutOfRangeException("Corner index out of range");
    }
    #endregion

    /// <summary>
    /// Trilinear interpolation. u runs along the edges 0-1, 3-2, 4-5 and 7-6, v blends between
    /// those edge points, and w goes from bottom to top. For the unit cube with u=0.5, v=0.25, w=1:
    /// A=(0.5,0,0), B=(0.5,1,0), C=(0.5,0,1), D=(0.5,1,1), E=(0.5,0.25,0), F=(0.5,0.25,1), result
    /// (0.5,0.25,1). Values outside 0..1 extrapolate.
    /// </summary>
    public Point3d PointAt(double u, double v, double w)
    {
      Point3d A = m_value[0] + (m_value[1] - m_value[0]) * u;
      Point3d B = m_value[3] + (m_value[2] - m_value[3]) * u;
      Point3d C = m_value[4] + (m_value[5] - m_value[4]) * u;
      Point3d D = m_value[7] + (m_value[6] - m_value[7]) * u;
      Point3d E = A + (B - A) * v;
      Point3d F = C + (D - C) * v;
      return E + (F - E) * w;
    }

    #region BRep extraction
    /// <summary>
    /// The faces in order are bottom, x=0 side, y=0 side, x=1 side, y=1 side and top, each passed
    /// as a closed loop of four corners. A face that collapses comes back null and is skipped.
    /// </summary>
    public static Brep TBoxToBRep(Point3dList corners)
    {
      List<Brep> result = new List<Brep>(6);
      Brep temp = null;

      temp = TBoxFaceToBRepFace(corners[0], corners[3], corners[2], corners[1]);
      if (temp != null)
      {
        result.Add(temp);
        temp = null;
      }

      temp = TBoxFaceToBRepFace(corners[0], corners[3], corners[7], corners[4]);
      if (temp != null)
      {
        result.Add(temp);
        temp = null;
      }

      temp = TBoxFaceToBRepFace(corners[0], corners[1], corners[5], corners[4]);
      if (temp != null)
      {
        result.Add(temp);
        temp = null;
      }

      temp = TBoxFaceToBRepFace(corners[1], corners[2], corners[6], corners[5]);
      if (temp != null)
      {
        result.Add(temp);
        temp = null;
      }

      temp = TBoxFaceToBRepFace(corners[2], corners[3], corners[7], corners[6]);
      if (temp != null)
      {
        result.Add(temp);
        temp = null;
      }

      temp = TBoxFaceToBRepFace(corners[4], corners[5], corners[6], corners[7]);
      if (temp != null)
      {
        result.Add(temp);
        temp = null;
      }

      if (result.Count == 0) return null;
      // With one or two surviving faces, only the first one is returned, unjoined.
      if (result.Count == 1) return result[0];
      if (result.Count == 2) return result[0];

      // Adjacent faces share the same corner points, so their edges coincide within the 1e-8 join
      // tolerance. Only the first joined piece is returned.
      Brep[] brep_world = Brep.JoinBreps(result, 1e-8);

      if (brep_world == null) return null;
      if (brep_world.Length == 0) return null;

      return brep_world[0];
    }

    /// <summary>
    /// Edges shorter than 1e-10 count as zero length, which lets a face with merged corners turn
    /// into a triangle instead of a zero-width quad.
    /// </summary>
    static private Brep TBoxFaceToBRepFace(Point3d A, Point3d B, Point3d C, Point3d D)
    {
      const double tolerance = 1.0e-10;

      var d01 = A.DistanceTo(B);
      if (d01 < tolerance) d01 = 0;

      var d12 = B.DistanceTo(C);
      if (d12 < tolerance) d12 = 0;

      var d23 = C.DistanceTo(D);
      if (d23 < tolerance) d23 = 0;

      var d30 = D.DistanceTo(A);
      if (d30 < tolerance) d30 = 0;

      // With no collapsed edge the face is a quad. With one, it becomes a triangle without the
      // duplicated point, e.g. B==C gives A,C,D. With two or more, such as a face crushed to a
      // line, it is dropped.
      var d_count = 0;
      if (d01 == 0.0) d_count++;
      if (d12 == 0.0) d_count++;
      if (d23 == 0.0) d_count++;
      if (d30 == 0.0) d_count++;

      if (d_count == 0) return Brep.CreateFromCornerPoints(A, B, C, D, 1e-6);
      else if (d_count == 1)
      {
        // 3 sided face
        if ((d01 == 0.0) || (d12 == 0.0)) return Brep.CreateFromCornerPoints(A, C, D, 1e-6);
        else if ((d23 == 0.0) || (d30 == 0.0)) return Brep.CreateFromCornerPoints(A, B, C, 1e-6);
      }
      // Reached when two or more edges collapsed.
      return null;
    }

    public Brep ToBRep()
    {
      return TBoxToBRep(m_value);
    }
    #endregion
      #region ToMesh()
      /// <summary>
      /// Each face gets its own four vertices, 24 in all, so no vertex is shared between faces. The
      /// face order is bottom, y=0, x=1, y=1, x=0, top.
      /// </summary>
      public Mesh ToMesh()
      {
        Mesh rc = new Mesh();

        rc.Vertices.Add(m_value[3]);
        rc.Vertices.Add(m_value[2]);
        rc.Vertices.Add(m_value[1]);
        rc.Vertices.Add(m_value[0]);

        rc.Vertices.Add(m_value[1]);
        rc.Vertices.Add(m_value[5]);
        rc.Vertices.Add(m_value[4]);
        rc.Vertices.Add(m_value[0]);

        rc.Vertices.Add(m_value[2]);
        rc.Vertices.Add(m_value[6]);
        rc.Vertices.Add(m_value[5]);
        rc.Vertices.Add(m_value[1]);

        rc.Vertices.Add(m_value[3]);
        rc.Vertices.Add(m_value[7]);
        rc.Vertices.Add(m_value[6]);
        rc.Vertices.Add(m_value[2]);

        rc.Vertices.Add(m_value[0]);
        rc.Vertices.Add(m_value[4]);
        rc.Vertices.Add(m_value[7]);
        rc.Vertices.Add(m_value[3]);

        rc.Vertices.Add(m_value[4]);
        rc.Vertices.Add(m_value[5]);
        rc.Vertices.Add(m_value[6]);
        rc.Vertices.Add(m_value[7]);

        // Face i uses vertices 4i to 4i+3; for example i=2 gives vertices 8-11, which are corners
        // 2,6,5,1.
        for (int i = 0; i != 6; i++)
        {
          int j = i*4;
          rc.Faces.AddFace(j, j + 1, j + 2, j + 3);
        }

        return rc;
      }
      #endregion

      #region Overrides for geometry

      /// <summary>
      /// The corners live in memory, so nothing is ever loaded from elsewhere.
      /// </summary>
      public override bool IsGeometryLoaded
      {
        get
        {
          return true;
        }
      }

      public override bool LoadGeometry()
      {
        return true;
      }

      /// <summary>
      /// Checks each stored point; the number of corners is not checked here.
      /// </summary>
      public override bool IsValid
      {
        get
        {
          for (int i = 0; i < m_value.Count; i++)
            if (!m_value[i].IsValid) return false;
          return true;
        }
      }

      /// <summary>
      /// Moves the corners in place and returns this same instance, so callers that need the
      /// original must call DuplicateGeometry first.
      /// </summary>
      public override IGH_GeometricGoo Transform(Transform xForm)
      {
        for (int i = 0; i < m_value.Count; i++)
        {
          Point3d pt = m_value[i];
          pt.Transform(xForm);
          m_value[i] = pt;
        }
        return this;
      }

      /// <summary>
      /// Each corner is wrapped in a Point because SpaceMorph.Morph works on geometry objects, and
      /// the moved location is read back. Only the eight corners are morphed; the faces between
      /// them stay bilinear.
      /// </summary>
      public override IGH_GeometricGoo Morph(SpaceMorph xMorph)
      {
        for (int i = 0; i < m_value.Count; i++)
        {
          Point p = new Point(m_value[i]);
          xMorph.Morph(p);
          m_value[i] = p.Location;
        }
        return this;
      }
      #endregion

      #region IO methods

      public override string ToString()
      {
        return "Twisted Box";
      }

      public override string TypeDescription
      {
        get
        {
          return "Represents a box whose corners are not constrained";
        }
      }

      public override string TypeName
      {
        get
        {
          return "Twisted Box";
        }
      }

      /// <summary>
      /// Another twisted box is copied directly. Anything else goes through GH_Convert.ToGHBox with
      /// both primary and secondary conversions allowed.
      /// </summary>
      public override bool CastFrom(object source)
      {
        if (source == null) return false;
        if (typeof(GH_TwistedBox).IsAssignableFrom(source.GetType()))
        {
          this.Set((GH_TwistedBox)source);
          return true;
        }
        GH_Box Tbox = null;
        if (GH_Convert.ToGHBox(source, GH_Conversion.Both, ref Tbox))
        {
          this.Set(Tbox);
          return true;
        }

        return false;
      }

      public override bool CastTo<T>(out T target)
      {
        // T matches when it is GH_Brep or any base of it, so a request for object or
        // IGH_GeometricGoo also yields a GH_Brep. A null result from ToBRep still returns true.
        if (typeof(T).IsAssignableFrom(typeof(GH_Brep)))
        {
          object temp = new GH_Brep(ToBRep()); target = (T)temp;
          return true;
        }
        if (typeof(T).IsAssignableFrom(typeof(GH_Mesh)))
        {
          object temp = new GH_Mesh(ToMesh()); target = (T)temp;
          return true;
        }

        if (typeof(T).IsAssignableFrom(typeof(Brep)))
        {
          object temp = ToBRep(); target = (T)temp;
          return true;
        }
        if (typeof(T).IsAssignableFrom(typeof(Mesh)))
        {
          object temp = ToMesh(); target = (T)temp;
          return true;
        }

        target = default(T); return false;
      }

      public override object ScriptVariable()
      {
        if (m_value == null) return null;
        // Scripts get a copy of the points, not the stored list.
        return new Point3dList(m_value);
      }

      public override bool Write(GH_IWriter writer)
      {
        // Eight points are stored under key "C" with indices 0-7, the same layout Read expects.
        GH_IWriter Chunk = writer.CreateChunk("Corners");
        for (int i = 0; i < 8; i++)
          Chunk.SetPoint3D("C", i, new GH_Point3D(m_value[i].X, m_value[i].Y, m_value[i].Z));
        return true;
      }

      public override bool Read(GH_IReader reader)
      {
        // The list is cleared first, so a partial read cannot mix with the old corners.
        m_value.Clear();
        GH_IReader Chunk = reader.FindChunk("Corners");
        if (Chunk == null)
        {
          // On a missing chunk the corners reset to the unit cube and false is returned.
          reader.AddMessage("Corner chunk is missing, archive is corrupt", GH_Message_Type.error);
          Set(new GH_TwistedBox());
          return false;
        }

        for (int i = 0; i < 8; i++)
        {
          GH_Point3D C = Chunk.GetPoint3D("C", i);
          m_value.Add(C.x, C.y, C.z);
        }
        return true;
      }
      #endregion

      #region BakeGeometry
      public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
      {
        obj_guid = Guid.Empty;
        // Bakes the joined Brep. When none can be built, it returns false and obj_guid stays
        // Empty.
        Brep b = ToBRep();

        if (b == null) return false;

        obj_guid = doc.Objects.AddBrep(b, att);
        return true;
      }

      #endregion

      #region IGH_PreviewData Implementation
      public BoundingBox ClippingBox
      {
        get
        {
          // The preview clips to the same box that encloses the corners.
          return Boundingbox;
        } 
      }

      /// <summary>
      /// No shaded preview is drawn; only the wire edges appear.
      /// </summary>
      public void DrawViewportMeshes(GH_PreviewMeshArgs args)
      {
      }

      public void DrawViewportWires(GH_PreviewWireArgs args)
      {
        // Guards against a list without exactly eight corners before indexing.
        if (m_value == null) return;
        if (m_value.Count != 8) return;

        // Face 1
        args.Pipeline.DrawLine(m_value[0], m_value[1], args.Color, args.Thickness);
        args.Pipeline.DrawLine(m_value[1], m_value[2], args.Color, args.Thickness);
        args.Pipeline.DrawLine(m_value[2], m_value[3], args.Color, args.Thickness);
        args.Pipeline.DrawLine(m_value[3], m_value[0], args.Color, args.Thickness);

        // Top loop: the same ring as the bottom, shifted up by four indices.
        args.Pipeline.DrawLine(m_value[4], m_value[5], args.Color, args.Thickness);
        args.Pipeline.DrawLine(m_value[5], m_value[6], args.Color, args.Thickness);
        args.Pipeline.DrawLine(m_value[6], m_value[7], args.Color, args.Thickness);
        args.Pipeline.DrawLine(m_value[7], m_value[4], args.Color, args.Thickness);

        // The four vertical edges join each bottom corner i to corner i+4.
        args.Pipeline.DrawLine(m_value[0], m_value[4], args.Color, args.Thickness);
        args.Pipeline.DrawLine(m_value[1], m_value[5], args.Color, args.Thickness);
        args.Pipeline.DrawLine(m_value[2], m_value[6], args.Color, args.Thickness);
        args.Pipeline.DrawLine(m_value[3], m_value[7], args.Color, args.Thickness);

      }
      #endregion
    }
  }
