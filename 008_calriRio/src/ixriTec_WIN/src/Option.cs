using System;
using System.Windows.Forms;

namespace calriRio
{
	public partial class Option : Form
	{
		public bool ModifyedDownLoad = false;
		public bool ModifyedIpdlList = false;
		public bool ModifyedText = false;
		public bool ModifyedSyouroku = false;

		public Option()
		{
			InitializeComponent();
		}
	}
}
