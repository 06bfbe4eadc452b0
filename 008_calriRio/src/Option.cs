using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using quaneTro;

namespace calriRio
{
	/// <summary>
	/// オプション（プロフィールの設定）
	/// </summary>
	public partial class Option : Form
	{
		/// <summary>
		/// Set only by button1_Click and never cleared here, so after an OK close they tell the
		/// caller which views need refreshing.
		/// </summary>
		public bool ModifyedDownLoad = false;
		public bool ModifyedIpdlList = false;
		public bool ModifyedText = false;
		public bool ModifyedSyouroku = false;

		private const string DefFont = "ＭＳ ゴシック";

		//コントロール、セクション、パラメータ、初期値、変更通知（D:ダウンロード一覧 I:ＩＰＤＬ一覧 T:テキスト S:抄録）
		private object[][] m_keys;

		public Option()
		{
			InitializeComponent();

			// Each row holds the control, section, key, default and change flag; the default's
			// ToString is the fallback when the key is absent, and an empty flag marks no view as
			// changed.
			m_keys = new object[][] {
				new object[] { checkBox1, "OpenLogin", "OpenIpdl", true, "" },
				new object[] { checkBox2, "OpenLogin", "OpenDLList", false, "" },
				new object[] { checkBox3, "OpenLogin", "WebShow", false, "" },
				new object[] { checkBox4, "DownLoad", "DispText", false, "D" },
				new object[] { comboBox1, "DownLoad", "DispType", 0, "D" },
				new object[] { numericUpDown1, "DownLoad", "FontSize", "9", "D" },
				new object[] { comboBox2, "DownLoad", "SLayoutFile", "", "S" },
				new object[] { numericUpDown2, "IpdlList", "FontSize", "9", "I" },
				new object[] { textBox2, "Text", "DispBIJ", "All", "T" },
				new object[] { checkBox5, "Text", "AllBIJ", true, "T" },
				new object[] { numericUpDown3, "LayoutPrint", "TopMargin", 0, "" },
				new object[] { numericUpDown4, "LayoutPrint", "LeftMargin", 200, "" },
				new object[] { numericUpDown5, "LayoutPrint", "RightMargin", 200, "" },
				new object[] { numericUpDown6, "SLayoutPrint", "TopMargin", 100, "" },
				new object[] { numericUpDown7, "SLayoutPrint", "LeftMargin", 100, "" },
				new object[] { numericUpDown8, "SLayoutPrint", "RightMargin", 100, "" },
				new object[] { comboBox3, "SLayoutPrint", "Font", DefFont, "S" },
				new object[] { numericUpDown9, "TextPrint", "TopMargin", 100, "" },
				new object[] { numericUpDown10, "TextPrint", "ButtomMargin", 100, "" },
				new object[] { numericUpDown11, "TextPrint", "LeftMargin", 200, "" },
				new object[] { numericUpDown12, "TextPrint", "RightMargin", 200, "" },
				new object[] { comboBox4, "TextPrint", "Font", DefFont, "" },
				new object[] { numericUpDown20, "TextPrint", "FontSize", 10, "" },
				new object[] { numericUpDown21, "TextPrint", "GyouKan", 5, "" },
				new object[] { numericUpDown13, "ListPrint", "TopMargin", 40, "" },
				new object[] { numericUpDown14, "ListPrint", "ButtomMargin", 40, "" },
				new object[] { numericUpDown15, "ListPrint", "LeftMargin", 40, "" },
				new object[] { numericUpDown16, "ListPrint", "RightMargin", 40, "" },
				new object[] { numericUpDown22, "ListForm", "PrnRowHeight", 60, "" },
				new object[] { numericUpDown23, "ListForm", "PrnFontSize", 9, "" },
				new object[] { comboBox6, "ListForm", "PrnFontName", DefFont, "" },
				new object[] { numericUpDown17, "SLayoutPdf", "TopMargin", 100, "" },
				new object[] { numericUpDown18, "SLayoutPdf", "LeftMargin", 100, "" },
				new object[] { numericUpDown19, "SLayoutPdf", "RightMargin", 100, "" },
				new object[] { comboBox5, "SLayoutPdf", "Font", DefFont, "" },
				new object[] { checkBox6, "PrintEnv", "Lay3Max", false, "" },
				new object[] { numericUpDown24, "PrintEnv", "Lay3MaxPage", 1, "" },
			};
		}

