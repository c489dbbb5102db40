// Small replacement for the Anti-Cheat Toolkit's ObscuredPrefs: saved preferences kept in a file under
// Application.persistentDataPath, each value with a check. A value whose check no longer fits (the file
// altered by hand) raises onAlterationDetected and reads as the default. Values are not encrypted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static Action onAlterationDetected;

        static ObscuredPrefs()
        {
            Engine.Cleared += () => onAlterationDetected = null;
        }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        static string Check(string key, string value)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key + "\n" + value))).Substring(0, 16);
        }

        static Dictionary<string, string[]> Read()
        {
            Dictionary<string, string[]> entries = new Dictionary<string, string[]>();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length == 3) entries[parts[0]] = parts;
                }
            return entries;
        }

        static string Get(string key)
        {
            if (!Read().TryGetValue(key, out string[] entry)) return null;
            if (entry[2] == Check(key, entry[1])) return entry[1];
            if (onAlterationDetected != null) onAlterationDetected();
            return null;
        }

        static void Set(string key, string value)
        {
            Dictionary<string, string[]> entries = Read();
            entries[key] = new[] { key, value, Check(key, value) };
            List<string> lines = new List<string>();
            foreach (string[] entry in entries.Values) lines.Add(string.Join("\t", entry));
            // Every Set reads the whole file and writes it back in full at once, where the toolkit
            // stores each key through Unity's PlayerPrefs instead.
            File.WriteAllLines(FilePath, lines);
        }

        public static string GetString(string key, string defaultValue) { return Get(key) ?? defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue) { return int.TryParse(Get(key), out int value) ? value : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static bool GetBool(string key, bool defaultValue) { return bool.TryParse(Get(key), out bool value) ? value : defaultValue; }
        public static void SetBool(string key, bool value) { Set(key, value.ToString()); }

        public static void DeleteAll()
        {
            File.Delete(FilePath);
        }
    }
}
