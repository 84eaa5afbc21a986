/*
 * Gives the preview properties dialog get and set access to preview settings and to
 * content-control contents. Every getter goes through a reader object and every setter through a
 * writer object. Both are fetched from the controller's data sources: readers use GetData flags
 * false,false and writers use true,true. Each setter writes through its writer and then calls
 * Commit with the same provider id. The Is...Enabled queries tell the dialog which radio buttons
 * and which Save As Default button to enable.
 */
using System;
using Rhino.UI.Controls;
using Rhino.Commands;
using Eto.Drawing;
using Eto.Forms;
using RDK.Controls;
using RDK;
using RDK.DataSources;
using Rhino;
using Rhino.Render;
using static RDK.DataSources.PreviewProperties;

namespace RDK.Panels.PreviewPropertiesDlg
{
    /// <summary>
    /// Derives from GenericController, whose GetData and Commit back every read and write here; the
    /// class keeps no fields, so each property access calls GetData again.
    /// </summary>
    class PreviewPropertiesViewModel : GenericController
    {
        /// <summary>
        /// The as cast yields null when the provider's data is not a PreviewProperties, and any
        /// method below would then throw on its first member call, so that provider must be
        /// available.
        /// </summary>
        protected PreviewProperties PreviewPropertiesReader => GetData(DataSource.ProviderIds.PreviewProperties, false, false) as PreviewProperties;
        protected PreviewProperties PreviewPropertiesWriter => GetData(DataSource.ProviderIds.PreviewProperties, true, true) as PreviewProperties;

        protected ContentCtrlInfo ContentCtrlInfoReader => GetData(DataSource.ProviderIds.ContentCtrlInfo, false, false) as ContentCtrlInfo;
        protected ContentCtrlInfo ContentCtrlInfoWriter =>
            GetData(DataSource.ProviderIds.ContentCtrlInfo, true, true) as ContentCtrlInfo;

        /// <summary>
        /// Unlike the other readers, this passes true as the last GetData flag; no method in this
        /// class reads it.
        /// </summary>
        public RenderContentCollection ContentSelectionForSetParamsReader =>
            GetData(DataSource.ProviderIds.ContentSelectionForSetParams, false, true) as RenderContentCollection;
        
        public PreviewProperties.Geometries GetGeometry()
        {
            var r = PreviewPropertiesReader;
            return r.Geometry();
        }

        public void SetGeometry(PreviewProperties.Geometries g)
        {
            // Writer first, then the change, then Commit with the matching provider id; every
            // setter below keeps this same order.
            var r = PreviewPropertiesWriter;
            r.SetGeometry(g);
            Commit(DataSource.ProviderIds.PreviewProperties);
        }

        public PreviewProperties.RotationTypes GetRotationType()
        {
            var r = PreviewPropertiesReader;
            return r.RotationType();
        }

        /// <summary>
        /// Takes the RotationTypes value as r and stores it through the writer, so reading
        /// GetRotationType afterwards goes through the reader.
        /// </summary>
        public void SetRoatationType(RotationTypes r)
        {
            var w = PreviewPropertiesWriter;
            w.SetRotationType(r);
            Commit(DataSource.ProviderIds.PreviewProperties);
        }

        public double RotationXDegrees()
        {
            var r = PreviewPropertiesReader;
            return r.RotationXDegrees();
        }

        public void SetRotationXDegrees(double d)
        {
            var r = PreviewPropertiesWriter;
            r.SetRotationXDegrees(d);
            Commit(DataSource.ProviderIds.PreviewProperties);
        }

        public double RotationYDegrees()
        {
            var r = PreviewPropertiesReader;
            return r.RotationYDegrees();
        }

        public void SetRotationYDegrees(double d)
        {
            var r = PreviewPropertiesWriter;
            r.SetRotationYDegrees(d);
            Commit(DataSource.ProviderIds.PreviewProperties);
        }

        public Backgrounds GetBackground()
        {
            var r = PreviewPropertiesReader;
            return r.Background();
        }