		//コントロールの値（プロフィールの文字列）
		private string GetValue(Control c)
		{
			if (c is CheckBox)
				return ((CheckBox)c).Checked.ToString();
			if (c is NumericUpDown)
				return ((int)((NumericUpDown)c).Value).ToString();
			if (c == comboBox1)
				return comboBox1.SelectedIndex.ToString();
			// Index 0 is the first layout and is stored as an empty string; other names are stored
			// under the Extract folder and SetValue strips the folder back off with
			// Path.GetFileName.
			if (c == comboBox2)
				return (comboBox2.SelectedIndex > 0) ? "Extract\\" + comboBox2.Text : "";
			return c.Text;
		}

		private void SetValue(Control c, string val)
		{
			if (c is CheckBox)
				((CheckBox)c).Checked = Convert.ToBoolean(val);
			else if (c is NumericUpDown)
			{
				NumericUpDown nud = (NumericUpDown)c;
				// Clamps stored values into the control's range, so with a Maximum of 300 a stored
				// "500" shows as 300.
				nud.Value = Math.Max(nud.Minimum, Math.Min(nud.Maximum, Convert.ToDecimal(val)));
			}
			else if (c == comboBox1)
				comboBox1.SelectedIndex = Convert.ToInt32(val);
			else if (c == comboBox2)
				comboBox2.SelectedIndex = Math.Max(0, comboBox2.Items.IndexOf(Path.GetFileName(val)));
			else
				c.Text = val;
		}

		private void Option_Load(object sender, EventArgs e)
		{
			//抄録レイアウト（抄録ﾚｲｱｳﾀｰの Extract フォルダ）
			comboBox2.Items.Add("（最初のレイアウト）");
			// The combo lists must be filled before the settings loop below, so stored names can
			// match their items.
			string[] files = SelectPrint.GetExtractFiles(Program.m_form.m_cdn);
			for (int i = 0; i < files.Length; i++)
			{
				comboBox2.Items.Add(Path.GetFileName(files[i]));
			}
			foreach (FontFamily ff in FontFamily.Families)
			{
				comboBox3.Items.Add(ff.Name);
				comboBox4.Items.Add(ff.Name);
				comboBox5.Items.Add(ff.Name);
				comboBox6.Items.Add(ff.Name);
			}

			textBox1.Text = Program.m_util.GetProfileString("DownLoad", "SaveDn", Program.m_form.m_cdn);
			for (int i = 0; i < m_keys.Length; i++)
			{
				SetValue((Control)m_keys[i][0], Program.m_util.GetProfileString((string)m_keys[i][1], (string)m_keys[i][2], m_keys[i][3].ToString()));
			}
		}

		private void button3_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog fbd = new FolderBrowserDialog();
			fbd.SelectedPath = textBox1.Text;
			if (fbd.ShowDialog() == DialogResult.OK)
			{
				textBox1.Text = fbd.SelectedPath;
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			if (textBox1.Text != Program.m_util.GetProfileString("DownLoad", "SaveDn", Program.m_form.m_cdn))
			{
				Program.m_util.WriteProfileString("DownLoad", "SaveDn", textBox1.Text);
				ModifyedDownLoad = true;
			}
			for (int i = 0; i < m_keys.Length; i++)
			{
				string sec = (string)m_keys[i][1];
				string param = (string)m_keys[i][2];
				string val = GetValue((Control)m_keys[i][0]);
				// Unchanged values are not written and raise no flag; the default is the same one
				// Option_Load used.
				if (val == Program.m_util.GetProfileString(sec, param, m_keys[i][3].ToString()))
					continue;
				Program.m_util.WriteProfileString(sec, param, val);
				switch ((string)m_keys[i][4])
				{
					case "D": ModifyedDownLoad = true; break;
					case "I": ModifyedIpdlList = true; break;
					case "T": ModifyedText = true; break;
					case "S": ModifyedSyouroku = true; break;
				}
			}
			// Saved once after all writes; the OK result then closes the dialog.
			Program.m_util.SaveProfile();
			this.DialogResult = DialogResult.OK;
		}
	}
}
