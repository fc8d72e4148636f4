namespace PelteZa.SharingServices.Events
{
    /// <summary>
    /// Outcome of sharing to a board; an upload that carries the sharing status.
    /// </summary>
    public class ShareToBoardEventArgs : ContentServicesUploadEventArgs
    {
        public bool SharingStatus { get; set; }
    }
}
