/*
 * SOAP client for the platform's upload and update-check service. Each synchronous method packs
 * its arguments into an object array in declared order. Invoke sends them as a wrapped
 * document/literal request, and element 0 of the reply is cast to commonResponse. getUpdateVi also
 * has an event-based asynchronous form: getUpdateViAsync starts the call, and its result comes
 * back through a cached callback that raises getUpdateViCompleted.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace InsuranceHelper.WebReference
{
    /// <summary>
    /// 平台服务 CompClientServiceImpl 的 SOAP 客户端 (document/literal, wrapped)
    /// </summary>
    [WebServiceBinding(Name = "CompClientServiceImplServiceSoapBinding", Namespace = CompClientServiceImplService.Namespace)]
    [XmlInclude(typeof(commonResponse))]
    public partial class CompClientServiceImplService : SoapHttpClientProtocol
    {
        /// <summary>
        /// The namespace of the request and response wrapper elements. Parameter and return
        /// elements are unqualified, so they carry no namespace.
        /// </summary>
        public const string Namespace = "http://service.client.platform/";

        /// <summary>
        /// Created on the first async call and reused, so repeated calls share one delegate.
        /// </summary>
        private SendOrPostCallback getUpdateViOperationCompleted;

        /// <summary>
        /// InvokeAsync captures the synchronization context of the calling thread, so when started
        /// from a form the handler runs on that form's thread.
        /// </summary>
        public event getUpdateViCompletedEventHandler getUpdateViCompleted;

        /// <summary>
        /// 检查新版本, 结果由 getUpdateViCompleted 返回
        /// </summary>
        public void getUpdateViAsync(string version, string compCode)
        {
            if (getUpdateViOperationCompleted == null)
            {
                getUpdateViOperationCompleted = OngetUpdateViOperationCompleted;
            }
            // The name must match the getUpdateVi method below, because Invoke finds the SOAP
            // mapping by method name. The argument order must match its parameters.
            InvokeAsync("getUpdateVi", new object[] { version, compCode }, getUpdateViOperationCompleted, null);
        }

        /// <summary>
        /// An empty SOAPAction is sent. Wrapped places the parameters inside a getUpdateVi element
        /// in Namespace, named after the C# parameter names.
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public commonResponse getUpdateVi([XmlElement(Form = XmlSchemaForm.Unqualified)] string version, [XmlElement(Form = XmlSchemaForm.Unqualified)] string compCode)
        {
            // Element 0 of the array Invoke returns is the return value; with no out parameters,
            // it is the only element.
            return (commonResponse)Invoke("getUpdateVi", new object[] { version, compCode })[0];
        }

        private void OngetUpdateViOperationCompleted(object arg)
        {
            // With no subscriber, the result is dropped.
            if (getUpdateViCompleted != null)
            {
                var invokeArgs = (InvokeCompletedEventArgs)arg;
                // Forwards Results, Error, Cancelled and UserState unchanged, so a failed call
                // still raises the event with Error set.
                getUpdateViCompleted(this, new getUpdateViCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// 上传单张保单
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public commonResponse save([XmlElement(Form = XmlSchemaForm.Unqualified)] string webData, [XmlElement(Form = XmlSchemaForm.Unqualified)] string html, [XmlElement(Form = XmlSchemaForm.Unqualified)] string json)
        {
            // Sends the elements webData, html and json in that order. The element names come from
            // the parameter names, so renaming a parameter changes what the server receives.
            return (commonResponse)Invoke("save", new object[] { webData, html, json })[0];
        }

        /// <summary>
        /// 共保上传: 商业险和交强险一起上传
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public commonResponse saveMore([XmlElement(Form = XmlSchemaForm.Unqualified)] string webData1, [XmlElement(Form = XmlSchemaForm.Unqualified)] string webData2, [XmlElement(Form = XmlSchemaForm.Unqualified)] string html1, [XmlElement(Form = XmlSchemaForm.Unqualified)] string html2, [XmlElement(Form = XmlSchemaForm.Unqualified)] string json)
        {
            // The order is both page data values, then both page sources, then the shared JSON.
            // Swapping two strings sends them under the wrong element names.
            return (commonResponse)Invoke("saveMore", new object[] { webData1, webData2, html1, html2, json })[0];
        }

        /// <summary>
        /// 上传投保单
        /// </summary>
        [SoapDocumentMethod("", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form = XmlSchemaForm.Unqualified)]
        public commonResponse saveVehicle([XmlElement(Form = XmlSchemaForm.Unqualified)] string webData, [XmlElement(Form = XmlSchemaForm.Unqualified)] string html, [XmlElement(Form = XmlSchemaForm.Unqualified)] string json)
        {
            // Has the same shape as save, sent to the saveVehicle operation.
            return (commonResponse)Invoke("saveVehicle", new object[] { webData, html, json })[0];
        }
    }

    /// <summary>
    /// Handler signature for getUpdateViCompleted.
    /// </summary>
    public delegate void getUpdateViCompletedEventHandler(object sender, getUpdateViCompletedEventArgs e);

    public class getUpdateViCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal getUpdateViCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public commonResponse Result
        {
            get
            {
                // Throws a TargetInvocationException wrapping Error when the call failed, or an
                // InvalidOperationException when it was cancelled. Check Error and Cancelled first
                // to avoid the throw.
                RaiseExceptionIfNecessary();
                return (commonResponse)results[0];
            }
        }
    }
}
