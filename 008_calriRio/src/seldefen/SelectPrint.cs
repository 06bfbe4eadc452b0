using System;
using System.Collections;
using System.Windows.Forms;
using quaneTro;

namespace calriRio
{
	/// <summary>
	/// 印刷の設定
	/// </summary>
	public partial class SelectPrint : Form
	{
		public class SLayoutFileInfo
		{
			public string Name = "";		//表示名
			public string FileName = "";	//レイアウトファイル
			public int Div = 1;				//１ページの分割数
			public override string ToString()
			{
				return Name;
			}
		}
		public class CheckSDO
		{
			public string Sdo = "";
			public string Title = "";
			public override string ToString()
			{
				return Title;
			}
		}

		public SelectPrint()
		{
			InitializeComponent();
		}

		public void SetMis(ArrayList mis, ListView lv)
		{
			for (int i = 0; i < lv.SelectedItems.Count; i++)
			{
				mis.Add(lv.SelectedItems[i].Text);
			}
		}
	}
}
