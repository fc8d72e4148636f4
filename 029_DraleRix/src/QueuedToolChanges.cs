using DraleRix.Events;

using System.Collections.Generic;


namespace DraleRix
{
    /// <summary>
    /// Queue management for HID messages when there are no SBSDK messages for the containing board.
    /// </summary>
   class QueuedBoardToolChanges : Dictionary<int, ToolChangedEventArgs>
    {
        /// <summary>
        /// Overwrites any earlier change for the pointer, so only the latest tool per pointer is
        /// kept.
        /// </summary>
        internal void AddToolChange(int pointerId, ToolChangedEventArgs args)
        {
            this[pointerId] = args;
        }

        /// <summary>
        /// Live view of the values; modifying the dictionary during enumeration throws
        /// InvalidOperationException.
        /// </summary>
        internal IEnumerable<ToolChangedEventArgs> ToolChanges => Values;
    }

    class QueuedToolChanges : Dictionary<int, QueuedBoardToolChanges>
    {
        /// <summary>
        /// Creates the per-board queue on first use for that board.
        /// </summary>
        internal void AddToolChange(int boardId, int pointerId, ToolChangedEventArgs args)
        {
            if (!ContainsKey(boardId))
            {
                this[boardId] = new QueuedBoardToolChanges();
            }
            this[boardId].AddToolChange(pointerId, args);
        }

        /// <summary>
        /// Lazily flattens every board's queued changes. Dictionary order is not guaranteed. Adding
        /// changes while iterating throws InvalidOperationException.
        /// </summary>
        internal IEnumerable<ToolChangedEventArgs> ToolChanges
        {
            get
            {
                foreach (QueuedBoardToolChanges boardToolChanges in Values)
                {
                    foreach (ToolChangedEventArgs args in boardToolChanges.ToolChanges)
                    {
                        yield return args;
                    }
                }
            }
        }
    }
}
