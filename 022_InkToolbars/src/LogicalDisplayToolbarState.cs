using System;
using System.Collections.Generic;
using System.Linq;
namespace InkToolbars
{
    public class LogicalDisplayToolbarState
    {
       private string _displayIdentifier;
        private List<int> _boardIds = new List<int>();
        /// <summary>
        /// Toolbar type to board ID to the pointer IDs seen for that toolbar on that board.
        /// </summary>
        private Dictionary<ToolbarType, Dictionary<int, List<int>>> _pointerIdMap = new Dictionary<ToolbarType, Dictionary<int, List<int>>>();
        private Dictionary<ToolbarType, IToolbarWindow> _toolbars = new Dictionary<ToolbarType, IToolbarWindow>();

        public LogicalDisplayToolbarState(string displayIdentifier, List<int> boardIds)
        {
            if (string.IsNullOrEmpty(displayIdentifier))
            {
                throw new ArgumentException("Cannot create a LogicaDisplayToolbarState without specifying a display identifier");
            }
            _displayIdentifier = displayIdentifier;
            
            SetBoardIds(boardIds);
        }

        /// <summary>
        /// Set the board IDs mapped to this display.  Typically we do nothing here, but if the list of IDs are
        /// empty, which can happen when the page is reloaded, then we want to hide all the toolbars.  They can be
        /// shown again later when we get a non-empty list of Board IDs
        /// </summary>
        public void SetBoardIds(List<int> boardIds)
        {
            if (boardIds == null)
            {
                throw new ArgumentException("Must specify a list of boards to the LogicalDisplayToolbarState even if it is empty");
            }

            _boardIds = boardIds;

            if (_boardIds.Count == 0)
            {
                foreach (var toolbar in AllToolbars)
                {
                    toolbar.HideToolbar();
                }
            }
        }

        public void SetPointerIdForToolbarType(ToolbarType tt, int boardId, int pointerId)
        {
            // Minus one is the "no pointer" value, the same one GetPointerIdForToolbarOnBoard
            // returns, so it is never stored.
            if (pointerId == -1)
            {
                return;
            }

            lock (_pointerIdMap)
            {
                if (!_pointerIdMap.ContainsKey(tt))
	            {
                    _pointerIdMap[tt] = new Dictionary<int,List<int>>();
	            }
                if (!_pointerIdMap[tt].ContainsKey(boardId))
                {
                    _pointerIdMap[tt][boardId] = new List<int>();
                }

                // Duplicates are ignored, so each pointer ID appears at most once per toolbar and
                // board.
                if (!_pointerIdMap[tt][boardId].Contains(pointerId))
                {
                    _pointerIdMap[tt][boardId].Add(pointerId);
                }
            }
        }

        public int GetPointerIdForToolbarOnBoard(ToolbarType tt, int boardId)
        {
            lock(_pointerIdMap)
            {
                if(_pointerIdMap.ContainsKey(tt) && _pointerIdMap[tt].ContainsKey(boardId))
                {
                    // When several pointers map to one toolbar on a board, the smallest ID is
                    // returned, so the answer does not depend on insertion order.
                    return _pointerIdMap[tt][boardId].OrderBy(x => x).First();
                }
            }
            // Minus one means no pointer is mapped for this toolbar on this board.
            return -1;
        }

        /// <summary>
        /// Reverse-lookup the pointer ID to return the set of allow ToolbarTypes that correspond to a given pointer ID
        /// </summary>
        /// <param name="boardId">The board ID to look at</param>
        /// <param name="pointerId">The pointerID that matched</param>
        /// <param name="allowedTypes">A list of the types that we are looking for (default all types), or one type that we are looking for</param>
        public ToolbarType GetToolbarTypeForPointerIdOnBoard(int boardId, int pointerId, ToolbarType allowedTypes = ToolbarType.None)
        {
            lock(_pointerIdMap)
            {
                foreach (var type in _pointerIdMap.Keys)
                {
                    // allowedTypes is treated as flags; None matches every type, and the first
                    // matching type in dictionary order wins if a pointer is mapped to several.
                    if ((allowedTypes == ToolbarType.None || (allowedTypes & type) != 0) && _pointerIdMap[type].ContainsKey(boardId) && _pointerIdMap[type][boardId].Contains(pointerId))
                    {
                        return type;
                    }
                }
            }

            // None is returned when the pointer is not mapped on that board or no allowed type
            // matches.
            return ToolbarType.None;
        }

        public string DisplayId { get { return _displayIdentifier; } }

        public IEnumerable<int> MappedBoardIds { get { return _boardIds.AsEnumerable(); } }

        /// <summary>
        /// Yields the live dictionary values, so adding or removing a toolbar while enumerating
        /// will throw.
        /// </summary>
        public IEnumerable<IToolbarWindow> AllToolbars { get { foreach (var toolbar in _toolbars.Values) yield return toolbar; } }

        public void AddToolbarWindow(ToolbarType tt, IToolbarWindow toolbar)
        {
            if (_toolbars.ContainsKey(tt))
            {
                // Only one toolbar per type per display is allowed.
                throw new ArgumentException(string.Format("Cannot create a second toolbar of type {0} for display {1}", tt, _displayIdentifier));
            }
            _toolbars[tt] = toolbar;
        }

        public void RemoveToolbarWindow(ToolbarType tt)
        {
            if (_toolbars.ContainsKey(tt))
            {
                _toolbars.Remove(tt);
            }
        }

        /// <summary>
        /// Returns null rather than throwing when no toolbar of that type is registered.
        /// </summary>
        public IToolbarWindow this[ToolbarType tt] { get {
            if (_toolbars.ContainsKey(tt))
            {
                return _toolbars[tt];
            }
            return null;
        } }
    }
}
