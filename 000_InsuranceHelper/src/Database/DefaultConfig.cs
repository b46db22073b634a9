/*
 * Remembers a user's last choices as a chain of lookups: a company id gives an option name and a
 * channel id, a channel id gives a URL id, and a URL id gives an account id. The constructor loads
 * the user's JSON file, or starts with four empty maps when no file exists. A caller walks the
 * chain by feeding each Get result into the next Get, and a missing link yields null at every
 * later step.
 */
using System.Collections.Generic;
using System.IO;

namespace InsuranceHelper.Database
{
    /// <summary>
    /// 用户的默认设置: 每个保险公司的打开方式和渠道, 每个渠道的网址, 每个网址的账号.
    /// Set/Clear 只改内存, Save 写入文件, Delete 删除全部
    /// </summary>
    public class DefaultConfig
    {
        private readonly string path;
        private Settings settings;

        /// <summary>
        /// Json.NET writes these four field names as the JSON keys, so renaming one drops the
        /// values already saved under the old name.
        /// </summary>
        private class Settings
        {
            public Dictionary<string, string> Options = new Dictionary<string, string>();
            public Dictionary<string, string> Channels = new Dictionary<string, string>();
            public Dictionary<string, string> Urls = new Dictionary<string, string>();
            public Dictionary<string, string> Accounts = new Dictionary<string, string>();
        }

        public DefaultConfig(string manNo)
        {
            path = LocalFile.PathOf("DefaultConfig", manNo);
            settings = LocalFile.Read<Settings>(path) ?? new Settings();
        }

        public string GetDefaultOptionName(string compId)
        {
            return get(settings.Options, compId);
        }

        public void SetDefaultOption(string compId, string option)
        {
            // Indexer assignment adds or overwrites, so setting the same company twice keeps only
            // the last option.
            settings.Options[compId] = option;
        }

        public string GetDefaultChannelId(string compId)
        {
            return get(settings.Channels, compId);
        }

        public void SetDefaultChannel(string compId, string channelId)
        {
            settings.Channels[compId] = channelId;
        }

        public void ClearDefaultChannel(string compId)
        {
            // Removing an absent key does nothing. Only this company's entry goes; URL and account
            // defaults keyed by that channel or its URLs remain.
            settings.Channels.Remove(compId);
        }

        public string GetDefaultUrlId(string channelId)
        {
            return get(settings.Urls, channelId);
        }

        public void SetDefaultUrl(string channelId, string urlId)
        {
            settings.Urls[channelId] = urlId;
        }

        public void ClearDefaultUrl(string channelId)
        {
            settings.Urls.Remove(channelId);
        }

        public string GetDefaultAccountId(string urlId)
        {
            return get(settings.Accounts, urlId);
        }

        public void SetDefaultAccount(string urlId, string accountId)
        {
            settings.Accounts[urlId] = accountId;
        }

        public void ClearDefaultAccount(string urlId)
        {
            settings.Accounts.Remove(urlId);
        }

        public void Save()
        {
            LocalFile.Write(path, settings);
        }

        public void Delete()
        {
            // Memory is reset first, so Get calls return null afterwards. File.Delete does not
            // throw when the file is already gone, so this also works for a user who never saved.
            settings = new Settings();
            File.Delete(path);
        }

        private static string get(Dictionary<string, string> map, string key)
        {
            string value;
            // The null check matters because Dictionary.TryGetValue throws on a null key. For
            // example, GetDefaultUrlId(GetDefaultChannelId(id)) returns null instead of throwing
            // when no channel was saved.
            return key != null && map.TryGetValue(key, out value) ? value : null;
        }
    }
}
