using System;

namespace galnolin.NBDocumentWrapper
{
    /// <summary>
    /// Base of the annotation wrappers: holds the native annotation it wraps until disposed.
    /// </summary>
    public unsafe class IAnnotation : IDisposable
    {
        private global::NBDocumentWrapper.IAnnotation* _native;

        public IAnnotation(global::NBDocumentWrapper.IAnnotation* native, bool ownNativeInstance)
        {
            _native = native;
        }

        public IAnnotation(global::NBDocumentWrapper.IAnnotation* native) : this(native, false)
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            _native = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
