namespace SyriRel
{
    partial class myuListView
    {
        private System.ComponentModel.IContainer components = null;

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
            this.SuspendLayout();
            // 
            // myuListView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "myuListView";
            this.Size = new System.Drawing.Size(254, 170);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.myuListView_PreviewKeyDown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.myuListView_KeyPress);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.myuListView_Paint);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.myuListView_KeyDown);
            this.ResumeLayout(false);
        }
    }
}
