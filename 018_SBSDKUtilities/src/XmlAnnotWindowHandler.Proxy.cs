using SBSDKProxyCommon;

namespace SBSDKUtilities
{
    public partial class XmlAnnotWindowHandler
    {
        /// <summary>
        /// Makes the proxy client: tool changes, annotations and contacts arrive through it from
        /// now on, and the timer checks the connection every 5 s.
        /// </summary>
        private void InitializeSBSDKProxyClient()
        {
            proxyClient = new SBSDKProxyClient();
            proxyClient.OnXMLToolChange += SbsdkEvents_OnXMLToolChange;
            proxyClient.OnXMLAnnotation += SbsdkEvents_OnXMLAnnotation;
            proxyClient.OnMultiPointContact += Proxy_OnMultiPointContact;

            if (proxyTimer == null)
            {
                proxyTimer = new System.Windows.Forms.Timer();
                proxyTimer.Interval = 5000;
                proxyTimer.Tick += proxyTimer_Tick;
            }
            proxyTimer.Start();
            _bConnected = true;
        }

        /// <summary>
        /// The client that child windows are attached to; their contacts take the same way.
        /// </summary>
        private void InitChildProxyClient()
        {
            childProxyClient = new SBSDKProxyClient();
            childProxyClient.OnMultiPointContact += Proxy_OnMultiPointContact;
        }

        private void Proxy_OnMultiPointContact(int hWnd, int iState, int lTimeStamp, int iId, float fX, float fY, float fVelocityX, float fVelocityY, float fWidth, float fHeight, float fPCAAngle, float fIntensity, float fPCAWidth, float fPCAHeight)
        {
            proxy_OnMultiPointContact(hWnd, (ContactType)iState, lTimeStamp, iId, fX, fY, fVelocityX, fVelocityY, fWidth, fHeight, fPCAAngle, fIntensity, fPCAWidth, fPCAHeight);
        }
    }
}
