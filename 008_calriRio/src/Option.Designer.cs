namespace calriRio
{
	partial class Option
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.CheckBox checkBox4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown numericUpDown1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.NumericUpDown numericUpDown2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.CheckBox checkBox5;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.NumericUpDown numericUpDown3;
		private System.Windows.Forms.NumericUpDown numericUpDown4;
		private System.Windows.Forms.NumericUpDown numericUpDown5;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.NumericUpDown numericUpDown6;
		private System.Windows.Forms.NumericUpDown numericUpDown7;
		private System.Windows.Forms.NumericUpDown numericUpDown8;
		private System.Windows.Forms.ComboBox comboBox3;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.NumericUpDown numericUpDown9;
		private System.Windows.Forms.NumericUpDown numericUpDown10;
		private System.Windows.Forms.NumericUpDown numericUpDown11;
		private System.Windows.Forms.NumericUpDown numericUpDown12;
		private System.Windows.Forms.ComboBox comboBox4;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.NumericUpDown numericUpDown13;
		private System.Windows.Forms.NumericUpDown numericUpDown14;
		private System.Windows.Forms.NumericUpDown numericUpDown15;
		private System.Windows.Forms.NumericUpDown numericUpDown16;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.NumericUpDown numericUpDown17;
		private System.Windows.Forms.NumericUpDown numericUpDown18;
		private System.Windows.Forms.NumericUpDown numericUpDown19;
		private System.Windows.Forms.ComboBox comboBox5;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.NumericUpDown numericUpDown20;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.NumericUpDown numericUpDown21;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.NumericUpDown numericUpDown22;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.NumericUpDown numericUpDown23;
		private System.Windows.Forms.ComboBox comboBox6;
		private System.Windows.Forms.CheckBox checkBox6;
		private System.Windows.Forms.NumericUpDown numericUpDown24;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。コードをエディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.checkBox3 = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.button3 = new System.Windows.Forms.Button();
			this.checkBox4 = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.numericUpDown2 = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.checkBox5 = new System.Windows.Forms.CheckBox();
			this.label15 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.label18 = new System.Windows.Forms.Label();
			this.label19 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.numericUpDown3 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown4 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown5 = new System.Windows.Forms.NumericUpDown();
			this.label11 = new System.Windows.Forms.Label();
			this.numericUpDown6 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown7 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown8 = new System.Windows.Forms.NumericUpDown();
			this.comboBox3 = new System.Windows.Forms.ComboBox();
			this.label12 = new System.Windows.Forms.Label();
			this.numericUpDown9 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown10 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown11 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown12 = new System.Windows.Forms.NumericUpDown();
			this.comboBox4 = new System.Windows.Forms.ComboBox();
			this.label13 = new System.Windows.Forms.Label();
			this.numericUpDown13 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown14 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown15 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown16 = new System.Windows.Forms.NumericUpDown();
			this.label14 = new System.Windows.Forms.Label();
			this.numericUpDown17 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown18 = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown19 = new System.Windows.Forms.NumericUpDown();
			this.comboBox5 = new System.Windows.Forms.ComboBox();
			this.label20 = new System.Windows.Forms.Label();
			this.numericUpDown20 = new System.Windows.Forms.NumericUpDown();
			this.label21 = new System.Windows.Forms.Label();
			this.numericUpDown21 = new System.Windows.Forms.NumericUpDown();
			this.label22 = new System.Windows.Forms.Label();
			this.numericUpDown22 = new System.Windows.Forms.NumericUpDown();
			this.label23 = new System.Windows.Forms.Label();
			this.numericUpDown23 = new System.Windows.Forms.NumericUpDown();
			this.comboBox6 = new System.Windows.Forms.ComboBox();
			this.checkBox6 = new System.Windows.Forms.CheckBox();
			this.numericUpDown24 = new System.Windows.Forms.NumericUpDown();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown8)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown9)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown10)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown11)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown12)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown13)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown14)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown15)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown17)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown18)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown19)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown20)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown21)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown22)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown23)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown24)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Location = new System.Drawing.Point(12, 12);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(460, 330);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.numericUpDown2);
			this.tabPage1.Controls.Add(this.label5);
			this.tabPage1.Controls.Add(this.numericUpDown1);
			this.tabPage1.Controls.Add(this.label4);
			this.tabPage1.Controls.Add(this.comboBox2);
			this.tabPage1.Controls.Add(this.label3);
			this.tabPage1.Controls.Add(this.comboBox1);
			this.tabPage1.Controls.Add(this.label2);
			this.tabPage1.Controls.Add(this.checkBox4);
			this.tabPage1.Controls.Add(this.button3);
			this.tabPage1.Controls.Add(this.textBox1);
			this.tabPage1.Controls.Add(this.label1);
			this.tabPage1.Controls.Add(this.checkBox3);
			this.tabPage1.Controls.Add(this.checkBox2);
			this.tabPage1.Controls.Add(this.checkBox1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(452, 304);
			this.tabPage1.TabIndex = 1;
			this.tabPage1.Text = "一般";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.checkBox5);
			this.tabPage2.Controls.Add(this.textBox2);
			this.tabPage2.Controls.Add(this.label6);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(452, 304);
			this.tabPage2.TabIndex = 2;
			this.tabPage2.Text = "テキスト";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.numericUpDown24);
			this.tabPage3.Controls.Add(this.checkBox6);
			this.tabPage3.Controls.Add(this.comboBox6);
			this.tabPage3.Controls.Add(this.numericUpDown23);
			this.tabPage3.Controls.Add(this.label23);
			this.tabPage3.Controls.Add(this.numericUpDown22);
			this.tabPage3.Controls.Add(this.label22);
			this.tabPage3.Controls.Add(this.numericUpDown21);
			this.tabPage3.Controls.Add(this.label21);
			this.tabPage3.Controls.Add(this.numericUpDown20);
			this.tabPage3.Controls.Add(this.label20);
			this.tabPage3.Controls.Add(this.comboBox5);
			this.tabPage3.Controls.Add(this.numericUpDown19);
			this.tabPage3.Controls.Add(this.numericUpDown18);
			this.tabPage3.Controls.Add(this.numericUpDown17);
			this.tabPage3.Controls.Add(this.label14);
			this.tabPage3.Controls.Add(this.numericUpDown16);
			this.tabPage3.Controls.Add(this.numericUpDown15);
			this.tabPage3.Controls.Add(this.numericUpDown14);
			this.tabPage3.Controls.Add(this.numericUpDown13);
			this.tabPage3.Controls.Add(this.label13);
			this.tabPage3.Controls.Add(this.comboBox4);
			this.tabPage3.Controls.Add(this.numericUpDown12);
			this.tabPage3.Controls.Add(this.numericUpDown11);
			this.tabPage3.Controls.Add(this.numericUpDown10);
			this.tabPage3.Controls.Add(this.numericUpDown9);
			this.tabPage3.Controls.Add(this.label12);
			this.tabPage3.Controls.Add(this.comboBox3);
			this.tabPage3.Controls.Add(this.numericUpDown8);
			this.tabPage3.Controls.Add(this.numericUpDown7);
			this.tabPage3.Controls.Add(this.numericUpDown6);
			this.tabPage3.Controls.Add(this.label11);
			this.tabPage3.Controls.Add(this.numericUpDown5);
			this.tabPage3.Controls.Add(this.numericUpDown4);
			this.tabPage3.Controls.Add(this.numericUpDown3);
			this.tabPage3.Controls.Add(this.label10);
			this.tabPage3.Controls.Add(this.label19);
			this.tabPage3.Controls.Add(this.label18);
			this.tabPage3.Controls.Add(this.label17);
			this.tabPage3.Controls.Add(this.label16);
			this.tabPage3.Controls.Add(this.label15);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage3.Size = new System.Drawing.Size(452, 304);
			this.tabPage3.TabIndex = 3;
			this.tabPage3.Text = "印刷";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// checkBox1
			// 
			this.checkBox1.AutoSize = true;
			this.checkBox1.Location = new System.Drawing.Point(12, 12);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.TabIndex = 4;
			this.checkBox1.Text = "ログイン時にＩＰＤＬ検索を開く";
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// checkBox2
			// 
			this.checkBox2.AutoSize = true;
			this.checkBox2.Location = new System.Drawing.Point(12, 34);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.TabIndex = 5;
			this.checkBox2.Text = "ログイン時にダウンロード一覧を開く";
			this.checkBox2.UseVisualStyleBackColor = true;
			// 
			// checkBox3
			// 
			this.checkBox3.AutoSize = true;
			this.checkBox3.Location = new System.Drawing.Point(12, 56);
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.TabIndex = 6;
			this.checkBox3.Text = "ＩＰＤＬの画面を表示する";
			this.checkBox3.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 89);
			this.label1.Name = "label1";
			this.label1.Text = "保存フォルダ";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(110, 86);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(250, 19);
			this.textBox1.TabIndex = 8;
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(366, 84);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(75, 23);
			this.button3.TabIndex = 9;
			this.button3.Text = "参照...";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// checkBox4
			// 
			this.checkBox4.AutoSize = true;
			this.checkBox4.Location = new System.Drawing.Point(12, 116);
			this.checkBox4.Name = "checkBox4";
			this.checkBox4.TabIndex = 10;
			this.checkBox4.Text = "ダウンロード一覧と一緒に文献を表示する";
			this.checkBox4.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 143);
			this.label2.Name = "label2";
			this.label2.Text = "文献の表示";
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Items.AddRange(new object[] {
			"テキスト表示",
			"抄録表示",
			"簡易抄録表示"});
			this.comboBox1.Location = new System.Drawing.Point(110, 140);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(150, 20);
			this.comboBox1.TabIndex = 12;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 170);
			this.label3.Name = "label3";
			this.label3.Text = "抄録レイアウト";
			// 
			// comboBox2
			// 
			this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox2.FormattingEnabled = true;
			this.comboBox2.Location = new System.Drawing.Point(110, 167);
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Size = new System.Drawing.Size(250, 20);
			this.comboBox2.TabIndex = 14;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 197);
			this.label4.Name = "label4";
			this.label4.Text = "一覧の文字サイズ";
			// 
			// numericUpDown1
			// 
			this.numericUpDown1.Location = new System.Drawing.Point(170, 195);
			this.numericUpDown1.Maximum = new decimal(new int[] {72, 0, 0, 0});
			this.numericUpDown1.Minimum = new decimal(new int[] {6, 0, 0, 0});
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Size = new System.Drawing.Size(60, 19);
			this.numericUpDown1.TabIndex = 16;
			this.numericUpDown1.Value = new decimal(new int[] {9, 0, 0, 0});
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(12, 224);
			this.label5.Name = "label5";
			this.label5.Text = "ＩＰＤＬ一覧の文字サイズ";
			// 
			// numericUpDown2
			// 
			this.numericUpDown2.Location = new System.Drawing.Point(170, 222);
			this.numericUpDown2.Maximum = new decimal(new int[] {72, 0, 0, 0});
			this.numericUpDown2.Minimum = new decimal(new int[] {6, 0, 0, 0});
			this.numericUpDown2.Name = "numericUpDown2";
			this.numericUpDown2.Size = new System.Drawing.Size(60, 19);
			this.numericUpDown2.TabIndex = 18;
			this.numericUpDown2.Value = new decimal(new int[] {9, 0, 0, 0});
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(12, 15);
			this.label6.Name = "label6";
			this.label6.Text = "表示する書誌項目（カンマ区切り、All ですべて）";
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(12, 36);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(420, 19);
			this.textBox2.TabIndex = 20;
			// 
			// checkBox5
			// 
			this.checkBox5.AutoSize = true;
			this.checkBox5.Location = new System.Drawing.Point(12, 66);
			this.checkBox5.Name = "checkBox5";
			this.checkBox5.TabIndex = 21;
			this.checkBox5.Text = "項目を選んだテキスト印刷でも書誌項目をすべて印刷する";
			this.checkBox5.UseVisualStyleBackColor = true;
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(110, 10);
			this.label15.Name = "label15";
			this.label15.Text = "上";
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(170, 10);
			this.label16.Name = "label16";
			this.label16.Text = "下";
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(230, 10);
			this.label17.Name = "label17";
			this.label17.Text = "左";
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Location = new System.Drawing.Point(290, 10);
			this.label18.Name = "label18";
			this.label18.Text = "右";
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.label19.Location = new System.Drawing.Point(350, 10);
			this.label19.Name = "label19";
			this.label19.Text = "フォント";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(8, 33);
			this.label10.Name = "label10";
			this.label10.Text = "レイアウト印刷";
			// 
			// numericUpDown3
			// 
			this.numericUpDown3.Location = new System.Drawing.Point(110, 30);
			this.numericUpDown3.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown3.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown3.Name = "numericUpDown3";
			this.numericUpDown3.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown3.TabIndex = 28;
			this.numericUpDown3.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// numericUpDown4
			// 
			this.numericUpDown4.Location = new System.Drawing.Point(230, 30);
			this.numericUpDown4.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown4.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown4.Name = "numericUpDown4";
			this.numericUpDown4.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown4.TabIndex = 29;
			this.numericUpDown4.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// numericUpDown5
			// 
			this.numericUpDown5.Location = new System.Drawing.Point(290, 30);
			this.numericUpDown5.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown5.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown5.Name = "numericUpDown5";
			this.numericUpDown5.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown5.TabIndex = 30;
			this.numericUpDown5.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(8, 60);
			this.label11.Name = "label11";
			this.label11.Text = "抄録印刷";
			// 
			// numericUpDown6
			// 
			this.numericUpDown6.Location = new System.Drawing.Point(110, 57);
			this.numericUpDown6.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown6.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown6.Name = "numericUpDown6";
			this.numericUpDown6.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown6.TabIndex = 32;
			this.numericUpDown6.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// numericUpDown7
			// 
			this.numericUpDown7.Location = new System.Drawing.Point(230, 57);
			this.numericUpDown7.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown7.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown7.Name = "numericUpDown7";
			this.numericUpDown7.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown7.TabIndex = 33;
			this.numericUpDown7.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// numericUpDown8
			// 
			this.numericUpDown8.Location = new System.Drawing.Point(290, 57);
			this.numericUpDown8.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown8.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown8.Name = "numericUpDown8";
			this.numericUpDown8.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown8.TabIndex = 34;
			this.numericUpDown8.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// comboBox3
			// 
			this.comboBox3.FormattingEnabled = true;
			this.comboBox3.Location = new System.Drawing.Point(350, 57);
			this.comboBox3.Name = "comboBox3";
			this.comboBox3.Size = new System.Drawing.Size(95, 20);
			this.comboBox3.TabIndex = 35;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(8, 87);
			this.label12.Name = "label12";
			this.label12.Text = "テキスト印刷";
			// 
			// numericUpDown9
			// 
			this.numericUpDown9.Location = new System.Drawing.Point(110, 84);
			this.numericUpDown9.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown9.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown9.Name = "numericUpDown9";
			this.numericUpDown9.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown9.TabIndex = 37;
			this.numericUpDown9.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// numericUpDown10
			// 
			this.numericUpDown10.Location = new System.Drawing.Point(170, 84);
			this.numericUpDown10.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown10.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown10.Name = "numericUpDown10";
			this.numericUpDown10.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown10.TabIndex = 38;
			this.numericUpDown10.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// numericUpDown11
			// 
			this.numericUpDown11.Location = new System.Drawing.Point(230, 84);
			this.numericUpDown11.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown11.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown11.Name = "numericUpDown11";
			this.numericUpDown11.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown11.TabIndex = 39;
			this.numericUpDown11.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// numericUpDown12
			// 
			this.numericUpDown12.Location = new System.Drawing.Point(290, 84);
			this.numericUpDown12.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown12.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown12.Name = "numericUpDown12";
			this.numericUpDown12.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown12.TabIndex = 40;
			this.numericUpDown12.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// comboBox4
			// 
			this.comboBox4.FormattingEnabled = true;
			this.comboBox4.Location = new System.Drawing.Point(350, 84);
			this.comboBox4.Name = "comboBox4";
			this.comboBox4.Size = new System.Drawing.Size(95, 20);
			this.comboBox4.TabIndex = 41;
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(8, 114);
			this.label13.Name = "label13";
			this.label13.Text = "一覧印刷";
			// 
			// numericUpDown13
			// 
			this.numericUpDown13.Location = new System.Drawing.Point(110, 111);
			this.numericUpDown13.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown13.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown13.Name = "numericUpDown13";
			this.numericUpDown13.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown13.TabIndex = 43;
			this.numericUpDown13.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// numericUpDown14
			// 
			this.numericUpDown14.Location = new System.Drawing.Point(170, 111);
			this.numericUpDown14.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown14.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown14.Name = "numericUpDown14";
			this.numericUpDown14.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown14.TabIndex = 44;
			this.numericUpDown14.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// numericUpDown15
			// 
			this.numericUpDown15.Location = new System.Drawing.Point(230, 111);
			this.numericUpDown15.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown15.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown15.Name = "numericUpDown15";
			this.numericUpDown15.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown15.TabIndex = 45;
			this.numericUpDown15.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// numericUpDown16
			// 
			this.numericUpDown16.Location = new System.Drawing.Point(290, 111);
			this.numericUpDown16.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown16.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown16.Name = "numericUpDown16";
			this.numericUpDown16.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown16.TabIndex = 46;
			this.numericUpDown16.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(8, 141);
			this.label14.Name = "label14";
			this.label14.Text = "抄録ＰＤＦ";
			// 
			// numericUpDown17
			// 
			this.numericUpDown17.Location = new System.Drawing.Point(110, 138);
			this.numericUpDown17.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown17.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown17.Name = "numericUpDown17";
			this.numericUpDown17.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown17.TabIndex = 48;
			this.numericUpDown17.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// numericUpDown18
			// 
			this.numericUpDown18.Location = new System.Drawing.Point(230, 138);
			this.numericUpDown18.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown18.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown18.Name = "numericUpDown18";
			this.numericUpDown18.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown18.TabIndex = 49;
			this.numericUpDown18.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// numericUpDown19
			// 
			this.numericUpDown19.Location = new System.Drawing.Point(290, 138);
			this.numericUpDown19.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown19.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown19.Name = "numericUpDown19";
			this.numericUpDown19.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown19.TabIndex = 50;
			this.numericUpDown19.Value = new decimal(new int[] {0, 0, 0, 0});
			// 
			// comboBox5
			// 
			this.comboBox5.FormattingEnabled = true;
			this.comboBox5.Location = new System.Drawing.Point(350, 138);
			this.comboBox5.Name = "comboBox5";
			this.comboBox5.Size = new System.Drawing.Size(95, 20);
			this.comboBox5.TabIndex = 51;
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Location = new System.Drawing.Point(8, 168);
			this.label20.Name = "label20";
			this.label20.Text = "テキスト印刷の文字サイズ";
			// 
			// numericUpDown20
			// 
			this.numericUpDown20.Location = new System.Drawing.Point(170, 165);
			this.numericUpDown20.Maximum = new decimal(new int[] {72, 0, 0, 0});
			this.numericUpDown20.Minimum = new decimal(new int[] {6, 0, 0, 0});
			this.numericUpDown20.Name = "numericUpDown20";
			this.numericUpDown20.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown20.TabIndex = 53;
			this.numericUpDown20.Value = new decimal(new int[] {10, 0, 0, 0});
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Location = new System.Drawing.Point(240, 168);
			this.label21.Name = "label21";
			this.label21.Text = "行間";
			// 
			// numericUpDown21
			// 
			this.numericUpDown21.Location = new System.Drawing.Point(290, 165);
			this.numericUpDown21.Maximum = new decimal(new int[] {100, 0, 0, 0});
			this.numericUpDown21.Minimum = new decimal(new int[] {0, 0, 0, 0});
			this.numericUpDown21.Name = "numericUpDown21";
			this.numericUpDown21.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown21.TabIndex = 55;
			this.numericUpDown21.Value = new decimal(new int[] {5, 0, 0, 0});
			// 
			// label22
			// 
			this.label22.AutoSize = true;
			this.label22.Location = new System.Drawing.Point(8, 195);
			this.label22.Name = "label22";
			this.label22.Text = "一覧印刷の行の高さ";
			// 
			// numericUpDown22
			// 
			this.numericUpDown22.Location = new System.Drawing.Point(170, 192);
			this.numericUpDown22.Maximum = new decimal(new int[] {1000, 0, 0, 0});
			this.numericUpDown22.Minimum = new decimal(new int[] {10, 0, 0, 0});
			this.numericUpDown22.Name = "numericUpDown22";
			this.numericUpDown22.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown22.TabIndex = 57;
			this.numericUpDown22.Value = new decimal(new int[] {60, 0, 0, 0});
			// 
			// label23
			// 
			this.label23.AutoSize = true;
			this.label23.Location = new System.Drawing.Point(240, 195);
			this.label23.Name = "label23";
			this.label23.Text = "文字";
			// 
			// numericUpDown23
			// 
			this.numericUpDown23.Location = new System.Drawing.Point(290, 192);
			this.numericUpDown23.Maximum = new decimal(new int[] {72, 0, 0, 0});
			this.numericUpDown23.Minimum = new decimal(new int[] {6, 0, 0, 0});
			this.numericUpDown23.Name = "numericUpDown23";
			this.numericUpDown23.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown23.TabIndex = 59;
			this.numericUpDown23.Value = new decimal(new int[] {9, 0, 0, 0});
			// 
			// comboBox6
			// 
			this.comboBox6.FormattingEnabled = true;
			this.comboBox6.Location = new System.Drawing.Point(350, 192);
			this.comboBox6.Name = "comboBox6";
			this.comboBox6.Size = new System.Drawing.Size(95, 20);
			this.comboBox6.TabIndex = 60;
			// 
			// checkBox6
			// 
			this.checkBox6.AutoSize = true;
			this.checkBox6.Location = new System.Drawing.Point(8, 222);
			this.checkBox6.Name = "checkBox6";
			this.checkBox6.TabIndex = 61;
			this.checkBox6.Text = "１ページ１件の抄録印刷のページ数を制限する";
			this.checkBox6.UseVisualStyleBackColor = true;
			// 
			// numericUpDown24
			// 
			this.numericUpDown24.Location = new System.Drawing.Point(290, 219);
			this.numericUpDown24.Maximum = new decimal(new int[] {100, 0, 0, 0});
			this.numericUpDown24.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numericUpDown24.Name = "numericUpDown24";
			this.numericUpDown24.Size = new System.Drawing.Size(55, 19);
			this.numericUpDown24.TabIndex = 62;
			this.numericUpDown24.Value = new decimal(new int[] {1, 0, 0, 0});
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(316, 350);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 63;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(397, 350);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 64;
			this.button2.Text = "キャンセル";
			this.button2.UseVisualStyleBackColor = true;
			// 
			// Option
			// 
			this.AcceptButton = this.button1;
			this.CancelButton = this.button2;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(484, 385);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.tabControl1);
			this.Name = "Option";
			this.Text = "オプション";
			this.Load += new System.EventHandler(this.Option_Load);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown8)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown9)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown10)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown11)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown12)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown13)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown14)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown15)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown17)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown18)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown19)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown20)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown21)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown22)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown23)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown24)).EndInit();
			this.tabControl1.ResumeLayout(false);
			this.tabControl1.PerformLayout();
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
