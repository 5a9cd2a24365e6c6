// Stand-in for BepInEx (the mod loader): the plugin attributes, BaseUnityPlugin and its config file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Name and Version are dropped in this stub, unlike BepInEx, whose attribute keeps both
        /// and parses Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
        }

        public string GUID { get; }
    }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1
        }

        /// <summary>
        /// Both arguments are ignored here, while BepInEx records the dependency's GUID and flags
        /// and uses them to order plugin loading.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        // the plugin's settings are in BepInEx/config/<its GUID>.cfg under the game folder
        protected BaseUnityPlugin()
        {
            var guid = GetType().GetCustomAttribute<BepInPlugin>().GUID;
            Config = new ConfigFile(Path.Combine("BepInEx", "config", guid + ".cfg"));
        }

        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string configPath;

        public ConfigFile(string configPath)
        {
            this.configPath = configPath;
        }

        // the value found in the file under [section], else the default, written there with its description;
        // the rest of the file is kept
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var lines = new List<string>(File.Exists(configPath) ? File.ReadAllLines(configPath) : new string[0]);
            string currentSection = null;
            int sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentSection = line.Substring(1, line.Length - 2);
                }
                else if (currentSection == section)
                {
                    var keyAndValue = line.Split(new[] { '=' }, 2);
                    if (keyAndValue.Length == 2 && keyAndValue[0].Trim() == key)
                    {
                        return new ConfigEntry<T>((T)Convert.ChangeType(keyAndValue[1].Trim(), typeof(T), CultureInfo.InvariantCulture));
                    }
                }
                if (currentSection == section && line.Length > 0)
                {
                    sectionEnd = i + 1;
                }
            }
            if (sectionEnd < 0)
            {
                lines.Add("[" + section + "]");
                sectionEnd = lines.Count;
            }
            lines.InsertRange(sectionEnd, new[] { "", "## " + description, key + " = " + Convert.ToString(defaultValue, CultureInfo.InvariantCulture) });
            Directory.CreateDirectory(Path.GetDirectoryName(configPath));
            File.WriteAllLines(configPath, lines);
            return new ConfigEntry<T>(defaultValue);
        }
    }

    public class ConfigEntry<T>
    {
        internal ConfigEntry(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Value has no setter in this stub, unlike BepInEx, where setting it changes the entry and
        /// can save the config file.
        /// </summary>
        public T Value { get; }
    }
}
