using System;
using System.Collections.Generic;
using System.Drawing;
using SBSDKComWrapperLib;

namespace ViewerSBSDKUtilities
{
    /// <summary>
    /// Singleton holding board rectangles and HID flags keyed by board number; ResetBoardInfo must
    /// run before WindowLocation returns anything.
    /// </summary>
    public class BoardInfo
    {
        #region Data Members

        ISBSDKBaseClassEx sbSDKEx = null;
        ISBSDKBaseClass2_3 sbSDK = null;
        SBSDKBaseClass2_4 sbSDK4 = null;
        _ISBSDKBaseClass2_3Events_Event sbSDKEvents = null;
        private static BoardInfo _instance = null;
        private Dictionary<int, Rectangle> m_boardRects = null;
        private Dictionary<int, bool> m_isHIDBoard = null;
        private bool _bBoardAttached = false;
        private DateTime _lastAttachedBoardCheck = DateTime.Now;

        #endregion

        #region Methods

        /// <summary>
        /// Fills the HID cache asynchronously in answer to SBSDKIsDeviceHIDOnly requests made in
        /// ResetBoardInfo.
        /// </summary>
        private void sbSDKPrivateEvents_OnGetDeviceIsHIDOnly(int iBoardNumber, bool bIsDeviceHIDOnly)
        {
            m_isHIDBoard[iBoardNumber] = bIsDeviceHIDOnly;
        }

        /// <summary>
        /// Drops the singleton so the next GetInstance builds a new one; existing references keep
        /// the old object.
        /// </summary>
        public static void Reset()
        {
            _instance = null;
        }

        public void helper_BoardStatusChanged()
        {
            ResetBoardInfo();
        }

        public static BoardInfo GetInstance()
        {
            if (_instance == null)
            {
                _instance = new BoardInfo();
            }
            return _instance;
        }

        public Rectangle GetBoardRect(int boardNumber)
        {
            int leftPx = 0;
            int rightPx = 0;
            int bottomPx = 0;
            int topPx = 0;

            // The SDK takes top, left, bottom, right in that order, unlike the Rectangle
            // constructor below.
            sbSDKEx.SBSDKGetBoardDisplayRectangle(boardNumber, out topPx, out leftPx, out bottomPx, out rightPx);

            return new Rectangle(leftPx, topPx, rightPx-leftPx, bottomPx-topPx);
        }
        
        public int GetBoardCount()
        {
            return sbSDKEx.SBSDKGetBoardCount();
        }

        public bool IsBoardAttached(int boardNumber)
        {
            _SBCSDK_BOARD_STATUS boardStatus = sbSDKEx.SBSDKGetBoardStatus(boardNumber);
            return boardStatus == _SBCSDK_BOARD_STATUS.SBCSDK_BOARD_STATUS_ATTACHED;
        }

        public bool HasAttachedBoard()
        {
            DateTime now = DateTime.Now;

            // Throttle the activity to 5 cps
            if ((now - _lastAttachedBoardCheck).TotalMilliseconds < 200)
                return _bBoardAttached;

            bool hasAttachedBoard = false;

            BoardInfo boardInfo = GetInstance();
            // Board numbers run from 1 to the count inclusive; 0 is never queried.
            for (int i = boardInfo.GetBoardCount(); i > 0; i--)
            {
                if (boardInfo.IsBoardAttached(i))
                {
                    hasAttachedBoard = true;
                }
            }

            _bBoardAttached = hasAttachedBoard;
            _lastAttachedBoardCheck = DateTime.Now;

            return hasAttachedBoard;
        }

        /// <summary>
        /// Rebuilds the rectangle cache from attached boards only, and refreshes the attached flag
        /// and its timestamp so HasAttachedBoard skips its next poll.
        /// </summary>
        private void ResetBoardInfo()
        {
            m_boardRects.Clear();

            bool bHasAttachedBoard = false;

            for (int i = GetBoardCount(); i > 0; i--)
            {
                if (IsBoardAttached(i))
                {
                    bHasAttachedBoard = true;

                    Rectangle boardRectangle = GetBoardRect(i);
                    m_boardRects.Add(i, boardRectangle);
                }

                byte model = sbSDK.SBSDKGetBoardModelNumber(i);
                if (model == BoardModels.SB_MODEL_SEVILLE)
                {
                    // Result ignored here; the mode is expected to arrive through the
                    // multi-pointer event handler.
                    sbSDK.SBSDKGetMultiPointerMode(i);
                }

                sbSDK4.SBSDKIsDeviceHIDOnly(i);
            }

            _bBoardAttached = bHasAttachedBoard;
            _lastAttachedBoardCheck = DateTime.Now;
        }

        /// <summary>
        /// Returns the numbers of every board whose display overlaps the given rectangle, possibly
        /// several or none.
        /// </summary>
        public List<int> WindowLocation(Rectangle rectToIntersect)
        {
            List<int> windowLocation = new List<int>();

            foreach (var boardRect in m_boardRects)
            {
                Rectangle rectIntersection = Rectangle.Intersect(boardRect.Value, rectToIntersect);
                // An empty intersection has zero width and height; the check below further
                // requires at least a 10 by 10 pixel overlap.
                if (rectIntersection.Width != 0 || rectIntersection.Height != 0)
                {
                    //see how many pixels of the intersection rect are is displayed on the board display
                    if (rectIntersection.Width >= 10 && rectIntersection.Height >= 10)//at least 10 pixels on the board
                        windowLocation.Add(boardRect.Key);
                }
            }

            return windowLocation;
        }

        public bool IsHIDModeOnly(int boardNum)
        {
            bool isHID = false;

            // A cached SDK answer wins; the model list is only a fallback before that answer
            // arrives.
            if(m_isHIDBoard.ContainsKey(boardNum))
            {
                isHID = m_isHIDBoard[boardNum];
            }
            else
            {
                byte model = sbSDK.SBSDKGetBoardModelNumber(boardNum);

                if (model == BoardModels.SB_MODEL_ED_IFP ||
                    model == BoardModels.SB_MODEL_4055 ||
                    model == BoardModels.SB_MODEL_4065)
                {
                    isHID = true;
                }
            }

            return isHID;
        }

        public bool IsMouseBoardOnly(int boardNum)
        {
            bool isMouse = false;

            byte model = sbSDK.SBSDKGetBoardModelNumber(boardNum);

            if ( model == BoardModels.SB_MODEL_PROJECTOR_UF40WI ||
                (model == BoardModels.SB_MODEL_SEVILLE && !_isMultiTouch))
            {
                isMouse = true;
            }

            return isMouse;
        }

        public int GetBoardIdFromPointerId(int pointerId)
        {
            return sbSDKEx.SBSDKGetBoardNumberFromPointerID(pointerId);
        }

        #endregion

        /// <summary>
        /// Single flag shared by all boards; the most recent event from any board sets it.
        /// </summary>
        private bool _isMultiTouch;
        private void sbSDKEvent_OnDviTMultiPointerMode(int boardId, bool isOn)
        {
            _isMultiTouch = isOn;
        }
    }
}
