using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Eto.Forms;
using Eto.Drawing;

using Rhino.Render;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.Display;

namespace RDK.Rendering
{
    using RenderContent = Rhino.Render.RenderContent;
    /// <summary>
    /// Draws either an image file or a render content's texture preview, rebuilding it whenever the
    /// control's size changes; a new request cancels the one still running.
    /// </summary>
    class SimplePreview : RDK.Controls.PreviewDrawableCtrl
    {
        private Guid m_texture_id;
        public RdkRenderingViewModel m_view_model;
        private string m_path = string.Empty;
        private int m_width;
        private int m_height;
        // Number of the most recent preview request; an older request that resumes later gives way.
        private static int s_request_count;
        
        public SimplePreview()
        {
            BackgroundColor = Eto.Drawing.Colors.Red;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Only update the image if the size actually changed.
            if (m_width == this.Width && m_height == this.Height)
                return;
            
            // If this control doesn't have a width and height, don't bother returning an image.
            m_width = this.Width;
            // The new size is stored even when one side is zero, so a later resize to the same
            // non-zero size is not skipped.
            m_height = this.Height;
            
            if (m_width > 0 && m_height > 0)
            {
                // A file path takes precedence over a texture id; SetImage and SetContent each
                // clear the other, so only one is ever set through them.
                if (m_path != string.Empty)
                    GetImageAsync(true);
                else if (m_texture_id != Guid.Empty)
                    GetImageAsync(false);
            }
        }
        
        /// <summary>
        /// Get image for this control to display.  This async function
        /// will start the image generation process and then continue on its way once 
        /// the process is completed (via whatever awaitable thing is being waited on--in
        /// this case, the awaited task).
        /// 
        /// Once the process is done, as long as it hasn't been cancelled, it will marshal back on to the UI
        /// thread (which is what the await is doing behind the scenes) and set the image.
        /// </summary>
        /// <param name="fromFile">Whether you want this instance to update from a file, or from a render content.</param>
        private async void GetImageAsync(bool fromFile)
        {
            // Cancel the previous task (allows them to be requested asynchronously if the user wants
            // to switch it really quickly.
            RDKRenderingPresetExteriorSection.m_source?.Cancel();
            int request = ++s_request_count;
            
            // Cancellation state and the latest task live in static fields of
            // RDKRenderingPresetExteriorSection, so requests from every preview share one queue
            // and one cancel.
            try
            {
                // In order to prevent multiple threads from trying to run at once, wait for the previous task
                // to be marked as finished, whether it actually finished, or was canceled. Once it has been
                // accepted that it was canceled or not, we can continue. An empty try-catch is here to
                // accept the cancellation request.
                await RDKRenderingPresetExteriorSection._latestTask;
            }
            catch {} // Accept a cancellation request.
            
            // A newer request arrived while this one was waiting; let the newer one run alone.
            if (request != s_request_count)
                return;
            
            // Now that the previous thread is canceled and finished (or we didn't need to cancel anything)
            // we can start a new thread. Everything past this point should ensure that control is thread-safe.
            
            // These need to be disposed.
            using (CancellationTokenSource cts = new CancellationTokenSource())
            {   
                // Set the localized cancelation source to the class one (singleton).
                RDKRenderingPresetExteriorSection.m_source = cts;
                // Set the localized token to the cancellation token source defined above.
                // This allows the canceling of this thread to signal a cancellation request.
                RDKRenderingPresetExteriorSection.m_token = cts.Token;
                
                // Create a localized task that will store the actual action we would like the task to perform.
                // Once the lambda of the task has been ran (i.e. the thing we wanted the task to do),
                // the task is finished.
                Task localTask = new Task(()=>
                {
                    // Runs on a thread-pool thread, so GetImage must only touch the control
                    // through Application.Instance.Invoke.
                    GetImage(fromFile);
                }, cts.Token);
                // Stored before Start so the next request can await this task even if it is
                // cancelled before it runs.
                RDKRenderingPresetExteriorSection._latestTask = localTask;
                
                // If the token is cancelled before Start, awaiting the task throws
                // TaskCanceledException, which is swallowed here.
                try
                {
                    // Begin the task 
                    localTask.Start();
                    
                    // Await the task; once it has run, execution returns to the UI thread.
                    await localTask;
                }
                catch {}; // Accept the cancellation if there was one.
                
                // Only clear the shared source if no newer request has replaced it; otherwise the
                // newer request could no longer be cancelled.
                if (RDKRenderingPresetExteriorSection.m_source == cts)
                    RDKRenderingPresetExteriorSection.m_source = null;
            }
        }

