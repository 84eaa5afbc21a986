// Stand-in for the host SDK's point cloud: its points.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public class PointCloud : GeometryBase
  {
    readonly List<Point3d> m_points;

    public PointCloud(IEnumerable<Point3d> points) { m_points = points.ToList(); }

    public PointCloud() : this(new Point3d[0]) { }

    public void Add(Point3d point) => m_points.Add(point);

    public int Count => m_points.Count;

    /// <summary>The cloud's point at the index.</summary>
    public PointCloudItem this[int index] => new PointCloudItem(this, index);

    internal Point3d PointAt(int index) => m_points[index];

    public Point3d[] GetPoints() => m_points.ToArray();

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.PointSet;

    /// <summary>The box of the cloud's points (empty for none).</summary>
    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(m_points);

    public override GeometryBase Duplicate() => new PointCloud(m_points);

    public bool IsValid => m_points.Count > 0;

    /// <summary>A cloud of that many of the points, picked at random (all of them when there are no more).</summary>
    public PointCloud GetRandomSubsample(uint numberOfPoints, System.Threading.CancellationToken cancelToken, IProgress<double> progress)
    {
      var random = new Random();
      var kept = m_points.OrderBy(p => random.Next()).Take((int)Math.Min(numberOfPoints, (uint)m_points.Count)).ToList();
      cancelToken.ThrowIfCancellationRequested();
      progress?.Report(1);
      return new PointCloud(kept);
    }

    public override bool Transform(Transform xform)
    {
      for (int i = 0; i < m_points.Count; i++)
        m_points[i] = xform * m_points[i];
      return true;
    }
  }
}
