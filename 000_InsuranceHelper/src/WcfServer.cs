/*
 * Gives access to the platform client's WCF service. The channel factory is built once, on first
 * use, with a basic HTTP binding whose size quotas are raised to int.MaxValue so large replies are
 * accepted. Every GetSevice call opens a new channel wrapped in Client. Client forwards each
 * operation after clearing the thread's synchronization context for the length of the call.
 */
using System;
using System.ServiceModel;
using System.Threading;
using InsuranceHelper.Database;
using InsuranceHelper.WebReference;

namespace InsuranceHelper
{
    /// <summary>
    /// 连接保险应用服务平台的服务, 地址取自程序配置 ClientServiceUrl
    /// </summary>
    public static class WcfServer
    {
        /// <summary>
        /// Created on the first GetSevice call and reused. ClientServiceUrl is read only at that
        /// moment, so a later change to the setting has no effect in this process.
        /// </summary>
        private static ChannelFactory<IInsuranceClientService> factory;

        public static IInsuranceClientService GetSevice()
        {
            if (factory == null)
            {
                var binding = new BasicHttpBinding() { MaxReceivedMessageSize = int.MaxValue };
                binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                factory = new ChannelFactory<IInsuranceClientService>(binding, new EndpointAddress(AppSettings.Get("ClientServiceUrl")));
            }
            // A new channel is created on each call, while the factory and binding are shared.
            return new Client(factory.CreateChannel());
        }

        /// <summary>
        /// 调用时不带窗体线程的同步上下文: Mono 的 WCF 客户端在窗体线程上调用时,
        /// 会把完成通知投递到正在等待的窗体线程, 时常要等到超时
        /// </summary>
        private class Client : IInsuranceClientService
        {
            private readonly IInsuranceClientService channel;

            public Client(IInsuranceClientService channel)
            {
                this.channel = channel;
            }

            /// <summary>
            /// Clears the context, runs the method and restores the previous context in finally.
            /// The caller's thread gets its context back even when the call throws.
            /// </summary>
            private static T call<T>(Func<T> method)
            {
                var context = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(null);
                try
                {
                    return method();
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(context);
                }
            }

            public IntPtr GetClientHandle()
            {
                return call(channel.GetClientHandle);
            }

            public void SaveInsuranceBrowserHandle(IntPtr handle)
            {
                // Operations with no result return 0 so they fit call<T>.
                call(() => { channel.SaveInsuranceBrowserHandle(handle); return 0; });
            }

            public IntPtr GetInsuranceBrowserHandle()
            {
                return call(channel.GetInsuranceBrowserHandle);
            }

            public void GetInfo(ref ManInfo manInfo, ref InsCompInfo insCompInfo, ref Customize customize)
            {
                // A lambda cannot capture ref parameters, so the values are copied to locals,
                // passed by ref inside the lambda, and copied back. If the call throws, the
                // caller's arguments keep their old values.
                var man = manInfo;
                var comp = insCompInfo;
                var cust = customize;
                call(() => { channel.GetInfo(ref man, ref comp, ref cust); return 0; });
                manInfo = man;
                insCompInfo = comp;
                customize = cust;
            }

            public compAndChannelResponse[] GetCompAndChannelResponse()
            {
                return call(channel.GetCompAndChannelResponse);
            }

            public void SaveInfo(ManInfo manInfo, InsCompInfo insCompInfo)
            {
                call(() => { channel.SaveInfo(manInfo, insCompInfo); return 0; });
            }

            public void StartIE(bool withToolBar)
            {
                call(() => { channel.StartIE(withToolBar); return 0; });
            }
        }
    }
}
