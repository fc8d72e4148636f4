using System;
using System.Windows.Media;

namespace VellaNia
{
    /// <summary>
    /// Value key for colour and width. Equals and GetHashCode use the same two fields, so equal
    /// keys hash alike and the key works in dictionaries.
    /// </summary>
    public class HighlighterKey
    {
        private Color _color;
        private double _width;

        internal HighlighterKey(Color c, double width)
        {
            _color = c;
            _width = width;
        }

        public override bool Equals(object obj)
        {
            HighlighterKey k = obj as HighlighterKey;
            if (k != null)
            {
                // Widths are compared with exact double equality.
                return (k._color == _color && k._width == _width);
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            return _color.GetHashCode() ^ _width.GetHashCode();
        }

        public override string ToString()
        {
            return String.Format("HighlighterKey: {0}, {1}", _color, _width);
        }
    }
}
