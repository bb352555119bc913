// Stand-in for Plugin.Settings (not served here): the settings interface, with the members the
// app calls (the generic v2 API).
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        /// <summary>
        /// The stored value, or defaultValue when the key is absent or cannot be read as T.
        /// </summary>
        T GetValueOrDefault<T>(string key, T defaultValue);

        /// <summary>
        /// Stores the value; a null value removes the key. True when something was written.
        /// </summary>
        bool AddOrUpdateValue<T>(string key, T value);

        bool Contains(string key);
    }
}
