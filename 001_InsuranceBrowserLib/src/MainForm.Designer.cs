namespace InsuranceBrowserLib
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.panelTop = new System.Windows.Forms.Panel();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnBack = new System.Windows.Forms.ToolStripButton();
            this.btnForward = new System.Windows.Forms.ToolStripButton();
            this.btnRefresh = new System.Windows.Forms.ToolStripButton();
            this.btnGoHmoe = new System.Windows.Forms.ToolStripButton();
            this.lbCompAndChannel = new System.Windows.Forms.ToolStripLabel();
            this.lbSplit = new System.Windows.Forms.ToolStripLabel();
            this.btnSubmit = new System.Windows.Forms.ToolStripButton();
            this.SubForGB = new System.Windows.Forms.ToolStripButton();
            this.btnSubmitAll = new System.Windows.Forms.ToolStripButton();
            this.btnTask = new System.Windows.Forms.ToolStripButton();
            this.btnHelp = new System.Windows.Forms.ToolStripButton();
            this.btnMng = new System.Windows.Forms.ToolStripButton();
            this.lbUser = new System.Windows.Forms.ToolStripLabel();
            this.lbVersion = new System.Windows.Forms.ToolStripLabel();
            this.btnMenu = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnClearHistory = new System.Windows.Forms.ToolStripMenuItem();
            this.btnRestoreConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.btnInternetOption = new System.Windows.Forms.ToolStripMenuItem();
            this.btnRunScript = new System.Windows.Forms.ToolStripMenuItem();
            this.testToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.test2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnProxy = new System.Windows.Forms.ToolStripMenuItem();
            this.textToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menubtnClearHistory = new System.Windows.Forms.ToolStripMenuItem();
            this.munubtnRestoreConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.menubtnInternetOption = new System.Windows.Forms.ToolStripMenuItem();
            this.menubtnProxy = new System.Windows.Forms.ToolStripMenuItem();
            this.menubtnCheckUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.menubtnAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.panelTop.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.toolStrip);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(3, 31);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(1018, 36);
            this.panelTop.TabIndex = 0;
            // 
            // toolStrip
            // 
            this.toolStrip.AutoSize = false;
            this.toolStrip.BackColor = System.Drawing.Color.White;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnBack,
            this.btnForward,
            this.btnRefresh,
            this.btnGoHmoe,
            this.lbCompAndChannel,
            this.lbSplit,
            this.btnSubmit,
            this.SubForGB,
            this.btnSubmitAll,
            this.btnTask,
            this.btnHelp,
            this.btnMng,
            this.lbUser,
            this.lbVersion,
            this.btnMenu});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.toolStrip.Size = new System.Drawing.Size(1018, 36);
            this.toolStrip.Stretch = true;
            this.toolStrip.TabIndex = 15;
            this.toolStrip.Text = "toolStrip1";
            // 
            // btnBack
            // 
            this.btnBack.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnBack.BackgroundImage")));
            this.btnBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBack.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBack.Margin = new System.Windows.Forms.Padding(5, 1, 12, 2);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(23, 33);
            this.btnBack.Text = "后退";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnForward
            // 
            this.btnForward.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnForward.BackgroundImage")));
            this.btnForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnForward.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnForward.Margin = new System.Windows.Forms.Padding(0, 1, 12, 2);
            this.btnForward.Name = "btnForward";
            this.btnForward.Size = new System.Drawing.Size(23, 33);
            this.btnForward.Text = "前进";
            this.btnForward.Click += new System.EventHandler(this.btnForward_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRefresh.BackgroundImage")));
            this.btnRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRefresh.Margin = new System.Windows.Forms.Padding(0, 1, 12, 2);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(23, 33);
            this.btnRefresh.Text = "刷新";
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // btnGoHmoe
            // 
            this.btnGoHmoe.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnGoHmoe.BackgroundImage")));
            this.btnGoHmoe.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnGoHmoe.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGoHmoe.Margin = new System.Windows.Forms.Padding(0, 1, 12, 2);
            this.btnGoHmoe.Name = "btnGoHmoe";
            this.btnGoHmoe.Size = new System.Drawing.Size(23, 33);
            this.btnGoHmoe.Text = "保险公司主页";
            this.btnGoHmoe.Click += new System.EventHandler(this.btnGoHmoe_Click);
            // 
            // lbCompAndChannel
            // 
            this.lbCompAndChannel.ActiveLinkColor = System.Drawing.Color.DimGray;
            this.lbCompAndChannel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lbCompAndChannel.Image = ((System.Drawing.Image)(resources.GetObject("lbCompAndChannel.Image")));
            this.lbCompAndChannel.IsLink = true;
            this.lbCompAndChannel.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lbCompAndChannel.LinkColor = System.Drawing.SystemColors.ControlText;
            this.lbCompAndChannel.Margin = new System.Windows.Forms.Padding(20, 1, 0, 2);
            this.lbCompAndChannel.Name = "lbCompAndChannel";
            this.lbCompAndChannel.Size = new System.Drawing.Size(60, 33);
            this.lbCompAndChannel.Text = "未选择";
            this.lbCompAndChannel.ToolTipText = "点击可切换保险公司";
            this.lbCompAndChannel.VisitedLinkColor = System.Drawing.SystemColors.ControlText;
            this.lbCompAndChannel.Click += new System.EventHandler(this.lbCompAndChannel_Click);
            this.lbCompAndChannel.TextChanged += new System.EventHandler(this.lbCompAndChannel_TextChanged);
            // 
            // lbSplit
            // 
            this.lbSplit.AutoSize = false;
            this.lbSplit.Name = "lbSplit";
            this.lbSplit.Size = new System.Drawing.Size(20, 33);
            // 
            // btnSubmit
            // 
            this.btnSubmit.BackColor = System.Drawing.Color.White;
            this.btnSubmit.Image = ((System.Drawing.Image)(resources.GetObject("btnSubmit.Image")));
            this.btnSubmit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSubmit.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btnSubmit.Size = new System.Drawing.Size(76, 33);
            this.btnSubmit.Text = "上传数据";
            this.btnSubmit.ToolTipText = "上传保单数据";
            this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
            // 
            // SubForGB
            // 
            this.SubForGB.BackColor = System.Drawing.Color.White;
            this.SubForGB.Image = ((System.Drawing.Image)(resources.GetObject("SubForGB.Image")));
            this.SubForGB.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.SubForGB.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.SubForGB.Name = "SubForGB";
            this.SubForGB.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.SubForGB.Size = new System.Drawing.Size(76, 33);
            this.SubForGB.Text = "共保上传";
            this.SubForGB.ToolTipText = "同时上传商业险和交强险";
            this.SubForGB.Click += new System.EventHandler(this.SubForGB_Click);
            // 
            // btnSubmitAll
            // 
            this.btnSubmitAll.BackColor = System.Drawing.Color.White;
            this.btnSubmitAll.Image = ((System.Drawing.Image)(resources.GetObject("btnSubmitAll.Image")));
            this.btnSubmitAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSubmitAll.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.btnSubmitAll.Name = "btnSubmitAll";
            this.btnSubmitAll.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btnSubmitAll.Size = new System.Drawing.Size(76, 33);
            this.btnSubmitAll.Text = "批量上传";
            this.btnSubmitAll.ToolTipText = "同时上传商业险和交强险";
            this.btnSubmitAll.Visible = false;
            this.btnSubmitAll.Click += new System.EventHandler(this.btnSubmitAll_Click);
            // 
            // btnTask
            // 
            this.btnTask.BackColor = System.Drawing.Color.White;
            this.btnTask.Image = ((System.Drawing.Image)(resources.GetObject("btnTask.Image")));
            this.btnTask.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnTask.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.btnTask.Name = "btnTask";
            this.btnTask.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btnTask.Size = new System.Drawing.Size(76, 33);
            this.btnTask.Text = "任务中心";
            this.btnTask.Click += new System.EventHandler(this.btnTask_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.BackColor = System.Drawing.Color.White;
            this.btnHelp.Image = ((System.Drawing.Image)(resources.GetObject("btnHelp.Image")));
            this.btnHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnHelp.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btnHelp.Size = new System.Drawing.Size(76, 33);
            this.btnHelp.Text = "使用帮助";
            this.btnHelp.ToolTipText = "使用使用帮助";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnMng
            // 
            this.btnMng.BackColor = System.Drawing.Color.White;
            this.btnMng.Image = ((System.Drawing.Image)(resources.GetObject("btnMng.Image")));
            this.btnMng.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMng.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.btnMng.Name = "btnMng";
            this.btnMng.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btnMng.Size = new System.Drawing.Size(76, 33);
            this.btnMng.Text = "账户管理";
            this.btnMng.ToolTipText = "管理保险公司的账号信息等";
            this.btnMng.Click += new System.EventHandler(this.btnMng_Click);
            // 
            // lbUser
            // 
            this.lbUser.Image = ((System.Drawing.Image)(resources.GetObject("lbUser.Image")));
            this.lbUser.Margin = new System.Windows.Forms.Padding(20, 1, 0, 2);
            this.lbUser.Name = "lbUser";
            this.lbUser.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lbUser.Size = new System.Drawing.Size(84, 33);
            this.lbUser.Text = "用户未登录";
            // 
            // lbVersion
            // 
            this.lbVersion.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lbVersion.Margin = new System.Windows.Forms.Padding(10, 1, 0, 2);
            this.lbVersion.Name = "lbVersion";
            this.lbVersion.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lbVersion.Size = new System.Drawing.Size(68, 33);
            this.lbVersion.Text = "出单工作台";
            // 
            // btnMenu
            // 
            this.btnMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnClearHistory,
            this.btnRestoreConfig,
            this.btnInternetOption,
            this.btnRunScript,
            this.testToolStripMenuItem,
            this.test2ToolStripMenuItem,
            this.btnProxy,
            this.textToolStripMenuItem});
            this.btnMenu.Image = ((System.Drawing.Image)(resources.GetObject("btnMenu.Image")));
            this.btnMenu.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnMenu.Margin = new System.Windows.Forms.Padding(10, 1, 1, 2);
            this.btnMenu.Name = "btnMenu";
            this.btnMenu.ShowDropDownArrow = false;
            this.btnMenu.Size = new System.Drawing.Size(20, 33);
            this.btnMenu.Text = "设置";
            this.btnMenu.DropDownOpening += new System.EventHandler(this.btnMenu_DropDownOpening);
            // 
            // btnClearHistory
            // 
            this.btnClearHistory.Name = "btnClearHistory";
            this.btnClearHistory.Size = new System.Drawing.Size(152, 22);
            this.btnClearHistory.Text = "删除缓存";
            this.btnClearHistory.Click += new System.EventHandler(this.btnClearHistory_Click);
            // 
            // btnRestoreConfig
            // 
            this.btnRestoreConfig.Name = "btnRestoreConfig";
            this.btnRestoreConfig.Size = new System.Drawing.Size(152, 22);
            this.btnRestoreConfig.Text = "清除默认";
            this.btnRestoreConfig.Click += new System.EventHandler(this.btnRestoreConfig_Click);
            // 
            // btnInternetOption
            // 
            this.btnInternetOption.Name = "btnInternetOption";
            this.btnInternetOption.Size = new System.Drawing.Size(152, 22);
            this.btnInternetOption.Text = "Internet 选项";
            this.btnInternetOption.Click += new System.EventHandler(this.btnInternetOption_Click);
            // 
            // btnRunScript
            // 
            this.btnRunScript.Name = "btnRunScript";
            this.btnRunScript.Size = new System.Drawing.Size(152, 22);
            this.btnRunScript.Text = "运行脚本";
            this.btnRunScript.Visible = false;
            this.btnRunScript.Click += new System.EventHandler(this.btnRunScript_Click);
            // 
            // testToolStripMenuItem
            // 
            this.testToolStripMenuItem.Name = "testToolStripMenuItem";
            this.testToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.testToolStripMenuItem.Text = "抓单中心";
            this.testToolStripMenuItem.Visible = false;
            // 
            // test2ToolStripMenuItem
            // 
            this.test2ToolStripMenuItem.Name = "test2ToolStripMenuItem";
            this.test2ToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.test2ToolStripMenuItem.Text = "任务中心";
            this.test2ToolStripMenuItem.Visible = false;
            // 
            // btnProxy
            // 
            this.btnProxy.Name = "btnProxy";
            this.btnProxy.Size = new System.Drawing.Size(152, 22);
            this.btnProxy.Text = "VPN网络代理";
            this.btnProxy.ToolTipText = "点击关闭或开启VPN网络代理 (勾上为打开, 未勾上则为关闭状态)";
            this.btnProxy.Click += new System.EventHandler(this.btnProxy_Click);
            // 
            // textToolStripMenuItem
            // 
            this.textToolStripMenuItem.Name = "textToolStripMenuItem";
            this.textToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.textToolStripMenuItem.Text = "text";
            this.textToolStripMenuItem.Visible = false;
            this.textToolStripMenuItem.Click += new System.EventHandler(this.textToolStripMenuItem_Click);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menubtnClearHistory,
            this.munubtnRestoreConfig,
            this.menubtnInternetOption,
            this.menubtnProxy,
            this.menubtnCheckUpdate,
            this.menubtnAbout});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.contextMenuStrip.Size = new System.Drawing.Size(153, 158);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // menubtnClearHistory
            // 
            this.menubtnClearHistory.Name = "menubtnClearHistory";
            this.menubtnClearHistory.Size = new System.Drawing.Size(152, 22);
            this.menubtnClearHistory.Text = "删除缓存";
            this.menubtnClearHistory.ToolTipText = "删除浏览器缓存";
            this.menubtnClearHistory.Click += new System.EventHandler(this.menubtnClearHistory_Click);
            // 
            // munubtnRestoreConfig
            // 
            this.munubtnRestoreConfig.Name = "munubtnRestoreConfig";
            this.munubtnRestoreConfig.Size = new System.Drawing.Size(152, 22);
            this.munubtnRestoreConfig.Text = "重置默认";
            this.munubtnRestoreConfig.ToolTipText = "重置默认设置(保险公司渠道 账号 密码 打开方式)";
            this.munubtnRestoreConfig.Click += new System.EventHandler(this.munubtnRestoreConfig_Click);
            // 
            // menubtnInternetOption
            // 
            this.menubtnInternetOption.Name = "menubtnInternetOption";
            this.menubtnInternetOption.Size = new System.Drawing.Size(152, 22);
            this.menubtnInternetOption.Text = "Internet选项";
            this.menubtnInternetOption.Click += new System.EventHandler(this.menubtnInternetOption_Click);
            // 
            // menubtnProxy
            // 
            this.menubtnProxy.Name = "menubtnProxy";
            this.menubtnProxy.Size = new System.Drawing.Size(152, 22);
            this.menubtnProxy.Text = "VPN网络代理";
            this.menubtnProxy.ToolTipText = "点击关闭或开启VPN网络代理 (勾上为打开, 未勾上则为关闭状态)";
            this.menubtnProxy.Click += new System.EventHandler(this.menubtnProxy_Click);
            // 
            // menubtnCheckUpdate
            // 
            this.menubtnCheckUpdate.Name = "menubtnCheckUpdate";
            this.menubtnCheckUpdate.Size = new System.Drawing.Size(152, 22);
            this.menubtnCheckUpdate.Text = "检查更新";
            this.menubtnCheckUpdate.Click += new System.EventHandler(this.menubtnCheckUpdate_Click);
            // 
            // menubtnAbout
            // 
            this.menubtnAbout.Name = "menubtnAbout";
            this.menubtnAbout.Size = new System.Drawing.Size(152, 22);
            this.menubtnAbout.Text = "关于";
            this.menubtnAbout.Click += new System.EventHandler(this.menubtnAbout_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CaptionColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(236)))), ((int)(((byte)(245)))));
            this.CaptionColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(236)))), ((int)(((byte)(245)))));
            this.ClientSize = new System.Drawing.Size(1024, 481);
            this.Controls.Add(this.panelTop);
            this.DropDwon = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "出单工作台";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.OnCloseBoxClick += new System.Action(this.MainForm_OnCloseBoxClick);
            this.OnDropDownClick += new System.Action<object>(this.MainForm_OnDropDownClick);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.Controls.SetChildIndex(this.panelTop, 0);
            this.panelTop.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton btnBack;
        private System.Windows.Forms.ToolStripButton btnForward;
        private System.Windows.Forms.ToolStripButton btnRefresh;
        private System.Windows.Forms.ToolStripButton btnGoHmoe;
        private System.Windows.Forms.ToolStripLabel lbCompAndChannel;
        private System.Windows.Forms.ToolStripLabel lbSplit;
        private System.Windows.Forms.ToolStripButton btnSubmit;
        private System.Windows.Forms.ToolStripButton SubForGB;
        private System.Windows.Forms.ToolStripButton btnSubmitAll;
        private System.Windows.Forms.ToolStripButton btnTask;
        private System.Windows.Forms.ToolStripButton btnHelp;
        private System.Windows.Forms.ToolStripButton btnMng;
        private System.Windows.Forms.ToolStripLabel lbUser;
        private System.Windows.Forms.ToolStripLabel lbVersion;
        private System.Windows.Forms.ToolStripDropDownButton btnMenu;
        private System.Windows.Forms.ToolStripMenuItem btnClearHistory;
        private System.Windows.Forms.ToolStripMenuItem btnRestoreConfig;
        private System.Windows.Forms.ToolStripMenuItem btnInternetOption;
        private System.Windows.Forms.ToolStripMenuItem btnRunScript;
        private System.Windows.Forms.ToolStripMenuItem testToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem test2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem btnProxy;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem menubtnClearHistory;
        private System.Windows.Forms.ToolStripMenuItem munubtnRestoreConfig;
        private System.Windows.Forms.ToolStripMenuItem menubtnInternetOption;
        private System.Windows.Forms.ToolStripMenuItem menubtnProxy;
        private System.Windows.Forms.ToolStripMenuItem menubtnCheckUpdate;
        private System.Windows.Forms.ToolStripMenuItem menubtnAbout;
        private System.Windows.Forms.ToolStripMenuItem textToolStripMenuItem;
    }
}
