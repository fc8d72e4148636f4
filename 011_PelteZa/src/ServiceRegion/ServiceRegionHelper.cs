// Plain stand-in for the cloud region chooser: there is no region service here, so showing it does nothing.
using System;

namespace PelteZa.ServiceRegion
{
    public class ServiceRegionHelper
    {
        public void SetDialogOwner(IntPtr owner)
        {
        }

        public void ShowSmartCloudRegion()
        {
        }
    }
}
