/*
 * Keeps the toolbar state of every logical display, keyed by display id, and answers questions
 * about which toolbars, boards and pointers belong to a display. UpdateBoardToDisplayMapping is
 * the only code that creates or drops display entries. It groups attached boards by the display
 * their rectangles fall on, then adds, updates or removes entries to match DisplayMapper.Displays.
 * Toolbars can be added only to displays that already have an entry, so that update has to run
 * first. The state of a display that disappears is parked and restored when the display returns
 * with boards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DraleRix;
using DraveZo;

namespace InkToolbars
{
    public class ToolbarMapper : IDisplayBoardInfoSource
    {
        // Mapping from displayId (primary key) to the toolbar state of that display
        private Dictionary<string, LogicalDisplayToolbarState> _toolbarMap =
            new Dictionary<string, LogicalDisplayToolbarState>();

        // This dictionary holds the state of displays that were removed for some reason,
        // so that a display that comes back gets its previous toolbar state instead of an
        // empty one. Having toolbars with null positions messes everything up.
        private Dictionary<string, LogicalDisplayToolbarState> _removedDisplayToolbarMap =
            new Dictionary<string, LogicalDisplayToolbarState>();


        /// <summary>
        /// An event that is raised when a toolbar should be removed b/c there are no boards mapped to its display
        /// </summary>
        internal event Events.ShouldRemoveToolbarHandler ShouldRemoveToolbar;

        /// <summary>
        /// All of the toolbars regardless of display
        /// </summary>
        public IEnumerable<IToolbarWindow> AllToolbars
        {
            // Lazy iterator over the live dictionary. Enumerating it while
            // UpdateBoardToDisplayMapping adds or removes displays makes the Dictionary enumerator
            // throw InvalidOperationException.
            get
            {
                foreach (string displayId in _toolbarMap.Keys)
                {
                    foreach (IToolbarWindow toolbar in _toolbarMap[displayId].AllToolbars)
                    {
                        yield return toolbar;
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan of every toolbar on every display, comparing native window handles.
        /// </summary>
        public bool IsToolbarWindow(IntPtr hwnd)
        {
            foreach (IToolbarWindow toolbar in AllToolbars)
            {
                if (toolbar.WindowHandle == hwnd)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Filters AllToolbars by runtime type, so T may be a concrete window class or an
        /// interface.
        /// </summary>
        public IEnumerable<T> GetToolbars<T>() where T : class
        {
            foreach (var toolbar in AllToolbars)
            {
                if (toolbar is T)
                {
                    yield return toolbar as T;
                }
            }
        }

        /// <summary>
        /// Returns null for an empty or unknown display id. Otherwise the result is whatever the
        /// display state's indexer holds for that type.
        /// </summary>
        public IToolbarWindow GetToolbar(string displayId, ToolbarType tt)
        {
            if (!String.IsNullOrEmpty(displayId) && _toolbarMap.ContainsKey(displayId))
            {
                return _toolbarMap[displayId][tt];
            }

            return null;
        }

        /// <summary>
        /// A null toolbar, one with no DisplayId, or one for a display with no entry is dropped
        /// without notice.
        /// </summary>
        public void AddToolbar(ToolbarType tt, IToolbarWindow toolbar)
        {
            if ((toolbar != null) && (!String.IsNullOrEmpty(toolbar.DisplayId)))
            {
                // We ignore toolbars for displays that don't exist
                if (!_toolbarMap.ContainsKey(toolbar.DisplayId))
                {
                    return;
                }

                _toolbarMap[toolbar.DisplayId].AddToolbarWindow(tt, toolbar);
            }
        }

        /// <summary>
        /// Passes only the window's ToolbarType to the display state, not the window itself.
        /// </summary>
        public void RemoveToolbar(IToolbarWindow toolbarWindow)
        {
            if (toolbarWindow != null && _toolbarMap.ContainsKey(toolbarWindow.DisplayId))
            {
                _toolbarMap[toolbarWindow.DisplayId].RemoveToolbarWindow(toolbarWindow.ToolbarType);
            }
        }

        /// <summary>
        /// Ignored when the display has no entry.
        /// </summary>
        public void SetPointerIdForToolbarType(String displayId, ToolbarType tt, int boardId, int pointerId)
        {
            if (_toolbarMap.ContainsKey(displayId))
            {
                _toolbarMap[displayId].SetPointerIdForToolbarType(tt, boardId, pointerId);
            }
        }

        /// <summary>
        /// Yields (boardId, pointerId) pairs for each board mapped to the toolbar's display that
        /// has a positive pointer id for the toolbar's type. When none is found, FSRed and FSBlack
        /// fall back to Red and Black. For example, an FSRed toolbar on board 2 with no FSRed
        /// pointer but a Red pointer 5 yields (2, 5). Other types, including FSGeneric, get no
        /// fallback, and boards without a positive id are skipped.
        /// </summary>
        public IEnumerable<Tuple<int, int>> GetPointerIdsForPenIdToolbar(IToolbarWindow toolbar)
        {
            if (_toolbarMap.ContainsKey(toolbar.DisplayId))
            {
                foreach (int boardId in _toolbarMap[toolbar.DisplayId].MappedBoardIds)
                {
                    int pointerId = _toolbarMap[toolbar.DisplayId].GetPointerIdForToolbarOnBoard(toolbar.ToolbarType, boardId);
                    if (pointerId > 0)
                    {
                        yield return new Tuple<int, int>(boardId, pointerId);
                    }
                    else
                    {
                        ToolbarType tt = toolbar.ToolbarType;
                        if (tt == ToolbarType.FSRed)
                        {
                            tt = ToolbarType.Red;
                        }
                        else if (tt == ToolbarType.FSBlack)
                        {
                            tt = ToolbarType.Black;
                        }

                        pointerId = _toolbarMap[toolbar.DisplayId].GetPointerIdForToolbarOnBoard(tt, boardId);
                        if (pointerId > 0)
                        {
                            yield return new Tuple<int, int>(boardId, pointerId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// fullScreenToolbars chooses which mask of toolbar types the display state searches. Null
        /// comes back for an empty display id, an unknown display, or when no type in the mask owns
        /// the pointer on that board.
        /// </summary>
        public IToolbarWindow FindToolbarForPointerId(string displayId, int boardId, int pointerId,
                                                      bool fullScreenToolbars = false)
        {
            IToolbarWindow tool = null;

            ToolbarType tts = fullScreenToolbars
                                  ? ToolbarTypeHelper.AllFSToolbarTypes
                                  : ToolbarTypeHelper.AllInkToolbarTypes;

            if (String.IsNullOrEmpty(displayId))
            {
                return null;
            }

            if (_toolbarMap.ContainsKey(displayId))
            {
                ToolbarType tt = _toolbarMap[displayId].GetToolbarTypeForPointerIdOnBoard(boardId, pointerId, tts);
                if (tt != ToolbarType.None)
                {
                    return _toolbarMap[displayId][tt];
                }
            }

            return tool;
        }

        /// <summary>
        /// Lazily yields the ids of displays that currently have an entry, which excludes parked
        /// displays.
        /// </summary>
        public IEnumerable<string> DisplayList
        {
            get
            {
                foreach (string displayId in _toolbarMap.Keys)
                {
                    yield return displayId;
                }
            }
        }


        /// <summary>
        /// All of the toolbars for a specific display id
        /// </summary>
        /// <param name="displayId">The display id to return toolbars from</param>
        /// <returns>An Enumerable containing the toolbar windows</returns>
        public IEnumerable<IToolbarWindow> AllToolbarsForDisplay(string displayId)
        {

            // Yields nothing for an empty or unknown display id.
            if (!String.IsNullOrEmpty(displayId) && _toolbarMap.ContainsKey(displayId))
            {
                foreach (IToolbarWindow toolbar in _toolbarMap[displayId].AllToolbars)
                {
                    yield return toolbar;
                }
            }
        }

        public IEnumerable<T> GetToolbarsForDisplay<T>(string displayId) where T : class
        {
            foreach (var toolbar in AllToolbarsForDisplay(displayId))
            {
                if (toolbar is T)
                {
                    yield return toolbar as T;
                }
            }
        }

        /// <summary>
        /// Board ids come from the last UpdateBoardToDisplayMapping and are not re-checked for
        /// attachment. GetNonPenIdBoardsForDisplay and the HasAttached methods do make that check.
        /// </summary>
        public IEnumerable<int> GetBoardsForDisplay(string displayId)
        {
            if (!String.IsNullOrEmpty(displayId) && _toolbarMap.ContainsKey(displayId))
            {
                foreach (int boardId in _toolbarMap[displayId].MappedBoardIds)
                {
                    yield return boardId;
                }
            }
        }

        /// <summary>
        /// Returns false without touching any state when BoardInfo is unavailable. The returned
        /// flag becomes true as soon as any attached board maps to a non-blank display id, even
        /// when the mapping matches the previous one, so it does not report whether anything
        /// changed.
        /// </summary>
        public bool UpdateBoardToDisplayMapping()
        {
            var boardInfo = BoardInfo.GetInstance();
            if (boardInfo == null)
            {
                return false;
            }

            bool changed = false;

            Dictionary<string, List<int>> newBoardIdsMap = new Dictionary<string, List<int>>();
            List<string> displaysToRemove = null;

            // Board ids run from the board count down to 1, so each display's list is built in
            // descending order. With three boards where 3 and 1 sit on display A, A gets [3, 1].
            // Boards that are detached, or whose rectangle maps to no display, are left out.
            for (int boardId = boardInfo.GetBoardCount(); boardId > 0; --boardId)
            {
                BoardProperty boardProperty = new BoardProperty();
                if (boardInfo.IsBoardAttached(boardId))
                {
                    Rectangle boardRect = boardInfo.GetBoardRect(boardId, false);
                    string displayId = DisplayMapper.MapRectangleToDisplay(boardRect);
                    boardInfo.UpdateBoardRectangle(boardId, boardRect);

                    if (!String.IsNullOrWhiteSpace(displayId))
                    {
                        if (!newBoardIdsMap.ContainsKey(displayId))
                        {
                            newBoardIdsMap[displayId] = new List<int>();
                        }

                        newBoardIdsMap[displayId].Add(boardId);
                        changed = true;
                    }
                }
            }

            foreach (string displayId in DisplayMapper.Displays)
            {
                // A display without an entry gets one only if some board maps to it. A parked
                // state is preferred over a new one, so existing toolbars and their positions
                // survive.
                if (!_toolbarMap.ContainsKey(displayId))
                {
                    if (newBoardIdsMap.ContainsKey(displayId))
                    {
                        // Guard against losing pen trays when boards move around
                        if (_removedDisplayToolbarMap.ContainsKey(displayId))
                        {
                            _toolbarMap[displayId] = _removedDisplayToolbarMap[displayId];
                            _removedDisplayToolbarMap.Remove(displayId);
                            _toolbarMap[displayId].SetBoardIds(newBoardIdsMap[displayId]);
                        }
                        else
                        {
                            _toolbarMap[displayId] = new LogicalDisplayToolbarState(displayId, newBoardIdsMap[displayId]);
                        }
                    }
                }
                else
                {
                    if (newBoardIdsMap.ContainsKey(displayId))
                    {
                        _toolbarMap[displayId].SetBoardIds(newBoardIdsMap[displayId]);
                    }
                    else
                    {
                        // A known display that lost all its boards keeps its entry and toolbars,
                        // with an empty board list.
                        _toolbarMap[displayId].SetBoardIds(new List<int>());
                    }
                }
            }

            // Remove mappings for non-existent displays
            foreach (string displayId in _toolbarMap.Keys)
            {

                // Displays gone from DisplayMapper are collected in a separate list because
                // removing keys inside this foreach would invalidate the enumerator. Subscribers
                // to ShouldRemoveToolbar are told about each of the display's toolbars before its
                // state is parked.
                if (!DisplayMapper.Displays.Contains(displayId))
                {

                    // Destroy all of the toolbars
                    foreach (IToolbarWindow toolbar in _toolbarMap[displayId].AllToolbars)
                    {
                        if (this.ShouldRemoveToolbar != null)
                        {
                            this.ShouldRemoveToolbar.Invoke(this,
                                new Events.ShouldRemoveToolbarEventArgs(toolbar));
                        }
                    }

                    if (displaysToRemove == null)
                    {
                        displaysToRemove = new List<string>();
                    }

                    displaysToRemove.Add(displayId);
                }
            }

            if (displaysToRemove != null)
            {
                foreach (string displayToRemove in displaysToRemove)
                {
                    // The state object is moved as it is, toolbars and board ids included,
                    // replacing any older parked state for that id.
                    _removedDisplayToolbarMap[displayToRemove] = _toolbarMap[displayToRemove];
                    _toolbarMap.Remove(displayToRemove);
                }
            }

            return changed;
        }

        /// <summary>
        /// Checks live attachment of each board mapped at the last update, since a board can detach
        /// between updates.
        /// </summary>
        public bool HasAttachedBoard(string displayId)
        {
            if (!String.IsNullOrEmpty(displayId) && _toolbarMap.ContainsKey(displayId))
            {
                var boardInfo = BoardInfo.GetInstance();
                foreach (int boardId in _toolbarMap[displayId].MappedBoardIds)
                {
                    if (boardInfo.IsBoardAttached(boardId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// True when at least one mapped board both supports pen id and is still attached.
        /// </summary>
        public bool HasAttachedPenIdBoard(String displayId)
        {
            if (!String.IsNullOrEmpty(displayId) && _toolbarMap.ContainsKey(displayId))
            {
                var boardInfo = BoardInfo.GetInstance();
                foreach (int boardId in _toolbarMap[displayId].MappedBoardIds)
                {
                    if(boardInfo.SupportsPenId(boardId) && boardInfo.IsBoardAttached(boardId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The opposite pen-id test: true for any attached mapped board without pen id support.
        /// </summary>
        public bool HasAttachedNonPenIdBoard(String displayId)
        {
            if (!String.IsNullOrEmpty(displayId) && _toolbarMap.ContainsKey(displayId))
            {
                var boardInfo = BoardInfo.GetInstance();
                foreach (int boardId in _toolbarMap[displayId].MappedBoardIds)
                {
                    if (!boardInfo.SupportsPenId(boardId) && boardInfo.IsBoardAttached(boardId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same pattern, keyed on whether the board reports a pen tray.
        /// </summary>
        public bool HasAttachedPenTrayBoard(String displayId)
        {
            if (!String.IsNullOrEmpty(displayId) && _toolbarMap.ContainsKey(displayId))
            {
                var boardInfo = BoardInfo.GetInstance();
                foreach (int boardId in _toolbarMap[displayId].MappedBoardIds)
                {
                    if (boardInfo.HasPenTray(boardId) && boardInfo.IsBoardAttached(boardId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same pattern, for attached boards that report no pen tray.
        /// </summary>
        public bool HasAttachedNonPenTrayBoard(String displayId)
        {
            if (!String.IsNullOrEmpty(displayId) && _toolbarMap.ContainsKey(displayId))
            {
                var boardInfo = BoardInfo.GetInstance();
                foreach (int boardId in _toolbarMap[displayId].MappedBoardIds)
                {
                    if (!boardInfo.HasPenTray(boardId) && boardInfo.IsBoardAttached(boardId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Lazily yields, in mapped order, the attached boards without pen id support. Yields
        /// nothing for an unknown or empty display id.
        /// </summary>
        public IEnumerable<int> GetNonPenIdBoardsForDisplay(String displayId)
        {
            if (!String.IsNullOrEmpty(displayId) && _toolbarMap.ContainsKey(displayId))
            {
                var boardInfo = BoardInfo.GetInstance();
                foreach (int boardId in _toolbarMap[displayId].MappedBoardIds)
                {
                    if (!boardInfo.SupportsPenId(boardId) && boardInfo.IsBoardAttached(boardId))
                    {
                        yield return boardId;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, for boards that support touch recognition.
        /// </summary>
        public bool HasAttachedTouchRecognitionBoard(String displayId)
        {
            if (!String.IsNullOrEmpty(displayId) && _toolbarMap.ContainsKey(displayId))
            {
                var boardInfo = BoardInfo.GetInstance();
                foreach (int boardId in _toolbarMap[displayId].MappedBoardIds)
                {
                    if (boardInfo.SupportsTouchRecognition(boardId) && boardInfo.IsBoardAttached(boardId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
