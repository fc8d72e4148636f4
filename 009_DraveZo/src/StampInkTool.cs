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

        /// <summary>A stamp of the image file, or null when the file gives no picture.</summary>
        public static StampInkTool FromFilePath(string filePath)
        {
            ImageSource image = LoadImage(filePath);
            return image == null ? null : new StampInkTool(image) { FilePath = filePath };
        }

        /// <summary>The picture in the file as the TransformedBitmap the ink layer places, fully read so the file is not kept open; null on failure.</summary>
        internal static ImageSource LoadImage(string filePath)
        {
            try
            {
                System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.UriSource = new System.Uri(filePath, System.UriKind.Absolute);
                image.EndInit();
                image.Freeze();
                System.Windows.Media.Imaging.TransformedBitmap stamp = new System.Windows.Media.Imaging.TransformedBitmap(image, Transform.Identity);
                stamp.Freeze();
                return stamp;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public override bool SupportsProperty(Property property)
        {
            return false;
        }

        /// <summary>The stamp as a stamp element, e.g. &lt;stamp src="C:\star.png" /&gt;.</summary>
        public override string ToXML()
        {
            return string.Format("<stamp src=\"{0}\" />", System.Security.SecurityElement.Escape(FilePath ?? ""));
        }

        /// <summary>Stamps of the same image file are equal.</summary>
        public override bool Equals(object obj)
        {
            StampInkTool other = obj as StampInkTool;
            return other != null && (ReferenceEquals(other, this) || (FilePath != null && string.Equals(other.FilePath, FilePath, System.StringComparison.OrdinalIgnoreCase)));
        }

        public override int GetHashCode()
        {
            return FilePath == null ? base.GetHashCode() : FilePath.ToLowerInvariant().GetHashCode();
        }
    }
}
