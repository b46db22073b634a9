using System.Configuration;
using System.ServiceModel;

namespace InsuranceHelper
{
    /// <summary>
    /// 连接保险应用服务平台的服务, 地址取自程序配置 ClientServiceUrl
    /// </summary>
    public static class WcfServer
    {
        private static ChannelFactory<IInsuranceClientService> factory;

        public static IInsuranceClientService GetSevice()
        {
            if (factory == null)
            {
                var binding = new BasicHttpBinding() { MaxReceivedMessageSize = int.MaxValue };
                binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                factory = new ChannelFactory<IInsuranceClientService>(binding, new EndpointAddress(ConfigurationManager.AppSettings["ClientServiceUrl"]));
            }
            return factory.CreateChannel();
        }
    }
}
