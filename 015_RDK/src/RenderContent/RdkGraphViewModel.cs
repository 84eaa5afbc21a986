/*
 * Holds the texture graph settings and a texture evaluator for the content being edited, and
 * writes edited settings back into that content. DisplayData restarts a half-second UI timer, so a
 * burst of calls produces one refresh. That refresh reads the first content in the collection and,
 * if it is a RenderTexture, fills TextureGraphInfo and replaces TextureEvaluator, raising a
 * property change for each. UpdateDataSource goes the other way: it copies TextureGraphInfo onto
 * every content in the collection through the lookup writer and commits.
 */
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI.Controls;
using RDK.Controls;
using System;

namespace RDK.RenderContent
{
    /// <summary>
    /// All Graph UI
    /// </summary>
    [System.Runtime.InteropServices.Guid("4A51E834-B434-4D7A-948B-B1C0A09DF60F")]
    class RdkGraphViewModel : RdkSectionViewModel
    {
        /// <summary>
        /// Backing field for Type; its setter raises a change only when the value really differs.
        /// </summary>
        string m_type;
        Rhino.Render.TextureGraphInfo m_texture_graph_info;
        public Rhino.Render.TextureGraphInfo TextureGraphInfo
        {
            get
            {
                // The two setters below raise a change on every assignment, even when the same
                // object is stored again; the section relies on this to redraw after editing the
                // object in place.
                return (m_texture_graph_info);
            }
            set
            {
                m_texture_graph_info = value;
                OnPropertyChanged("TextureGraphInfo");
            }
        }
        Rhino.Render.TextureEvaluator m_texture_evaluator;
        public Rhino.Render.TextureEvaluator TextureEvaluator
        {
            get
            {
                return (m_texture_evaluator);
            }
            set
            {
                m_texture_evaluator = value;
                OnPropertyChanged("TextureEvaluator");
            }
        }
        public string Type
        {
            get
            {
                return m_type;
            }
            set
            {
                if (value != m_type)
                {
                    m_type = value;
                    OnPropertyChanged("Type");
                }
            }
        }
        /// <summary>
        /// Debounce timer for DisplayData; it is set to null once disposed.
        /// </summary>
        protected Eto.Forms.UITimer m_timer;
        /// <summary>
        /// Makes Dispose run its cleanup only once, whether the finalizer or an explicit call
        /// reaches it first.
        /// </summary>
        private bool disposed = false;

        public RdkGraphViewModel()
        {
            m_type_id = System.Guid.Empty;
            m_timer = new Eto.Forms.UITimer();
            // Eto measures the interval in seconds, so a refresh happens half a second after the
            // last DisplayData call.
            m_timer.Interval = 0.5;
            m_timer.Elapsed += OnTimer;
        }
        ~RdkGraphViewModel()
        {
            Dispose(false);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // The flag is set before cleanup, so a second call, such as the finalizer after an
                // explicit dispose, does nothing.
                disposed = true;
                DisposeTimers();
            }
        }
        private void DisposeTimers()
        {
            if (m_timer != null)
            {
                // The handler is detached before the timer is stopped and disposed, so the timer
                // can no longer reach this object.
                m_timer.Elapsed -= OnTimer;
                m_timer.Stop();
                m_timer.Dispose();
                m_timer = null;
            }
        }
        public override void DisplayData()
        {
            // Stopping and then starting restarts the countdown. Calls at 0 s and 0.3 s produce a
            // single refresh at 0.8 s.
            m_timer.Stop();
            m_timer.Start();
        }
        void OnTimer(object sender, EventArgs e)
        {
            // The timer is stopped first so the refresh runs once per DisplayData burst instead of
            // every half second.
            m_timer.Stop();
            InternalDisplayData();
        }
        void InternalDisplayData()
        {

            // Control events are unhooked while the properties are refilled. Each early return
            // hooks them again, and the finally block hooks them again on every exit.
            UnRegisterControlEvents();

            try
            {

                if (GetIMPL() != null)
                {
                    RenderContentCollection rcc = RenderContentCollectionReader;
                    if (rcc == null)
                    {
                        RegisterControlEvents();
                        return;
                    }

                    ContentCollectionIterator cci = rcc.Iterator();
                    if (cci == null)
                    {
                        RegisterControlEvents();
                        return;
                    }

                    // Only the first content is read for display, while UpdateDataSource writes to
                    // every content in the collection.
                    Rhino.Render.RenderContent rc = cci.First();
                    cci?.Dispose();
                    if (rc == null)
                    {
                        RegisterControlEvents();
                        return;
                    }

                    RenderTexture rt = rc as RenderTexture;
                    if (rt == null)
                    {
                        RegisterControlEvents();
                        return;
                    }

                    // GraphInfo fills the new object through the ref parameter. Assigning it
                    // raises a TextureGraphInfo change for listeners.
                    Rhino.Render.TextureGraphInfo tgi = new Rhino.Render.TextureGraphInfo();
                    rt.GraphInfo(ref tgi);
                    TextureGraphInfo = tgi;
                    // The previous evaluator is disposed before a new one is made. Listeners see a
                    // change to null and then a change to the new evaluator.
                    if (TextureEvaluator != null)
                    {
                        TextureEvaluator.Dispose();
                        TextureEvaluator = null;
                    }

                    TextureEvaluator = rt.CreateEvaluator(RenderTexture.TextureEvaluatorFlags.DisableLocalMapping);

                }
            }
            catch
            {

            }
            finally
            {
                RegisterControlEvents();
            }

        }



        /// <summary>
        /// Acts only when memberName is "TextureGraphInfo". Each content's Id is looked up through
        /// the writer, so the change lands on the writable instance, and the single Commit
        /// afterwards covers the whole loop.
        /// </summary>
        protected override void UpdateDataSource(string memberName)
        {
            RenderContentCollection rcc = RenderContentCollectionReader;
            ContentCollectionIterator cci = rcc.Iterator();

            if (memberName.ToString().CompareTo("TextureGraphInfo") == 0)
            {
                Rhino.Render.RenderContent rc = cci.First();
                if (TextureGraphInfo != null)
                {
                    Rhino.Render.RdkContentLookup cl = RenderContentLookupWriter;
                    while (rc != null)
                    {
                        Rhino.Render.RenderContent rc1 = cl.LookUpContent(rc.Id);
                        RenderTexture rt = rc1 as RenderTexture;
                        rt.SetGraphInfo(TextureGraphInfo);
                        rc = cci.Next();
                    }
                    Commit(DataSource.ProviderIds.ContentLookup);

                }
                cci?.Dispose();
            }
        }

        /// <summary>
        /// Releases the evaluator and clears it; the setter raises a TextureEvaluator change with
        /// null.
        /// </summary>
        public override void CleanResources()
        {
            if (TextureEvaluator != null)
            {
                TextureEvaluator.Dispose();
                TextureEvaluator = null;
            }
        }
    }
}
