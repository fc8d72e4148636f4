using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace VellaNia
{
    /// <summary>
    /// Creative pen whose ink is soft: a dark stroke blurred over half its width.
    /// </summary>
    public class CreativeBlurInk : Ink
    {
        public CreativeBlurInk(double penWidth)
            : base(Colors.Black, penWidth)
        {
            _shouldHaveClickHelper = false;
        }

        protected override Path InitializePath(Color color, double penWidth, out PathFigure figure, bool bUseOpacity = true)
        {
            Path path = base.InitializePath(color, penWidth, out figure, bUseOpacity);
            path.Effect = new BlurEffect { Radius = _penWidth / 2 };
            return path;
        }

        public override InkBase NewInk()
        {
            return new CreativeBlurInk(_penWidth);
        }
    }
}
