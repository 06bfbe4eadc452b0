namespace  calriRio
{
	partial class Form1
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem ファイルFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 開くOToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 閉じるCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ツールTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem オプションOToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ウインドウWToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem サーバメンテナンスUToolStripMenuItem;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem ヘルプHToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 目次CToolStripMenuItem;
        public string m_cdn = "";
        public string m_passwd = "";
        public System.Xml.XmlDocument m_doc = new System.Xml.XmlDocument();
        public  string m_login = "";
        public  string m_name = "";
        public  string m_uid = "";
        public  string m_gid = "";
        public  string m_sv_code = "";
        public  string m_sv_sn = "";
        public  string m_sv_limit = "";
        public  string m_sdi = "";

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.ファイルFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.開くOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.閉じるCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ｉｐｄｌ検索IToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ダウンロードファイルDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.サーバメンテナンスUToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ウインドウWToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ｉｐｄｌ検索IToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.ｉｐｄｌ一覧LToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ｉｐｄｌサブ一覧SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ダウンロード一覧DToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.テキスト表示TToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.抄録表示RToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.簡易抄録表示KToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.ダウンロードウインドウ整列AToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ツールTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.オプションOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.受信ＳＤＩSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.抄録ﾚｲｱｳﾀｰLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ヘルプHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.目次CToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.登録情報TToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ファイルFToolStripMenuItem,
            this.ウインドウWToolStripMenuItem,
            this.ツールTToolStripMenuItem,
            this.ヘルプHToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(708, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // ファイルFToolStripMenuItem
            // 
            this.ファイルFToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.開くOToolStripMenuItem,
            this.閉じるCToolStripMenuItem,
            this.toolStripSeparator1,
            this.ｉｐｄｌ検索IToolStripMenuItem,
            this.ダウンロードファイルDToolStripMenuItem,
            this.toolStripSeparator3,
            this.サーバメンテナンスUToolStripMenuItem});
            this.ファイルFToolStripMenuItem.Name = "ファイルFToolStripMenuItem";
            this.ファイルFToolStripMenuItem.Size = new System.Drawing.Size(66, 20);
            this.ファイルFToolStripMenuItem.Text = "ファイル(&F)";
            this.ファイルFToolStripMenuItem.DropDownOpening += new System.EventHandler(this.ファイルFToolStripMenuItem_DropDownOpening);
            // 
            // 開くOToolStripMenuItem
            // 
            this.開くOToolStripMenuItem.Name = "開くOToolStripMenuItem";
            this.開くOToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.開くOToolStripMenuItem.Text = "開く(&O)";
            this.開くOToolStripMenuItem.Click += new System.EventHandler(this.開くOToolStripMenuItem_Click);
            // 
            // 閉じるCToolStripMenuItem
            // 
            this.閉じるCToolStripMenuItem.Name = "閉じるCToolStripMenuItem";
            this.閉じるCToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.閉じるCToolStripMenuItem.Text = "閉じる(&C)";
            this.閉じるCToolStripMenuItem.Click += new System.EventHandler(this.閉じるCToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(162, 6);
            // 
            // ｉｐｄｌ検索IToolStripMenuItem
            // 
            this.ｉｐｄｌ検索IToolStripMenuItem.Name = "ｉｐｄｌ検索IToolStripMenuItem";
            this.ｉｐｄｌ検索IToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.ｉｐｄｌ検索IToolStripMenuItem.Text = "Ｉｐｄｌ検索(&I)";
            this.ｉｐｄｌ検索IToolStripMenuItem.Click += new System.EventHandler(this.ｉｐｄｌ検索IToolStripMenuItem_Click);
            // 
            // ダウンロードファイルDToolStripMenuItem
            // 
            this.ダウンロードファイルDToolStripMenuItem.Name = "ダウンロードファイルDToolStripMenuItem";
            this.ダウンロードファイルDToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.ダウンロードファイルDToolStripMenuItem.Text = "ダウンロード一覧(&D)";
            this.ダウンロードファイルDToolStripMenuItem.Click += new System.EventHandler(this.ダウンロードファイルDToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(162, 6);
            // 
            // サーバメンテナンスUToolStripMenuItem
            // 
            this.サーバメンテナンスUToolStripMenuItem.Name = "サーバメンテナンスUToolStripMenuItem";
            this.サーバメンテナンスUToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.サーバメンテナンスUToolStripMenuItem.Text = "DBメンテナンス(&U)";
            this.サーバメンテナンスUToolStripMenuItem.Click += new System.EventHandler(this.サーバメンテナンスUToolStripMenuItem_Click);
            // 
            // ウインドウWToolStripMenuItem
            // 
            this.ウインドウWToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ｉｐｄｌ検索IToolStripMenuItem1,
            this.ｉｐｄｌ一覧LToolStripMenuItem,
            this.ｉｐｄｌサブ一覧SToolStripMenuItem,
            this.ダウンロード一覧DToolStripMenuItem,
            this.テキスト表示TToolStripMenuItem,
            this.抄録表示RToolStripMenuItem,
            this.簡易抄録表示KToolStripMenuItem,
            this.toolStripSeparator2,
            this.ダウンロードウインドウ整列AToolStripMenuItem});
            this.ウインドウWToolStripMenuItem.Name = "ウインドウWToolStripMenuItem";
            this.ウインドウWToolStripMenuItem.Size = new System.Drawing.Size(79, 20);
            this.ウインドウWToolStripMenuItem.Text = "ウインドウ(&W)";
            this.ウインドウWToolStripMenuItem.DropDownOpening += new System.EventHandler(this.ウインドウWToolStripMenuItem_DropDownOpening);
            // 
            // ｉｐｄｌ検索IToolStripMenuItem1
            // 
            this.ｉｐｄｌ検索IToolStripMenuItem1.Name = "ｉｐｄｌ検索IToolStripMenuItem1";
            this.ｉｐｄｌ検索IToolStripMenuItem1.Size = new System.Drawing.Size(210, 22);
            this.ｉｐｄｌ検索IToolStripMenuItem1.Text = "Ｉｐｄｌ検索(&I)";
            this.ｉｐｄｌ検索IToolStripMenuItem1.Click += new System.EventHandler(this.ｉｐｄｌ検索IToolStripMenuItem1_Click);
            // 
            // ｉｐｄｌ一覧LToolStripMenuItem
            // 
            this.ｉｐｄｌ一覧LToolStripMenuItem.Name = "ｉｐｄｌ一覧LToolStripMenuItem";
            this.ｉｐｄｌ一覧LToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.ｉｐｄｌ一覧LToolStripMenuItem.Text = "Ｉｐｄｌ一覧(&L)";
            this.ｉｐｄｌ一覧LToolStripMenuItem.Click += new System.EventHandler(this.ｉｐｄｌ一覧LToolStripMenuItem_Click);
            // 
            // ｉｐｄｌサブ一覧SToolStripMenuItem
            // 
            this.ｉｐｄｌサブ一覧SToolStripMenuItem.Name = "ｉｐｄｌサブ一覧SToolStripMenuItem";
            this.ｉｐｄｌサブ一覧SToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.ｉｐｄｌサブ一覧SToolStripMenuItem.Text = "Ｉｐｄｌサブ一覧(&S)";
            this.ｉｐｄｌサブ一覧SToolStripMenuItem.Click += new System.EventHandler(this.ｉｐｄｌサブ一覧SToolStripMenuItem_Click);
            // 
            // ダウンロード一覧DToolStripMenuItem
            // 
            this.ダウンロード一覧DToolStripMenuItem.Name = "ダウンロード一覧DToolStripMenuItem";
            this.ダウンロード一覧DToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.ダウンロード一覧DToolStripMenuItem.Text = "ダウンロード一覧(&D)";
            this.ダウンロード一覧DToolStripMenuItem.Click += new System.EventHandler(this.ダウンロード一覧DToolStripMenuItem_Click);
            // 
            // テキスト表示TToolStripMenuItem
            // 
            this.テキスト表示TToolStripMenuItem.Name = "テキスト表示TToolStripMenuItem";
            this.テキスト表示TToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.テキスト表示TToolStripMenuItem.Text = "テキスト表示(&T)";
            this.テキスト表示TToolStripMenuItem.Click += new System.EventHandler(this.テキスト表示TToolStripMenuItem_Click);
            // 
            // 抄録表示RToolStripMenuItem
            // 
            this.抄録表示RToolStripMenuItem.Name = "抄録表示RToolStripMenuItem";
            this.抄録表示RToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.抄録表示RToolStripMenuItem.Text = "抄録表示(&R)";
            this.抄録表示RToolStripMenuItem.Click += new System.EventHandler(this.抄録表示RToolStripMenuItem_Click);
            // 
            // 簡易抄録表示KToolStripMenuItem
            // 
            this.簡易抄録表示KToolStripMenuItem.Name = "簡易抄録表示KToolStripMenuItem";
            this.簡易抄録表示KToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.簡易抄録表示KToolStripMenuItem.Text = "簡易抄録表示(&K)";
            this.簡易抄録表示KToolStripMenuItem.Click += new System.EventHandler(this.簡易抄録表示KToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(207, 6);
            // 
            // ダウンロードウインドウ整列AToolStripMenuItem
            // 
            this.ダウンロードウインドウ整列AToolStripMenuItem.Name = "ダウンロードウインドウ整列AToolStripMenuItem";
            this.ダウンロードウインドウ整列AToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.ダウンロードウインドウ整列AToolStripMenuItem.Text = "ダウンロードウインドウ整列(&A)";
            this.ダウンロードウインドウ整列AToolStripMenuItem.Click += new System.EventHandler(this.ダウンロードウインドウ整列AToolStripMenuItem_Click);
            // 
            // ツールTToolStripMenuItem
            // 
            this.ツールTToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.オプションOToolStripMenuItem,
            this.受信ＳＤＩSToolStripMenuItem,
            this.抄録ﾚｲｱｳﾀｰLToolStripMenuItem});
            this.ツールTToolStripMenuItem.Name = "ツールTToolStripMenuItem";
            this.ツールTToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.ツールTToolStripMenuItem.Text = "ツール(&T)";
            this.ツールTToolStripMenuItem.DropDownOpening += new System.EventHandler(this.ツールTToolStripMenuItem_DropDownOpening);
            // 
            // オプションOToolStripMenuItem
            // 
            this.オプションOToolStripMenuItem.Name = "オプションOToolStripMenuItem";
            this.オプションOToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.オプションOToolStripMenuItem.Text = "オプション(&O)";
            this.オプションOToolStripMenuItem.Click += new System.EventHandler(this.オプションOToolStripMenuItem_Click);
            // 
            // 受信ＳＤＩSToolStripMenuItem
            // 
            this.受信ＳＤＩSToolStripMenuItem.Name = "受信ＳＤＩSToolStripMenuItem";
            this.受信ＳＤＩSToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.受信ＳＤＩSToolStripMenuItem.Text = "受信メール(&S)";
            this.受信ＳＤＩSToolStripMenuItem.Click += new System.EventHandler(this.受信ＳＤＩSToolStripMenuItem_Click);
            // 
            // 抄録ﾚｲｱｳﾀｰLToolStripMenuItem
            // 
            this.抄録ﾚｲｱｳﾀｰLToolStripMenuItem.Name = "抄録ﾚｲｱｳﾀｰLToolStripMenuItem";
            this.抄録ﾚｲｱｳﾀｰLToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.抄録ﾚｲｱｳﾀｰLToolStripMenuItem.Text = "抄録ﾚｲｱｳﾀｰ(&L)";
            this.抄録ﾚｲｱｳﾀｰLToolStripMenuItem.Click += new System.EventHandler(this.抄録ﾚｲｱｳﾀｰLToolStripMenuItem_Click);
            // 
            // ヘルプHToolStripMenuItem
            // 
            this.ヘルプHToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.目次CToolStripMenuItem,
            this.登録情報TToolStripMenuItem});
            this.ヘルプHToolStripMenuItem.Name = "ヘルプHToolStripMenuItem";
            this.ヘルプHToolStripMenuItem.Size = new System.Drawing.Size(62, 20);
            this.ヘルプHToolStripMenuItem.Text = "ヘルプ(&H)";
            // 
            // 目次CToolStripMenuItem
            // 
            this.目次CToolStripMenuItem.Name = "目次CToolStripMenuItem";
            this.目次CToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.目次CToolStripMenuItem.Text = "目次(&C)";
            this.目次CToolStripMenuItem.Click += new System.EventHandler(this.目次CToolStripMenuItem_Click);
            // 
            // 登録情報TToolStripMenuItem
            // 
            this.登録情報TToolStripMenuItem.Name = "登録情報TToolStripMenuItem";
            this.登録情報TToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.登録情報TToolStripMenuItem.Text = "登録情報(&T)";
            this.登録情報TToolStripMenuItem.Click += new System.EventHandler(this.登録情報TToolStripMenuItem_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(708, 439);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
	}
}
