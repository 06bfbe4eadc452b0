using System;
using System.Collections;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using valroVex;

namespace calriRio
{
	/// <summary>
	/// 印刷の設定
	/// </summary>
	public partial class SelectPrint : Form
	{
		//抄録ﾚｲｱｳﾀｰのレイアウトファイル
		public class SLayoutFileInfo
		{
			public string Name = "";		//レイアウト名
			public string FileName = "";	//ファイル
			/// <summary>
			/// Kept when the layout XML has no Div element.
			/// </summary>
			public int Div = 3;				//１ページの件数
			public override string ToString()
			{
				return Name;
			}
		}
		//印刷するＳＤＯ
		public class CheckSDO
		{
			public string Sdo = "";
			public string Title = "";
			public CheckSDO(string sdo, string title)
			{
				Sdo = sdo;
				Title = title;
			}
			public override string ToString()
			{
				return Title;
			}
		}

		public SelectPrint()
		{
			InitializeComponent();
		}

		//<cdn>\Extract の *.xml（名前順、フォルダがなければ空）
		public static string[] GetExtractFiles(string cdn)
		{
			string edn = cdn + "\\Extract";
			if (!Directory.Exists(edn))
			{
				return new string[0];
			}
			string[] files = Directory.GetFiles(edn, "*.xml");
			// Sorted by full path; all files share one folder, so the combo lists layouts in
			// file-name order.
			Array.Sort(files);
			return files;
		}

		//<cdn>\Extract のレイアウトファイル
		public static ArrayList GetLayoutFiles(string cdn)
		{
			ArrayList ar = new ArrayList();
			string[] files = GetExtractFiles(cdn);
			for (int i = 0; i < files.Length; i++)
			{
				SLayoutFileInfo li = new SLayoutFileInfo();
				li.FileName = files[i];
				li.Name = Path.GetFileNameWithoutExtension(files[i]);
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(files[i]);
					XmlNode node = doc.SelectSingleNode("/top/Layout");
					// Files without /top/Layout, unreadable XML or a non-numeric Div are left out
					// of the list.
					if (node == null)
						continue;
					li.Name = XmlUtil.GetInnerText(node, "Name", li.Name);
					li.Div = Convert.ToInt32(XmlUtil.GetInnerText(node, "Div", "3"));
				}
				catch
				{
					continue;
				}
				ar.Add(li);
			}
			return ar;
		}

		public string GetLayoutFile()
		{
			SLayoutFileInfo li = (SLayoutFileInfo)comboBox3.SelectedItem;
			if (li == null)
				return "";
			return li.FileName;
		}

		//一覧印刷の項目（ダウンロード一覧の文献番号と発明の名称）
		public PrintPageInfo.PrintListItem[] GetPrintListItems(ListView lv)
		{
			string[] keys = { "PN", "Title" };
			// Parallel to keys: PN gets Len 1, Title gets Len 3.
			int[] lens = { 1, 3 };
			// Min keeps a list with fewer than two columns in range; headers of columns 0 and 1
			// are taken as the PN and Title titles.
			PrintPageInfo.PrintListItem[] items = new PrintPageInfo.PrintListItem[Math.Min(keys.Length, lv.Columns.Count)];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = new PrintPageInfo.PrintListItem();
				items[i].Title = lv.Columns[i].Text;
				items[i].Keys = new string[] { keys[i] };
				items[i].Len = lens[i];
			}
			return items;
		}

		//印刷する文献（一覧印刷は一覧の行）
		public void SetMis(ArrayList mis, ListView lv)
		{
			for (int i = 0; i < lv.SelectedItems.Count; i++)
			{
				ListViewItem lvi = lv.SelectedItems[i];
				// Index 2 is the third print format, which needs number and title; the other
				// formats need only the number.
				if (comboBox4.SelectedIndex == 2)
				{
					MainInfo mi = new MainInfo();
					mi.wpn = lvi.Text;
					// A row with no second column leaves the title at its default.
					if (lvi.SubItems.Count > 1)
						mi.title = lvi.SubItems[1].Text;
					mis.Add(mi);
				}
				else
				{
					mis.Add(lvi.Text);
				}
			}
		}

		private void SelectPrint_Load(object sender, EventArgs e)
		{
			string defprn = new PrinterSettings().PrinterName;
			foreach (string prn in PrinterSettings.InstalledPrinters)
			{
				comboBox1.Items.Add(prn);
			}
			// IndexOf gives -1 when the default printer is not listed; the next line falls back to
			// the first printer.
			comboBox1.SelectedIndex = comboBox1.Items.IndexOf(defprn);
			if (comboBox1.SelectedIndex == -1 && comboBox1.Items.Count > 0)
				comboBox1.SelectedIndex = 0;

			string lfile = Program.m_util.GetProfileString("DownLoad", "SLayoutFile", "");
			ArrayList lar = GetLayoutFiles(Program.m_form.m_cdn);
			for (int i = 0; i < lar.Count; i++)
			{
				SLayoutFileInfo li = (SLayoutFileInfo)lar[i];
				comboBox3.Items.Add(li);
				// Matched on file name only, so a saved path from another folder still selects;
				// the last match wins.
				if (lfile != "" && li.FileName.EndsWith(Path.GetFileName(lfile)))
					comboBox3.SelectedIndex = i;
			}
			if (comboBox3.SelectedIndex == -1 && comboBox3.Items.Count > 0)
				comboBox3.SelectedIndex = 0;

			checkedListBox2.Items.Add(new CheckSDO("BIJ", "書誌"));
			checkedListBox2.Items.Add(new CheckSDO("ABJ", "要約"));
			checkedListBox2.Items.Add(new CheckSDO("CLJ", "請求の範囲"));
			checkedListBox2.Items.Add(new CheckSDO("DEJ", "詳細な説明"));
			checkedListBox2.Items.Add(new CheckSDO("DRJ", "図面"));

			// comboBox4 is set last so its handler sets enabled states after all lists are filled.
			comboBox6.SelectedIndex = 0;
			comboBox4.SelectedIndex = 0;
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Cleared first so switching printers does not accumulate paper sources.
			comboBox2.Items.Clear();
			PrinterSettings ps = new PrinterSettings();
			ps.PrinterName = comboBox1.Text;
			foreach (PaperSource src in ps.PaperSources)
			{
				comboBox2.Items.Add(src.SourceName);
			}
		}

		private void comboBox4_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Layout applies only to format 0; range and section list only to format 1.
			comboBox3.Enabled = (comboBox4.SelectedIndex == 0);
			comboBox6.Enabled = (comboBox4.SelectedIndex == 1);
			checkedListBox2.Enabled = (comboBox4.SelectedIndex == 1);
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Empty text means no installed printer was found.
			if (comboBox1.Text == "")
			{
				MessageBox.Show("プリンタがありません。");
				return;
			}
			if (comboBox4.SelectedIndex == 0 && comboBox3.SelectedItem == null)
			{
				MessageBox.Show("抄録ﾚｲｱｳﾀｰでレイアウトを作成してください。");
				return;
			}
			this.DialogResult = DialogResult.OK;
		}
	}
}
