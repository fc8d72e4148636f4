using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using DraveZo;
using DraleRix;

namespace InkToolbars.Tracker
{
    /// <summary>
    /// Window probing for the toolbar window tracker: which top-level windows cover a board.
    /// </summary>
    internal static class Utils
    {
        /// <summary>Samples per side of the grid CheckWindowFromPoints probes (100 points in all).</summary>
        private const int GridSize = 10;
        private const uint GA_ROOT = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT { public int X; public int Y; }

        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(POINT pt);

        [DllImport("user32.dll")]
        private static extern IntPtr GetAncestor(IntPtr hWnd, uint flags);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        public static Rect GetBoardRect(int boardId)
        {
            return RectHelpers.RectFromRectangle(BoardInfo.GetInstance().GetBoardRect(boardId));
        }

        /// <summary>
        /// Probes a grid of points over rect and counts, for each top-level window, how many of
        /// them it is the window under.
        /// </summary>
        public static Dictionary<IntPtr, int> CheckWindowFromPoints(Rect rect)
        {
            Dictionary<IntPtr, int> counts = new Dictionary<IntPtr, int>();
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    POINT pt = new POINT
                    {
                        X = (int)(rect.Left + rect.Width * (i + 0.5) / GridSize),
                        Y = (int)(rect.Top + rect.Height * (j + 0.5) / GridSize)
                    };
                    IntPtr hWnd = WindowFromPoint(pt);
                    if (hWnd == IntPtr.Zero)
                    {
                        continue;
                    }
                    IntPtr root = GetAncestor(hWnd, GA_ROOT);
                    hWnd = root != IntPtr.Zero ? root : hWnd;
                    int count;
                    counts.TryGetValue(hWnd, out count);
                    counts[hWnd] = count + 1;
                }
            }
            return counts;
        }

        /// <summary>Hidden windows and this program's own windows never count as the board's window.</summary>
        public static bool ExcludeWindow(IntPtr hWnd, Rect rect)
        {
            uint processId;
            GetWindowThreadProcessId(hWnd, out processId);
            return !IsWindowVisible(hWnd) || processId == (uint)Process.GetCurrentProcess().Id;
        }

        public static void DebugDump(string message)
        {
            Logger.Log(LogLevel.Debug, "ToolbarWindowTracker", message);
        }
    }
}
