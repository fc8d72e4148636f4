// Stand-in for the client of the privileged input service (a separate elevated process that
// injects input on the program's behalf). Overlays are handed one by their helper; there is no
// service here, so the client injects the input itself, without elevation.
namespace DraveZo
{
    public class PrivilegedAccessClient
    {
        /// <summary>Types the text into the focused window.</summary>
        public void SendTextInput(string s)
        {
            System.Text.StringBuilder keys = new System.Text.StringBuilder();
            foreach (char c in s)
            {
                // SendKeys reads these characters as commands unless they are in braces.
                keys.Append("+^%~(){}[]".IndexOf(c) >= 0 ? "{" + c + "}" : c.ToString());
            }
            System.Windows.Forms.SendKeys.SendWait(keys.ToString());
        }

        public void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Drawing.Point ptScreen)
        {
            SendInputUtils.DoSendMouseInput(flags, ptScreen);
        }

        public void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Windows.Point ptScreen)
        {
            SendInputUtils.DoSendMouseInput(flags, new System.Drawing.Point((int)ptScreen.X, (int)ptScreen.Y));
        }

        private static PrivilegedAccessClient _instance;

        /// <summary>The client to use; there is no service to start, elevated or not.</summary>
        public static PrivilegedAccessClient StartInstance(bool elevated)
        {
            return _instance ?? (_instance = new PrivilegedAccessClient());
        }
    }
}
