using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace VellaNia
{
    /// <summary>
    /// Translucent ink. The highlighter tool hands every stroke one shared dictionary, and each
    /// stroke keeps itself listed there under its colour and width while it is on the page.
    /// </summary>
    public class Highlighter : Ink
    {
        private const double HighlighterOpacity = 0.5;

        private readonly Dictionary<HighlighterKey, List<Highlighter>> _highlighters;
        private readonly HighlighterKey _key;

        public Highlighter(Color color, double penWidth, Dictionary<HighlighterKey, List<Highlighter>> highlighters)
            : base(color, penWidth)
        {
            _opacity = HighlighterOpacity;
            _highlighters = highlighters;
            _key = new HighlighterKey(color, penWidth);
            if (_highlighters != null)
            {
                List<Highlighter> list;
                if (!_highlighters.TryGetValue(_key, out list))
                {
                    list = new List<Highlighter>();
                    _highlighters[_key] = list;
                }
                list.Add(this);
            }
        }

        /// <summary>
        /// Unless the data is kept (the stroke comes back), the stroke leaves the shared list.
        /// </summary>
        public override void RemoveFromCanvas(Canvas canvas, bool preserveData = false)
        {
            base.RemoveFromCanvas(canvas, preserveData);
            List<Highlighter> list;
            if (!preserveData && _highlighters != null && _highlighters.TryGetValue(_key, out list))
            {
                list.Remove(this);
            }
        }

        public override InkBase NewInk()
        {
            return new Highlighter(_color, _penWidth, _highlighters);
        }
    }
}
