using System;
using System.Windows.Media;
using DraveZo;

namespace InkToolbars
{
    public class ToolbarTypeHelper
    {
        #region Static methods

        /// <summary>
        /// Given a PenTrayState from the API convert into the appropriate Toolbar(s)
        /// </summary>
        /// <param name="penTrayState">The PenTrayState</param>
        /// <returns>The Toolbar corresponding to the PenTrayState</returns>
        public static ToolbarType ConvertPenTrayStateToToolbarType(uint penTrayState)
        {
            // Only one type is ever set: Black wins over Red, which wins over Generic, even when
            // several tray bits are set.
            ToolbarType tt = ToolbarType.None;
            if ((penTrayState & 0x02) != 0)
            {
                // Bit 0x02 gives Black and 0x08 gives Red; any bit of 0x60 gives Generic.
                tt |= ToolbarType.Black;
            }
            else if ((penTrayState & 0x08) != 0)
            {
                tt |= ToolbarType.Red;
            }
            else if ((penTrayState & 0x60) != 0)
            {
                tt |= ToolbarType.Generic;
            }

            // None when no tested bit is set.
            return tt;
        }


        /// <summary>
        /// Gets a fully-populated Toolbar Type mask of all non-FS toolbar types
        /// </summary>
        public static readonly ToolbarType AllInkToolbarTypes = ToolbarType.Generic | ToolbarType.Finger | ToolbarType.Red | ToolbarType.Black;

        /// <summary>
        /// Gets a fully-populated Toolbar Type mask of all FS toolbar types
        /// </summary>
        public static readonly ToolbarType AllFSToolbarTypes = ToolbarType.FSGeneric | ToolbarType.FSRed | ToolbarType.FSBlack;

        /// <summary>
        /// Checks if ToolBar is fullscreen 
        /// </summary>
        /// <param name="tt">ToolBar type</param>
        /// <returns>True if FS</returns>
        public static bool IsFullScreenToolbar(ToolbarType tt)
        {
            // Any overlap with the FS mask counts, so a combined mask that holds one FS flag is
            // reported as full screen.
            return (tt & (ToolbarTypeHelper.AllFSToolbarTypes)) != 0;
        }

        /// <summary>
        /// Checks whether a ToolbarType is the Generic type toolbar
        /// </summary>
        /// <param name="tt">The ToolBarType</param>
        /// <returns>true if Generic</returns>
        public static bool IsGenericToolbar(ToolbarType tt)
        {
            return (tt & (ToolbarType.Generic | ToolbarType.FSGeneric)) != 0;
        }

        /// <summary>
        /// Checks whether a ToolbarType is the Red type toolbar
        /// </summary>
        /// <param name="tt">The ToolBarType</param>
        /// <returns>true if Red</returns>
        public static bool IsRedToolbar(ToolbarType tt)
        {
            return (tt & (ToolbarType.Red | ToolbarType.FSRed)) != 0;
        }

        /// <summary>
        /// Checks whether a ToolbarType is the Black type toolbar
        /// </summary>
        /// <param name="tt">The ToolBarType</param>
        /// <returns>true if Black</returns>
        public static bool IsBlackToolbar(ToolbarType tt)
        {
            return (tt & (ToolbarType.Black | ToolbarType.FSBlack)) != 0;
        }

        /// <summary>
        /// Checks whether a ToolbarType belongs to one pen colour (Red or Black)
        /// </summary>
        public static bool IsSpecificToolbar(ToolbarType tt)
        {
            return IsRedToolbar(tt) || IsBlackToolbar(tt);
        }

        /// <summary>
        /// Gets the Toolbar type for logical color
        /// </summary>
        /// <param name="hwColor">The color of toolbar which must be drawn</param>
        /// <param name="supportsPenId"></param>
        /// <returns>The ToolBarType</returns>
        public static ToolbarType GetToolbarTypeFromHWColor(Color hwColor, bool supportsPenId) 
        {
            // A board without pen id always maps to Generic, whatever the color.
            if (!supportsPenId)
            {
                return ToolbarType.Generic;
            }

            if (hwColor == Colors.Black)
            {
                return ToolbarType.Black;
            }

            if (hwColor == Colors.Red)
            {
                return ToolbarType.Red;
            }

            if (hwColor == Colors.Blue)
            {
                return ToolbarType.Finger;
            }

            // Any color other than black, red or blue gives None.
            return ToolbarType.None;
        }


        /// <summary>
        /// Generic types hit the default and get default(Color), which is transparent black with
        /// all channels 0.
        /// </summary>
        public static Color GetLogicalColorForToolbarType(ToolbarType tt)
        {
            switch (tt)
            {
                case ToolbarType.Finger:
                    return PolylineInkTool.Blue;

                case ToolbarType.Black:
                case ToolbarType.FSBlack:
                    return PolylineInkTool.Black;

                case ToolbarType.Red:
                case ToolbarType.FSRed:
                    return PolylineInkTool.Red;

                default:
                    return new Color();
            }
        }

        #endregion
    }
}
