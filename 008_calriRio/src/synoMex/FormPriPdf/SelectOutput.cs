using System;
using System.Collections;
using System.Windows.Forms;
using quaneTro;

namespace calriRio
{
	/// <summary>
	/// 出力の設定
	/// </summary>
	public partial class SelectOutput : Form
	{
		public string SelLayFile = "";

		public SelectOutput()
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