        /// <summary>
        /// Forwards to the reader's IsEnvCtrlEnabled and writes nothing, so no Commit is involved.
        /// </summary>
        public bool IsEncCtrlEnabled()
        {
            var r = PreviewPropertiesReader;
            return r.IsEnvCtrlEnabled();
        }

        public void SetBackground(Backgrounds b)
        {
            var r = PreviewPropertiesWriter;
            r.SetBackground(b);
            Commit(DataSource.ProviderIds.PreviewProperties);
        }

        public Lightings GetLighting()
        {
            var r = PreviewPropertiesReader;
            return r.Lighting();
        }

        public void SetLighting(Lightings l)
        {
            var r = PreviewPropertiesWriter;
            r.SetLighting(l);
            Commit(DataSource.ProviderIds.PreviewProperties);
        }

        /// <summary>
        /// Returns the reader's own boolean result directly; nothing is changed through a writer
        /// here, so Commit is not called.
        /// </summary>
        public bool SaveAsDefaults()
        {
            var r = PreviewPropertiesReader;
            return r.SaveAsDefaults();
        }

        public bool LoadFromDefaults()
        {
            var r = PreviewPropertiesReader;
            return r.LoadFromDefaults();
        }

        public RenderContentCollection GetEnvironments()
        {
            // A new empty collection is made on each call and handed to the reader's
            // GetEnvironments, so each caller receives its own collection instance.
            RenderContentCollection collection = new RenderContentCollection();
            var r = PreviewPropertiesReader;
            r.GetEnvironments(collection);
            return collection;
        }

        /// <summary>
        /// The chosen environment is passed by its instance Guid rather than as a content object.
        /// </summary>
        public void SetEnvironmentInstanceId(Guid uuid)
        {
            var r = PreviewPropertiesWriter;
            r.SetEnvironmentInstanceId(uuid);
            Commit(DataSource.ProviderIds.PreviewProperties);
        }

        public RenderContentCollection GetContentCtrlContents()
        {
            var r = ContentCtrlInfoReader;
            return r.GetContentArray();
        }

        /// <summary>
        /// Uses the ContentCtrlInfo writer, so Commit names ContentCtrlInfo rather than
        /// PreviewProperties to match the provider written.
        /// </summary>
        public void SetContentCtrlContents(RenderContentCollection collection)
        {
            var r = ContentCtrlInfoWriter;
            r.SetContentArray(collection);
            Commit(DataSource.ProviderIds.ContentCtrlInfo);
        }

        /// <summary>
        /// Returns whether or not Save As Default button should be enabled.
        /// </summary>
        public bool IsSaveAsDefaultsEnabled()
        {
            var r = PreviewPropertiesReader;
            return r.IsSaveAsDefaultsEnabled();
        }

        /// <summary>
        /// Returns whether or not a Background radio button should be enabled.
        /// </summary>
        public bool IsBackgroundEnabled(Backgrounds b)
        {
            var r = PreviewPropertiesReader;
            return r.IsBackgroundEnabled(b);
        }

        /// <summary>
        /// Returns whether or not a Geometry radio button should be enabled.
        /// </summary>
        public bool IsGeometryEnabled(Geometries g)
        {
            var r = PreviewPropertiesReader;
            return r.IsGeometryEnabled(g);
        }

        /// <summary>
        /// Returns whether or not a Lighting radio button should be enabled.
        /// </summary>
        public bool IsLightingEnabled(Lightings l)
        {
            var r = PreviewPropertiesReader;
            return r.IsLightingEnabled(l);
        }

        public double GetSize()
        {
            var r = PreviewPropertiesReader;
            return r.Size();
        }

        /// <summary>
        /// Same writer-then-Commit pattern as the rotation setters; the double is passed through
        /// unchanged, with no range check here.
        /// </summary>
        public void SetSize(double d)
        {
            var r = PreviewPropertiesWriter;
            r.SetSize(d);
            Commit(DataSource.ProviderIds.PreviewProperties);
        }
    }
}
