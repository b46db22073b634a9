namespace InsuranceBrowser
{
    partial class InsuranceAppForm
    {
        /// <summary>
        /// 必需的设计器变量
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsuranceAppForm));
            this.ContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuTitle_1 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStartIE = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStartDefaultBrowser = new System.Windows.Forms.ToolStripMenuItem();
            this.memuMore = new System.Windows.Forms.ToolStripMenuItem();
            this.spToolStripMenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.menuTitle_2 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDefaultOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOption0 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOption1 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOption2 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOption3 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOption4 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDefaultChannel = new System.Windows.Forms.ToolStripMenuItem();
            this.menuNewWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStartIEToolBar = new System.Windows.Forms.ToolStripMenuItem();
            this.ContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // ContextMenu
            // 
            this.ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuTitle_1,
            this.menuNewWindow,
            this.menuStartIEToolBar,
            this.menuStartIE,
            this.menuStartDefaultBrowser,
            this.memuMore,
            this.spToolStripMenuItem,
            this.menuTitle_2,
            this.menuDefaultOpen,
            this.menuDefaultChannel});
            this.ContextMenu.Name = "contextMenu";
            this.ContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ContextMenu.Size = new System.Drawing.Size(205, 228);
            this.ContextMenu.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.ContextMenu_Closing);
            // 
            // menuTitle_1
            // 
            this.menuTitle_1.Enabled = false;
            this.menuTitle_1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.menuTitle_1.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.menuTitle_1.Name = "menuTitle_1";
            this.menuTitle_1.Size = new System.Drawing.Size(204, 22);
            this.menuTitle_1.Text = "用其他方式打开:";
            // 
            // menuStartIE
            // 
            this.menuStartIE.Name = "menuStartIE";
            this.menuStartIE.Size = new System.Drawing.Size(204, 22);
            this.menuStartIE.Text = "IE浏览器(仅打开网页)";
            this.menuStartIE.Visible = false;
            this.menuStartIE.Click += new System.EventHandler(this.menuStartIE_Click);
            // 
            // menuStartDefaultBrowser
            // 
            this.menuStartDefaultBrowser.Name = "menuStartDefaultBrowser";
            this.menuStartDefaultBrowser.Size = new System.Drawing.Size(204, 22);
            this.menuStartDefaultBrowser.Text = "默认浏览器(仅打开网页)";
            this.menuStartDefaultBrowser.Visible = false;
            this.menuStartDefaultBrowser.Click += new System.EventHandler(this.menuStartDefaultBrowser_Click);
            // 
            // memuMore
            // 
            this.memuMore.Name = "memuMore";
            this.memuMore.Size = new System.Drawing.Size(204, 22);
            this.memuMore.Text = "更多 . . .";
            this.memuMore.Click += new System.EventHandler(this.memuMore_Click);
            // 
            // spToolStripMenuItem
            // 
            this.spToolStripMenuItem.Name = "spToolStripMenuItem";
            this.spToolStripMenuItem.Size = new System.Drawing.Size(201, 6);
            // 
            // menuTitle_2
            // 
            this.menuTitle_2.Enabled = false;
            this.menuTitle_2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.menuTitle_2.Name = "menuTitle_2";
            this.menuTitle_2.Size = new System.Drawing.Size(204, 22);
            this.menuTitle_2.Text = "默认设置:";
            // 
            // menuDefaultOpen
            // 
            this.menuDefaultOpen.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuOption0,
            this.menuOption1,
            this.menuOption2,
            this.menuOption3,
            this.menuOption4});
            this.menuDefaultOpen.Name = "menuDefaultOpen";
            this.menuDefaultOpen.Size = new System.Drawing.Size(204, 22);
            this.menuDefaultOpen.Text = "打开方式";
            this.menuDefaultOpen.DropDownOpening += new System.EventHandler(this.menuDefaultOpen_DropDownOpening);
            // 
            // menuOption0
            // 
            this.menuOption0.CheckOnClick = true;
            this.menuOption0.Name = "menuOption0";
            this.menuOption0.Size = new System.Drawing.Size(204, 22);
            this.menuOption0.Tag = "newTab";
            this.menuOption0.Text = "新选项卡 (本窗口)";
            // 
            // menuOption1
            // 
            this.menuOption1.CheckOnClick = true;
            this.menuOption1.Name = "menuOption1";
            this.menuOption1.Size = new System.Drawing.Size(204, 22);
            this.menuOption1.Tag = "newWindow";
            this.menuOption1.Text = "新窗口";
            // 
            // menuOption2
            // 
            this.menuOption2.CheckOnClick = true;
            this.menuOption2.Name = "menuOption2";
            this.menuOption2.Size = new System.Drawing.Size(204, 22);
            this.menuOption2.Tag = "IEToolBar";
            this.menuOption2.Text = "IE浏览器";
            // 
            // menuOption3
            // 
            this.menuOption3.CheckOnClick = true;
            this.menuOption3.Name = "menuOption3";
            this.menuOption3.Size = new System.Drawing.Size(204, 22);
            this.menuOption3.Tag = "IE";
            this.menuOption3.Text = "IE浏览器(仅打开网页)";
            this.menuOption3.Visible = false;
            // 
            // menuOption4
            // 
            this.menuOption4.CheckOnClick = true;
            this.menuOption4.Name = "menuOption4";
            this.menuOption4.Size = new System.Drawing.Size(204, 22);
            this.menuOption4.Tag = "defaultBrowser";
            this.menuOption4.Text = "默认浏览器(仅打开网页)";
            this.menuOption4.Visible = false;
            // 
            // menuDefaultChannel
            // 
            this.menuDefaultChannel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.menuDefaultChannel.Name = "menuDefaultChannel";
            this.menuDefaultChannel.Size = new System.Drawing.Size(204, 22);
            this.menuDefaultChannel.Text = "渠道-网址-密码";
            this.menuDefaultChannel.DropDownOpening += new System.EventHandler(this.menuDefaultChannel_DropDownOpening);
            // 
            // menuNewWindow
            // 
            this.menuNewWindow.Image = global::InsuranceBrowser.Properties.Resources.ins;
            this.menuNewWindow.Name = "menuNewWindow";
            this.menuNewWindow.Size = new System.Drawing.Size(204, 22);
            this.menuNewWindow.Text = "新窗口";
            this.menuNewWindow.Click += new System.EventHandler(this.menuNewWindow_Click);
            // 
            // menuStartIEToolBar
            // 
            this.menuStartIEToolBar.Image = global::InsuranceBrowser.Properties.Resources.ie;
            this.menuStartIEToolBar.Name = "menuStartIEToolBar";
            this.menuStartIEToolBar.Size = new System.Drawing.Size(204, 22);
            this.menuStartIEToolBar.Text = "IE浏览器";
            this.menuStartIEToolBar.Click += new System.EventHandler(this.menuStartIEToolBar_Click);
            // 
            // InsuranceAppForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "InsuranceAppForm";
            this.Text = "保险应用服务平台";
            this.OnFormActive += new System.Action(this.InsuranceAppForm_OnFormActive);
            this.OnFormDeactivate += new System.Action(this.InsuranceAppForm_OnFormDeactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InsuranceAppForm_FormClosing);
            this.Load += new System.EventHandler(this.InsuranceAppForm_Load);
            this.ContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ToolStripMenuItem menuTitle_1;
        private System.Windows.Forms.ToolStripMenuItem menuNewWindow;
        private System.Windows.Forms.ToolStripMenuItem menuStartIEToolBar;
        private System.Windows.Forms.ToolStripMenuItem menuStartDefaultBrowser;
        private System.Windows.Forms.ToolStripMenuItem menuStartIE;
        public System.Windows.Forms.ContextMenuStrip ContextMenu;
        private System.Windows.Forms.ToolStripMenuItem menuDefaultOpen;
        private System.Windows.Forms.ToolStripMenuItem menuOption0;
        private System.Windows.Forms.ToolStripMenuItem menuOption1;
        private System.Windows.Forms.ToolStripMenuItem menuOption2;
        private System.Windows.Forms.ToolStripMenuItem menuOption3;
        private System.Windows.Forms.ToolStripMenuItem menuOption4;
        private System.Windows.Forms.ToolStripSeparator spToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem menuTitle_2;
        private System.Windows.Forms.ToolStripMenuItem menuDefaultChannel;
        private System.Windows.Forms.ToolStripMenuItem memuMore;
    }
}
