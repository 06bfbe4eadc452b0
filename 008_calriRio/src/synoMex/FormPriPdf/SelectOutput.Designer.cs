namespace calriRio
{
	partial class SelectOutput
	{
		private System.ComponentModel.IContainer components = null;
		public System.Windows.Forms.TextBox textBox1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.Name = "SelectOutput";
			this.Text = "出力";
		}
	}
}