        /// <summary>
        /// Returns a preview image of the given render content.
        /// NOTE: This must be called off the UI thread because it may take a long time to generate the preview.
        /// Once you have acquired the image, you will need to switch back to the
        /// UI thread before you change the control (usually by calling
        /// Application.Instance.Invoke).
        /// </summary>
        /// <returns>An Eto-based image, suitable for setting as the image on a 
        /// preview control.</returns>
        private Eto.Drawing.Image GetPreviewImagery(RenderContent content)
        {
            // Only the child slot named "texture" is previewed; content without that child yields
            // no image.
            RenderContent tex = content.FindChild("texture");
            if (null == tex)
                return null;

            RenderTexture texture = tex as RenderTexture;

            if (null != texture)
            {
                // Checked before and after the simulation because generation can be slow and the
                // request may be superseded meanwhile.
                if (RDKRenderingPresetExteriorSection.m_token.IsCancellationRequested)
                    return null;
                // Generate the simulation
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(this.m_width, this.m_height);
                // The bitmap is sized to the control, so the width and height captured at the last
                // resize must both be positive.
                bool generate_success = texture.GenerateTextureSimulation(ref bmp, RenderTexture.TextureEvaluatorFlags.Normal);
                if (RDKRenderingPresetExteriorSection.m_token.IsCancellationRequested)
                    return null;
                if (generate_success)
                    return bmp.ToEto();
            }

            return null; 
        }

        /// <summary>
        /// Update method that should be ran either in a thread, or at the end of a thread so
        /// that the user perceives the image as being ready.
        /// </summary>
        /// <param name="fromFile">Indicates if this control is to update from a file rather than a render content.</param>
        private void GetImage(bool fromFile)
        {
            // Each check lets a superseded request return before doing any further work.
            if (RDKRenderingPresetExteriorSection.m_token.IsCancellationRequested)
                return;
            
            if (this.Parent == null)
                return;
            
            if (RDKRenderingPresetExteriorSection.m_token.IsCancellationRequested)
                return;

            // Only update the image if the view model isn't null.            
            if (m_view_model != null)
            {

                // Retrieve content based on image type.
                if (fromFile)
                {
                    // Generate detached image from file.
                    using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(this.m_path))
                    {
                        // Converted inside the using block because the source bitmap is disposed
                        // when the block ends.
                        Eto.Drawing.Image image = bmp.ToEto();

                        // Set image back to the main UI thread.
                        Eto.Forms.Application.Instance.Invoke(() => this.Image = image);
                    }
                }
                else
                {
                    // A null result leaves the current image in place rather than clearing it.
                    RenderContent render_content = m_view_model.LookUpRenderContent(m_texture_id);

                    if (render_content != null)
                    {
                        // May be null when generation fails or is cancelled; that clears the
                        // displayed image.
                        Eto.Drawing.Image image = GetPreviewImagery(render_content);

                        // Set image back to the main UI thread.
                        Eto.Forms.Application.Instance.Invoke(() => this.Image = image);
                    }
                }

            }
            else
                Eto.Forms.Application.Instance.Invoke(() => this.Image = null);
            
        }

        public void Clear()
        {
            this.Image = null;
        }

        public void SetImage(string path)
        {
            Clear();

            // An empty path only clears the image and keeps the previous source settings.
            if (path.Equals(string.Empty))
                return;

            m_texture_id = Guid.Empty;
            m_path = path;

            // With no size yet, the request waits for OnSizeChanged to start it.
            if (m_width > 0 && m_height > 0)
                GetImageAsync(true);
        }

        public void SetContent(RenderContent c)
        {
            Clear();

            m_path = string.Empty;
            // Throws if c is null.
            m_texture_id = c.Id;

            if (m_width > 0 && m_height > 0)
                GetImageAsync(false);
        }
    }
}
