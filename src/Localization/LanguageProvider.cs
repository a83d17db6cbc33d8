namespace Localization
{
    /// <summary>
    /// Looks up the shown text for a resource key. The keys are the English texts, and English is
    /// the only language shipped.
    /// </summary>
    public class LanguageProvider
    {
        public string GetResourceValue(string key) => key;
    }
}
