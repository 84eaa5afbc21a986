/*
 * Shows a rendered preview of the texture whose id was last passed to SetContent, sized to the
 * control. Both SetContent and a size change call GetImageAsync. It cancels the token source
 * shared on DecalsSection, waits out the previous task, then runs GetImage on a background task.
 * GetImage looks the content up by id, renders it, and hands the image back through the UI thread.
 */
using Rhino.UI;

namespace RDK.Panels.DecalsPropertiesPage
{
    class SimplePreview : Controls.PreviewDrawableCtrl
    {
        /// <summary>
        /// Written by SetContent and read by the background GetImage.
        /// </summary>
        System.Guid m_texture_id;
        int m_width;
        int m_height;

        readonly DecalsViewModel m_view_model;
        public SimplePreview(DecalsViewModel vm)
        {
            m_view_model = vm;
            BackgroundColor = Eto.Drawing.Colors.Red;
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);

            // An unchanged size skips a costly regeneration.
            if (m_width == Width && m_height == Height)
                return;

            m_width = Width;
            m_height = Height;

            // A zero dimension leaves nothing to render; SetContent applies the same check.
            if (m_width > 0 && m_height > 0)
                GetImageAsync();
        }

        async void GetImageAsync()
        {
            // Cancel any previous generations.
            DecalsSection.m_source?.Cancel();

            // First wait for any problem tasks to die.
            var t = DecalsSection._latestTask;
            // Failures and cancellations of the earlier task are swallowed so they don't block the
            // new render.
            try { await t; }
            catch { }

            // Start a new task.
            using (var cts = new System.Threading.CancellationTokenSource())
            {
                // This is the new cts and token.
                DecalsSection.m_source = cts;
                DecalsSection.m_token = cts.Token;

                var task = new System.Threading.Tasks.Task(() => GetImage(), cts.Token);
                DecalsSection._latestTask = task;

                try { task.Start(); await task; } catch { }

                // A newer call may already have replaced the shared source, and this one is
                // disposed when the using block ends.
                if (DecalsSection.m_source == cts)
                    DecalsSection.m_source = null;
            }
        }

        Eto.Drawing.Image GetPreviewImagery(Rhino.Render.RenderContent c)
        {
            if (c is Rhino.Render.RenderTexture texture)
            {
                if (DecalsSection.m_token.IsCancellationRequested) return null;

                // The bitmap matches the last size recorded by OnSizeChanged.
                System.Drawing.Bitmap output = new System.Drawing.Bitmap(m_width, m_height);

                bool success = texture.GenerateTextureSimulation(ref output, Rhino.Render.RenderTexture.TextureEvaluatorFlags.Normal);

                // A cancellation during simulation discards the result, so a stale image never
                // overwrites a newer one.
                if (DecalsSection.m_token.IsCancellationRequested) return null;

                if (success)
                    return output.ToEto();
            }
            return null;
        }
        void GetImage()
        {
            if (DecalsSection.m_token.IsCancellationRequested) return;

            if (Parent == null) return; // Exiting?

            if (DecalsSection.m_token.IsCancellationRequested) return;

            // Get the texture.
            var content = m_view_model.LookUpRenderContent(m_texture_id);
            if (content != null)
            {
                var img = GetPreviewImagery(content);
                // Image belongs to the control, so it is assigned on the UI thread.
                Eto.Forms.Application.Instance.Invoke(() => { Image = img; });
            }
            else
                (Eto.Forms.Application.Instance).Invoke(() => { Image = null; });
        }

        public void Clear()
        {
            Image = null;
        }

        public void SetContent(Rhino.Render.RenderContent c)
        {
            // The preview stays blank until the new image arrives.
            Clear();
            m_texture_id = c.Id;
            if (m_width > 0 && m_height > 0)
            { 
                GetImageAsync();
            }
        }
    }
}
