using System;
using System.IO;
using Newtonsoft.Json;

namespace Utils
{
    /// <summary>
    /// File and JSON (Json.NET) helpers.
    /// </summary>
    public static class IO
    {
        public static readonly string directorySeparator = Path.DirectorySeparatorChar.ToString();

        public static string ReadFile(string path)
        {
            return File.ReadAllText(path);
        }

        public static void RemoveFileIfExists(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Reads the JSON file at path into a T. A missing file gives default, with a warning on
        /// the console when warningIfNotFound is set.
        /// </summary>
        public static T DeserializedObjectFromFilePath<T>(string path, bool warningIfNotFound = true)
        {
            if (!File.Exists(path))
            {
                if (warningIfNotFound)
                {
                    Console.WriteLine("Warning: file not found: " + path);
                }

                return default;
            }

            return JsonConvert.DeserializeObject<T>(ReadFile(path));
        }

        /// <summary>
        /// Parses json into a T without throwing: on broken JSON (or a null result) it gives
        /// default and success false. On the first try a text that is itself a JSON string, as a
        /// gateway may wrap a body, is unwrapped and parsed once more.
        /// </summary>
        public static T SafeDeserialize<T>(string json, bool firstTime, out bool success)
        {
            try
            {
                T result = JsonConvert.DeserializeObject<T>(json);
                success = result != null;
                return result;
            }
            catch (JsonException)
            {
                if (firstTime && json.TrimStart().StartsWith("\""))
                {
                    string unwrapped = SafeDeserialize<string>(json, false, out bool isString);
                    if (isString)
                    {
                        return SafeDeserialize<T>(unwrapped, false, out success);
                    }
                }

                success = false;
                return default;
            }
        }

        public static string Serialize(object value, bool indented)
        {
            return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None);
        }

        /// <summary>
        /// Writes value as JSON to path, replacing the file.
        /// </summary>
        public static void SaveSerialized(object value, string path, bool indented)
        {
            File.WriteAllText(path, Serialize(value, indented));
        }
    }
}
