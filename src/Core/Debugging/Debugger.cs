using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

namespace Core.Debugging
{
    /// <summary>
    /// Logs through the engine and, when Init was given a file name, to that file under the
    /// persistent data folder as well.
    /// </summary>
    public static class Debugger
    {
        public enum Severity
        {
            INFO,
            WARNING,
            ERROR
        }

        private static StreamWriter s_fileStream;

        /// <summary>
        /// systems is the enum of system ids (shared ones, or the game's that follow on from them);
        /// their names head the log file.
        /// </summary>
        public static void Init(Type systems, string logFileName)
        {
            CloseFileStream();
            if (!string.IsNullOrEmpty(logFileName))
            {
                s_fileStream = new StreamWriter(Path.Combine(UnityEngine.Application.persistentDataPath, logFileName), true);
                s_fileStream.WriteLine("Systems: " + string.Join(", ", Enum.GetNames(systems)));
            }
        }

        public static void Log(object message, Severity severity = Severity.INFO)
        {
            switch (severity)
            {
                case Severity.ERROR:
                    Debug.LogError(message);
                    break;
                case Severity.WARNING:
                    Debug.LogWarning(message);
                    break;
                default:
                    Debug.Log(message);
                    break;
            }

            if (s_fileStream != null)
            {
                s_fileStream.WriteLine(severity + ": " + message);
            }
        }

        /// <summary>
        /// A server object as indented "key: value" lines, nested tables and lists one level deeper.
        /// </summary>
        public static string ServerObjectAsString(Hashtable serverObject, int indent)
        {
            StringBuilder builder = new StringBuilder();
            foreach (DictionaryEntry entry in serverObject)
            {
                AppendValue(builder, entry.Key + ": ", entry.Value, indent);
            }
            return builder.ToString();
        }

        public static void CloseFileStream()
        {
            if (s_fileStream != null)
            {
                s_fileStream.Close();
                s_fileStream = null;
            }
        }

        private static void AppendValue(StringBuilder builder, string label, object value, int indent)
        {
            builder.Append(' ', indent * 2).Append(label);
            if (value is Hashtable)
            {
                builder.AppendLine().Append(ServerObjectAsString((Hashtable)value, indent + 1));
            }
            else if (value is IList)
            {
                builder.AppendLine();
                foreach (object item in (IList)value)
                {
                    AppendValue(builder, "- ", item, indent + 1);
                }
            }
            else
            {
                builder.AppendLine(value == null ? "null" : value.ToString());
            }
        }
    }
}
