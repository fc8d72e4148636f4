using System;

namespace PelteZa.SharingServices.Events
{
    /// <summary>
    /// Outcome of an upload; Context is the caller's object handed in with the request.
    /// </summary>
    public class ContentServicesUploadEventArgs : EventArgs
    {
        public object Context { get; set; }
        public bool UploadStatus { get; set; }
    }
}
