namespace velviLix
{
    partial class MainForm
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
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBox1 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.左揃えLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.上揃えTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.下揃えBToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.右揃えRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.幅を揃えるWToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.高さを揃えるHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripButton3,
            this.toolStripSeparator1,
            this.toolStripLabel1,
            this.toolStripComboBox1,
            this.toolStripDropDownButton1,
            this.toolStripButton4});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1200, 25);
            this.toolStrip1.TabIndex = 0;
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Text = "新規作成(&N)";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Text = "開く(&O)";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Text = "削除(&D)";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Text = "分割数";
            // 
            // toolStripComboBox1
            // 
            this.toolStripComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox1.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5"});
            this.toolStripComboBox1.Name = "toolStripComboBox1";
            this.toolStripComboBox1.Size = new System.Drawing.Size(50, 25);
            this.toolStripComboBox1.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox1_SelectedIndexChanged);
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.左揃えLToolStripMenuItem,
            this.上揃えTToolStripMenuItem,
            this.下揃えBToolStripMenuItem,
            this.右揃えRToolStripMenuItem,
            this.幅を揃えるWToolStripMenuItem,
            this.高さを揃えるHToolStripMenuItem});
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Text = "整列(&A)";
            // 
            // 左揃えLToolStripMenuItem
            // 
            this.左揃えLToolStripMenuItem.Name = "左揃えLToolStripMenuItem";
            this.左揃えLToolStripMenuItem.Tag = "0";
            this.左揃えLToolStripMenuItem.Text = "左揃え(&L)";
            this.左揃えLToolStripMenuItem.Click += new System.EventHandler(this.ArrangeToolStripMenuItem_Click);
            // 
            // 上揃えTToolStripMenuItem
            // 
            this.上揃えTToolStripMenuItem.Name = "上揃えTToolStripMenuItem";
            this.上揃えTToolStripMenuItem.Tag = "1";
            this.上揃えTToolStripMenuItem.Text = "上揃え(&T)";
            this.上揃えTToolStripMenuItem.Click += new System.EventHandler(this.ArrangeToolStripMenuItem_Click);
            // 
            // 下揃えBToolStripMenuItem
            // 
            this.下揃えBToolStripMenuItem.Name = "下揃えBToolStripMenuItem";
            this.下揃えBToolStripMenuItem.Tag = "2";
            this.下揃えBToolStripMenuItem.Text = "下揃え(&B)";
            this.下揃えBToolStripMenuItem.Click += new System.EventHandler(this.ArrangeToolStripMenuItem_Click);
            // 
            // 右揃えRToolStripMenuItem
            // 
            this.右揃えRToolStripMenuItem.Name = "右揃えRToolStripMenuItem";
            this.右揃えRToolStripMenuItem.Tag = "3";
            this.右揃えRToolStripMenuItem.Text = "右揃え(&R)";
            this.右揃えRToolStripMenuItem.Click += new System.EventHandler(this.ArrangeToolStripMenuItem_Click);
            // 
            // 幅を揃えるWToolStripMenuItem
            // 
            this.幅を揃えるWToolStripMenuItem.Name = "幅を揃えるWToolStripMenuItem";
            this.幅を揃えるWToolStripMenuItem.Tag = "10";
            this.幅を揃えるWToolStripMenuItem.Text = "幅を揃える(&W)";
            this.幅を揃えるWToolStripMenuItem.Click += new System.EventHandler(this.ArrangeToolStripMenuItem_Click);
            // 
            // 高さを揃えるHToolStripMenuItem
            // 
            this.高さを揃えるHToolStripMenuItem.Name = "高さを揃えるHToolStripMenuItem";
            this.高さを揃えるHToolStripMenuItem.Tag = "11";
            this.高さを揃えるHToolStripMenuItem.Text = "高さを揃える(&H)";
            this.高さを揃えるHToolStripMenuItem.Click += new System.EventHandler(this.ArrangeToolStripMenuItem_Click);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Text = "プロパティ(&P)";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Left;
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(0, 25);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(300, 795);
            this.listView1.TabIndex = 1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listView1_AfterLabelEdit);
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "名前";
            this.columnHeader1.Width = 110;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "作成者";
            this.columnHeader2.Width = 60;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "更新日";
            this.columnHeader3.Width = 80;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "分割";
            this.columnHeader4.Width = 40;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(300, 25);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 795);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1200, 820);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.toolStrip1);
            this.IsMdiContainer = true;
            this.Name = "MainForm";
            this.Text = "抄録レイアウター";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.MdiChildActivate += new System.EventHandler(this.MainForm_MdiChildActivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripButton toolStripButton3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox1;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem 左揃えLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 上揃えTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下揃えBToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 右揃えRToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 幅を揃えるWToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 高さを揃えるHToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripButton4;
        public System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Splitter splitter1;
    }
}
