namespace InsuranceBrowserLib.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// 强类型资源类: 工具栏的后退/前进图片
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
                    resourceMan = new ResourceManager("InsuranceBrowserLib.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap back
        {
            get { return (Bitmap)ResourceManager.GetObject("back", Culture); }
        }

        internal static Bitmap back_gray
        {
            get { return (Bitmap)ResourceManager.GetObject("back_gray", Culture); }
        }

        internal static Bitmap forward
        {
            get { return (Bitmap)ResourceManager.GetObject("forward", Culture); }
        }

        internal static Bitmap forward_gray
        {
            get { return (Bitmap)ResourceManager.GetObject("forward_gray", Culture); }
        }
    }
}
