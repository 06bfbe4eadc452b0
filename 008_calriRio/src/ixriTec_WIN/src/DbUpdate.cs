using System;
using System.Windows.Forms;

namespace calriRio
{
	public partial class DbUpdate : Form
	{
		public DbUpdate()
		{
			InitializeComponent();
		}
	}
}
