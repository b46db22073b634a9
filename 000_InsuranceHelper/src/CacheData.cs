/*
 * Keeps a per-user list of failed uploads in a JSON file. The list on disk follows memory because
 * the whole list is rewritten after each Add or Remove. The constructor loads the earlier list, or
 * starts empty when no file has been written yet.
 */
using System.Collections.Generic;

namespace InsuranceHelper
{
    /// <summary>
    /// 上传失败的保单页面, 留待批量上传
    /// </summary>
    public class CacheData
    {
        private readonly string path;

        public List<CacheItem> Items { get; private set; }

        public CacheData(string manNo)
        {
            path = LocalFile.PathOf("CacheData", manNo);
            // LocalFile.Read returns null for a missing file, so an empty list stands in and
            // CheckData starts false.
            Items = LocalFile.Read<List<CacheItem>>(path) ?? new List<CacheItem>();
        }

        /// <summary>
        /// 是否有待上传的数据
        /// </summary>
        public bool CheckData()
        {
            return Items.Count > 0;
        }

        public void Add(CacheItem item)
        {
            Items.Add(item);
            LocalFile.Write(path, Items);
        }

        public void Remove(CacheItem item)
        {
            // CacheItem does not override Equals, so Remove matches by reference. Pass the
            // instance taken from Items; an equal-looking copy removes nothing, though the file is
            // still rewritten.
            Items.Remove(item);
            LocalFile.Write(path, Items);
        }
    }

    /// <summary>
    /// 一次失败的上传: 页面源码和上传信息 (BaoDanInfoExt 的 JSON)
    /// </summary>
    public class CacheItem
    {
        public string CompName { get; set; }
        public string Time { get; set; }
        public bool IsGongbao { get; set; }
        public string Html { get; set; }
        public string Json { get; set; }
    }
}
