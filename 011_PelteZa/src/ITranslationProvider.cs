namespace PelteZa
{
    /// <summary>
    /// Supplied by the client so the services lay their dialogs out in the user's reading direction.
    /// </summary>
    public interface ITranslationProvider
    {
        bool IsRightToLeftLanguage();
    }
}
