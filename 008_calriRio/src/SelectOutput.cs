using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace calriRio
{
	/// <summary>
	/// 出力（ＣＳＶ・抄録ＰＤＦ）の設定
	/// </summary>
	public partial class SelectOutput : Form
	{
		public string SelLayFile = "";

		public SelectOutput()
		{
			InitializeComponent();
		}

		//出力する項目（一覧の２列目から）
		public void SetColumns(ListView lv)
		{
			// Starts at column 1, so checked-list index i stands for list column i+1, while rows
			// copied in SetOutPdfForm begin at sub-item 0.
			for (int i = 1; i < lv.Columns.Count; i++)
			{
				checkedListBox1.Items.Add(lv.Columns[i].Text, true);
			}
		}

		public void SetMis(ArrayList mis, ListView lv)
		{
			for (int i = 0; i < lv.SelectedItems.Count; i++)
			{
				mis.Add(lv.SelectedItems[i].Text);
			}
		}

		//出力フォームに出力内容を渡す
		public void SetOutPdfForm(OutPdfForm of, ListView lv)
		{
			for (int i = 0; i < lv.SelectedItems.Count; i++)
			{
				ListViewItem lvi = lv.SelectedItems[i];
				// Every sub-item is copied, column 0 included, so a row's index j matches
				// OutColumns/OutItems index j-1.
				string[] dat = new string[lvi.SubItems.Count];
				for (int j = 0; j < dat.Length; j++)
				{
					dat[j] = lvi.SubItems[j].Text;
				}
				of.Docs.Add(dat);
			}
			// radioButton1 means CSV output (OutType 0); otherwise layout output (OutType 1).
			if (radioButton1.Checked)
			{
				of.OutType = 0;
				of.OutDnFile = textBox2.Text;
				of.OutColumns = new string[checkedListBox1.Items.Count];
				of.OutItems = new bool[checkedListBox1.Items.Count];
				for (int i = 0; i < checkedListBox1.Items.Count; i++)
				{
					of.OutColumns[i] = (string)checkedListBox1.Items[i];
					of.OutItems[i] = checkedListBox1.GetItemChecked(i);
				}
				of.OutWithDQ = checkBox1.Checked;
				of.OutAppend = checkBox2.Checked;
			}
			else
			{
				of.OutType = 1;
				// Assumes a layout is selected; button1_Click does not return OK in this mode
				// while none is.
				SelectPrint.SLayoutFileInfo li = (SelectPrint.SLayoutFileInfo)comboBox1.SelectedItem;
				of.m_layoutfile = li.FileName;
				SelLayFile = Path.GetFileNameWithoutExtension(li.FileName);
				of.SetPpiPd(this, lv);
			}
		}

		private void SelectOutput_Load(object sender, EventArgs e)
		{
			ArrayList lar = SelectPrint.GetLayoutFiles(Program.m_form.m_cdn);
			for (int i = 0; i < lar.Count; i++)
			{
				comboBox1.Items.Add(lar[i]);
			}
			if (comboBox1.Items.Count > 0)
				comboBox1.SelectedIndex = 0;
			textBox1.Text = Program.m_util.GetProfileString("DownLoad", "SaveDn", Program.m_form.m_cdn);
			textBox2.Text = textBox1.Text + "\\DownLoad.csv";
			// Called with nulls just to apply the enabled states for the starting radio choice;
			// the handler reads neither argument.
			radioButton1_CheckedChanged(null, null);
		}

		private void radioButton1_CheckedChanged(object sender, EventArgs e)
		{
			bool csv = radioButton1.Checked;
			textBox2.Enabled = csv;
			button3.Enabled = csv;
			checkedListBox1.Enabled = csv;
			checkBox1.Enabled = csv;
			checkBox2.Enabled = csv;
			textBox1.Enabled = !csv;
			button4.Enabled = !csv;
			comboBox1.Enabled = !csv;
		}

		private void button3_Click(object sender, EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Filter = "CSV (*.csv)|*.csv";
			sfd.FileName = textBox2.Text;
			// An existing file may be chosen without a prompt; checkBox2 carries the append choice
			// to OutAppend.
			sfd.OverwritePrompt = false;
			if (sfd.ShowDialog() == DialogResult.OK)
			{
				textBox2.Text = sfd.FileName;
			}
		}

		private void button4_Click(object sender, EventArgs e)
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
			// CSV mode needs only a file name; the folder and layout check applies to the other
			// mode.
			if (radioButton1.Checked && textBox2.Text == "")
			{
				MessageBox.Show("出力ファイルを入力してください。");
				return;
			}
			if (radioButton2.Checked && (comboBox1.SelectedItem == null || Directory.Exists(textBox1.Text) == false))
			{
				MessageBox.Show("出力フォルダとレイアウトを選択してください。");
				return;
			}
			this.DialogResult = DialogResult.OK;
		}
	}
}
