namespace InsuranceBrowser.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// 强类型资源类: 菜单图片
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("InsuranceBrowser.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap close
        {
            get { return (Bitmap)ResourceManager.GetObject("close", Culture); }
        }

        internal static Bitmap ins
        {
            get { return (Bitmap)ResourceManager.GetObject("ins", Culture); }
        }

        internal static Bitmap ie
        {
            get { return (Bitmap)ResourceManager.GetObject("ie", Culture); }
        }
    }
}
