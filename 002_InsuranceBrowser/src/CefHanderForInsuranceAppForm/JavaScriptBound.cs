/*
 * Forwards each page call to the matching InsuranceAppForm method through Control.Invoke, which
 * blocks the calling browser thread until the form's thread has run it and returns its result.
 */
using System;

namespace InsuranceBrowser.InsuranceBrowser.CefHanderForInsuranceAppForm
{
    /// <summary>
    /// 平台页面调用的对象 (ClientObject); 页面在浏览器线程调用, 这里转到窗体线程执行
    /// </summary>
    public class JavaScriptBound
    {
        /// <summary>
        /// The form whose thread runs every call; Invoke requires it to have a window handle.
        /// </summary>
        private readonly InsuranceAppForm form;

        public JavaScriptBound(InsuranceAppForm form)
        {
            this.form = form;
        }

        public string GetUserInfo()
        {
            // Invoke returns the delegate's result as object, hence the cast.
            return (string)form.Invoke(new Func<string>(form.GetUserInfo));
        }

        public void StartWeb(int compId)
        {
            form.Invoke(new Action(() => form.StartWeb(compId)));
        }

        /// <summary>
        /// compId arrives as a string here but as an int in StartWeb; each is passed on unchanged.
        /// </summary>
        public void RightMenu(string compId)
        {
            form.Invoke(new Action(() => form.RightMenu(compId)));
        }

        public void StartCatchPolicy()
        {
            form.Invoke(new Action(form.StartCatchPolicy));
        }

        public string GetVehCert()
        {
            return (string)form.Invoke(new Func<string>(form.GetVehCert));
        }
    }
}
