using System.Runtime.InteropServices;

namespace DraleRix
{
    static class NativeMethods
    {
        /// <summary>
        /// ANSI entry point; the message name is ASCII, so it marshals without loss.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern int RegisterWindowMessageA([MarshalAs(UnmanagedType.LPStr)] string lpString);
        /// <summary>
        /// Same string yields the same id system-wide, letting the driver and this process agree.
        /// Zero means registration failed.
        /// </summary>
        internal static int sbSDKMessageID = RegisterWindowMessageA("SBSDK_NEW_MESSAGE");
    }
}
