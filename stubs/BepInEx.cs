// Stand-in for BepInEx, the plugin loader that the game starts: the plugin base class and its
// attributes, the log, the paths and the config file. The config file is real: it is read from and
// written to disk through the INI parser package.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Logging;
using IniParser;
using IniParser.Model;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>Only the name is kept: it names the plugin's log.</summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
        }

        public string Name { get; }
    }

    /// <summary>The host loads the R2API stand-ins with the plugin, so nothing is checked here.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1
        }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags) { }
    }

    public class PluginInfo
    {
        /// <summary>The path of the plugin's DLL.</summary>
        public string Location { get; internal set; }
    }

    public static class Paths
    {
        public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            Info = new PluginInfo { Location = GetType().Assembly.Location };
            Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }

        public PluginInfo Info { get; }

        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogDebug(object data) => Log("Debug", data);
        public void LogError(object data) => Log("Error", data);
        public void LogFatal(object data) => Log("Fatal", data);
        public void LogInfo(object data) => Log("Info", data);
        public void LogMessage(object data) => Log("Message", data);
        public void LogWarning(object data) => Log("Warning", data);

        private void Log(string level, object data) => Console.WriteLine($"[{level}: {sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string path;
        private readonly FileIniDataParser parser = new FileIniDataParser();
        private readonly IniData data;

        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = configPath;
            parser.Parser.Configuration.CommentString = "#";
            data = File.Exists(path) ? parser.ReadFile(path) : new IniData();
            data.Configuration.CommentString = "#";
            if (saveOnInit) Save();
        }

        /// <summary>Takes the stored value where the file has one, else the default, and saves the file.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var keys = data[section];
            var value = keys.ContainsKey(key) ? (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(keys[key]) : defaultValue;
            keys.AddKey(key);
            keys.GetKeyData(key).Comments = new List<string> { " " + description, " Default value: " + Format(defaultValue) };
            return new ConfigEntry<T>(this, section, key) { Value = value };
        }

        internal void Set(string section, string key, object value)
        {
            data[section][key] = Format(value);
            Save();
        }

        private static string Format(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            parser.WriteFile(path, data);
        }
    }

    public class ConfigEntry<T>
    {
        private readonly ConfigFile file;
        private readonly string section, key;
        private T value;

        internal ConfigEntry(ConfigFile file, string section, string key)
        {
            this.file = file;
            this.section = section;
            this.key = key;
        }

        /// <summary>Setting the value saves the file.</summary>
        public T Value
        {
            get => value;
            set
            {
                this.value = value;
                file.Set(section, key, value);
            }
        }
    }
}
