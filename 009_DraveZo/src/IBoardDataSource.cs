/*
 * Tells, for a point, whether that board is SB4-series with multi-touch.
 */
using System.Windows;

namespace DraveZo
{
    public interface IBoardDataSource
    {
        bool IsBoardSB4SeriesWithMultiTouch(Point pt);
    }
}
