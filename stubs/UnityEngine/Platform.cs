// Stand-in for the Unity engine: the application, this machine, saved preferences and the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// The game's version, from its build file (the assembly metadata "ApplicationVersion").
        /// </summary>
        public static string version
        {
            get
            {
                return AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(assembly => assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
                    .Where(metadata => metadata.Key == "ApplicationVersion")
                    .Select(metadata => metadata.Value)
                    .FirstOrDefault() ?? string.Empty;
            }
        }

        /// <summary>
        /// This stub only sets Host.QuitRequested and prints a line, whereas Unity's
        /// Application.Quit shuts the running player down.
        /// </summary>
        public static void Quit()
        {
            Host.QuitRequested = true;
            Host.Print("app", "quit");
        }

        /// <summary>
        /// This stub prints the URL rather than opening it, unlike Unity, which hands the URL to
        /// the system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Host.Print("url", url);
        }
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop
    }

    /// <summary>
    /// Read from this machine, which is a desktop.
    /// </summary>
    public static class SystemInfo
    {
        private const string ProductNameFile = "/sys/class/dmi/id/product_name";

        public static string deviceModel
        {
            get
            {
                string model = File.Exists(ProductNameFile) ? File.ReadAllText(ProductNameFile).Trim() : string.Empty;
                return model.Length > 0 ? model : Environment.MachineName;
            }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// This stub only prints a line, whereas in Unity this call makes a handheld device
        /// vibrate.
        /// </summary>
        public static void Vibrate()
        {
            Host.Print("vibrate", string.Empty);
        }
    }

    /// <summary>
    /// Kept in memory and written to a file by Save. The file is named by the environment variable
    /// PLAYERPREFS_FILE, or else lies in the user's local application data.
    /// </summary>
    public static class PlayerPrefs
    {
        public const string FileVariable = "PLAYERPREFS_FILE";

        private static Dictionary<string, object> values;

        private static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable(FileVariable) ?? Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "water-pistol-duel", "playerprefs.txt");
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out object value) && value is float number ? number : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Values.Select(pair => string.Join("\t", pair.Key,
                pair.Value is int ? "int" : "float", Convert.ToString(pair.Value, CultureInfo.InvariantCulture))));
        }

        internal static void Reload()
        {
            values = null;
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    foreach (string[] fields in File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(line => line.Split('\t')) : new string[0][])
                    {
                        values[fields[0]] = fields[1] == "int"
                            ? (object)int.Parse(fields[2], CultureInfo.InvariantCulture)
                            : float.Parse(fields[2], CultureInfo.InvariantCulture);
                    }
                }
                return values;
            }
        }
    }

    /// <summary>
    /// A message prints on one line.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            // This stub drops empty lines and joins the rest with spaces, where Unity's console
            // keeps a multi-line message as it is.
            Host.Print("log", string.Join(" ", Convert.ToString(message).Split('\n', StringSplitOptions.RemoveEmptyEntries)));
        }
    }
}
