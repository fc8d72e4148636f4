/*
 * A toggle button that shows one pen type's image and swaps to a hot image while the pointer is
 * over it or it is touched. UpdateComponentSize must run before the swapping has any effect,
 * because it creates the image and loads both sources for the chosen toolbar size; until then
 * SetHotState does nothing.
 */
using InkToolbars.Model.ToolsetConfig;
using DraveZo;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
  public class NotebookPenTypeButton : BoardAwareControls.BoardToggleButton, ISizingComponent
  {
    private NotebookPenToolConfig _penToolConfig;
    private Image _contentImage;
    private ImageSource _normalStateImgSource;
    private ImageSource _hotStateImgSource;

    public NotebookPenTypeButton(NotebookPenToolConfig config)
      : base()
    {
      this.EnableHorizontalScroll = true;
      _penToolConfig = config;
    }

    public NotebookPenToolConfig PenToolConfig { get { return _penToolConfig; } }

    #region ISizingComponent Members

    public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
    {
      this.FlowDirection = dispUtils.FlowDirection;
      double penTypeBtnDim = (double)dispUtils.GetResource(size, "penTypeSize");
      // For a config resource key K, the two images come from penTypeImage_K and penTypeImageHot_K
      // at the given size.
      _normalStateImgSource = (ImageSource)dispUtils.GetResource(size, "penTypeImage_" +
        _penToolConfig.ResourceKey);
      _hotStateImgSource = (ImageSource)dispUtils.GetResource(size, "penTypeImageHot_" +
        _penToolConfig.ResourceKey);

      // Each resize puts a fresh image in as the content. It starts with the normal source until
      // the next enter, leave or touch change.
      _contentImage = new Image();
      _contentImage.Width = penTypeBtnDim;
      _contentImage.Height = penTypeBtnDim;
      _contentImage.Source = _normalStateImgSource;
      this.Content = _contentImage;

      this.Style = (Style)dispUtils.GetResource(size, "NBToolbarPenTypeButtonStyle");
    }

    #endregion
    #region Hot state handling
    protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      SetHotState(true);
    }

    protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      SetHotState(false);
    }

    protected override void OnIsTouchedChanged(DependencyPropertyChangedEventArgs args)
    {
      base.OnIsTouchedChanged(args);
      // Touching down shows the hot image, and lifting the touch shows the normal one again.
      SetHotState((bool)args.NewValue);
    }

    private void SetHotState(bool bIsHot)
    {
      if (_contentImage != null)
      {
        _contentImage.Source = bIsHot ? _hotStateImgSource : _normalStateImgSource;
      }
    }
    #endregion

    // Matches the given tool against this button's pen configuration
    public bool Matches(InkTool tool)
    {
      // A null tool never matches and is never passed to the config.
      return tool != null && _penToolConfig.Matches(tool);
    }
  }
}
