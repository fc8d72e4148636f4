using System;
using System.Runtime.InteropServices;

namespace galnolin
{
    public partial class GALNOLIN : IDisposable
    {
        private unsafe GALNOLIN_pimpl* _m;

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native state is freed only when disposing is true; the false path releases nothing.
            if (disposing)
            {
                DestroyImpl();
                return;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
