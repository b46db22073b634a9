/*
 * Paints a grey overlay with the opacity given at construction, optionally with centred loading
 * text, and shows a wait cursor over it. The transparent back color and double buffering let the
 * parent show through the grey without flicker.
 */
using System.Drawing;
using System.Windows.Forms;

namespace InsuranceBrowser
{
    /// <summary>
    /// 半透明遮罩: 盖住父控件, 阻止操作, 可显示"正在加载"
    /// </summary>
    public class OpaqueLayer : Control
    {
        /// <summary>
        /// Must be 0 to 255, as Color.FromArgb requires; for example 128 gives half-opaque grey.
        /// </summary>
        private readonly int alpha;
        private readonly bool showLoadingImage;

        public OpaqueLayer(int alpha, bool showLoadingImage)
        {
            this.alpha = alpha;
            this.showLoadingImage = showLoadingImage;
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            BackColor = Color.Transparent;
            Cursor = Cursors.WaitCursor;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var brush = new SolidBrush(Color.FromArgb(alpha, Color.Gray)))
            {
                // The whole client area is filled on every paint, so the overlay covers whatever
                // size it is given.
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
            if (showLoadingImage)
            {
                TextRenderer.DrawText(e.Graphics, "正在加载, 请稍候...", Font, ClientRectangle, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }
}
