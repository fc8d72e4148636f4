using System.Windows.Media;

namespace DraveZo
{
    /// <summary>
    /// Places an image where the contact lands.
    /// </summary>
    public class StampInkTool : CustomInkTool
    {
        public StampInkTool(ImageSource image)
        {
            ToolType = ToolType.Stamp;
            ImageSource = image;
        }

        public ImageSource ImageSource { get; set; }
    }
}
