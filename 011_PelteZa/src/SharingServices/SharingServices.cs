// Plain stand-in for the cloud sharing service: there is nothing to share to here.
using System;

namespace PelteZa.SharingServices
{
    public class SharingServices
    {
        public SharingServices(ITranslationProvider translationProvider)
        {
        }

        public void SetDialogOwner(IntPtr owner)
        {
        }
    }
}
