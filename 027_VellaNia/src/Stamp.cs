using DraveZo;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VellaNia
{
    /// <summary>
    /// An image placed on the layer. Its five points trace the image rectangle closed back to the
    /// start, so point-based code sees its outline.
    /// </summary>
    public class Stamp : InkBase
    {
        private Image _img;
        private double _startX = 0.0;
        private double _startY = 0.0;

        public Stamp(Image img, double startX, double startY)
            : base(Color.FromArgb(255, 0, 0, 0), 0)
        {
            _img = img;
            _startX = startX;
            _startY = startY;
            _originalRect = new Rect(_startX, _startY, _img.Width, _img.Height);
            _points.Add(new InkPoint(_startX, _startY));
            _points.Add(new InkPoint(_startX + _img.Width, _startY));
            _points.Add(new InkPoint(_startX + _img.Width, _startY + _img.Height)) ;
            _points.Add(new InkPoint(_startX, _startY + _img.Height));
            _points.Add(new InkPoint(_startX, _startY));
        }

        public override Rect GetBounds()
        {
            return _originalRect;
        }

        /// <summary>
        /// Only two corners are transformed. Under a rotation the result is the box through those
        /// two points, not the rotated outline.
        /// </summary>
        public override Rect GetTransformedBounds()
        {
            Point topLeft = _matrix.Transform(new Point(_originalRect.Left, _originalRect.Top));
            Point bottomRight = _matrix.Transform(new Point(_originalRect.Right, _originalRect.Bottom));
            return new Rect(topLeft, bottomRight);
        }            

        public Image GetImage()
        {
            return _img;
        }

        #region override base class function
        public override void ApplyTransform(Matrix mat)
        {
            // The new transform is applied after the existing one and pushed onto the image's
            // RenderTransform.
            Matrix = Matrix.Multiply(_matrix, mat);
            _img.RenderTransform = new MatrixTransform(_matrix);
        }
        public override void RemoveFromCanvas(Canvas canvas, bool preserveData = false)
        {
            if (_img != null)
            {
                canvas.Children.Remove(_img);
            }
        }
        #endregion // override base class function
    }
}
