/*
 * Supplies the Eto cells and the drawable used for rows of a render-content tree grid. Three small
 * cells each bind an ImageView to one icon and tooltip pair of the row's CustomTreeGridItem.
 * ImageCell creates one ImageDrawable per row, binds it to the item's thumbnail data, rendered
 * image and render hash, and fetches a preview whenever the cell is configured. ImageDrawable
 * paints the thumbnail frame and the display name. An alternate-button drag on the thumbnail
 * rotates the cached PreviewAppearance and renders quick previews; releasing it saves metadata and
 * asks for a full preview. Primary clicks on a selected item's name go to the tree's name-click
 * handler.
 */
using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.UI;
using Rhino;
using RDK.Controls.ThumbnailUI;
using RDK.Controls.Definitions;
using Rhino.Render.DataSources;
using System.Runtime.CompilerServices;
using Rhino.Runtime;
using RDK.Utilities;
using System.Linq;
using static Rhino.Render.Utilities;

namespace RDK.Controls.Thumbnaillist
{
    using RenderContent = Rhino.Render.RenderContent;
    /// <summary>
    /// Shows the item's third tiny icon and tooltip; the one-way bindings push item changes to the
    /// view but never write back.
    /// </summary>
    class TinyIconCell3 : CustomCell
    {
        protected override Control OnCreateCell(CellEventArgs args)
        {
            var img = new ImageView();

            img.BindDataContext(c => c.Image, (CustomTreeGridItem m) => m.TinyIcon3, DualBindingMode.OneWay);
            img.BindDataContext(c => c.ToolTip, (CustomTreeGridItem m) => m.ToolTip3, DualBindingMode.OneWay);

            return img;
        }

        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            base.OnConfigureCell(args, control);

            var img = control as ImageView;

