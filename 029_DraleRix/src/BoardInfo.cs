/*
 * Keeps one process-wide record of the boards an SBSDKInstance reports and answers questions about
 * them for callers that reach it through GetInstance. Initialize builds the record, reading each
 * attached board's properties and screen rectangle. CheckBoardChangedStatus later rereads the
 * driver and reports the first difference it finds. The capability queries ask the driver afresh
 * on every call rather than reading the stored properties, while the screen-location queries use
 * the stored rectangles, which UpdateBoardRectangle can overwrite until the next reread. Pens out
 * of a tray are tracked per board from SetPenUp calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DraleRix
{
    /// <summary>
    /// The boards of one SBSDKInstance: where they are, what they can do, and which pens are out
    /// of their trays.
    /// </summary>
    public class BoardInfo : DraveZo.SBSDK.IBoardModeInfo
    {
        /// <summary>
        /// Null until Initialize is given an instance, and null again after Shutdown or Reset, so
        /// callers of GetInstance have to expect null.
        /// </summary>
        private static BoardInfo _instance;

        private readonly SBSDKInstance _sbsdk;
        private int _boardCount;
        /// <summary>
        /// Board number to the properties read at the last ReadBoards; CheckBoardChangedStatus
        /// compares a fresh reading against these.
        /// </summary>
        private readonly Dictionary<int, BoardProperty> _boards = new Dictionary<int, BoardProperty>();
        /// <summary>
        /// Board rectangles in whole screen pixels; every access takes a lock on this dictionary
        /// itself.
        /// </summary>
        private readonly Dictionary<int, System.Drawing.Rectangle> _boardRects = new Dictionary<int, System.Drawing.Rectangle>();
        /// <summary>
        /// Board number to the pointer ids currently out of that board's tray; a board gets its set
        /// on the first SetPenUp for it.
        /// </summary>
        private readonly Dictionary<int, HashSet<int>> _pensUp = new Dictionary<int, HashSet<int>>();
        private bool _firstRegister;

        private BoardInfo(SBSDKInstance sbsdk)
        {
            _sbsdk = sbsdk;
            // The constructor reads the boards at once, so a new instance already holds the count,
            // properties and rectangles.
            ReadBoards(_boards);
        }

        public static void Initialize(SBSDKInstance sbsdk)
        {
            // A null sbsdk leaves any earlier instance in place instead of clearing it.
            if (sbsdk != null)
                _instance = new BoardInfo(sbsdk);
        }

        public static BoardInfo GetInstance()
        {
            return _instance;
        }

        public static void Shutdown()
        {
            _instance = null;
        }

        public static void Reset()
        {
            _instance = null;
        }

        /// <summary>
        /// Reads the board count and each attached board's properties; remembers the rectangles.
        /// </summary>
        private void ReadBoards(Dictionary<int, BoardProperty> boards)
        {
            boards.Clear();
            // Boards whose number reports not attached get no entry in either dictionary, so both
            // can hold fewer entries than _boardCount.
            _boardCount = _sbsdk.GetBoardCount();
            lock (_boardRects)
            {
                _boardRects.Clear();
                // Visits board numbers from the count down to 1, the same range
                // GetConnectedBoardList walks upward.
                for (int i = _boardCount; i > 0; i--)
                {
                    if (!_sbsdk.IsBoardAttached(i))
                        continue;
                    boards[i] = _sbsdk.GetBoardProperty(i);
                    Rect r = boards[i].BoardRect;
                    // The int casts truncate: an X of 100.7 becomes 100 and a Width of 1919.9
                    // becomes 1919.
                    _boardRects[i] = new System.Drawing.Rectangle((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);
                }
            }
        }

        /// <summary>
        /// Compares the boards with what was read last time and keeps the new reading. The first
        /// difference found is returned, with the board it was found on.
        /// </summary>
        public BoardChangedStatus CheckBoardChangedStatus(out Int32 boardNum)
        {
            boardNum = 0;
            int oldCount = _boardCount;
            // The old properties are copied first because ReadBoards clears and refills _boards,
            // the same dictionary.
            var old = new Dictionary<int, BoardProperty>(_boards);
            ReadBoards(_boards);
            // An equal count with different board numbers, such as {1,2} before and {1,3} after,
            // is also BoardCountChanged; boardNum stays 0 in that case.
            if (oldCount != _boardCount || !old.Keys.OrderBy(k => k).SequenceEqual(_boards.Keys.OrderBy(k => k)))
                return BoardChangedStatus.BoardCountChanged;
            // The key sets now match, so old[board.Key] finds every board. Each board is checked
            // for rectangle, then touch recognition, calligraphic ink, then multi-touch. The new
            // reading is already stored, so a second call straight after returns NoChange.
            foreach (var board in _boards)
            {
                BoardProperty before = old[board.Key];
                boardNum = board.Key;
                if (before.BoardRect != board.Value.BoardRect)
                    return BoardChangedStatus.BoardOrientChanged;
                if (before.TouchRecognitionEnabled != board.Value.TouchRecognitionEnabled)
                    return BoardChangedStatus.TouchRecognitionChanged;
                if (before.CalligraphicInk != board.Value.CalligraphicInk)
                    return BoardChangedStatus.CalligraphicInkChanged;
                if (before.MultiTouchEnabled != board.Value.MultiTouchEnabled)
                    return BoardChangedStatus.MultiTouchChanged;
            }
            // Reset because the loop leaves boardNum on the last board it checked.
            boardNum = 0;
            return BoardChangedStatus.NoChange;
        }

        private BoardProperty Property(int boardNum)
        {
            // Every query built on this asks the driver again instead of using the _boards stored
            // by ReadBoards.
            return _sbsdk.GetBoardProperty(boardNum);
        }

        private byte Model(int boardNum)
        {
            return Property(boardNum).ModelNumber;
        }

        #region Boards and places

        public int GetBoardCount()
        {
            return _sbsdk.GetBoardCount();
        }

        public bool IsBoardAttached(int boardNum)
        {
            return _sbsdk.IsBoardAttached(boardNum);
        }

        /// <summary>
        /// Board numbers run from 1 to the count.
        /// </summary>
        public List<int> GetConnectedBoardList()
        {
            var boards = new List<int>();
            // The count is asked of the driver on each pass of the loop test.
            for (int i = 1; i <= GetBoardCount(); i++)
            {
                if (IsBoardAttached(i))
                    boards.Add(i);
            }
            return boards;
        }

        public bool HasAttachedBoard()
        {
            return GetConnectedBoardList().Count > 0;
        }

        public bool HasAttachedHIDBoard()
        {
            return GetConnectedBoardList().Any(IsHIDModeOnly);
        }

        /// <summary>
        /// The board's display in screen pixels; with ignoreTaskbar false, only the part the
        /// taskbar leaves free.
        /// </summary>
        public System.Drawing.Rectangle GetBoardRect(int boardNum, bool ignoreTaskbar = true)
        {
            System.Drawing.Rectangle rect;
            lock (_boardRects)
            {
                // A board with no stored rectangle, such as one not attached at the last reread,
                // falls back to the driver's current property.
                if (!_boardRects.TryGetValue(boardNum, out rect))
                {
                    Rect r = Property(boardNum).BoardRect;
                    rect = new System.Drawing.Rectangle((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);
                }
            }
            // An empty rectangle skips the cut. Screen.FromRectangle picks the screen holding most
            // of the rectangle, and Intersect keeps only the part inside its working area.
            if (!ignoreTaskbar && !rect.IsEmpty)
                rect.Intersect(System.Windows.Forms.Screen.FromRectangle(rect).WorkingArea);
            return rect;
        }

        public void UpdateBoardRectangle(int boardNum, System.Drawing.Rectangle rect)
        {
            lock (_boardRects)
                _boardRects[boardNum] = rect;
        }

        /// <summary>
        /// The boards under a screen point.
        /// </summary>
        public List<int> WindowLocation(Point point)
        {
            lock (_boardRects)
                return _boardRects.Where(b => b.Value.Contains((int)point.X, (int)point.Y)).Select(b => b.Key).ToList();
        }

        /// <summary>
        /// The boards that show at least 10 by 10 pixels of a screen rectangle.
        /// </summary>
        public List<int> WindowLocation(Rect rect)
        {
            var rectToIntersect = new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
            lock (_boardRects)
            {
                return _boardRects.Where(b =>
                {
                    var intersection = System.Drawing.Rectangle.Intersect(b.Value, rectToIntersect);
                    // Boards that do not overlap give an empty intersection of width 0, and a
                    // 9-pixel-wide sliver of overlap is left out as well.
                    return intersection.Width >= 10 && intersection.Height >= 10;
                }).Select(b => b.Key).ToList();
            }
        }

        public double GetBoardWidthCM(int boardNum)
        {
            return Property(boardNum).WidthCM;
        }

        #endregion

        #region What a board can do

        public bool CalligraphicInk
        {
            // A single driver-wide setting rather than one per board.
            get { return _sbsdk.GetBoardDriversCalligraphicInkSetting(); }
        }

        public bool IsTouchRecognitionEnabled(int boardNum)
        {
            return Property(boardNum).TouchRecognitionEnabled;
        }

        public bool SupportsTouchRecognition(int boardNum)
        {
            return Property(boardNum).TouchRecognitionEnabled;
        }

        public bool SupportsPenId(int boardNum)
        {
            return Property(boardNum).PenIdEnabled;
        }

        public bool SupportsTouchInput(int boardNum)
        {
            return !IsBoardOnlySupportMouse(boardNum);
        }

        /// <summary>
        /// A board that takes touch but one contact at a time.
        /// </summary>
        public bool SupportsOneTouchReward(int boardNum)
        {
            // For example, a board that takes touch but has MultiTouchEnabled false gives true.
            return SupportsTouchInput(boardNum) && !IsBoardMultiTouch(boardNum);
        }

        public bool IsBoardMultiTouch(int boardNum)
        {
            return Property(boardNum).MultiTouchEnabled;
        }

        public bool CanBoardDistinguishPenAndFinger(int boardNum)
        {
            BoardProperty property = Property(boardNum);
            // Either touch recognition or pen id is enough for the board to tell a pen from a
            // finger.
            return property.TouchRecognitionEnabled || property.PenIdEnabled;
        }

        public bool HasPenTray(int boardNum)
        {
            return Property(boardNum).HasPenTray;
        }

        /// <summary>
        /// A HID-only board reports a pen tray it does not have.
        /// </summary>
        public bool IsBoardPenTrayAbsentButReportedPresent(int boardNum)
        {
            return HasPenTray(boardNum) && IsHIDModeOnly(boardNum);
        }

        /// <summary>
        /// The driver's answer; before it comes, the models known to be HID-only.
        /// </summary>
        public bool IsHIDModeOnly(int boardNum)
        {
            BoardProperty property = Property(boardNum);
            byte model = property.ModelNumber;
            // True when the driver flags the board HID-only or its model is one of the three
            // listed.
            return property.IsHIDOnly || model == BoardModels.SB_MODEL_ED_IFP || model == BoardModels.SB_MODEL_4055 || model == BoardModels.SB_MODEL_4065;
        }

        /// <summary>
        /// Contacts of this board do not come through the driver.
        /// </summary>
        public bool IsNonSBContactBoard(int boardNum)
        {
            return IsHIDModeOnly(boardNum);
        }

        public bool IsBoardOnlySupportMouse(int boardNum)
        {
            byte model = Model(boardNum);
            // SB_MODEL_PROJECTOR_UF40WI always counts as mouse-only; SB_MODEL_SEVILLE counts only
            // while multi-touch is off.
            return model == BoardModels.SB_MODEL_PROJECTOR_UF40WI || (model == BoardModels.SB_MODEL_SEVILLE && !IsBoardMultiTouch(boardNum));
        }

        public bool IsBoardDragon(int boardNum)
        {
            return Model(boardNum) == BoardModels.SB_MODEL_DRAGON;
        }

        public bool IsBoardOregon(int boardNum)
        {
            return Model(boardNum) == BoardModels.SB_MODEL_OREGON;
        }

        public bool IsBoardRoute56Family(int boardNum)
        {
            return Model(boardNum) == BoardModels.SB_MODEL_ROUTE56;
        }

        public bool IsBoardSP624(int boardNum)
        {
            byte model = Model(boardNum);
            return model == BoardModels.SB_MODEL_SEVILLE || model == BoardModels.SB_MODEL_PODIUM_624
                || model == BoardModels.SB_MODEL_PODIUM_SP624_PEN || model == BoardModels.SB_MODEL_PODIUM_SP624_TOUCH;
        }

        public bool IsBoardSP624Pen(int boardNum)
        {
            return Model(boardNum) == BoardModels.SB_MODEL_PODIUM_SP624_PEN;
        }

        public bool IsBoardSP624Touch(int boardNum)
        {
            return Model(boardNum) == BoardModels.SB_MODEL_PODIUM_SP624_TOUCH;
        }

        public bool IsSympodiumRelatedBoards(int boardNum)
        {
            byte model = Model(boardNum);
            // Covers all four models of IsBoardSP624 plus the models listed after it.
            return IsBoardSP624(boardNum)
                || model == BoardModels.SB_MODEL_SYMPODIUM || model == BoardModels.SB_MODEL_XPORT30
                || model == BoardModels.SB_MODEL_BLUEWAVE || model == BoardModels.SB_MODEL_PODIUM_PHASE1_18
                || model == BoardModels.SB_MODEL_PODIUM_PHASE1_24 || model == BoardModels.SB_MODEL_PODIUM_PHASE2_24
                || model == BoardModels.SB_MODEL_NW2700 || model == BoardModels.SB_MODEL_MX
                || model == BoardModels.SB_MODEL_AM60 || model == BoardModels.SB_MODEL_SYMPODIUM_ID250
                || model == BoardModels.SB_MODEL_SYMPODIUM_ID350 || model == BoardModels.SB_MODEL_SYMPODIUM_ID370
                || model == BoardModels.SB_MODEL_SYMPODIUM_ID420;
        }

        #endregion

        #region Pens out of the tray

        /// <summary>
        /// Called by ToolManager when a pen leaves or goes back into the board's tray.
        /// </summary>
        internal void SetPenUp(int boardNum, int pointerId, bool isUp)
        {
            lock (_pensUp)
            {
                HashSet<int> pens;
                if (!_pensUp.TryGetValue(boardNum, out pens))
                    _pensUp[boardNum] = pens = new HashSet<int>();
                // HashSet makes a repeated up for the same pointer, or a down for a pointer not
                // listed, change nothing.
                if (isUp)
                    pens.Add(pointerId);
                else
                    pens.Remove(pointerId);
            }
        }

        private List<int> PensUp(int boardNum)
        {
            lock (_pensUp)
            {
                HashSet<int> pens;
                // The copy is taken inside the lock so IsRedPenUp and IsBlackPenUp make their
                // driver lookups on it outside the lock; a board with no SetPenUp yet gives an
                // empty list.
                return _pensUp.TryGetValue(boardNum, out pens) ? pens.ToList() : new List<int>();
            }
        }

        public bool IsGenericPenUp(int boardNum)
        {
            return PensUp(boardNum).Count > 0;
        }

        /// <summary>
        /// A pen whose hardware colour is red is out of the board's tray.
        /// </summary>
        public bool IsRedPenUp(int boardNum)
        {
            // Color values compare exactly on all four channels, alpha included.
            return PensUp(boardNum).Any(p => _sbsdk.GetPenHWColorFromPointerId(p) == Colors.Red);
        }

        public bool IsBlackPenUp(int boardNum)
        {
            return PensUp(boardNum).Any(p => _sbsdk.GetPenHWColorFromPointerId(p) == Colors.Black);
        }

        #endregion

        #region Registration

        public void SetFirstRegister(bool firstRegister)
        {
            // Only stored here; nothing in this class reads it back except GetFirstRegister.
            _firstRegister = firstRegister;
        }

        public bool GetFirstRegister()
        {
            return _firstRegister;
        }

        /// <summary>
        /// Asks the driver to send tool changes of every board, not only of attached windows.
        /// </summary>
        public void SetSendToolChangesForAllBoards()
        {
            _sbsdk.SendToolChangesForAllBoards();
        }

        #endregion
    }
}
