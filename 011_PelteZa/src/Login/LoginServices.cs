// Plain stand-in for the cloud sign-in service: nobody signs in here, so its events never fire.
using System;

namespace PelteZa.Login
{
    public class LoginServices
    {
        public LoginServices(ITranslationProvider translationProvider)
        {
        }

        public event EventHandler UserDetailsChanged;
        public event EventHandler AccessTokenExpiring;

        public void SetDialogOwner(IntPtr owner)
        {
        }

        public void DestroyObjects()
        {
        }
    }
}
