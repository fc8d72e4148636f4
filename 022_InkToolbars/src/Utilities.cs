using DraveZo;
using DraleRix;
using SMARTInkWindowTracker;
using RalsaTra;
using System.Collections.Generic;

namespace InkToolbars
{
    /// <summary>
    /// Static helpers for checking pen tray, pointer kind and pen id support.
    /// </summary>
    class Utilities
    {
        #region Static Methods
        /// <summary>
        /// Checks whether the generic pen is out of a board's pen tray.  (Regardless of
        /// whether the pen is up or down.)
        /// </summary>
        /// <param name="displayId">The Display Id</param>
        /// <returns>True if the generic pen for the board is out, false if  it 's in even if some failure occurs.</returns>
        public static bool CheckPenOutOfTray(string displayId)
        {
            bool penDown = false;
            BoardInfo boardInfo = BoardInfo.GetInstance();
            List<int> boardIdsForDisplay = boardInfo.WindowLocation(DisplayMapper.GetScreenBoundsForDisplay(displayId));
            foreach (int boardId in boardIdsForDisplay)
            {
                // IsGenericPenUp is taken as "pen out of tray"; the result is true if any board
                // reports it.
                penDown |= boardInfo.IsGenericPenUp(boardId);   // once we have one pen out, the outcome is 'true.
            }
            // With no boards on the display the result is false.
            return penDown;
        }
        
        /// <summary>
        /// Checks whether the generic pen is out of a board's pen tray.  (Regardless of
        /// whether the pen is up or down.)
        /// </summary>
        /// <param name="boardId">The Board Id</param>
        /// <returns>True if the generic pen for the board is out, false if  it 's in even if some failure occurs.</returns>
        public static bool CheckPenOutOfTray(int boardId)
        {
            bool penDown = false;
            BoardInfo boardInfo = BoardInfo.GetInstance();
            if (boardInfo != null)
            {
                penDown = boardInfo.IsGenericPenUp(boardId);
            }

            return penDown;
        }

        /// <summary>
        /// Check if the pointer is Pen pointer
        /// </summary>
        /// <param name="helper">The SBWT helper</param>
        /// <param name="pointerId">The pointer id to check.</param>
        /// <returns>True if it represents a pen, false if is not pen or some failure occurs</returns>
        public static bool CheckPointerIDRepresentPen(IOverlayHelper helper, int pointerId)
        {
            if (helper == null || helper.GetSBSDKConnector() == null || pointerId <= 0)
            {
                return false;
            }

            var tool = helper.GetSBSDKConnector().GetToolForPointerId(pointerId);
            return tool != null && tool.Mode != null && tool.Mode.Equals("pen");
        }

        /// <summary>
        /// Check if the pointer is finger pointer
        /// </summary>
        /// <param name="helper">The SBWT helper</param>
        /// <param name="pointerId">The pointer id to check.</param>
        /// <returns>True if it represents a finger, false if is not finger or some failure occurs</returns>
        public static bool CheckPointerIDRepresentFinger(IOverlayHelper helper, int pointerId)
        {
            if (helper == null || helper.GetSBSDKConnector() == null || pointerId <= 0)
            {
                return false;
            }

            var tool = helper.GetSBSDKConnector().GetToolForPointerId(pointerId);
            return tool != null && tool.Mode != null && tool.Mode.Equals("finger");
        }

        /// <summary>
        /// Check if the pointer is eraser pointer
        /// </summary>
        /// <param name="helper">The SBWT helper</param>
        /// <param name="pointerId">The pointer id to check.</param>
        /// <returns>True if it represents a eraser, false if is not eraser or some failure occurs</returns>
        public static bool CheckPointerIDRepresentEraser(IOverlayHelper helper, int pointerId)
        {
            if (helper == null || helper.GetSBSDKConnector() == null || pointerId <= 0)
            {
                return false;
            }

            var tool = helper.GetSBSDKConnector().GetToolForPointerId(pointerId);
            return tool != null && tool.Mode != null && tool.Mode.Equals("eraser");
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Determines if there is a pen id board attached to a Display
        /// </summary>
        /// <param name="displayId">The displayId</param>
        /// <returns>True if there is a pen id board</returns>
        public static bool IsPenIdBoard(string displayId)
        {
            bool penIdFlag = false;
            BoardInfo boardInfo = BoardInfo.GetInstance();
            List<int> boardIdsForDisplay =
                boardInfo.WindowLocation(DisplayMapper.GetScreenBoundsForDisplay(displayId));
            foreach (int boardId in boardIdsForDisplay)
            {
                penIdFlag |= boardInfo.SupportsPenId(boardId); // once we have one pen id board, the outcome is 'true.
            }
            return penIdFlag;
        }

        /// <summary>
        /// Determines if a board supports pen id
        /// </summary>
        /// <param name="boardId">The boardId to check.</param>
        /// <returns>True if it's pen id board</returns>
        public static bool IsPenIdBoard(int boardId)
        {
            bool penIdFlag = false;
            BoardInfo boardInfo = BoardInfo.GetInstance();
            if (boardInfo != null)
            {
                penIdFlag = boardInfo.SupportsPenId(boardId);
            }
            return penIdFlag;
        }
        #endregion
    }
}
