using System.Collections.Generic;
using InsuranceHelper.Database;

namespace InsuranceBrowser.CatchPolicy
{
    /// <summary>
    /// 一家保险公司系统的抓单策略: 登录, 查询保单列表, 取保单明细, 取投保单
    /// </summary>
    public interface ICatchPolicy
    {
        /// <summary>
        /// 所选的保险公司, 渠道, 网址和账号
        /// </summary>
        InsCompInfo InsCompInfo { get; set; }

        CatchPolicyForm ParentForm { set; }

        /// <summary>
        /// 从 Excel 导入的保单号, 替代查询得到的列表
        /// </summary>
        List<string> PolicyNoList { set; }

        bool Login();

        /// <summary>
        /// 按 ParentForm 的车牌号, 被保险人, 日期查询, 结果加入 ParentForm.table
        /// </summary>
        void QueryPolicyList();

        /// <summary>
        /// 列表中第 id 张保单的明细
        /// </summary>
        CatchResultData QueryPolicyDetail(int id);

        CatchResultData QueryPolicyDetailByNo(string policyNo);

        /// <summary>
        /// 查询投保单, 返回张数
        /// </summary>
        int QueryApplyPolicy();

        /// <summary>
        /// 第 id 张投保单的明细
        /// </summary>
        CatchResultData SubmitApplyPolicy(int id);

        void Close();
    }
}
