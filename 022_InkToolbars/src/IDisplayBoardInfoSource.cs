using System;
using System.Collections.Generic;

namespace InkToolbars
{
    /// <summary>
    /// Which boards are mapped to a display and what they support.
    /// </summary>
    public interface IDisplayBoardInfoSource
    {
        IEnumerable<int> GetBoardsForDisplay(string displayId);
        IEnumerable<int> GetNonPenIdBoardsForDisplay(String displayId);
        IEnumerable<Tuple<int, int>> GetPointerIdsForPenIdToolbar(IToolbarWindow toolbar);
        bool HasAttachedPenIdBoard(String displayId);
        bool HasAttachedPenTrayBoard(String displayId);
        bool HasAttachedNonPenTrayBoard(String displayId);
        bool HasAttachedTouchRecognitionBoard(String displayId);
    }
}
