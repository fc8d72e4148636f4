namespace libProperties2
{
    using libProperties2.PropertiesTabLocalization;
    using System.Collections.Generic;

    /// <summary>
    /// Implemented by every property group so its captions can be swapped when the interface
    /// language changes.
    /// </summary>
    public interface IPropertiesGroupViewModel
    {
        void ResetLanguage(Dictionary<StringId, string> newStrings);
    }
}
