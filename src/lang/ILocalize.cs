using System.Globalization;

namespace SmartAccount.lang
{
    /// <summary>
    /// The culture the texts are shown in.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
    }

    /// <summary>
    /// Looks up a text by its resource key.
    /// </summary>
    public interface IResourceContainer
    {
        string GetString(string key);
    }
}
