/*
 * Stores string values in localdata.json in the local application data folder, which is created if
 * absent. Each read parses the whole file and each write reads it, sets one key and rewrites it
 * all, so nothing is cached. Bools are kept as True or False text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Velrivel.AppLogic.Base
{
    // Values kept as JSON in the app's data folder, so they survive a restart.
    public class LocalData
    {
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "localdata.json");

        static Dictionary<string, string> Read() => File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new();

        /// <summary>
        /// A missing key or file gives an empty string.
        /// </summary>
        public string GetString(string key) => Read().GetValueOrDefault(key, string.Empty);

        public void SetString(string key, string value)
        {
            lock (this)
            {
                var values = Read();
                values[key] = value;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }

        public bool GetBool(string key, bool defaultValue) => bool.TryParse(GetString(key), out var value) ? value : defaultValue;

        public void SetBool(string key, bool value) => SetString(key, value.ToString());
    }

    public class BranchData
    {
        /// <summary>
        /// An absent or non-numeric selectedBranchId gives 0.
        /// </summary>
        public int GetSelectedBranchIdInt() => int.TryParse(App.LocalData.GetString("selectedBranchId"), out var id) ? id : 0;
    }
}
