using System;
using System.Windows.Forms;

namespace quaneTro
{
	/// <summary>
	/// ヘルプ表示フォーム (lorveVik と calriRio が共用)
	/// </summary>
	public partial class HelpForm : Form
	{
		public HelpForm()
		{
			InitializeComponent();
		}
	}
}
