/*
 * Keeps string settings in LocalStorage.json beside the program.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Core.Utils
{
    public static class LocalStorage
    {
        private static readonly string FilePath = Path.Combine(AppContext.BaseDirectory, "LocalStorage.json");

        public static void SetItem(string key, string value)
        {
            // Each call rereads and rewrites the whole file, keeping the other keys; the file is
            // created on first use.
            var items = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
            items[key] = value;
            File.WriteAllText(FilePath, items.ToString());
        }
    }
}
