using System;
using Eto.Drawing;

namespace Eto.Forms
{
	/// <summary>
	/// Dialog that auto-sizes to its content, unless customized via the ClientSize or Size properties.
	/// </summary>
	/// <remarks>
	/// This makes a dialog that will automatically size to its content. It will stretch the dialog initially
	/// if possible, but will not respect the resizable aspects of the dialog.
	/// 
	/// Once the size is set using the ClientSize/Size properties, or the user explicitly resizes the dialog,
	/// the content will stretch to fill the available area.
	/// 
	/// This is not intended for dialogs intended to be resized by the user. For example,
	/// it works well for a Settings dialog, but does not work well for an EditorWindow
	/// where the user may want to resize the dialog.
	/// </remarks>
	/// <typeparam name="T">Type of the return value of this dialog</typeparam>
	public class AutoSizingDialog<T> : Dialog<T>
	{
		Panel contentPanel;
		Scrollable scrollable;
		/// <summary>
		/// Set right before the dialog resizes itself, so OnSizeChanged can tell that resize apart
		/// from one made by the user.
		/// </summary>
		bool isResizing;
		/// <summary>
		/// Once true, automatic sizing stops for good and the content stretches to fill the dialog.
		/// </summary>
		bool hasCustomSize;
		bool hasShown;
		/// <summary>
		/// Nullable so the first content size always differs from it and triggers the initial fit.
		/// </summary>
		Size? lastContentSize;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Eto.Forms.Dialog`1"/> class.
		/// </summary>
		public AutoSizingDialog()
		{
			contentPanel = new Panel();
			contentPanel.SizeChanged += contentPanel_SizeChanged;

			scrollable = new Scrollable
			{
				Border = BorderType.None,
				ExpandContentWidth = false, ExpandContentHeight = false,
				Content = contentPanel
			};

			// The content is wrapped in a Scrollable that does not expand, so the panel keeps its
			// natural size and can drive the dialog size.
			base.Content = scrollable;
		}

		/// <summary>
		/// Gets or sets the client size.
		/// </summary>
		/// <remarks>
		/// This also sets whether the dialog whether it should auto-size to fit content.
		/// </remarks>
		/// <value>The client size.</value>
		public Size ClientSize
        {
	        get { return contentPanel.Size; }
	        // Setting this resizes the content panel, and the size-changed handler then fits the
	        // dialog to it.
	        set { contentPanel.Size = value; }
        }
		
		/// <summary>
		/// Gets or sets the content contained within the dialog
		/// </summary>
		public new Control Content
        {
        	get { return contentPanel.Content; }
        	set { contentPanel.Content = value; }
        }
		
		/// <summary>
		/// Handles the Shown event and records that the dialog has been shown
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnShown(EventArgs e)
        {
	        base.OnShown(e);
	        hasShown = true;
        }
		
		/// <summary>
		/// Handles the SizeChanged event and lets the content stretch once the user resizes the dialog
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnSizeChanged(EventArgs e)
        {
	        base.OnSizeChanged(e);
	        
	        // Only resizes that happen after the dialog is shown, that the dialog did not start
	        // itself, and that occur on a resizable dialog count as custom sizing.
	        if (hasShown && !isResizing && Resizable)
	        {
	        	hasCustomSize = true;
	        	scrollable.ExpandContentWidth = true;
	        	scrollable.ExpandContentHeight = true;
	        }
	        // Cleared on every size change, so only the change that immediately follows the
	        // dialog's own resize is skipped.
	        isResizing = false;
        }

		void contentPanel_SizeChanged(object sender, EventArgs e)
		{
			// Ignores size changes that happen before the dialog is loaded or after the user has
			// taken over the size.
			if (!Loaded || hasCustomSize)
				return;

			var contentSize = scrollable.Content.Size;
	        if (contentSize != lastContentSize)
	        {
	        	isResizing = true;
		        base.ClientSize = contentSize;
		        lastContentSize = contentSize;
	        }
		}
	}

}
