using DraveZo;
using System.Windows;

namespace VellaNia.Filters
{
    /// <summary>
    /// Moving average filter
    /// </summary>
    public class MovingAverageFilter: IPointFilter
    {
        #region Public Methods
        /// <summary>
        /// overrided StartFilter in moving average filter.
        /// </summary>
        public override void StartFilter(InkPoint pt)
        {
            if (_isEnabled == false)
            {
                base.StartFilter(pt);
                return;
            }
            // Values are stored times 9, so the divisions by 27 and 81 below stay in the same
            // scale. All three history slots start at the first point, so early output stays near
            // it.
            m_x1 = m_x2 = m_x3 = (float)pt.X * 9;
            m_y1 = m_y2 = m_y3 = (float)pt.Y * 9;

            ClearOutputBuffer();
            OutputPoint(pt, PointFilterOutputType.OUTPUT_TYPE_START);
            bStarted = true;
        }

        /// <summary>
        /// overrided MoveFilter in moving average filter.
        /// </summary>
        public override void MoveFilter(InkPoint pt)
        {
            if (_isEnabled == false)
            {
                base.MoveFilter(pt);
                return;
            }

            if (!bStarted)
            {
                StartFilter(pt);
                return;
            }

            // Each move gives three smoothed points that move gradually from the previous state
            // toward the new point. For example, with x1 = x2 = 0 and x3 = 9, the output X values
            // are 0, 1/9 and 8/27.
            m_x3 = 9 * (float)(pt.X);
            m_y3 = 9 * (float)(pt.Y);

            Point outPoint1 = new Point();
            Point outPoint2 = new Point();
            Point outPoint3 = new Point();
            outPoint1.X = (2 * m_x1 + m_x2) / 27;
            outPoint1.Y = (2 * m_y1 + m_y2) / 27;
            outPoint2.X = (4 * (m_x1 + m_x2) + m_x3) / 81;
            outPoint2.Y = (4 * (m_y1 + m_y2) + m_y3) / 81;
            // The state is updated after outPoint1 and outPoint2 are computed, since those read
            // the old m_x1.
            m_x1 = (8 * (m_x1 + m_x3) + 11 * m_x2) / 27;
            outPoint3.X = m_x1 / 9;
            m_y1 = (8 * (m_y1 + m_y3) + 11 * m_y2) / 27;
            outPoint3.Y = m_y1 / 9;
            m_x2 = m_x3;
            m_y2 = m_y3;

            // The buffer is cleared on every move, so only the latest three outputs stay when this
            // filter is last in the chain.
            ClearOutputBuffer();
            OutputPoint(new InkPoint(outPoint1.X, outPoint1.Y, pt.Timestamp, 0), PointFilterOutputType.OUTPUT_TYPE_MOVE);
            OutputPoint(new InkPoint(outPoint2.X, outPoint2.Y, pt.Timestamp, 0), PointFilterOutputType.OUTPUT_TYPE_MOVE);
            OutputPoint(new InkPoint(outPoint3.X, outPoint3.Y, pt.Timestamp, 0), PointFilterOutputType.OUTPUT_TYPE_MOVE);
        }

        /// <summary>
        /// overrided EndFilter in moving average filter.
        /// </summary>
        public override void EndFilter(InkPoint pt)
        {
            if (_isEnabled == false)
            {
                base.EndFilter(pt);
                return;
            }

            MoveFilter(pt);

            if (_pNextFilter != null)
            {
                // The end point goes downstream after the three smoothed moves, so the next filter
                // both moves to it and ends with it.
                _pNextFilter.EndFilter(pt);
            }
            else
            {
                // modify the third element(*).
                _outputBuffer[2] = pt;
            }
            bStarted = false;
        }
        #endregion

        #region Private Filed
        private float m_x1, m_x2, m_x3, m_y1, m_y2, m_y3;
        private bool bStarted;
       #endregion
    }
}