            // Forces a repaint each time the cell is configured for a row.
            img.Invalidate();
        }
    }

    /// <summary>
    /// Same as TinyIconCell3 but bound to the first icon and tooltip pair.
    /// </summary>
    class TinyIconCell1 : CustomCell
    {
        protected override Control OnCreateCell(CellEventArgs args)
        {
            var img = new ImageView();

            img.BindDataContext(c => c.Image, (CustomTreeGridItem m) => m.TinyIcon1, DualBindingMode.OneWay);
            img.BindDataContext(c => c.ToolTip, (CustomTreeGridItem m) => m.ToolTip1, DualBindingMode.OneWay);

            return img;
        }

        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            base.OnConfigureCell(args, control);

            var img = control as ImageView;

            img.Invalidate();
        }
    }

    /// <summary>
    /// Same as TinyIconCell3 but bound to the second icon and tooltip pair.
    /// </summary>
    class TinyIconCell2 : CustomCell
    {
        protected override Control OnCreateCell(CellEventArgs args)
        {
            var img = new ImageView();

            img.BindDataContext(c => c.Image, (CustomTreeGridItem m) => m.TinyIcon2, DualBindingMode.OneWay);
            img.BindDataContext(c => c.ToolTip, (CustomTreeGridItem m) => m.ToolTip2, DualBindingMode.OneWay);

            return img;
        }

        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            base.OnConfigureCell(args, control);

            var img = control as ImageView;

            img.Invalidate();
        }
    }

    /// <summary>
    /// Thumbnail-and-name cell; the tree passed in is shared by every drawable it creates and is
    /// used for row height, kind and view model calls.
    /// </summary>
    class ImageCell : CustomCell
    {
        private TreeView m_tree;

        public ImageCell(TreeView tree)
        {
            m_tree = tree;
        }

        protected override Control OnCreateCell(CellEventArgs args)
        {
            var drawable = new ImageDrawable(m_tree);

            drawable.BindDataContext(c => c.ThumbData, (CustomTreeGridItem m) => m.ThumbData, DualBindingMode.OneWay);
            drawable.BindDataContext(c => c.RenderedImage, (CustomTreeGridItem m) => m.RenderedImage, DualBindingMode.OneWay);
            drawable.BindDataContext(c => c.RenderHash, (CustomTreeGridItem m) => m.RenderHash, DualBindingMode.OneWay);

            return drawable;
        }

        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            base.OnConfigureCell(args, control);

            var con = control as ImageDrawable;
            // Only rows that carry content get markers and a preview; rows without content are
            // just configured by the base class.
            if (null != con && null != con.ThumbData && null != con.ThumbData.Content)
            {
                if (con.DataContext is CustomTreeGridItem cti)
                {
                    m_tree.GetTinyMarkersForTreeItem(cti);
                }
                GenerateQuickContentPreview(con);
            }
        }

        /// <summary>
        /// Makes sure the row's thumbnail data has a cached appearance and a ContentHash, and
        /// decides whether the content changed since it was last shown. If it changed, or nothing
        /// has been rendered yet, it asks the view model for a rendered preview. It then either
        /// shows that image, shows the cached rendered image, or falls back to a quick preview.
        /// </summary>
        private void GenerateQuickContentPreview(ImageDrawable con)
        {
            if (con == null || !con.Visible)
            {
                return;
            }

            // Get content and associated preview appearance and preview job signature from current treeview item
            RenderContent content = con.ThumbData?.Content;

            if (content == null || m_tree?.ViewModel == null)
            {
                return;
            }
            else
            {
                PreviewAppearance appearance = con.ThumbData.PreviewAppearance;
                if (appearance == null)
                {
                    // Caching the appearance on ThumbData lets the rotation drag in
                    // ImageDrawable.OnMouseMove find it; while it is null that drag renders
                    // nothing.
                    appearance = new PreviewAppearance(content.CppPointer);
                    con.ThumbData.PreviewAppearance = appearance;
                }

                MetaData md = m_tree.ViewModel.MetaDataForContent(content);
                // The appearance is refreshed from the view model's metadata for this content on
                // every call.
                appearance.FromMetaData(md);

                // Stays Unset when no render is requested below, which lands in the Unset case and
                // starts preview generation. For example, an unchanged row with a RenderedImage
                // starts a job and then shows that cached image.
                Rhino.Render.Utilities.PreviewRenderResult result = Rhino.Render.Utilities.PreviewRenderResult.Unset;
                
                bool is_modified = false;

                var hash = con.ThumbData.Hash;
                // First visit: the hash is seeded from the content's current render hash, and the
                // row counts as modified.
                if (hash == null)
                {
                    hash = new ContentHash();
                    content = con.ThumbData.Content;
                    hash.Hash = content.RenderHash;
                    hash.Id = con.ThumbData.Id;
                    is_modified = true;

                    con.ThumbData.Hash = hash;
                }
                // Content changed since the hash was stored, so the preview is out of date.
                if (hash.Hash != content.RenderHash)
                {
                    hash.Hash = content.RenderHash;
                    is_modified = true;
                }
                // The drawable last showed another hash. By now hash.Hash equals
                // content.RenderHash, so both are synced to it.
                if (hash.Hash != con.RenderHash)
                {
                    con.RenderHash = content.RenderHash;
                    is_modified = true;
                }

                // A fresh signature is used when none is stored. It is written back to the hash
                // only in the fallback branch further down.
                var pjs = hash.PJS;
                if (pjs == null)
                {
                    pjs = new PreviewJobSignature();
                }

                System.Drawing.Bitmap bitmap = null;

                // This size matches the image rectangle in ImageDrawable.Draw: environments are
                // twice as wide, so a 20-pixel row asks for 40 by 20.
                float h = (float)m_tree.TreeGrid.RowHeight;
                if (m_tree.Kind == RenderContentKind.Environment)
                {
                    h = (float)m_tree.TreeGrid.RowHeight * 2;
                }
                
                if (is_modified || con.RenderedImage == null)
                {
                    bitmap = m_tree.ViewModel.GenerateRendercontentPreview(content, (int)h, m_tree.TreeGrid.RowHeight, true, pjs, appearance, ref result);
                }

                switch (result)
                {
                    case Rhino.Render.Utilities.PreviewRenderResult.Success:
                        {
                            // Invoke runs the assignment on the UI thread. Both properties get a
                            // converted copy of the same bitmap, and the method returns without
                            // the fallback.
                            Eto.Forms.Application.Instance.Invoke(() =>
                            {
                                if (con != null)
                                {
                                    con.RenderedImage = bitmap.ToEto();
                                    con.Image = bitmap.ToEto();

                                    con.Invalidate();
                                }
                            });
                        }
                        return;
                    case Rhino.Render.Utilities.PreviewRenderResult.InProgress:
                    case Rhino.Render.Utilities.PreviewRenderResult.Unset:
                        {
                            // initiate preview generation
                            m_tree.ViewModel.CreatePreviewImage(con.ThumbData, true, true);
                        }
                        break;
                    default: break;
                }

                // A cached rendered image wins over generating a quick preview.
                if (con.RenderedImage != null && con != null)
                {
                    con.Image = con.RenderedImage;
                    con.Invalidate();
                    
                    return;
                }
                else
                {
                    Bitmap preview = null;
                    Rhino.Commands.Result eres = Rhino.Commands.Result.Nothing;

                    // Only texture content shown in a texture tree skips the quick preview. In
                    // that case eres stays Nothing and the current image is left alone.
                    if (!(content is RenderTexture) ||
                          (m_tree.Kind != RenderContentKind.Texture))
                    {
                        preview = m_tree.ViewModel.GenerateQuickContentPreview(content, true,
                            appearance, SceneServerDataUsage.None, 1, ref eres, (int)h, m_tree.TreeGrid.RowHeight, false).ToEto();
                    }

                    if (eres == Rhino.Commands.Result.Success && con != null)
                    {
                        con.Image = preview;
                        con?.Invalidate();
                    }

                    // Records the signature and resets quality so later calls see this hash as
                    // already shown by the drawable.
                    if (hash != null)
                    {
                        hash.PJS = pjs;
                        hash.Quality = PreviewQuality.Default_uninitialized;
                        
                        if (con != null)
                        {
                            con.RenderHash = hash.Hash;
                        }
                    }
                }

                
            }
        }
    }

    /// <summary>
    /// Per-row drawable. ThumbData and RenderedImage raise PropertyChanged for the bindings, and
    /// RenderedImage also repaints; RenderHash and Image are plain storage.
    /// </summary>
    class ImageDrawable : Drawable
    {
        private InternalThumbData m_thumb_data;
        internal InternalThumbData ThumbData
        {
            get => m_thumb_data;
            set
            {
                m_thumb_data = value;
                OnPropertyChanged(nameof(ThumbData));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        uint m_render_hash;
        public uint RenderHash
        {
            get => m_render_hash;
            set
            {
                m_render_hash = value;
            }
        }

        Image m_rendered_image;
        public Image RenderedImage
        {
            get => m_rendered_image;
            set
            {
                m_rendered_image = value;
                OnPropertyChanged(nameof(RenderedImage));
                Invalidate();
            }
        }

        Image m_image;
        public Image Image
        {
            get => m_image;
            set
            {
                m_image = value;
            }
        }

        /// <summary>
        /// Rectangles computed in Draw and reused for mouse hit tests; they stay empty until the
        /// first paint, so earlier clicks never hit them.
        /// </summary>
        RectangleF m_image_rect = RectangleF.Empty;
        RectangleF m_name_rect = RectangleF.Empty;

        TreeView m_tree;
        /// <summary>
        /// m_ptMouse is the last drag point used for rotation deltas; m_startLocation is the press
        /// point used for the drag threshold.
        /// </summary>
        PointF m_ptMouse = PointF.Empty;
        PointF m_startLocation = PointF.Empty;

        /// <summary>
        /// Set on an alternate press over the image and cleared after the first drag step, so the
        /// preview request is reset once per drag.
        /// </summary>
        bool m_reset_preview_request;
        bool m_mouse_down_on_name;

        bool m_alternate_on_mouse_down_image;
        bool m_dragging_with_alternate;

        public ImageDrawable(TreeView tree)
        {
            m_tree = tree;
        }

        private void Draw(Graphics g, RectangleF rect)
        {
            if (m_tree == null)
            {
                return;
            }

            if (m_tree.TreeGrid == null)
            {
                return;
            }

            if (ThumbData == null)
            {
                return;
            }

            if (ThumbData.Content == null)
            {
                return;
            }

            // When the drawable's hash differs from the stored one, it adopts the stored hash and
            // is_modified becomes false. A pending RenderedImage is then moved into m_image and
            // cleared.
            bool is_modified = true;
            if (ThumbData.Hash != null)
            {
                if (m_render_hash != ThumbData.Hash.Hash)
                {
                    is_modified = false;
                    m_render_hash = ThumbData.Hash.Hash;
                }
            }

            if (RenderedImage != null)
            {
                m_image = RenderedImage;

                if (!is_modified)
                {
                    // Clearing goes through the setter, so it raises PropertyChanged and queues
                    // another repaint.
                    RenderedImage = null;
                }
            }

            var font = SystemFonts.Default();
            // Name decoration is appended after a space.
            var name = ThumbData.Content.DisplayName + " " + ThumbData.NameDecoration;
            var nameSize = g.MeasureString(font, name);

            float h = nameSize.Height;
            // Vertically centres the text line in the control.
            float v = (Height - h) / 2F;

            float height = (float)m_tree.TreeGrid.RowHeight;
            if (m_tree.Kind == RenderContentKind.Environment)
            {
                height = (float)m_tree.TreeGrid.RowHeight * 2;
            }
            // Inset 2 pixels on each side: a 24-pixel row gives a 20 by 20 image, or 44 by 20 for
            // environments.
            m_image_rect = new RectangleF(2, 2, height - 4, m_tree.TreeGrid.RowHeight - 4);

            RectangleF imageRectOut = m_image_rect;
            // Shrinks the outline by one pixel so its right and bottom edges stay inside the image
            // area.
            imageRectOut.Width--;
            imageRectOut.Height--;
            
            g.DrawRectangle(Colors.LightGrey, imageRectOut);

            if (m_image != null)
            {
                g.DrawImage(m_image, m_image_rect);
            }

            var col = HostUtils.RunningOnWindows ? RdkUtilities.TextColor() : SystemColors.ControlText;
            var fgBrush = new SolidBrush(col);
            // Text starts just right of the image. Its width goes zero or negative in a narrow
            // control, and the check below then skips drawing.
            m_name_rect = new RectangleF(height + 2, v, Width - height, h + 2);
            if (m_name_rect.Width > 0 && m_name_rect.Height > 0)
            {
                g.DrawText(font, fgBrush, m_name_rect, name, FormattedTextWrapMode.Word, FormattedTextAlignment.Left, FormattedTextTrimming.WordEllipsis);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Draw(e.Graphics, e.ClipRectangle);
        }

        private void OnPropertyChanged([CallerMemberName] string memberName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));

        /// <summary>
        /// Wraps an angle into the range 0 to 2π by whole turns. For example, -0.5 becomes about
        /// 5.78, and the loops handle values several turns out.
        /// </summary>
        private double ClampAngle(double dAngle)
        {
            const double def = (Math.PI * 2);
            while (dAngle < 0)
                dAngle += def;
            while (dAngle > def)
                dAngle -= def;
            return dAngle;
        }

        /// <summary>
        /// Resets drag and name flags on every press. An alternate press over the image arms a
        /// rotation drag. A primary press on the name of a selected item arms a name click; on an
        /// unselected item it is forwarded as an ordinary item click.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            m_alternate_on_mouse_down_image = false;
            m_dragging_with_alternate = false;
            m_mouse_down_on_name = false;

            if (e.Buttons == MouseButtons.Alternate)
            {
                m_startLocation = e.Location;

                if (m_image_rect.Contains(e.Location))
                {
                    e.Handled = true;
                    m_ptMouse = e.Location;

                    m_reset_preview_request = true;
                    m_alternate_on_mouse_down_image = true;
                }
            }

            if (e.Buttons == MouseButtons.Primary)
            {
                if (m_name_rect.Contains(e.Location))
                {
                    if (m_tree != null)
                    {
                        if (m_tree.TreeGrid != null)
                        {
                            if (ThumbData != null)
                            {
                                if (ThumbData.Content != null)
                                {
                                    var selected = false;
                                    // Selection is matched by content Id, not by item identity.
                                    foreach (CustomTreeGridItem item in m_tree.TreeGrid.SelectedItems)
                                    {
                                        if (ThumbData.Content.Id == item.Content.Id)
                                        {
                                            selected = true;

                                            break;
                                        }
                                    }

                                    if (selected)
                                    {
                                        m_mouse_down_on_name = true;

                                        // On macOS the name click fires at press time; on Windows
                                        // it waits for the release in OnMouseUp.
                                        if (HostUtils.RunningOnOSX)
                                        {
                                            var pt = new PointF(m_name_rect.Left, m_name_rect.Top);
                                            pt = PointToScreen(pt);
                                            var pt_ = PointToScreen(e.Location);
                                            m_tree.OnNameRectClick(this, pt_, pt, (int)m_name_rect.Width, e);
                                        }
                                    }
                                    else
                                    {
                                        m_tree.OnItemClickFromCell(this, e, PointToScreen(e.Location));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.Buttons == MouseButtons.Alternate)
            {
                // Nothing happens until the pointer moves at least the platform drag offset from
                // the press point.
                bool beyond_drag_offset = m_startLocation.Distance(e.Location) >= Drag.DragOffset;
                {
                    if (beyond_drag_offset)
                    {
                        if (m_thumb_data == null)
                        {
                            return;
                        }

                        if (m_tree == null)
                        {
                            return;
                        }

                        if (m_tree.TreeGrid == null)
                        {
                            return;
                        }

                        if (m_tree.ViewModel == null)
                        {
                            return;
                        }

                        var content = m_thumb_data.Content;
                        if (content == null)
                        {
                            return;
                        }

                        PreviewAppearance appearance = m_thumb_data.PreviewAppearance;
                        // Textures are never rotated; dragging one just drops the pending reset.
                        if (ThumbData != null && RdkUtilities.GetKindFromContent(ThumbData.Content) == RenderContentKind.Texture)
                        {
                            m_reset_preview_request = false;
                            return;
                        }

                        if (m_reset_preview_request)
                        {
                            m_reset_preview_request = false;
                            m_tree.ViewModel.ResetPreviewRequest(m_thumb_data);
                        }

                        {
                            if (!m_alternate_on_mouse_down_image)
                            {
                                return;
                            }

                            m_dragging_with_alternate = true;

                            float h = (float)m_tree.TreeGrid.RowHeight;
                            if (m_tree.Kind == RenderContentKind.Environment)
                            {
                                h = (float)m_tree.TreeGrid.RowHeight * 2f;
                            }

                            Rhino.Commands.Result eRes = Rhino.Commands.Result.Nothing;
                            Eto.Drawing.Bitmap newBitmap = null;

                            if (appearance != null)
                            {
                                // Each pixel of movement turns the preview by 0.02 radians; moving
                                // 10 pixels right adds 0.2 to the X rotation.
                                double x = appearance.RotationX() + ((e.Location.X - m_ptMouse.X) * 0.02);
                                appearance.SetRotationX(ClampAngle(x));

                                double y = appearance.RotationY() + ((e.Location.Y - m_ptMouse.Y) * 0.02);
                                appearance.SetRotationY(ClampAngle(y));

                                newBitmap = m_tree.ViewModel.GenerateQuickContentPreview(content, true, appearance, SceneServerDataUsage.None, 1, ref eRes, (int)h, m_tree.TreeGrid.RowHeight, false).ToEto();
                            }

                            // The displayed image is replaced only on success. RenderedImage is
                            // cleared so Draw doesn't bring back the older render.
                            if (eRes == Rhino.Commands.Result.Success)
                            {
                                RenderedImage = null;
                                Image = newBitmap;
                                Invalidate();
                            }

                            // Updating the last point makes the next rotation step relative to
                            // this move rather than to the press.
                            m_ptMouse = e.Location;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After a rotation drag, saves metadata and asks for a full preview with the new
        /// appearance; any other release is forwarded as an item click. Both drag flags are cleared
        /// either way.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (m_dragging_with_alternate)
            {
                if (RdkUtilities.GetKindFromContent(ThumbData.Content) == RenderContentKind.Texture)
                {
                    m_reset_preview_request = false;
                    return;
                }

                {
                    m_tree.ViewModel.SaveMetaData();
                    m_tree.ViewModel.CreatePreviewImage(ThumbData, true, true);
                }
            }
            else
            {
                m_tree.OnItemClickFromCell(this, e, PointToScreen(e.Location));
            }

            m_alternate_on_mouse_down_image = false;
            m_dragging_with_alternate = false;

            // On Windows a name click needs the press and the release both on the name of a
            // selected item.
            if (HostUtils.RunningOnWindows)
            {
                if (e.Buttons == MouseButtons.Primary)
                {
                    if (m_name_rect.Contains(e.Location))
                    {
                        if (m_tree != null)
                        {
                            if (m_tree.TreeGrid != null)
                            {
                                if (ThumbData != null)
                                {
                                    if (ThumbData.Content != null)
                                    {
                                        if (m_mouse_down_on_name)
                                        {
                                            var pt = new PointF(m_name_rect.Left, m_name_rect.Top);
                                            pt = PointToScreen(pt);
                                            var pt_ = PointToScreen(e.Location);
                                            m_tree.OnNameRectClick(this, pt_, pt, (int)m_name_rect.Width, e);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
