// Stands in for the phone's System.IO.IsolatedStorage.IsolatedStorageSettings: the app's settings,
// kept in a file of the app's real isolated store so that a new run reads what the last one saved.
using System.Collections.Generic;
using System.Windows.Media;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";

        /// <summary>The settings of this run; a new Application empties it.</summary>
        internal static IsolatedStorageSettings applicationSettings;

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings => applicationSettings ??= Load();

        public object this[string key]
        {
            get
            {
                return values[key];
            }
            set
            {
                values[key] = value;
            }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return values.Remove(key);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            bool found = values.TryGetValue(key, out object stored) && stored is T;
            value = found ? (T)stored : default(T);
            return found;
        }

        /// <summary>Writes the values (int, string or Color) to the settings file.</summary>
        public void Save()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new BinaryWriter(store.CreateFile(FileName)))
            {
                writer.Write(values.Count);
                foreach (KeyValuePair<string, object> pair in values)
                {
                    writer.Write(pair.Key);
                    // Unlike the phone's settings, which serialize any value the data contract
                    // serializer can handle, this stub keeps only int, string and Color and throws
                    // NotSupportedException for any other type.
                    switch (pair.Value)
                    {
                        case int number:
                            writer.Write('i');
                            writer.Write(number);
                            break;
                        case string text:
                            writer.Write('s');
                            writer.Write(text);
                            break;
                        case Color color:
                            writer.Write('c');
                            writer.Write(new[] { color.A, color.R, color.G, color.B });
                            break;
                        default:
                            throw new NotSupportedException("Settings can't keep a " + pair.Value.GetType());
                    }
                }
            }
        }

        private static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                {
                    return settings;
                }
                using (var reader = new BinaryReader(store.OpenFile(FileName, FileMode.Open)))
                {
                    for (int count = reader.ReadInt32(); count > 0; count--)
                    {
                        string key = reader.ReadString();
                        char type = reader.ReadChar();
                        settings.values[key] = type == 'i' ? reader.ReadInt32()
                            : type == 's' ? reader.ReadString()
                            : (object)Color.FromArgb(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
                    }
                }
            }
            return settings;
        }
    }
}
