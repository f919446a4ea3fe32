/*
 * Converts between YAML text and objects with YamlDotNet. It reads from files on disk or from
 * Resources text assets, and writes only to disk files.
 */
using System.IO;
using UnityEngine;
using YamlDotNet.Serialization;

namespace core
{
    /// <summary>
    /// Reads and writes the game's YAML: save files on disk and data files in Resources.
    /// </summary>
    public static class YamlHandler
    {
        public static T LoadYaml<T>(string filePath)
        {
            return Deserialize<T>(File.ReadAllText(filePath));
        }

        public static T LoadYamlResource<T>(string resourcePath)
        {
            TextAsset asset = Resources.Load<TextAsset>(resourcePath);
            // Resources.Load gives null for a missing path, so the miss becomes a
            // FileNotFoundException instead of a null asset reaching Deserialize.
            if (asset == null)
            {
                throw new FileNotFoundException("No YAML resource at " + resourcePath, resourcePath);
            }
            return LoadYamlResource<T>(asset);
        }

        public static T LoadYamlResource<T>(TextAsset asset)
        {
            return Deserialize<T>(asset.text);
        }

        public static void SaveYaml(object data, string filePath)
        {
            File.WriteAllText(filePath, new SerializerBuilder().Build().Serialize(data));
        }

        private static T Deserialize<T>(string yaml)
        {
            // A new deserializer with default settings is built for each call.
            return new DeserializerBuilder().Build().Deserialize<T>(yaml);
        }
    }
}
