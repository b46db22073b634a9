/*
 * Keeps upload records in one JSON file for each company code and account pair. ReadFile returns
 * the whole list and Save overwrites it, so callers read, change and save the full list.
 */
using System.Collections.Generic;

namespace InsuranceHelper.Util
{
    /// <summary>
    /// 保单上传记录, 按保险公司代码和账号各存一个文件
    /// </summary>
    public class PolicyRecordUtil
    {
        private readonly string path;

        public PolicyRecordUtil(string clientCode, string userName)
        {
            // For example, code "ABC" and user "u1" give PolicyRecord\ABC_u1.json. Characters
            // invalid in a file name become '_'.
            path = LocalFile.PathOf("PolicyRecord", clientCode + "_" + userName);
        }

        /// <summary>
        /// 没有记录文件时返回 null
        /// </summary>
        public List<PolicyRecord> ReadFile()
        {
            return LocalFile.Read<List<PolicyRecord>>(path);
        }

        public void Save(List<PolicyRecord> list)
        {
            LocalFile.Write(path, list);
        }
    }

    public class PolicyRecord
    {
        /// <summary>
        /// 保单号 (无则投保单号) + 险种
        /// </summary>
        public string ID { get; set; }
        public string ApplyPolicyNo { get; set; }
        public string PolicyNo { get; set; }
        public string InsuranceType { get; set; }
        public string PrintNo { get; set; }
        public bool Successful { get; set; }
        /// <summary>
        /// yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string DateTime { get; set; }
    }
}
