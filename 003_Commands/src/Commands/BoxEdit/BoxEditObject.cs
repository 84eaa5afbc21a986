/*
 * Holds per-object box edit state: the document object's id, a transform for that object, and nine
 * points that BoxEditViewDraw treats as eight box corners plus a center at index 8.
 */
using System;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Commands.Commands.BoxEdit
{
    class BoxEditObject
    {
        public Guid Uuid
        {
            get;
            private set;
        }

        public Transform Xform
        {
            get;
            set;
        }

        public Point3dList Points
        {
            get;
            set;
        }

        /// <summary>
        /// Looks the object up by id on every call and returns null when the document is null or no
        /// object has that id.
        /// </summary>
        public RhinoObject GetObject(RhinoDoc doc)
        {
            if (null != doc)
                return doc.Objects.Find(Uuid);
            return null;
        }
        
        public BoxEditObject(Guid id)
        {
            Uuid = id;
            Points = new Point3dList(9);
            Xform = Transform.Identity;
            // create 8 box points and 9th center point all zero
            for (int i = 0; i < 9; i++)
                Points.Add(new Point3d(0, 0, 0));
        }
    }
}
