namespace velviLix
{
    partial class Lay3Form
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Lay3Form));
            this.myLayouter1 = new SyriRel.myLayouter();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.プロパティPToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.追加ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.文字TToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.書誌BToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.要約AToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.要約請求項YToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.請求項CToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.詳細DToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.代表図FToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.図面RToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.コピーCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.貼り付けVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.切り取りTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.削除DToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.保存SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.公報種別毎作成CToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.公報種別毎削除DToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // myLayouter1
            // 
            this.myLayouter1.BackColor = System.Drawing.Color.White;
            this.myLayouter1.ContextMenuStrip = this.contextMenuStrip1;
            this.myLayouter1.Location = new System.Drawing.Point(2, 2);
            this.myLayouter1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.myLayouter1.Name = "myLayouter1";
            this.myLayouter1.Size = new System.Drawing.Size(509, 342);
            this.myLayouter1.TabIndex = 0;
            this.myLayouter1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.myLayouter1_MouseDoubleClick);
            this.myLayouter1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.myLayouter1_MouseClick);
            this.myLayouter1.SelectedIndexChanged += new SyriRel.myLayouter.myLayouterSelectedIndexChanged(this.myLayouter1_SelectedIndexChanged);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.プロパティPToolStripMenuItem,
            this.toolStripSeparator1,
            this.追加ToolStripMenuItem,
            this.toolStripSeparator2,
            this.コピーCToolStripMenuItem,
            this.貼り付けVToolStripMenuItem,
            this.切り取りTToolStripMenuItem,
            this.削除DToolStripMenuItem,
            this.toolStripSeparator3,
            this.保存SToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(130, 176);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // プロパティPToolStripMenuItem
            // 
            this.プロパティPToolStripMenuItem.Name = "プロパティPToolStripMenuItem";
            this.プロパティPToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.プロパティPToolStripMenuItem.Text = "プロパティ(&P)";
            this.プロパティPToolStripMenuItem.Click += new System.EventHandler(this.プロパティPToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(126, 6);
            // 
            // 追加ToolStripMenuItem
            // 
            this.追加ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.文字TToolStripMenuItem,
            this.書誌BToolStripMenuItem,
            this.要約AToolStripMenuItem,
            this.要約請求項YToolStripMenuItem,
            this.請求項CToolStripMenuItem,
            this.詳細DToolStripMenuItem,
            this.代表図FToolStripMenuItem,
            this.図面RToolStripMenuItem});
            this.追加ToolStripMenuItem.Name = "追加ToolStripMenuItem";
            this.追加ToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.追加ToolStripMenuItem.Text = "追加";
            // 
            // 文字TToolStripMenuItem
            // 
            this.文字TToolStripMenuItem.Name = "文字TToolStripMenuItem";
            this.文字TToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.文字TToolStripMenuItem.Text = "文字(&T)";
            this.文字TToolStripMenuItem.Click += new System.EventHandler(this.文字TToolStripMenuItem_Click);
            // 
            // 書誌BToolStripMenuItem
            // 
            this.書誌BToolStripMenuItem.Name = "書誌BToolStripMenuItem";
            this.書誌BToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.書誌BToolStripMenuItem.Text = "書誌(&B)";
            this.書誌BToolStripMenuItem.Click += new System.EventHandler(this.書誌BToolStripMenuItem_Click);
            // 
            // 要約AToolStripMenuItem
            // 
            this.要約AToolStripMenuItem.Name = "要約AToolStripMenuItem";
            this.要約AToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.要約AToolStripMenuItem.Text = "要約(&A)";
            this.要約AToolStripMenuItem.Click += new System.EventHandler(this.要約AToolStripMenuItem_Click);
            // 
            // 要約請求項YToolStripMenuItem
            // 
            this.要約請求項YToolStripMenuItem.Name = "要約請求項YToolStripMenuItem";
            this.要約請求項YToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.要約請求項YToolStripMenuItem.Text = "要約→請求項(&Y)";
            this.要約請求項YToolStripMenuItem.Click += new System.EventHandler(this.要約請求項YToolStripMenuItem_Click);
            // 
            // 請求項CToolStripMenuItem
            // 
            this.請求項CToolStripMenuItem.Name = "請求項CToolStripMenuItem";
            this.請求項CToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.請求項CToolStripMenuItem.Text = "請求項(&C)";
            this.請求項CToolStripMenuItem.Click += new System.EventHandler(this.請求項CToolStripMenuItem_Click);
            // 
            // 詳細DToolStripMenuItem
            // 
            this.詳細DToolStripMenuItem.Name = "詳細DToolStripMenuItem";
            this.詳細DToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.詳細DToolStripMenuItem.Text = "詳細(&D)";
            this.詳細DToolStripMenuItem.Click += new System.EventHandler(this.詳細DToolStripMenuItem_Click);
            // 
            // 代表図FToolStripMenuItem
            // 
            this.代表図FToolStripMenuItem.Name = "代表図FToolStripMenuItem";
            this.代表図FToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.代表図FToolStripMenuItem.Text = "代表図(&F)";
            this.代表図FToolStripMenuItem.Click += new System.EventHandler(this.代表図FToolStripMenuItem_Click);
            // 
            // 図面RToolStripMenuItem
            // 
            this.図面RToolStripMenuItem.Name = "図面RToolStripMenuItem";
            this.図面RToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.図面RToolStripMenuItem.Text = "図面(&R)";
            this.図面RToolStripMenuItem.Click += new System.EventHandler(this.図面RToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(126, 6);
            // 
            // コピーCToolStripMenuItem
            // 
            this.コピーCToolStripMenuItem.Name = "コピーCToolStripMenuItem";
            this.コピーCToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.コピーCToolStripMenuItem.Text = "コピー(&C)";
            this.コピーCToolStripMenuItem.Click += new System.EventHandler(this.コピーCToolStripMenuItem_Click);
            // 
            // 貼り付けVToolStripMenuItem
            // 
            this.貼り付けVToolStripMenuItem.Name = "貼り付けVToolStripMenuItem";
            this.貼り付けVToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.貼り付けVToolStripMenuItem.Text = "貼り付け(&V)";
            this.貼り付けVToolStripMenuItem.Click += new System.EventHandler(this.貼り付けVToolStripMenuItem_Click);
            // 
            // 切り取りTToolStripMenuItem
            // 
            this.切り取りTToolStripMenuItem.Name = "切り取りTToolStripMenuItem";
            this.切り取りTToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.切り取りTToolStripMenuItem.Text = "切り取り(&T)";
            this.切り取りTToolStripMenuItem.Click += new System.EventHandler(this.切り取りTToolStripMenuItem_Click);
            // 
            // 削除DToolStripMenuItem
            // 
            this.削除DToolStripMenuItem.Name = "削除DToolStripMenuItem";
            this.削除DToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.削除DToolStripMenuItem.Text = "削除(&D)";
            this.削除DToolStripMenuItem.Click += new System.EventHandler(this.削除DToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(126, 6);
            // 
            // 保存SToolStripMenuItem
            // 
            this.保存SToolStripMenuItem.Name = "保存SToolStripMenuItem";
            this.保存SToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.保存SToolStripMenuItem.Text = "保存(&S)";
            this.保存SToolStripMenuItem.Click += new System.EventHandler(this.保存SToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.AutoScroll = true;
            this.splitContainer1.Panel2.Controls.Add(this.myLayouter1);
            this.splitContainer1.Size = new System.Drawing.Size(609, 368);
            this.splitContainer1.SplitterDistance = 94;
            this.splitContainer1.TabIndex = 1;
            // 
            // treeView1
            // 
            this.treeView1.ContextMenuStrip = this.contextMenuStrip2;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(94, 368);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.公報種別毎作成CToolStripMenuItem,
            this.公報種別毎削除DToolStripMenuItem});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.Size = new System.Drawing.Size(171, 48);
            this.contextMenuStrip2.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip2_Opening);
            // 
            // 公報種別毎作成CToolStripMenuItem
            // 
            this.公報種別毎作成CToolStripMenuItem.Name = "公報種別毎作成CToolStripMenuItem";
            this.公報種別毎作成CToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
            this.公報種別毎作成CToolStripMenuItem.Text = "公報種別毎作成(&C)";
            this.公報種別毎作成CToolStripMenuItem.Click += new System.EventHandler(this.公報種別毎作成CToolStripMenuItem_Click);
            // 
            // 公報種別毎削除DToolStripMenuItem
            // 
            this.公報種別毎削除DToolStripMenuItem.Name = "公報種別毎削除DToolStripMenuItem";
            this.公報種別毎削除DToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
            this.公報種別毎削除DToolStripMenuItem.Text = "公報種別毎削除(&D)";
            this.公報種別毎削除DToolStripMenuItem.Click += new System.EventHandler(this.公報種別毎削除DToolStripMenuItem_Click);
            // 
            // Lay3Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(609, 368);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(292, 290);
            this.Name = "Lay3Form";
            this.Text = "Lay3Form";
            this.Load += new System.EventHandler(this.Lay3Form_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Lay3Form_Paint);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Lay3Form_FormClosing);
            this.Resize += new System.EventHandler(this.Lay3Form_Resize);
            this.TextChanged += new System.EventHandler(this.Lay3Form_TextChanged);
            this.contextMenuStrip1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        public SyriRel.myLayouter myLayouter1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem プロパティPToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem 削除DToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 追加ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 文字TToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 書誌BToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 要約AToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 要約請求項YToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 請求項CToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 詳細DToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 代表図FToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 図面RToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 保存SToolStripMenuItem;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        private System.Windows.Forms.ToolStripMenuItem 公報種別毎作成CToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 公報種別毎削除DToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem コピーCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 貼り付けVToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 切り取りTToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    }
}
