using System;
using System.ServiceModel;
using InsuranceHelper.Database;
using InsuranceHelper.WebReference;

namespace InsuranceHelper
{
    /// <summary>
    /// 保险应用服务平台 (伴随客户端) 提供的服务
    /// </summary>
    [ServiceContract]
    public interface IInsuranceClientService
    {
        /// <summary>
        /// 平台客户端的窗口句柄, 未登录时为 IntPtr.Zero
        /// </summary>
        [OperationContract]
        IntPtr GetClientHandle();

        /// <summary>
        /// 登记出单工作台主窗口的句柄
        /// </summary>
        [OperationContract]
        void SaveInsuranceBrowserHandle(IntPtr handle);

        [OperationContract]
        IntPtr GetInsuranceBrowserHandle();

        [OperationContract]
        void GetInfo(ref ManInfo manInfo, ref InsCompInfo insCompInfo, ref Customize customize);

        [OperationContract]
        compAndChannelResponse[] GetCompAndChannelResponse();

        /// <summary>
        /// 保存用户和当前保险公司 (null 为不修改)
        /// </summary>
        [OperationContract]
        void SaveInfo(ManInfo manInfo, InsCompInfo insCompInfo);

        /// <summary>
        /// 用 IE 打开 SaveInfo 保存的保险公司
        /// </summary>
        [OperationContract]
        void StartIE(bool withToolBar);
    }
}
