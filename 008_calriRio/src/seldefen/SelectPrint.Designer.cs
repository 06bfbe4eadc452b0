namespace calriRio
{
	partial class SelectPrint
	{
		private System.ComponentModel.IContainer components = null;
		public System.Windows.Forms.ComboBox comboBox1;
		public System.Windows.Forms.CheckBox checkBox1;
		public System.Windows.Forms.NumericUpDown numericUpDown1;
		public System.Windows.Forms.ComboBox comboBox2;
		public System.Windows.Forms.ComboBox comboBox4;
		public System.Windows.Forms.ComboBox comboBox6;
		public System.Windows.Forms.ComboBox comboBox3;
		public System.Windows.Forms.CheckedListBox checkedListBox2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;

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
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.comboBox4 = new System.Windows.Forms.ComboBox();
			this.comboBox6 = new System.Windows.Forms.ComboBox();
			this.comboBox3 = new System.Windows.Forms.ComboBox();
			this.checkedListBox2 = new System.Windows.Forms.CheckedListBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.Name = "SelectPrint";
			this.Text = "印刷";
		}
	}
}
