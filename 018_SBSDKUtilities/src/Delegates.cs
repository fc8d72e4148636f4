/*
 * Signatures for board input: a pointer's tool type and colour, a tool change with the input types
 * it applies to, and one raw contact with its state, position, velocity, size, angle and
 * intensity.
 */
using DraveZo;
using DraveZo.SBSDK;

namespace SBSDKUtilities
{
    public delegate void PointerTypeChangeHandler(int boardNumber, int pointerID, SBSDKHelper.ToolType toolType, System.Drawing.Color color, bool isContact);

    public delegate void ToolChangeEventHandler(int boardId, int pointerId, InkTool tool, params InputType[] inputTypes);

    public delegate void ProcessContactHandler(int hWnd, ContactType iState, int lTimeStamp, int iId, float fX, float fY, float fVelocityX, float fVelocityY, float fWidth, float fHeight, float fPCAAngle, float fIntensity, float fPCAWidth, float fPCAHeight);
}
