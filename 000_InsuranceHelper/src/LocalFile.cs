/*
 * Provides the JSON file store used by the cache, the default settings and the upload records.
 * PathOf makes sure the folder exists and turns a name into a usable file name. Read and Write map
 * a whole object to and from one UTF-8 file with Json.NET, and Write always replaces the full
 * content.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace InsuranceHelper
{
    /// <summary>
    /// 本机保存的 JSON 文件, 位于用户应用数据目录的 InsuranceBrowser 文件夹下
    /// </summary>
    internal static class LocalFile
    {
        public static string PathOf(string folder, string name)
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "InsuranceBrowser", folder);
            // CreateDirectory does nothing when the folder already exists, so PathOf can run on
            // every construction.
            Directory.CreateDirectory(dir);
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                // Each character that is invalid in a file name becomes '_', so "a/b" gives
                // a_b.json. Two different names can therefore share a file.
                name = name.Replace(c, '_');
            }
            return Path.Combine(dir, name + ".json");
        }

        /// <summary>
        /// 文件不存在时返回 default(T)
        /// </summary>
        public static T Read<T>(string path)
        {
            if (!File.Exists(path))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path, Encoding.UTF8));
        }

        public static void Write(string path, object value)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented), Encoding.UTF8);
        }
    }
}
