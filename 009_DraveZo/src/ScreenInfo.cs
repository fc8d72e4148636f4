/*
 * Lists the displays through Windows Forms, each with its device name and with its bounds turned
 * from pixels into WPF units.
 */
using System.Collections.Generic;
using System.Windows;

namespace DraveZo
{
    /// <summary>
    /// A display, with its bounds in WPF units.
    /// </summary>
    public class ScreenInfo
    {
        public static IEnumerable<ScreenInfo> AllScreens
        {
            get
            {
                // The iterator is lazy: each enumeration of AllScreens reads the screens afresh
                // and makes new ScreenInfo objects.
                foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
                {
                    yield return new ScreenInfo
                    {
                        Name = screen.DeviceName,
                        Bounds = DPIUtils.DivideByDPI(RectHelpers.RectFromRectangle(screen.Bounds))
                    };
                }
            }
        }

        public string Name { get; private set; }
        public Rect Bounds { get; private set; }
    }
}
