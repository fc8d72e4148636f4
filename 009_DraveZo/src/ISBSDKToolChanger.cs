using System.Windows.Media;
using DraveZo.SBSDK;

namespace DraveZo
{
    /// <summary>
    /// Sets board tools and sends input on behalf of an ink layer: mouse input for contacts it
    /// passes through and recognised text for the focused application.
    /// </summary>
    public interface ISBSDKToolChanger
    {
        void SendTextInput(string s);
        void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Drawing.Point ptScreen);
        void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Windows.Point ptScreen);
        void SetSBSDKTool(InputType inputType, ToolType tool, int width = 0, Color color = default(Color), bool isHighlighter = false);
        void SetSBSDKToolEx(int boardNum, InputType inputType, ToolType tool, int width = 0, Color color = default(Color), bool isHighlighter = false);
        void SetToolForInputStream(int pointerId, ToolType tool, int width = 0, Color color = default(Color), bool isHighlighter = false);
    }
}
