// Stand-in for the event delegates of the maker's document-view control (SMARTDocumentViewerControl).
namespace SMARTDocumentViewerControl
{
    public delegate void OnErrorHandler(int errorType, string message);

    public delegate void OnInformationHandler(string message);

    public delegate void OnSavedHandler();

    public delegate void RightToLeftChangeHandler(bool isRightToLeft);
}
