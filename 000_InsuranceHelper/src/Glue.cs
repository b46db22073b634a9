using System.Text;

namespace InsuranceHelper
{
    /// <summary>
    /// 浏览器选项卡的操作, 由工具栏调用
    /// </summary>
    public interface IWebOperation
    {
        void Navigate(string url);
        void GoBack();
        void GoForward();
        void Refresh();
        /// <summary>
        /// 在页面中运行用户选择的 .js 文件
        /// </summary>
        void RunScript();
        /// <summary>
        /// 上传当前页面的保单
        /// </summary>
        void Submit();
        /// <summary>
        /// 共保上传: 当前页面同时含商业险和交强险
        /// </summary>
        void SubmitForGongbao();
        void ClearCache();
        bool IsChrome { get; }
        bool IsChromePopup { get; }
    }

    /// <summary>
    /// 保险应用服务平台页面的操作
    /// </summary>
    public interface IInsAppOperation
    {
        void GotoInsCenter();
        void GotoTastCenter(string taskId_insId);
    }

    /// <summary>
    /// 登录页是否还要自动填入账号
    /// </summary>
    public static class LoginPage
    {
        /// <summary>
        /// Static, so every tab sees the same value. It is false until some code sets it.
        /// </summary>
        public static bool CanInput { get; set; }
    }

    /// <summary>
    /// 下拉框的一项: 显示 text, 取值 Value
    /// </summary>
    public class ComboxItem
    {
        public string Text { get; set; }
        public string Value { get; set; }

        public ComboxItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public override string ToString()
        {
            // ComboBox displays ToString when no DisplayMember is set, so the list shows Text
            // while code reads Value from the selected item.
            return Text;
        }
    }

    public static class Unicode
    {
        /// <summary>
        /// 非 ASCII 字符转为 \uXXXX
        /// </summary>
        public static string ToUnicode(string s)
        {
            var sb = new StringBuilder();
            foreach (var c in s)
            {
                if (c < 128)
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
            }
            return sb.ToString();
        }
    }
}
