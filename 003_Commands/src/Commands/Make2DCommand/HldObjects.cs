/*
 * Defines three read-only records that pair a document item with the layer index it belongs to.
 * Their setters are private, so the values are fixed when the record is built.
 */
using Rhino.DocObjects;
using Rhino.Geometry;
using System;

namespace Commands.Commands.Make2DCommand
{
    /// <summary>
    /// Geometry to be drawn, plus the transform to apply to it and the id of its source.
    /// </summary>
    internal class HldObject
    {
        public GeometryBase Geom { get; private set; }
        public Transform Xform { get; private set; }
        public Guid Id { get; private set; }

        public uint LayerIndex { get; private set; }

        public HldObject(GeometryBase geometry, Transform xform, Guid id, uint layerIndex)
        {
            Geom = geometry;
            Xform = xform;
            Id = id;
            LayerIndex = layerIndex;
        }
    }

    /// <summary>
    /// Annotation object stored with its normal vector.
    /// </summary>
    internal class HldAnnotation
    {
        public AnnotationObjectBase Annotation { get; private set; }
        public uint LayerIndex { get; private set; }
        public Vector3d Normal { get; private set; }
        public Transform Xform { get; private set; }

        /// <summary>
        /// When no transform is given, Identity is used.
        /// </summary>
        public HldAnnotation(AnnotationObjectBase annotation, uint layerIndex, Vector3d normal)
          : this(annotation, layerIndex, normal, Transform.Identity) { }
    
        public HldAnnotation(AnnotationObjectBase annotation, uint layerIndex, Vector3d normal, Transform xform)
        {
          Annotation = annotation;
          LayerIndex = layerIndex;
          Normal = normal;
          Xform = xform;
        }
    }

    /// <summary>
    /// Text dot record; its short constructor also falls back to the Identity transform.
    /// </summary>
    internal class HldDot
    {
        public TextDotObject Dot { get; private set; }
        public uint LayerIndex { get; private set; }
        public Transform Xform { get; private set; }

        public HldDot(TextDotObject dot, uint layerIndex)
            : this(dot, layerIndex, Transform.Identity) { }

        public HldDot(TextDotObject dot, uint layerIndex, Transform xform)
        {
            Dot = dot;
            LayerIndex = layerIndex;
            Xform = xform;
        }

    }
}
