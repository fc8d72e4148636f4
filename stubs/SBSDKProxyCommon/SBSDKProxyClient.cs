// Stand-in for SBSDKProxyClient of the maker's SBSDKProxyCommon library, the client of the board driver's
// proxy. No driver runs here: the client connects at once, reports no board, never expires, raises no
// event and knows no window geometry (empty rectangles, scale 1).
using System;
using System.Drawing;

namespace SBSDKProxyCommon
{
    public delegate void XMLToolChangeHandler(int iBoardNumber, string bstrXMLTool);

    public delegate void XMLAnnotationHandler(string bstrXMLAnnotation);

    public delegate void MultiPointContactHandler(int hWnd, int iState, int lTimeStamp, int iId, float fX, float fY, float fVelocityX, float fVelocityY, float fWidth, float fHeight, float fPCAAngle, float fIntensity, float fPCAWidth, float fPCAHeight);

    public class SBSDKProxyClient
    {
        public event XMLToolChangeHandler OnXMLToolChange;

        public event XMLAnnotationHandler OnXMLAnnotation;

        public event MultiPointContactHandler OnMultiPointContact;

        public void AttachHWND(IntPtr hWnd, SBSDKWindowOptions options)
        {
        }

        public void Disconnect()
        {
        }

        public bool ConnectionShouldExpire()
        {
            return false;
        }

        public bool HasAttachedBoard()
        {
            return false;
        }

        public double GetBoardWidthCm(int boardId)
        {
            return 0.0;
        }

        public System.Windows.Rect GetWindowRectEx(IntPtr hWnd)
        {
            return new System.Windows.Rect();
        }

        public SCALE GetDisplayDPIFactor(IntPtr hWnd)
        {
            return new SCALE { scaleX = 1.0, scaleY = 1.0 };
        }

        public void SetSBSDKTool(TouchInputType inputType, SBSDKToolType toolType, Color color, int width, bool isHighlighter)
        {
        }
    }
}
