// Plain stand-in for the cloud welcome service: there is no welcome flow here.
using System;

namespace PelteZa.Welcome
{
    public class WelcomeServices
    {
        public WelcomeServices(ITranslationProvider translationProvider)
        {
        }

        public void SetDialogOwner(IntPtr owner)
        {
        }
    }
}
