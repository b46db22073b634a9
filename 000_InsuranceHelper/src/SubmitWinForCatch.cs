/*
 * Shows a confirmation dialog before an upload. The caller sets compInfo, BaoDanInfoExt and the
 * flags before showing it, because the Load handler reads them. That handler builds a title and
 * one text box for each number the company requires, prefilled from BaoDanInfoExt. The upload
 * button copies every trimmed box back into BaoDanInfoExt through its stored setter and returns
 * OK. Cancel writes nothing back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using InsuranceHelper.Database;

namespace InsuranceHelper
{
    /// <summary>
    /// 上传前的确认窗口: 按保险公司的要求填写保卡号, 标志号, 发票号, 原始单号, 写入 BaoDanInfoExt
    /// </summary>
    public class SubmitWinForCatch : Form
    {
        /// <summary>
        /// Must be set before the form loads, since Load reads CompName and the four Has flags from
        /// it.
        /// </summary>
        public InsCompInfo compInfo;

        public BaoDanInfoExt BaoDanInfoExt { get; set; }

        /// <summary>
        /// 0 商业险, 1 交强险
        /// </summary>
        public string InsuranceType { get; set; }

        public bool IsGongbao { get; set; }

        public bool IsAll { get; set; }

        private readonly string clientCode;
        private readonly TableLayoutPanel layout = new TableLayoutPanel();
        /// <summary>
        /// Maps each input box to the setter that writes its text into BaoDanInfoExt. The OK
        /// handler walks this map, so any box added through addInput is saved without further code.
        /// </summary>
        private readonly Dictionary<TextBox, Action<string>> inputs = new Dictionary<TextBox, Action<string>>();

        public SubmitWinForCatch(string clientCode)
        {
            this.clientCode = clientCode;
            Text = "上传保单";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(320, 200);
            layout.Dock = DockStyle.Fill;
            layout.ColumnCount = 2;
            layout.Padding = new Padding(10);
            Controls.Add(layout);
            // The rows are built on Load rather than here, so properties assigned after
            // construction still shape the form.
            Load += SubmitWinForCatch_Load;
        }

        private void SubmitWinForCatch_Load(object sender, EventArgs e)
        {
            // IsGongbao wins over IsAll, and IsAll wins over InsuranceType. For example, false,
            // false and "1" give the compulsory-insurance title, while any type other than "0" or
            // "1" gives the generic one.
            var title = IsGongbao ? "共保上传 (商业险 + 交强险)" : IsAll ? "全部上传选中的保单" : InsuranceType == "0" ? "上传商业险保单" : InsuranceType == "1" ? "上传交强险保单" : "上传保单";
            addRow(new Label() { Text = title, AutoSize = true, Font = new Font(Font, FontStyle.Bold) }, null);
            addRow(new Label() { Text = "保险公司", AutoSize = true }, new Label() { Text = compInfo.CompName + " (" + clientCode + ")", AutoSize = true });
            if (compInfo.HasBkNo)
            {
                addInput("保卡号", BaoDanInfoExt.printNo, v => BaoDanInfoExt.printNo = v);
            }
            if (compInfo.HasBzNo)
            {
                addInput("标志号", BaoDanInfoExt.standNo, v => BaoDanInfoExt.standNo = v);
            }
            if (compInfo.HasFpNo)
            {
                addInput("发票号", BaoDanInfoExt.fpNo, v => BaoDanInfoExt.fpNo = v);
            }
            if (compInfo.HasYsNo)
            {
                // This box always starts empty, so its text replaces onInsuranceNo even when
                // nothing is typed.
                addInput("原始单号", "", v => BaoDanInfoExt.onInsuranceNo = v);
            }
            var ok = new Button() { Text = "上传", DialogResult = DialogResult.OK };
            var cancel = new Button() { Text = "取消", DialogResult = DialogResult.Cancel };
            // The values are written in the Click handler, so they are in BaoDanInfoExt before
            // ShowDialog returns OK.
            ok.Click += (s, a) =>
            {
                foreach (var input in inputs)
                {
                    // Trim turns a box holding only spaces into "".
                    input.Value(input.Key.Text.Trim());
                }
            };
            addRow(ok, cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void addInput(string label, string value, Action<string> write)
        {
            var box = new TextBox() { Text = value, Width = 180 };
            inputs.Add(box, write);
            addRow(new Label() { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, box);
        }

        private void addRow(Control left, Control right)
        {
            // RowCount starts at 0 and grows by one per call, so rows stack in call order. A row
            // with no right control spans both columns.
            layout.Controls.Add(left, 0, layout.RowCount);
            if (right != null)
            {
                layout.Controls.Add(right, 1, layout.RowCount);
            }
            else
            {
                layout.SetColumnSpan(left, 2);
            }
            layout.RowCount++;
        }
    }
}
