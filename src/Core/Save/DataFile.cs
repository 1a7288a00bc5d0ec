using System.IO;

namespace Core.Save
{
    /// <summary>
    /// Text files kept under the application's persistent data folder: the save buckets, the
    /// response cache and the last fetched settings.
    /// </summary>
    public static class DataFile
    {
        public static string GetPath(string name)
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, name);
        }

        /// <summary>
        /// Returns null when the file does not exist.
        /// </summary>
        public static string Read(string name)
        {
            string path = GetPath(name);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// Writes through a temporary file so an interrupted write leaves the old contents.
        /// </summary>
        public static void Write(string name, string text)
        {
            string path = GetPath(name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path + ".tmp", text);
            File.Move(path + ".tmp", path, true);
        }
    }
}
