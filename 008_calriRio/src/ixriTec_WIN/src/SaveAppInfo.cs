using System;
using System.Windows.Forms;

namespace calriRio
{
	public partial class SaveAppInfo : Form
	{
		public int m_mode = 0;		//0:ローカル 1:サーバ

		public SaveAppInfo()
		{
			InitializeComponent();
		}
	}
}
