using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace velviLix
{
	/// <summary>
	/// 項目のタイトル（書誌の見出し）を選ぶ。m_selectbij は '/' 区切り。
	/// </summary>
	public partial class SelectBIJ : Form
	{
		public string m_cdn = "";
		public string m_sdo = "";
		public string m_selectbij = "";

		public SelectBIJ()
		{
			InitializeComponent();
		}

		private void SelectBIJ_Load(object sender, System.EventArgs e)
		{
			//見出し一覧は m_cdn\SelectBIJ.xml の /top/<項目の種類>/Title
			string fname = m_cdn + "\\SelectBIJ.xml";
			if (File.Exists(fname)){
				XmlDocument cDocument = new XmlDocument();
				cDocument.Load(fname);
				// m_sdo is spliced into the XPath as an element name, so it must be a valid XML
				// name. When the file is missing, only the saved titles appear.
				foreach (XmlNode cNode in cDocument.SelectNodes("/top/" + m_sdo + "/Title")){
					checkedListBox1.Items.Add(cNode.InnerText);
				}
			}
			foreach (string title in m_selectbij.Split('/')){
				if (title == "") continue;
				int idx = checkedListBox1.Items.IndexOf(title);
				// A saved title that is absent from the XML is still added and checked, so an
				// earlier choice stays visible.
				if (idx < 0){
					idx = checkedListBox1.Items.Add(title);
				}
				checkedListBox1.SetItemChecked(idx, true);
			}
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// The list is rebuilt from the checked items in list order and joined with '/'. A
			// title containing '/' would split apart on the next load.
			m_selectbij = "";
			foreach (object item in checkedListBox1.CheckedItems){
				if (m_selectbij != "") m_selectbij += "/";
				m_selectbij += item.ToString();
			}
		}
	}
}
