/*
 * Keeps a settings object of type T tied to an XML file. The constructor loads it immediately, any
 * exception during the load falls back to a new T, and Save writes the current object back to
 * DataPath.
 */
namespace EvvoMex.Utilities
{
    public class FileSettingsStorage<T> where T : new()
    {
        public string DataPath { get; set; }

        public FileSettingsStorage(string path)
        {
            DataPath = path;
            Load();
        }

        internal void Load()
        {
            try
            {
                // An empty DataPath returns default(T) without throwing, so a reference-type
                // Settings stays null in that case.
                Settings = FileSerializer.DeSerializeObjectFromFile<T>(DataPath);
            }
            catch
            {
                Settings = new T();
            }
        }

        public T Settings { get; private set; }

        public void Save()
        {
            FileSerializer.SerializeObject(Settings, DataPath);
        }

    }
}
