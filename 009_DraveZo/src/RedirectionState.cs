namespace DraveZo
{
    /// <summary>
    /// The handler a contact went down on, so its moves and up reach the same element, or that it
    /// is passed on as mouse input.
    /// </summary>
    public class RedirectionState
    {
        public IContactHandler contactHandler;

        /// <summary>
        /// The contact hit no handler and goes on as mouse input.
        /// </summary>
        public bool proxyToMouse;

        public void Reset()
        {
            contactHandler = null;
            proxyToMouse = false;
        }
    }
}
