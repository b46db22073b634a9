/*
 * Owner-drawn control that paints one upload record as two lines of text above a separator. It
 * docks to the top, so successive boxes stack into a list.
 */
using System.Drawing;
using System.Windows.Forms;
using InsuranceHelper.Util;

namespace InsuranceBrowserLib
{
    /// <summary>
    /// 一条保单上传记录: 单号, 险种, 印刷号, 是否成功, 时间
    /// </summary>
    public class PolicyBox : Control
    {
        public PolicyRecord PolicyRecord { get; set; }

        public PolicyBox()
        {
            Dock = DockStyle.Top;
            Height = 48;
            Width = 200;
            DoubleBuffered = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var record = PolicyRecord;
            if (record == null)
            {
                return;
            }
            // Falls back to the application number when the record has no policy number.
            var no = string.IsNullOrEmpty(record.PolicyNo) ? record.ApplyPolicyNo : record.PolicyNo;
            // Type code "0" prints as commercial and "1" as compulsory; any other code prints as
            // it is.
            var type = record.InsuranceType == "0" ? "商业" : record.InsuranceType == "1" ? "交强" : record.InsuranceType;
            e.Graphics.DrawString(no + "  " + type, Font, Brushes.Black, 4, 4);
            e.Graphics.DrawString((record.Successful ? "成功" : "失败") + "  " + record.PrintNo + "  " + record.DateTime, Font, record.Successful ? Brushes.Green : Brushes.Red, 4, 24);
            e.Graphics.DrawLine(Pens.LightGray, 0, Height - 1, Width, Height - 1);
        }
    }
}
