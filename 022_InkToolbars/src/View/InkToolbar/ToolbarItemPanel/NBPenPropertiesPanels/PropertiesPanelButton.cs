/*
 * Provides a toggle button that shows an image from its resource key and swaps to the "<key>Hot"
 * image while a contact is down or the mouse is over it. UpdateComponentSize builds both images
 * and the style, but only when no display utilities are stored yet or the size has changed.
 * ChangePropertiesButtonVisibility blanks or restores the image names and the enabled state, then
 * forces that rebuild with the stored utilities and size.
 */
using InkToolbars.View.BoardAwareControls;
using DraveZo;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.NBPenPropertiesPanels
{
	public class PropertiesPanelButton : BoardToggleButton, ISizingComponent
	{
		public string ResourceKey
		{
			get
			{
				return this._resourceKey;
			}
		}

		/// <summary>
		/// Builds no images; until UpdateComponentSize runs, hover or contact sets Content to null.
		/// </summary>
		public PropertiesPanelButton(string resourceKey)
		{
			this._resourceKey = resourceKey;
			this._imageNameNormal = resourceKey;
			this._imageNameHot = resourceKey + "Hot";
		}

		/// <summary>
		/// Creates a hidden, disabled placeholder with empty image names; sizing happens after
		/// hiding so the first build already uses the blank names.
		/// </summary>
		public PropertiesPanelButton(DisplayUtils dispUtils, ToolbarSize size)
		{
			this._resourceKey = "";
			this._imageNameNormal = "";
			this._imageNameHot = "";
			this.ChangePropertiesButtonVisibility(false);
			this.UpdateComponentSize(dispUtils, size);
		}

		public PropertiesPanelButton(string resourceKey, DisplayUtils dispUtils, ToolbarSize size)
		{
			this._resourceKey = resourceKey;
			this._imageNameNormal = resourceKey;
			// A null key yields an empty hot name instead of "Hot".
			this._imageNameHot = resourceKey != null ? resourceKey + "Hot": "";
			this.UpdateComponentSize(dispUtils, size);
		}

		public void ChangePropertiesButtonVisibility(bool bIsVisible)
		{
			this._imageNameNormal = bIsVisible ? this._resourceKey : "";
			this._imageNameHot = bIsVisible ? this._resourceKey + "Hot" : "";
			this.IsEnabled = bIsVisible;
			// Before the first UpdateComponentSize only the names and enabled state change; the
			// images are built later.
			if (this._dispUtils != null)
			{
				// Clears the stored display utils so UpdateComponentSize rebuilds the images
				// with the new image names at the stored size.
				DisplayUtils dispUtils = this._dispUtils;
				this._dispUtils = null;
				this.UpdateComponentSize(dispUtils, this._size);
			} 
		}

		string _resourceKey;
		Image _normalStateImage;
		Image _hotStateImage;
		string _imageNameNormal;
		string _imageNameHot;

		DisplayUtils _dispUtils;
		ToolbarSize _size;

		#region ISizingComponent Members

		public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
		{
			// Skips the rebuild when already built at the same size, even if different display
			// utilities are passed.
			if(this._dispUtils == null || this._size != size)
			{
				this._dispUtils = dispUtils;
				this._size = size;

				this.FlowDirection = dispUtils.FlowDirection;
				double sz = (double)dispUtils.GetResource(size, "doubleToolPropertiesIconsSize");

				ImageSource imageSource = dispUtils.GetResource(size, this._imageNameNormal) as ImageSource;
				this._normalStateImage = new Image();

				this._normalStateImage.Width = sz;
				this._normalStateImage.Height = sz;

				this._normalStateImage.Source = imageSource;
				// The button starts on the normal image; the hot image is only held for the input
				// handlers below.
				this.Content = this._normalStateImage;

				imageSource = dispUtils.GetResource(size, this._imageNameHot) as ImageSource;

				this._hotStateImage = new Image();

				this._hotStateImage.Width = sz;
				this._hotStateImage.Height = sz;

				this._hotStateImage.Source = imageSource;

				this.Style = (Style)dispUtils.GetResource(size, "PropertiesTabStyle");
			}
		}

		#endregion





		public override void OnContactDown(int contactId, Point pt, Size size)
		{
			base.OnContactDown(contactId, pt, size);
			// The hot image is shown after the base handling of the press; on release the normal
			// image is restored before the base handling.
			this.Content = this._hotStateImage;
		}

		public override void OnContactUp(int contactId, Point pt, Size size)
		{
			this.Content = this._normalStateImage;
			base.OnContactUp(contactId, pt, size);
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			this.Content = this._hotStateImage;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			this.Content = this._normalStateImage;
			base.OnMouseLeave(e);
		}

	}
}
