namespace DraveZo.SBSDK
{
    /// <summary>
    /// Remembers the kind of the last board contact and its id.
    /// </summary>
    public class SBSDKContactTypeHelper
    {
        private static SBSDKContactTypeHelper _instance;
        private InputType _lastType = InputType.Touch;
        private int _lastContactId;

        /// <summary>
        /// The shared helper; the argument is accepted for callers that pass their board
        /// connection and is not needed.
        /// </summary>
        public static SBSDKContactTypeHelper GetInstance(object connection = null)
        {
            if (_instance == null)
                _instance = new SBSDKContactTypeHelper();
            return _instance;
        }

        public InputType GetLastContactType(out int contactId)
        {
            contactId = _lastContactId;
            return _lastType;
        }
    }
}
