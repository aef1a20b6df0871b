/*
 * Declares a string key-value settings store with get, set and clear operations.
 */
namespace EvvoMex.Utilities
{
    public interface ISettingsProvider
    {
        void SetSetting(string key, string value);
        string GetSetting(string key);
        void Clear();
    }
}
