using System;
using System.Windows.Forms;

namespace calriRio
{
	public partial class OpenLogin : Form
	{
		public OpenLogin()
		{
			InitializeComponent();
		}
	}
}
